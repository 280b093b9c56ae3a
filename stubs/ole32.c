/*
 * Stand-in for the DSICLientX ActiveX control, so that TelnoTor runs under Mono on Linux.
 * Mono creates a [ComImport] class through CoCreateInstance in ole32.dll; built into
 * libole32.so and found through LD_LIBRARY_PATH, this library answers it with a plain
 * control. It contacts no payment processor and never approves a transaction; host names,
 * server lists, pings and timeouts are worked out for real on this machine.
 * Build: gcc -shared -fPIC -o stubs/libole32.so stubs/ole32.c
 */
#define _GNU_SOURCE
#include <errno.h>
#include <iconv.h>
#include <netdb.h>
#include <poll.h>
#include <stddef.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>
#include <arpa/inet.h>
#include <sys/socket.h>

typedef int HRESULT;
typedef unsigned short *BSTR; /* Mono's own: UTF-16, its length in bytes in the 4 bytes before */
typedef struct { unsigned int d1; unsigned short d2, d3; unsigned char d4[8]; } GUID;
typedef struct { void **vtbl; } Object; /* any COM interface pointer */

#define S_OK 0
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define CONNECT_E_NOCONNECTION ((HRESULT)0x80040200)
#define CONNECT_E_ADVISELIMIT ((HRESULT)0x80040201)
#define CONNECT_E_CANNOTCONNECT ((HRESULT)0x80040202)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define MAX_SINKS 32
#define MAX_SERVERS 16

static const GUID CLSID_DSICLientX = { 0xE01EB3B5, 0xF615, 0x11D5, { 0x9E, 0xC5, 0x00, 0x03, 0xB3, 0x00, 0x8F, 0x24 } };
static const GUID IID_DDSICLientX = { 0xE01EB3B3, 0xF615, 0x11D5, { 0x9E, 0xC5, 0x00, 0x03, 0xB3, 0x00, 0x8F, 0x24 } };
static const GUID IID_DDSICLientXEvents = { 0xE01EB3B4, 0xF615, 0x11D5, { 0x9E, 0xC5, 0x00, 0x03, 0xB3, 0x00, 0x8F, 0x24 } };
static const GUID IID_IUnknown = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IConnectionPointContainer = { 0xB196B284, 0xBAB4, 0x101A, { 0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07 } };
static const GUID IID_IConnectionPoint = { 0xB196B286, 0xBAB4, 0x101A, { 0xB6, 0x9C, 0x00, 0xAA, 0x00, 0x34, 0x1D, 0x07 } };

/* One control: three interface pointers, its settings, its stored servers and its advised sinks. */
typedef struct
{
    void **vtbl;    /* IUnknown, IDispatch and _DDSICLientX */
    void **cpcVtbl; /* IConnectionPointContainer */
    void **cpVtbl;  /* IConnectionPoint of _DDSICLientXEvents */
    int refs;
    short connectTimeout, responseTimeout;
    int serverCount;
    char servers[MAX_SERVERS][INET_ADDRSTRLEN];
    Object *sinks[MAX_SINKS];
} Control;

#define CONTROL(p, field) ((Control *)((char *)(p) - offsetof(Control, field)))

static int same(const GUID *a, const GUID *b) { return !memcmp(a, b, sizeof *a); }
static HRESULT notImpl(void) { return E_NOTIMPL; }

static unsigned release(Control *c)
{
    int i;
    if (--c->refs) return c->refs;
    for (i = 0; i < MAX_SINKS; i++)
        if (c->sinks[i]) ((unsigned (*)(Object *))c->sinks[i]->vtbl[2])(c->sinks[i]);
    free(c);
    return 0;
}

static HRESULT query(Control *c, const GUID *iid, void **out)
{
    if (same(iid, &IID_IUnknown) || same(iid, &IID_IDispatch) || same(iid, &IID_DDSICLientX)) *out = &c->vtbl;
    else if (same(iid, &IID_IConnectionPointContainer)) *out = &c->cpcVtbl;
    else { *out = NULL; return E_NOINTERFACE; }
    c->refs++;
    return S_OK;
}

/* The connection point is an object of its own that keeps the control alive. */
static HRESULT queryPoint(Control *c, const GUID *iid, void **out)
{
    if (!same(iid, &IID_IUnknown) && !same(iid, &IID_IConnectionPoint)) { *out = NULL; return E_NOINTERFACE; }
    *out = &c->cpVtbl;
    c->refs++;
    return S_OK;
}

#define UNKNOWN(name, field, q) \
    static HRESULT name##QueryInterface(void *p, const GUID *iid, void **out) { return q(CONTROL(p, field), iid, out); } \
    static unsigned name##AddRef(void *p) { return ++CONTROL(p, field)->refs; } \
    static unsigned name##Release(void *p) { return release(CONTROL(p, field)); }
UNKNOWN(control, vtbl, query)
UNKNOWN(container, cpcVtbl, query)
UNKNOWN(point, cpVtbl, queryPoint)

