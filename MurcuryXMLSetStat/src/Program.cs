/*
 * Reads a batch-close XML reply from a fixed path, pulls out batch totals and status fields, and
 * records them in two places. Main walks the XML with a forward-only reader and copies the text of
 * each recognized element into a local string that starts at a default. It then passes a
 * fixed-width summary line to CmnLog, which appends it with a timestamp to a running log and
 * writes a column header only when the log file is new. MercuryResult then replaces a small result
 * file with the status, net total, batch number and item count. Main returns 0 when the XML file
 * is absent and 1 after both writes.
 */
using System;
using System.IO;
using System.Xml;

namespace MurcuryXMLSetStat
{
    class Program
    {
        /// <summary>
        /// Both helpers are created at the start of Main and keep no state between calls. Each
        /// Append opens, writes and closes its own file.
        /// </summary>
        static CmnLog Log;
        static MercuryResult ResultFile;

        /// <summary>
        /// Returns 0 when the XML file is missing and 1 once the log line and the result file have
        /// been written.
        /// </summary>
        static int Main(string[] args)
        {
            Log = new CmnLog();
            ResultFile = new MercuryResult();
            // Count fields default to "0" and amount fields default to "0.00", so a field whose
            // element is absent still shows a value in the log. The three status strings default
            // to empty.
            string DSIXReturnCode = "";
            string CmdStatus = "";
            string TextResponse = "";
            string BatchNbr = "0";
            string BatchItemCount = "0";
            string BatchNetTotal = "0.00";
            string CreditPurchaseCount = "0";
            string CreditPurchaseAmount = "0.00";
            string CreditReturnCount = "0";
            string CreditReturnAmount = "0.00";
            string DebitPurchaseCount = "0";
            string DebitReturnCount = "0";
            string DebitPurchaseAmount = "0.00";
            string DebitReturnAmount = "0.00";
            string XMLFile = "c:\\pos\\BatchClose.xml";

            // When the file is missing, only a message line goes to the log, and its header is
            // still written if the log is new. The result file is not touched, so any earlier
            // MercuryResult.dat stays in place.
            if (!File.Exists(XMLFile))
            {
                Log.Append("File Missing " + XMLFile);
                return 0;
            }

            // Nodes arrive one at a time in document order. Each element is handled when the
            // reader is positioned on its start tag.
            XmlTextReader XTextReader = new XmlTextReader(XMLFile);

            while (XTextReader.Read())
            {
                switch (XTextReader.NodeType)
                {
                    case XmlNodeType.Element: // The node is an element.
                        // Names are compared exactly and case-sensitively against Name, which
                        // includes any namespace prefix. If an element appears more than once, the
                        // last value read wins.
                        switch (XTextReader.Name)
                        {
                            case "ResponseOrigin":
                                // The reader advances one node and keeps the value only if that
                                // node is text. An empty element, or one whose next node is not
                                // text, leaves the default unchanged.
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    String ResponseOrigin = XTextReader.Value;
                                }
                                break;
                            case "DSIXReturnCode":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    DSIXReturnCode = XTextReader.Value;
                                }
                                break;
                            case "UserTraceData":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    String UserTraceData = XTextReader.Value;
                                }
                                break;
                            case "CmdStatus":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    CmdStatus = XTextReader.Value;
                                }
                                break;
                            case "TextResponse":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    TextResponse = XTextReader.Value;
                                }
                                break;
                            case "MerchantID":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    String MerchantID = XTextReader.Value;
                                }
                                break;
                            // The XML element is named BatchNo, and its text is stored in
                            // BatchNbr.
                            case "BatchNo":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    BatchNbr = XTextReader.Value;
                                }
                                break;
                            case "BatchItemCount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    BatchItemCount = XTextReader.Value;
                                }
                                break;
                            // The XML element is named NetBatchTotal, and its text is stored in
                            // BatchNetTotal.
                            case "NetBatchTotal":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    BatchNetTotal = XTextReader.Value;
                                }
                                break;
                            case "CreditPurchaseCount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    CreditPurchaseCount = XTextReader.Value;
                                }
                                break;
                            case "CreditPurchaseAmount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    CreditPurchaseAmount = XTextReader.Value;
                                }
                                break;
                            case "CreditReturnCount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    CreditReturnCount = XTextReader.Value;
                                }
                                break;
                            case "CreditReturnAmount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    CreditReturnAmount = XTextReader.Value;
                                }
                                break;
                            case "DebitPurchaseCount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    DebitPurchaseCount = XTextReader.Value;
                                }
                                break;
                            case "DebitPurchaseAmount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    DebitPurchaseAmount = XTextReader.Value;
                                }
                                break;
                            case "DebitReturnCount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    DebitReturnCount = XTextReader.Value;
                                }
                                break;
                            case "DebitReturnAmount":
                                XTextReader.Read();
                                if (XTextReader.NodeType == XmlNodeType.Text)
                                {
                                    DebitReturnAmount = XTextReader.Value;
                                }
                                break;
                        }
                        break;
                    // Attribute, text and end-element nodes are skipped here. Text needed for a
                    // field has already been read inside its element case.
                    case XmlNodeType.Attribute:
                        break;
                    case XmlNodeType.Text:
                        break;
                    case XmlNodeType.EndElement:
                        break;
                }
            }
            // Each field is left-padded with zeros to its column width, so the line lines up under
            // the CmnLog header. For example, batch "42" becomes "000042" and amount "12.50"
            // becomes "0000012.50". PadLeft leaves longer values unchanged, which shifts the later
            // columns. The three status strings are added unpadded at the end.
            Log.Append(BatchNbr.PadLeft(6, '0') + ' ' + BatchItemCount.PadLeft(8, '0') + ' ' + BatchNetTotal.PadLeft(10, '0') + ' ' +
                CreditPurchaseCount.PadLeft(8, '0') + ' ' + CreditPurchaseAmount.PadLeft(10, '0') + ' ' + CreditReturnCount.PadLeft(8, '0') + ' ' +
                CreditReturnAmount.PadLeft(10, '0') + ' ' + DebitPurchaseCount.PadLeft(8, '0') + ' ' + DebitPurchaseAmount.PadLeft(10, '0') + ' ' +
                DebitReturnCount.PadLeft(8, '0') + ' ' + DebitReturnAmount.PadLeft(10, '0') + ' ' +
                DSIXReturnCode + ' ' + CmdStatus + ' ' + TextResponse);
            // The four strings become lines two to five of the result file, after a timestamp
            // line. The status line is built as Status:[CmdStatus] Response:[TextResponse]
            // Code:[DSIXReturnCode].
            ResultFile.Append("Status:[" + CmdStatus + "] Response:[" + TextResponse + "] Code:[" + DSIXReturnCode + "]",
                "Batch Net Total: " + BatchNetTotal,
                "Batch Nbr: " + BatchNbr,
                "Batch Item Count: " + BatchItemCount);
            return 1;
        }
    }

    /// <summary>
    /// Appends timestamped lines to a fixed log file. The file is opened and closed on every call.
    /// </summary>
    class CmnLog
    {
        public CmnLog()
        {
        }
        public void Append(String s)
        {
            string OutFile = "c:\\POS\\CMN.log";

            // The existence check must come before AppendText, because AppendText creates the
            // file. Checking afterwards would always find the file and never write the header.
            bool TitleWritten = File.Exists(OutFile); // Flag for title
            using (StreamWriter w = File.AppendText(OutFile))
            {
                if (!TitleWritten)
                    w.WriteLine("Date     Time       Batch  Transact NetAmount  CPCnt    CPAmount   CRCnt    CRAmount   DPCnt    DPAmount   DRCnt    DRAmount   Code   Status");
                // Builds a year-month-day string with month and day padded to two digits. For
                // example, month 3 and day 7 give "03" and "07". The year is not padded.
                string date = DateTime.Now.Year.ToString() + DateTime.Now.Month.ToString().PadLeft(2, '0') + DateTime.Now.Day.ToString().PadLeft(2, '0');
                // Hours, minutes and seconds are each padded to two digits in 24-hour form, for
                // example 9:05:03 becomes "09:05:03".
                string time = DateTime.Now.Hour.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Minute.ToString().PadLeft(2, '0') + ":" + DateTime.Now.Second.ToString().PadLeft(2, '0');
                w.WriteLine(date + " " + time + " : " + s);
            }
        }
    }
    /// <summary>
    /// Writes a five-line result file that holds only the latest batch outcome.
    /// </summary>
    class MercuryResult
    {
        public MercuryResult()
        {
        }
        public void Append(string status, String netTotal, String batchNbr, String itemCount)
        {
            string OutFile = "c:\\POS\\MercuryResult.dat";
            // Deleting first and then calling AppendText means each call starts an empty file. Any
            // earlier result is replaced, not added to.
            bool ResultExists = File.Exists(OutFile);
            if (ResultExists)
            {
                File.Delete(OutFile);
            }

            using (StreamWriter w = File.AppendText(OutFile))
            {
                // The short date and time formats come from the current culture, unlike the fixed
                // format CmnLog uses. The layout of this first line can therefore differ between
                // machines.
                string date = DateTime.Now.ToShortDateString();
                string time = DateTime.Now.ToShortTimeString();
                // The line order is fixed: timestamp, status, net total, batch number, item count.
                w.WriteLine(date + " " + time);
                w.WriteLine(status);
                w.WriteLine(netTotal);
                w.WriteLine(batchNbr);
                w.WriteLine(itemCount);
            }
        }
    }
}
