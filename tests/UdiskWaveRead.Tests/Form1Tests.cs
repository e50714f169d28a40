/*
 * Tests the Form1 window end to end: each test writes .dat files into its own temp directory,
 * opens a form on one of them, clicks its buttons and checks the report text, the graph's curves
 * or the CSV written. A file is a 256-byte header of comma-separated fields, first the sample
 * interval in ms and then address and type pairs, followed by records that each carry a timestamp,
 * one value per channel and a CRC. WhileModal lets a button that blocks on a message box or dialog
 * finish, and the Paint hook set up in Open records how many curves each redraw showed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using UdiskWaveRead;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace UdiskWaveRead.Tests
{
    /// <summary>
    /// Drives the real Form1 through its buttons. A MessageBox or the open dialog is answered by a
    /// WinForms timer that runs inside the dialog's own modal loop.
    /// </summary>
    public class Form1Tests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test gets its own directory and names such
        /// as wave.dat can repeat across tests.
        /// </summary>
        readonly string dir = Path.Combine(Path.GetTempPath(), "udiskwaveread_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Tests clear this before an action and read its last entry to see what that action's
        /// redraw drew.
        /// </summary>
        readonly List<int> shownAtPaint = new List<int>();

        public Form1Tests()
        {
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            // The recursive delete also removes any .csv files written during the test.
            Directory.Delete(dir, true);
        }

        // A record: little-endian timestamp, then each value in its own width (short and ushort
        // take 2 bytes, int and uint 4).
        static byte[] Record(uint timestamp, params object[] values)
        {
            // The timestamp takes the first 4 bytes, so Record(1000, (short)1, (ushort)2) is 8
            // bytes long.
            var bytes = new List<byte>(BitConverter.GetBytes(timestamp));
            // A value that is not short, ushort or int is unboxed as uint, so a long would throw
            // InvalidCastException.
            foreach (object v in values)
                bytes.AddRange(v is short s ? BitConverter.GetBytes(s) : v is ushort us ? BitConverter.GetBytes(us)
                    : v is int i ? BitConverter.GetBytes(i) : BitConverter.GetBytes((uint)v));
            return bytes.ToArray();
        }

        static byte[] WithCrc(byte[] record)
        {
            // CRC-16 in the Modbus form: start at 0xFFFF, then for each bit shift right and XOR
            // 0xA001 whenever the dropped bit was 1.
            ushort crc = 0xFFFF;
            foreach (byte b in record)
            {
                crc ^= b;
                for (int j = 0; j < 8; j++)
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
            }
            // Appended low byte first, so a one-short-channel record grows to 4 + 2 + 2 = 8 bytes.
            return record.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        // Header padded with spaces to byte 256, the records with their CRC, then unwritten 0xFF.
        string WriteDat(string name, string header, params byte[][] records)
        {
            // PadRight never shortens, so a header over 256 characters would shift every record.
            var bytes = new List<byte>(System.Text.Encoding.ASCII.GetBytes(header.PadRight(256)));
            foreach (byte[] r in records)
                bytes.AddRange(WithCrc(r));
            bytes.AddRange(Enumerable.Repeat((byte)0xFF, 256));
            string path = Path.Combine(dir, name);
            File.WriteAllBytes(path, bytes.ToArray());
            return path;
        }

        Form1 Open(string path)
        {
            var form = new Form1();
            form.Show();
            // Sets the private filename field and the text box directly, the same two places the
            // browse test expects button1 to fill, so no dialog is needed.
            typeof(Form1).GetField("filename", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, path);
            form.Controls["filename_txt"].Text = path;
            // Counts curves with show set at the moment of each paint, not after the action
            // returns.
            Graph(form).Paint += (s, e) => shownAtPaint.Add(Graph(form).curves.Count(c => c.show));
            return form;
        }

        static GraphControl.GraphControl Graph(Form1 form)
        {
            return (GraphControl.GraphControl)form.Controls["graphControl1"];
        }

        // Runs the action while a timer closes the first modal form of the given type, after
        // letting answer act on it; returns that form or null when none was shown.
        static Form WhileModal(string formType, Action action, Action<Form> answer = null)
        {
            Form found = null;
            // A WinForms timer ticks on this thread, so it only runs while a message loop pumps,
            // here the modal loop of the box or dialog the action opens.
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                found = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == formType);
                if (found == null)
                    return;
                // Stopping first keeps a later tick from acting on a second form while answer
                // runs.
                timer.Stop();
                if (answer != null)
                    answer(found);
                else
                    found.Close();
            };
            timer.Start();
            // If the action opens no matching form it simply returns and found stays null.
            action();
            // Disposing keeps the timer from ticking during a later test.
            timer.Dispose();
            return found;
        }

        // Clicks the button and returns the text of the MessageBox it showed, or null.
        static string Click(Form1 form, string button)
        {
            // PerformClick runs the handler synchronously, so a MessageBox it shows blocks here
            // until the tick closes it.
            Form box = WhileModal("MessageBoxForm", ((Button)form.Controls[button]).PerformClick);
            return box == null ? null : (string)box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box);
        }

        [Fact]
        public void StartOpensTheWindow()
        {
            string[] seen = null;
            // Invoking the entry point blocks in Application.Run; closing the main window from the
            // tick ends the run and lets Invoke return.
            WhileModal("Form1", () => typeof(Form1).Assembly.EntryPoint.Invoke(null, null), window =>
            {
                seen = new[] { window.Text, window.Controls["graphControl1"].GetType().FullName, window.Controls["button3"].Text };
                window.Close();
            });
            Assert.Equal(new[] { "USB波形文件处理工具", "GraphControl.GraphControl", "显示最近20分钟的波形" }, seen);
        }

        [Fact]
        public void BrowseTakesThePathTypedInTheDialog()
        {
            string path = WriteDat("wave.dat", "010,");
            using (var form = new Form1())
            {
                form.Show();
                string filter = null;
                WhileModal("DialogForm", ((Button)form.Controls["button1"]).PerformClick, dialog =>
                {
                    // Keeps only controls whose type is exactly ComboBox; the first is read as the
                    // filter and the second receives the path.
                    var boxes = dialog.Controls.OfType<ComboBox>().Where(c => c.GetType() == typeof(ComboBox)).ToList();
                    filter = boxes[0].Text;
                    boxes[1].Text = path;
                    dialog.Controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
                });
                Assert.Equal("dat文件(*.dat)", filter);
                Assert.Equal(path, form.Controls["filename_txt"].Text);
                Assert.Equal(path, typeof(Form1).GetField("filename", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form));
            }
        }

        [Fact]
        public void LoadListsCountsAndOnlyTheCurrentFilesGaps()
        {
            // Each record is 4 + 2 + 2 + 2 CRC = 10 bytes, so after the 256-byte header they start
            // at 256, 266 and 276, the offsets paired with the timestamps in the expected list.
            string first = WriteDat("first.dat", "010,0001,1,0002,3,",
                Record(1000, (short)1, (ushort)2), Record(1010, (short)1, (ushort)2), Record(1500, (short)1, (ushort)2));
            // One int channel gives 4 + 4 + 2 = 10 bytes per record, the same offsets as the first
            // file.
            string second = WriteDat("second.dat", "020,0007,2,",
                Record(2000, 5), Record(2020, 5), Record(2040, 5));
            using (Form1 form = Open(first))
            {
                Assert.Null(Click(form, "button2"));
                // The expected list repeats the last record as a final entry.
                Assert.Equal("曲线数量：2\n采样间隔为10ms\n地址分别是:\n   1\n   2\n总的数据记录为3\n总的错误数据记录为0\n时间和地址列表为\n"
                    + "1:1000,256\n2:1010,266\n3:1500,276\n4:1500,276\n", form.Controls["richTextBox1"].Text.Replace("\r\n", "\n"));

                typeof(Form1).GetField("filename", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(form, second);
                Click(form, "button2");
                // EndsWith with the heading right before the second file's entries checks the list
                // was rebuilt rather than extended.
                Assert.EndsWith("总的数据记录为3\n总的错误数据记录为0\n时间和地址列表为\n1:2000,256\n2:2040,276\n", form.Controls["richTextBox1"].Text.Replace("\r\n", "\n"));
            }
        }

        // Loads a two-channel file of three records into the graph with button3.
        Form1 Drawn()
        {
            // Two channels, a short and a ushort, at a 10 ms interval.
            Form1 form = Open(WriteDat("wave.dat", "010,0001,1,0002,3,",
                Record(1000, (short)-5, (ushort)7), Record(1010, (short)-6, (ushort)8), Record(1030, (short)-7, (ushort)9)));
            Click(form, "button3");
            return form;
        }

        [Fact]
        public void ShowDrawsTimestampsAndOneCurvePerChannel()
        {
            using (Form1 form = Drawn())
            {
                var curves = Graph(form).curves;
                // The first curve carries the timestamps; the channels follow in header order.
                Assert.Equal(new[] { "采样间隔", "1", "2" }, curves.Select(c => c.description_str));
                Assert.Equal(new float[] { 1000, 1010, 1030 }, curves[0].datas);
                Assert.Equal(new float[] { -5, -6, -7 }, curves[1].datas);
                Assert.Equal(new float[] { 7, 8, 9 }, curves[2].datas);
                // TotalSample is expected to equal the record count, so the points span the width.
                Assert.Equal(3, Graph(form).TotalSample);
                Assert.Equal(3, shownAtPaint.Last());
            }
        }

        [Fact]
        public void SplitWritesOneCsvNamedByItsFirstAndLastTimestamp()
        {
            using (Form1 form = Open(WriteDat("Run1.DAT", "010,0012,1,", Record(5000, (short)3), Record(5010, (short)-4))))
            {
                Assert.Equal("分割完成", Click(form, "button4"));
                // The name is expected lowercased, with the extension replaced by the first and
                // last timestamps.
                Assert.Equal(new[] { "run1_5000_5010.csv" }, Directory.GetFiles(dir, "*.csv").Select(Path.GetFileName));
                Assert.Equal(new[] { "Waveform Data Version,1.0", "Ymax,3000", "Ymin,-3000", "Tsample(ms),10", "TotalSampleOfOneScreen,2",
                    "Startdataindex,0", "采样时间,12", "-65536,-65536", "2,2", "True,True", "1,1", "2,2", "5000,3", "5010,-4" },
                    File.ReadAllLines(Path.Combine(dir, "run1_5000_5010.csv")));
            }
        }

        [Fact]
        public void HideAllRedrawsWithoutCurves()
        {
            using (Form1 form = Drawn())
            {
                // Cleared so Last reads the redraw from button5 rather than one from loading.
                shownAtPaint.Clear();
                Click(form, "button5");
                Assert.Equal(0, shownAtPaint.Last());
            }
        }

        [Fact]
        public void ShowAllRedrawsEveryCurve()
        {
            using (Form1 form = Drawn())
            {
                Click(form, "button5");
                shownAtPaint.Clear();
                Click(form, "button6");
                Assert.Equal(3, shownAtPaint.Last());
            }
        }

        [Fact]
        public void ZoomInHalvesTheSamplesAcross()
        {
            using (Form1 form = Drawn())
            {
                // Set high because halving the loaded value 3 gives 1.5, which zoomInX raises to
                // its floor of 2.
                Graph(form).TotalSample = 2000;
                shownAtPaint.Clear();
                Click(form, "button7");
                Assert.Equal(1000, Graph(form).TotalSample);
                Assert.NotEmpty(shownAtPaint);
            }
        }

        [Fact]
        public void ZoomOutDoublesTheSamplesAcross()
        {
            using (Form1 form = Drawn())
            {
                shownAtPaint.Clear();
                Click(form, "button8");
                // Loading set 3; zoomOutX doubles it to 6.
                Assert.Equal(6, Graph(form).TotalSample);
                Assert.NotEmpty(shownAtPaint);
            }
        }

        [Fact]
        public void BadCrcRecordIsCountedFailedAndSkipped()
        {
            string path = WriteDat("wave.dat", "010,0001,1,", Record(1000, (short)1), Record(1010, (short)2), Record(1020, (short)3));
            byte[] bytes = File.ReadAllBytes(path);
            // Records here are 8 bytes, so 256 + 8 starts the second record and +4 is its value;
            // one flipped bit breaks that record's CRC.
            bytes[256 + 8 + 4] ^= 1;
            File.WriteAllBytes(path, bytes);
            using (Form1 form = Open(path))
            {
                Click(form, "button2");
                // Line endings are made uniform before matching; the report is expected to give 2
                // for the records and 8 for the failed ones.
                Assert.Contains("总的数据记录为2\r\n总的错误数据记录为8\r\n", form.Controls["richTextBox1"].Text.Replace("\n", "\r\n").Replace("\r\r", "\r"));
            }
        }

        [Fact]
        public void TypesDecodeAsSignedOrUnsignedSixteenOrThirtyTwoBits()
        {
            // Header types 1, 3, 2 and 4 are read as short, ushort, int and uint, matching the
            // four values Record writes in that order.
            using (Form1 form = Open(WriteDat("types.dat", "100,0001,1,0002,3,0003,2,0004,4,",
                Record(5000, (short)-1000, (ushort)64536, -1000, 4294966296u), Record(5100, (short)0, (ushort)0, 0, 0u))))
            {
                Click(form, "button3");
                // Skip(1) leaves out the timestamp curve; 4294966296 is uint.MaxValue - 999, the
                // unsigned reading of -1000 in 32 bits.
                Assert.Equal(new[] { -1000f, 64536f, -1000f, 4294966296f }, Graph(form).curves.Skip(1).Select(c => c.datas[0]));
                Click(form, "button4");
                // The CSV row is expected to hold the uint channel as its signed value, -1000.
                Assert.Contains("5000,-1000,64536,-1000,-1000", File.ReadAllLines(Path.Combine(dir, "types_5000_5100.csv")));
            }
        }

        [Fact]
        public void IntervalBoxTurnsTimestampsIntoIntervals()
        {
            using (Form1 form = Open(WriteDat("wave.dat", "010,0001,1,", Record(1000, (short)1), Record(1010, (short)1), Record(1030, (short)1))))
            {
                ((CheckBox)form.Controls["checkBox1"]).Checked = true;
                // With checkBox1 set before loading, each timestamp becomes the gap to the next,
                // 1010 - 1000 = 10 and 1030 - 1010 = 20, and the last keeps 1030.
                Click(form, "button3");
                Assert.Equal(new float[] { 10, 20, 1030 }, Graph(form).curves[0].datas);
            }
        }

        [Theory]
        [InlineData("button2")]
        [InlineData("button3")]
        [InlineData("button4")]
        public void ReadersRefuseNoFileAndBadHeaders(string button)
        {
            using (Form1 form = Open(""))
            {
                // With both the field and the text box empty, every reader is expected to show the
                // same message.
                form.Controls["filename_txt"].Text = "";
                Assert.Equal("请打开USB波形文件", Click(form, button));
            }
            // A four-digit interval field is expected to be rejected as a format error.
            using (Form1 form = Open(WriteDat("interval.dat", "0010,0001,1,", Record(1000, (short)1))))
                Assert.Equal("文件格式不正确", Click(form, button));
            // A semicolon in place of the comma between address and type is rejected the same way.
            using (Form1 form = Open(WriteDat("entry.dat", "010,0001;1,", Record(1000, (short)1))))
                Assert.Equal("文件格式不正确", Click(form, button));
        }
    }
}
