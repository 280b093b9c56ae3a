/*
 * Runs the built MurcuryXMLSetStat.exe under mono, using a fresh temporary folder as its working
 * directory, then checks the files it leaves there. Names such as c:\pos\BatchClose.xml are
 * combined with that folder. Where backslash is an ordinary name character, each name becomes one
 * file inside the folder. The reply is written under lower-case "pos", while the log and result
 * are read under "POS".
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Runs the built program as its users do, with mono in a fresh folder that holds the files of
    /// the program's literal names.
    /// </summary>
    public class MurcuryXMLSetStatTests
    {
        /// <summary>
        /// Both tests expect this line at index 0 of CMN.log.
        /// </summary>
        const string Header = "Date     Time       Batch  Transact NetAmount  CPCnt    CPAmount   CRCnt    CRAmount   DPCnt    DPAmount   DRCnt    DRAmount   Code   Status";

        /// <summary>
        /// Waiting for exit means every file the program writes is complete before the test reads
        /// it.
        /// </summary>
        static int Run(string folder)
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(MurcuryXMLSetStatTests).Assembly.Location), "MurcuryXMLSetStat.exe");
            using (Process process = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { WorkingDirectory = folder, UseShellExecute = false }))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        static string NewFolder()
        {
            // A GUID-named folder keeps each test from seeing another run's files.
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            return folder;
        }

        [Fact]
        public void RecordsBatchCloseReply()
        {
            string folder = NewFolder();
            File.WriteAllText(Path.Combine(folder, "c:\\pos\\BatchClose.xml"),
                "<RStream><CmdResponse><ResponseOrigin>Processor</ResponseOrigin><DSIXReturnCode>000000</DSIXReturnCode>" +
                "<CmdStatus>Success</CmdStatus><TextResponse>Closed</TextResponse><UserTraceData>t</UserTraceData></CmdResponse>" +
                "<BatchClose><MerchantID>M</MerchantID><BatchNo>12</BatchNo><BatchItemCount>34</BatchItemCount><NetBatchTotal>567.89</NetBatchTotal>" +
                "<CreditPurchaseCount>1</CreditPurchaseCount><CreditPurchaseAmount>1.11</CreditPurchaseAmount>" +
                "<CreditReturnCount>2</CreditReturnCount><CreditReturnAmount>2.22</CreditReturnAmount>" +
                "<DebitPurchaseCount>3</DebitPurchaseCount><DebitPurchaseAmount>3.33</DebitPurchaseAmount>" +
                "<DebitReturnCount>4</DebitReturnCount><DebitReturnAmount>4.44</DebitReturnAmount></BatchClose></RStream>");
            // Numbers are zero-padded to fixed widths: BatchNo 12 becomes 000012 (six digits),
            // count 34 becomes 00000034 (eight), and 567.89 becomes 0000567.89 (ten characters).
            // Only the tail is matched, since the line starts with a date and time.
            string entry = " : 000012 00000034 0000567.89 00000001 0000001.11 00000002 0000002.22 00000003 0000003.33 00000004 0000004.44 000000 Success Closed";
            string[] result = { "Status:[Success] Response:[Closed] Code:[000000]", "Batch Net Total: 567.89", "Batch Nbr: 12", "Batch Item Count: 34" };

            // A second run over the same folder shows that the log is appended to with the header
            // kept once. The result file still holds five lines each time.
            for (int run = 1; run <= 2; run++)
            {
                Assert.Equal(1, Run(folder));
                string[] log = File.ReadAllLines(Path.Combine(folder, "c:\\POS\\CMN.log"));
                Assert.Equal(run + 1, log.Length);
                Assert.Equal(Header, log[0]);
                Assert.EndsWith(entry, log[run]);
                string[] lines = File.ReadAllLines(Path.Combine(folder, "c:\\POS\\MercuryResult.dat"));
                Assert.Equal(5, lines.Length);
                Assert.Equal(result, new ArraySegment<string>(lines, 1, 4));
            }
        }

        [Fact]
        public void MissingReplyIsLoggedWithNoResult()
        {
            string folder = NewFolder();
            // With no reply file, the program exits 0, logs the missing name and creates no result
            // file.
            Assert.Equal(0, Run(folder));
            string[] log = File.ReadAllLines(Path.Combine(folder, "c:\\POS\\CMN.log"));
            Assert.Equal(Header, log[0]);
            Assert.EndsWith(" : File Missing c:\\pos\\BatchClose.xml", log[1]);
            Assert.False(File.Exists(Path.Combine(folder, "c:\\POS\\MercuryResult.dat")));
        }
    }
}