/* A string passed in, as UTF-8 that the caller frees. */
static char *utf8(BSTR s)
{
    size_t inLeft = s ? ((unsigned int *)s)[-1] : 0, outLeft = inLeft * 2;
    char *in = (char *)s, *out = calloc(outLeft + 1, 1), *o = out;
    iconv_t cd = iconv_open("UTF-8", "UTF-16LE");
    iconv(cd, &in, &inLeft, &o, &outLeft);
    iconv_close(cd);
    return out;
}

/* A string returned, allocated as Mono frees it. */
static BSTR bstr(const char *s)
{
    size_t inLeft = strlen(s), outLeft = inLeft * 2;
    unsigned int *p = malloc(4 + outLeft + 2);
    char *in = (char *)s, *o = (char *)(p + 1);
    iconv_t cd = iconv_open("UTF-16LE", "UTF-8");
    iconv(cd, &in, &inLeft, &o, &outLeft);
    iconv_close(cd);
    p[0] = o - (char *)(p + 1);
    o[0] = o[1] = 0;
    return (BSTR)(p + 1);
}

static char *escape(char *o, const char *s)
{
    for (; *s; s++)
        if (*s == '<') o = stpcpy(o, "&lt;");
        else if (*s == '>') o = stpcpy(o, "&gt;");
        else if (*s == '&') o = stpcpy(o, "&amp;");
        else *o++ = *s;
    *o = 0;
    return o;
}

/* The reply, in the elements that a CmdResponse carries. */
static BSTR reply(const char *status, const char *text, const char *trace)
{
    char *xml = malloc(5 * (strlen(text) + strlen(trace)) + 256), *o = xml;
    BSTR result;
    o += sprintf(o, "<RStream><CmdResponse><ResponseOrigin>Client</ResponseOrigin><DSIXReturnCode>%s</DSIXReturnCode>"
        "<CmdStatus>%s</CmdStatus><TextResponse>", strcmp(status, "Error") ? "000000" : "000001", status);
    o = stpcpy(escape(o, text), "</TextResponse><UserTraceData>");
    stpcpy(escape(o, trace), "</UserTraceData></CmdResponse></RStream>");
    result = bstr(xml);
    free(xml);
    return result;
}

static int resolve(const char *host, char *address)
{
    struct addrinfo hints = { 0 }, *found;
    hints.ai_family = AF_INET;
    if (getaddrinfo(host, NULL, &hints, &found)) return 0;
    inet_ntop(AF_INET, &((struct sockaddr_in *)found->ai_addr)->sin_addr, address, INET_ADDRSTRLEN);
    freeaddrinfo(found);
    return 1;
}

/* A TCP connect within the connect timeout. */
static int ping(Control *c, const char *host, const char *port)
{
    struct addrinfo hints = { 0 }, *found;
    struct pollfd p = { 0 };
    int error = 1, answered;
    socklen_t size = sizeof error;
    hints.ai_family = AF_INET;
    hints.ai_socktype = SOCK_STREAM;
    if (getaddrinfo(host, port, &hints, &found)) return 0;
    p.fd = socket(AF_INET, SOCK_STREAM | SOCK_NONBLOCK, 0);
    p.events = POLLOUT;
    answered = connect(p.fd, found->ai_addr, found->ai_addrlen) == 0 ||
        (errno == EINPROGRESS && poll(&p, 1, c->connectTimeout * 1000) == 1 &&
         !getsockopt(p.fd, SOL_SOCKET, SO_ERROR, &error, &size) && !error);
    close(p.fd);
    freeaddrinfo(found);
    return answered;
}

/* ProcessTransaction and ProcessCanadianTransaction: never approved; every advised sink gets the reply too. */
static HRESULT processTransaction(void *p, BSTR xmlCommand, short processControl, BSTR password, BSTR userTraceData, BSTR *result)
{
    Control *c = CONTROL(p, vtbl);
    char *command = utf8(xmlCommand), *trace = utf8(userTraceData);
    int i;
    *result = *command ? reply("Declined", "No payment processor is connected", trace) : reply("Error", "No command", trace);
    for (i = 0; i < MAX_SINKS; i++)
        if (c->sinks[i]) ((HRESULT (*)(Object *, BSTR))c->sinks[i]->vtbl[7])(c->sinks[i], *result);
    free(command);
    free(trace);
    return S_OK;
}

static HRESULT serverIPConfig(void *p, BSTR hostList, short processControl, BSTR *result)
{
    Control *c = CONTROL(p, vtbl);
    char *hosts = utf8(hostList), *host, *rest, list[MAX_SERVERS * INET_ADDRSTRLEN] = "";
    c->serverCount = 0;
    for (host = strtok_r(hosts, "; ", &rest); host && c->serverCount < MAX_SERVERS; host = strtok_r(NULL, "; ", &rest))
        if (resolve(host, c->servers[c->serverCount]))
        {
            if (c->serverCount) strcat(list, ";");
            strcat(list, c->servers[c->serverCount++]);
        }
    *result = c->serverCount ? reply("Success", list, "") : reply("Error", "No host of the list resolves", "");
    free(hosts);
    return S_OK;
}

