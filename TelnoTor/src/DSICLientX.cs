using System.Runtime.InteropServices;

namespace TelnoTor
{
    /// <summary>
    /// Coclass interface: callers write new DSICLientX(), which creates a DSICLientXClass.
    /// </summary>
    [ComImport]
    [Guid("E01EB3B3-F615-11D5-9EC5-0003B3008F24")]
    [CoClass(typeof(DSICLientXClass))]
    public interface DSICLientX : _DDSICLientX, _DDSICLientXEvents_Event
    {
    }
}