static HRESULT pingStoredServerList(void *p, BSTR ipPort, short processControl, BSTR *result)
{
    Control *c = CONTROL(p, vtbl);
    char *port = utf8(ipPort), *list = calloc(c->serverCount * (INET_ADDRSTRLEN + strlen(port) + 16) + 1, 1), *o = list;
    int i, answered = 0;
    for (i = 0; i < c->serverCount; i++)
    {
        int ok = ping(c, c->servers[i], port);
        answered += ok;
        o += sprintf(o, "%s%s:%s %s", i ? ";" : "", c->servers[i], port, ok ? "answered" : "no answer");
    }
    *result = !c->serverCount ? reply("Error", "No server list is stored", "") : reply(answered ? "Success" : "Error", list, "");
    free(port);
    free(list);
    return S_OK;
}

static HRESULT cancelRequest(void *p)
{
    return S_OK;
}

static HRESULT getIPAddressFromHostName(void *p, BSTR hostName, short processControl, BSTR *result)
{
    char *host = utf8(hostName), address[INET_ADDRSTRLEN];
    *result = resolve(host, address) ? reply("Success", address, "") : reply("Error", "Host name does not resolve", "");
    free(host);
    return S_OK;
}

static HRESULT pingServer(void *p, BSTR ipAddress, BSTR ipPort, short processControl, BSTR *result)
{
    char *address = utf8(ipAddress), *port = utf8(ipPort);
    *result = ping(CONTROL(p, vtbl), address, port) ? reply("Success", "Server answered", "") : reply("Error", "Server did not answer", "");
    free(address);
    free(port);
    return S_OK;
}

static HRESULT setConnectTimeout(void *p, short timeout, short *result)
{
    *result = CONTROL(p, vtbl)->connectTimeout = timeout;
    return S_OK;
}

static HRESULT setResponseTimeout(void *p, short timeout, short *result)
{
    *result = CONTROL(p, vtbl)->responseTimeout = timeout;
    return S_OK;
}

static HRESULT findConnectionPoint(void *p, const GUID *iid, void **out)
{
    *out = NULL;
    return same(iid, &IID_DDSICLientXEvents) ? queryPoint(CONTROL(p, cpcVtbl), &IID_IConnectionPoint, out) : CONNECT_E_NOCONNECTION;
}

static HRESULT getConnectionInterface(void *p, GUID *iid)
{
    *iid = IID_DDSICLientXEvents;
    return S_OK;
}

static HRESULT getConnectionPointContainer(void *p, void **out)
{
    return query(CONTROL(p, cpVtbl), &IID_IConnectionPointContainer, out);
}

static HRESULT advise(void *p, Object *sink, unsigned *cookie)
{
    Control *c = CONTROL(p, cpVtbl);
    int i;
    for (i = 0; i < MAX_SINKS && c->sinks[i]; i++);
    if (i == MAX_SINKS) return CONNECT_E_ADVISELIMIT;
    if (((HRESULT (*)(Object *, const GUID *, Object **))sink->vtbl[0])(sink, &IID_DDSICLientXEvents, &c->sinks[i]))
        return CONNECT_E_CANNOTCONNECT;
    *cookie = i + 1;
    return S_OK;
}

static HRESULT unadvise(void *p, unsigned cookie)
{
    Control *c = CONTROL(p, cpVtbl);
    if (cookie < 1 || cookie > MAX_SINKS || !c->sinks[cookie - 1]) return CONNECT_E_NOCONNECTION;
    ((unsigned (*)(Object *))c->sinks[cookie - 1]->vtbl[2])(c->sinks[cookie - 1]);
    c->sinks[cookie - 1] = NULL;
    return S_OK;
}

/* Slots 3-6 are IDispatch, which Mono does not call; _DDSICLientX follows in its declaration order. */
static void *controlVtbl[] = {
    controlQueryInterface, controlAddRef, controlRelease, notImpl, notImpl, notImpl, notImpl,
    processTransaction, serverIPConfig, pingStoredServerList, cancelRequest, getIPAddressFromHostName,
    pingServer, setConnectTimeout, setResponseTimeout, processTransaction
};
static void *containerVtbl[] = { containerQueryInterface, containerAddRef, containerRelease, notImpl, findConnectionPoint };
static void *pointVtbl[] = {
    pointQueryInterface, pointAddRef, pointRelease, getConnectionInterface, getConnectionPointContainer,
    advise, unadvise, notImpl
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, unsigned context, const GUID *iid, void **out)
{
    Control *c;
    HRESULT hr;
    *out = NULL;
    if (!same(clsid, &CLSID_DSICLientX)) return REGDB_E_CLASSNOTREG;
    c = calloc(1, sizeof *c);
    c->vtbl = controlVtbl;
    c->cpcVtbl = containerVtbl;
    c->cpVtbl = pointVtbl;
    c->connectTimeout = c->responseTimeout = 10;
    if ((hr = query(c, iid, out))) free(c);
    return hr;
}
