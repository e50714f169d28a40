/*
 * Reads the logger's binary recording in three separate passes, one per button, and each pass
 * re-parses the same ASCII header into shared fields. The header holds a three-digit sample
 * interval in milliseconds, then up to 16 seven-byte entries, each giving a four-digit channel
 * address and a one-digit data type. Records begin at byte 256; each holds a little-endian 32-bit
 * timestamp, the channel values and a CRC-16 stored low byte first. Funct_CRC16 checks every
 * record, and on a mismatch the reader slides forward one byte to find the next record boundary.
 * button2 counts records and lists timestamp gaps with their file offsets, button3 fills
 * graphControl1's curves from the end of the data backwards, and button4 collects records into
 * alldata and passes them to new_csv_file in chunks.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.IO;


namespace UdiskWaveRead
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Path chosen in the open dialog; button1_Click sets it together with filename_txt, and
        /// the read handlers test the text box but open this path.
        /// </summary>
        string filename;
        /// <summary>
        /// Sample interval in milliseconds, parsed from the header's first three ASCII digits; for
        /// example "010," gives 10.
        /// </summary>
        int samplejiange;
        /// <summary>
        /// Four-digit channel addresses in record order; only the first addresscnt entries belong
        /// to the current file.
        /// </summary>
        int[] address;
        /// <summary>
        /// Type digit per channel: 1 and 3 take 2 bytes in a record and any other value takes 4;
        /// button3 decodes 1 and 2 as signed and 3 and 4 as unsigned, all little-endian.
        /// </summary>
        int[] datatype;
        /// <summary>
        /// Timestamps at the boundaries of each gap found by button2, paired index for index with
        /// addresstable.
        /// </summary>
        uint[] timetable;
        /// <summary>
        /// File offset of the record that each timetable entry belongs to.
        /// </summary>
        uint[] addresstable;
        /// <summary>
        /// Next free slot in both tables; button2_Click sets it to zero at the start of each scan.
        /// </summary>
        uint timetableindex;
        /// <summary>
        /// Number of table entries when button2 finishes its scan.
        /// </summary>
        uint alltimecnt;
        uint maxtimetableitems;
        /// <summary>
        /// Number of channels parsed from the header, from 0 to 16.
        /// </summary>
        int addresscnt;
        /// <summary>
        /// Record length without its CRC: 4 timestamp bytes plus 2 or 4 per channel, so each record
        /// on disk is bytesperitem + 2 bytes; types 1 and 2 give 4 + 2 + 4 = 10, a 12-byte record.
        /// </summary>
        int bytesperitem;
        /// <summary>
        /// Decoded records for button4: row 0 holds timestamps and row 1 + i holds channel i, and
        /// the columns count records within the current CSV chunk.
        /// </summary>
        int[,] alldata;
        public Form1()
        {
            InitializeComponent();
            // Sixteen slots match the header loop's limit of 16 channels.
            address = new int[16];
            datatype = new int[16];
            maxtimetableitems = 1048576;
            timetable = new uint[maxtimetableitems];
            addresstable = new uint[maxtimetableitems];
            for (int i = 0; i < 16; i++)
            {
                address[i] = 0;
                datatype[i] = 0;
            }
            timetableindex = 0;
            addresscnt = 0;
        }

        /// <summary>
        /// The dialog result is not checked, so cancelling leaves FileName empty and clears
        /// filename_txt, which the other handlers treat as no file chosen.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Filter = "dat文件(*.dat)|*.dat";
            dialog.ShowDialog();
            filename = dialog.FileName;
            filename_txt.Text = dialog.FileName;
        }

        /// <summary>
        /// Scans every record from offset 256 to the end marker, counting good and failed reads and
        /// noting each break in the timestamps, then writes a summary to richTextBox1.
        /// </summary>
        private void button2_Click(object sender, EventArgs e)
        {
            ushort crc;
            int cnt;
            int errorcnt;
            int timelostcnt;
            uint t0;
            uint t1;
            uint t2;
            uint t3;
            uint t4;
            uint tt;
            byte[] tmpdata = new byte[128];
            bool flag = false;

            //打开文件
            if (filename_txt.Text == "")
            {
                System.Windows.Forms.MessageBox.Show("请打开USB波形文件");
                return; 
            }

            
            cnt = 0;
            errorcnt = 0;
            timelostcnt = 0;
            timetableindex = 0;
            // Starts at 4 for the timestamp; the header loop then adds each channel's width.
            bytesperitem = 4;

            using System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            file.Seek(0, SeekOrigin.Begin);
            addresscnt = 0;

            // The header must open with three ASCII digits and a comma; if the fourth byte is not
            // a comma, the file is rejected.
            file.Read(tmpdata, 0, 4);
            if (tmpdata[3] != (byte)',')
            {
                System.Windows.Forms.MessageBox.Show("文件格式不正确");
                file.Close();
                return;
            }

            // Subtracting 0x30 turns each ASCII digit into its value: "050," gives 0*100 + 5*10 +
            // 0 = 50 ms.
            samplejiange = (tmpdata[0] - 0x30) * 100 + (tmpdata[1] - 0x30) * 10 + (tmpdata[2] - 0x30);
            file.Read(tmpdata, 0, 7);
            // Each entry reads as "AAAA,T,"; "1234,1," gives address 1234 and type 1, adding 2
            // bytes. The loop stops at the first entry not starting with a digit, or after 16
            // channels.
            while ((tmpdata[0] >= (byte)'0' && tmpdata[0] <= (byte)'9') && (addresscnt < 16))
            {
                if ((tmpdata[4] != (byte)',') || tmpdata[6] != (byte)',')
                {
                    System.Windows.Forms.MessageBox.Show("文件格式不正确");
                    file.Close();
                    return;
                }
                address[addresscnt] = (tmpdata[0] - 0x30) * 1000 + (tmpdata[1] - 0x30) * 100 + (tmpdata[2] - 0x30) * 10 + (tmpdata[3] - 0x30);
                datatype[addresscnt] = tmpdata[5] - 0x30;
                if (datatype[addresscnt] == 1 || datatype[addresscnt] == 3)
                    bytesperitem += 2;
                else
                    bytesperitem += 4;
                addresscnt++;
                file.Read(tmpdata, 0, 7);
            }

            // Records start at the fixed offset 256, however many channel entries the header held.
            file.Seek(256, SeekOrigin.Begin);

            // t1 holds the previous good timestamp; starting at 0 means the first record normally
            // opens a gap pair whose first entry, time 0, lands at index 0, which the listing
            // below skips.
            t1 = 0;
            while (true)
            {
                file.Read(tmpdata, 0, bytesperitem + 2);
                // A record made entirely of 0xFF bytes counts as unwritten space after the data,
                // and more than 100 consecutive CRC failures also ends the scan.
                flag = true;
                for(int i=0;i<(bytesperitem+2);i++)
                {
                    if (tmpdata[i] != 0xff)
                    {
                        flag = false;
                        break;
                    }
                }
                if (flag || errorcnt > 100)
                {
                    // Closes the last run with the previous good timestamp and the offset two
                    // record lengths back, which is where the last good record starts when the
                    // 0xFF record directly follows it.
                    timetable[timetableindex] = t1;
                    addresstable[timetableindex] = (uint)file.Position - (uint)(2 * (bytesperitem + 2));
                    timetableindex++;
                    break;
                }

                // The CRC covers the timestamp and channel bytes and sits right after them, low
                // byte first.
                crc = Funct_CRC16(tmpdata, bytesperitem);
                if (((crc & 0xff) == tmpdata[bytesperitem]) && ((crc >> 8 & 0xff) == tmpdata[bytesperitem + 1]))
                {
                    // Builds the little-endian timestamp from bytes 0 to 3; for example, 10 27 00
                    // 00 gives 0x2710 = 10000.
                    t4 = ((uint)tmpdata[3]) << 24;
                    t3 = ((uint)tmpdata[2] << 16) & 0x00ff0000;
                    t2 = ((uint)tmpdata[1] << 8) & 0x0000ff00;
                    t0 = tmpdata[0];
                    tt = t4 | t3 | t2 | t0;
                    //新增时间检查，如果时间不连续，那么就进行保存
                    if ((tt - t1) > samplejiange)
                    {
                        // The difference is unsigned, so a timestamp that runs backwards wraps to
                        // a huge value and also counts as a gap. Each gap adds two entries: the
                        // end of the old run, one record back, and the start of the new run at
                        // this record. With a 10 ms interval, 5000 followed by 5030 stores 5000
                        // and then 5030.
                        timetable[timetableindex] = t1;
                        addresstable[timetableindex] = (uint)file.Position - (uint)(2 * (bytesperitem + 2));
                        timetableindex++;
                        if (timetableindex >= maxtimetableitems)
                            break;
                        timetable[timetableindex] = tt;
                        addresstable[timetableindex] = (uint)file.Position - (uint)(bytesperitem + 2);
                        timetableindex++;
                        if (timetableindex >= maxtimetableitems)
                            break;
                    }
                    // Only records that pass the CRC advance t1 and cnt, and a good read resets
                    // the run of consecutive failures.
                    t1 = tt;
                    cnt++;
                    errorcnt = 0;

                }
                else
                {
                    // timelostcnt keeps the total number of failures, while errorcnt counts only
                    // the current unbroken run.
                    errorcnt++;
                    timelostcnt++;
                    // The read advanced bytesperitem + 2 bytes and this steps back bytesperitem +
                    // 1, a net move of one byte, so the next read tries a record starting one byte
                    // later until a CRC matches again.
                    file.Seek(-(bytesperitem + 1), SeekOrigin.Current);
                }
            }

            richTextBox1.Text = "曲线数量：" + addresscnt.ToString() + "\r\n采样间隔为" + samplejiange.ToString() + "ms\r\n地址分别是:\r\n";
            for (int i = 0; i < addresscnt; i++)
            {
                this.richTextBox1.Text += "   " + address[i].ToString() + "\r\n";
            }
            this.richTextBox1.Text += "总的数据记录为" + cnt.ToString() + "\r\n";
            this.richTextBox1.Text += "总的错误数据记录为" + timelostcnt.ToString() + "\r\n";

            this.richTextBox1.Text += "时间和地址列表为\r\n";
            alltimecnt = timetableindex;
            // Starts at 1 to skip entry 0 and prints only the first 499 entries, though the loop
            // runs through the whole table.
            for (int i = 1; i < timetableindex; i++)
            {
                if (i < 500)
                    this.richTextBox1.Text += i.ToString() + ":" + timetable[i].ToString() + "," + addresstable[i].ToString() + "\r\n";
            }

            file.Close();
        }
        /// <summary>
        /// Computes CRC-16 over the first DataLen bytes with start value 0xFFFF and the reflected
        /// polynomial 0xA001, one bit at a time, the Modbus form; callers compare the low byte with
        /// the first stored CRC byte.
        /// </summary>
        private ushort Funct_CRC16(byte[] bytes, int DataLen)
        {
            int i, j;
            ushort CRC16Lo;
            CRC16Lo = 0xFFFF;
            for (i = 0; i < DataLen; i++)
            {
                ushort tmp = bytes[i];
                CRC16Lo = (ushort)((tmp) ^ CRC16Lo);
                for (j = 0; j < 8; j++)
                {

                    ushort CRC16HI = (byte)(CRC16Lo & 0x01);
                    CRC16Lo >>= 1;
                    if (CRC16HI != 0)
                        CRC16Lo ^= 0xA001;
                }
            }
            return CRC16Lo;
        }

        /// <summary>
        /// Finds where the written data ends, backs up twenty minutes' worth of records from there,
        /// and loads them into graphControl1 as a timestamp curve plus one curve per channel.
        /// </summary>
        private void button3_Click(object sender, EventArgs e)
        {
            ushort crc;
            int errorcnt;
            uint t1;
            uint t2;
            uint t3;
            uint t4;
            byte[] tmpdata = new byte[128];
            bool flag = false;
            uint cnt;
            int ii;
            long fileendpos;
            long filereadkaishiposition;
            GraphControl.Curve tm1;


            //打开文件
            if (filename_txt.Text == "")
            {
                System.Windows.Forms.MessageBox.Show("请打开USB波形文件");
                return;
            }

            errorcnt = 0;

            cnt = 0;
            bytesperitem = 4;

            using System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            addresscnt = 0;
            file.Seek(0, SeekOrigin.Begin);
            file.Read(tmpdata, 0, 4);
            if (tmpdata[3] != (byte)',')
            {
                System.Windows.Forms.MessageBox.Show("文件格式不正确");
                file.Close();
                return;
            }
            samplejiange = (tmpdata[0] - 0x30) * 100 + (tmpdata[1] - 0x30) * 10 + (tmpdata[2] - 0x30);

            file.Read(tmpdata, 0, 7);
            while ((tmpdata[0] >= (byte)'0' && tmpdata[0] <= (byte)'9') && (addresscnt < 16))
            {
                if ((tmpdata[4] != (byte)',') || tmpdata[6] != (byte)',')
                {
                    System.Windows.Forms.MessageBox.Show("文件格式不正确");
                    file.Close();
                    return;
                }
                address[addresscnt] = (tmpdata[0] - 0x30) * 1000 + (tmpdata[1] - 0x30) * 100 + (tmpdata[2] - 0x30) * 10 + (tmpdata[3] - 0x30);
                datatype[addresscnt] = tmpdata[5] - 0x30;
                if (datatype[addresscnt] == 1 || datatype[addresscnt] == 3)
                    bytesperitem += 2;
                else
                    bytesperitem += 4;
                addresscnt++;
                file.Read(tmpdata, 0, 7);
            }

            file.Seek(256, SeekOrigin.Begin);
            //定位到倒数20分钟的地方
            flag = false;

            //clear buffer
            while (flag == false)
            {
                // Steps forward in 40-byte blocks from offset 256 until a whole block is 0xFF;
                // zeroing first means bytes a short read leaves unfilled are never taken as 0xFF.
                for (ii = 0; ii < 40; ii++)
                {
                    tmpdata[ii] = 0;
                }
                flag = true;
                file.Read(tmpdata, 0, 40);
                for (ii = 0; ii < 40; ii++)
                {
                    if (tmpdata[ii] != 0xff)
                    {
                        flag = false;
                        break;
                    }
                }
            }

            // Moves back to the third byte of that all-0xFF block; the loop below then walks back
            // one byte at a time until it reads a non-0xFF byte, leaving the position just after
            // the last written byte.
            file.Seek(-(40-2), SeekOrigin.Current);
            

            file.Read(tmpdata, 0, 1);
            while (tmpdata[0] == 0xFF)
            {
                file.Seek(-2, SeekOrigin.Current);
                file.Read(tmpdata, 0, 1);
            }

            //here, we get a valid data here.
            uint alldatalength = 1200000;//20分钟
            // 1,200,000 ms is twenty minutes, so a 10 ms interval gives 120,000 records; with
            // 12-byte records the start lies 1,440,000 bytes before the end. If that would reach
            // the header, reading starts at 256 and allpoints shrinks to the records that fit.
            long allpoints = alldatalength / (uint)samplejiange;
            // This end position bounds the read loop below.
            fileendpos = file.Position;
            if ((file.Position - allpoints * (bytesperitem + 2)) <= 256)
            {
                filereadkaishiposition = 256;
                allpoints = (file.Position - filereadkaishiposition) / (bytesperitem + 2);
            }
            else
            {
                filereadkaishiposition = file.Position - allpoints * (bytesperitem + 2);
            }
            file.Seek(filereadkaishiposition, SeekOrigin.Begin);


            //set graphcontrol params
            graphControl1.Ymax = 3000;
            // The vertical range is fixed at -3000 to 3000, and TotalSample gets the number of
            // points loaded.
            graphControl1.Ymin = -3000;
            graphControl1.Tsample = samplejiange;
            graphControl1.TotalSample = allpoints;
            graphControl1.curves.Clear();

            // Curve 0 holds the timestamps, or the intervals when checkBox1 is ticked; channel i
            // goes to curve 1 + i, one index above its slot in address and datatype.
            GraphControl.Curve instance = new GraphControl.Curve();
            instance.datascounter = (int)allpoints;
            instance.description_str = "采样间隔";
            instance.show = true;
            instance.datas = new float[allpoints];
            instance.fangda = 1.0f;
            instance.linecolor = Color.Red;
            instance.linewidth = 2;
            graphControl1.curves.Add(instance);

            for (int i = 0; i < addresscnt; i++)
            {
                tm1 = new GraphControl.Curve();
                tm1.datascounter = (int)allpoints;
                tm1.description_str = address[i].ToString();
                tm1.show = true;
                tm1.datas = new float[allpoints];
                tm1.fangda = 1.0f;
                tm1.linewidth = 2;
                // Colours follow channel order, and with at most 16 channels every index has a
                // case.
                switch(i)
                {
                    case 0:tm1.linecolor = Color.Red;break;
                    case 1:tm1.linecolor = Color.Blue;break;
                    case 2:tm1.linecolor = Color.BlueViolet;break;
                    case 3:tm1.linecolor = Color.Brown;break;
                    case 4:tm1.linecolor = Color.CadetBlue;break;
                    case 5:tm1.linecolor = Color.Chocolate;break;
                    case 6:tm1.linecolor = Color.DarkCyan;break;
                    case 7:tm1.linecolor = Color.DarkGreen;break;
                    case 8:tm1.linecolor = Color.DarkKhaki;break;
                    case 9:tm1.linecolor = Color.Orange;break;
                    case 10:tm1.linecolor = Color.Magenta;break;
                    case 11:tm1.linecolor = Color.Lime;break;
                    case 12:tm1.linecolor = Color.MediumVioletRed;break;
                    case 13:tm1.linecolor = Color.Green;break;
                    case 14: tm1.linecolor = Color.Purple; break;
                    case 15: tm1.linecolor = Color.RoyalBlue; break;
                    default:break;
                }
                graphControl1.curves.Add(tm1);
            }

            // cnt counts only records that pass the CRC; each curve holds allpoints values, so the
            // loop also stops once cnt reaches that number.
            while(file.Position<fileendpos)
            {
                file.Read(tmpdata, 0, bytesperitem + 2);

                crc = Funct_CRC16(tmpdata, bytesperitem);
                if (((crc & 0xff) == tmpdata[bytesperitem]) && ((crc >> 8 & 0xff) == tmpdata[bytesperitem + 1]))
                {
                    t4 = ((uint)tmpdata[3]) << 24;
                    t3 = ((uint)tmpdata[2] << 16) & 0x00ff0000;
                    t2 = ((uint)tmpdata[1] << 8) & 0x0000ff00;
                    t1 = tmpdata[0];
                    t1 = t4 | t3 | t2 | t1;
                    graphControl1.curves[0].datas[cnt] = t1;
                    int index = 4;
                    for (int i = 0; i < addresscnt; i++)
                    {
                        if (datatype[i] == 1)
                        {
                            // Type 1 is signed 16-bit: the bytes 18 FC give -1000.
                            short tmp16 = tmpdata[index + 1];
                            tmp16 <<= 8;
                            tmp16 |= tmpdata[index];
                            index += 2;
                            graphControl1.curves[1 + i].datas[cnt] = tmp16;
                        }
                        else if (datatype[i] == 3)
                        {
                            // Type 3 is unsigned 16-bit and reuses t4, since the timestamp is
                            // already stored: 18 FC gives 64536.
                            t4 = tmpdata[index + 1];
                            t4 <<= 8;
                            t4 |= tmpdata[index];
                            index += 2;
                            graphControl1.curves[1 + i].datas[cnt] = t4;
                        }
                        else if (datatype[i] == 2)
                        {
                            // Type 2 is cast to int, so 18 FC FF FF gives -1000.
                            uint tmp32 = tmpdata[index + 3];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 2];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 1];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index];
                            index += 4;
                            graphControl1.curves[1 + i].datas[cnt] = (int)tmp32;
                        }
                        else if (datatype[i] == 4)
                        {
                            // Type 4 keeps the same bits unsigned, so 18 FC FF FF gives 4294966296
                            // before float rounding.
                            uint tmp32 = tmpdata[index + 3];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 2];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 1];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index];
                            index += 4;
                            graphControl1.curves[1 + i].datas[cnt] = tmp32;
                        }
                    }
                    cnt++;
                    if (cnt >= allpoints)
                        break;
                    errorcnt = 0;
                }
                else
                {
                    errorcnt++;
                    // The same one-byte slide as in button2_Click.
                    file.Seek(-(bytesperitem + 1), SeekOrigin.Current);
                }
            }
            file.Close();

            if (checkBox1.Checked == true)
            {
                // Each point becomes the next timestamp minus its own, so 1000, 1010, 1030 become
                // 10, 20, 1030; the last point keeps its raw timestamp.
                for (uint i = 0; i + 1 < cnt; i++)
                {
                    graphControl1.curves[0].datas[i] = graphControl1.curves[0].datas[i + 1] - graphControl1.curves[0].datas[i];
                }
            }
            graphControl1.Refresh();
        }

        /// <summary>
        /// Writes one CSV: a header block with the interval and point count, a row of column names,
        /// five rows of per-column values, then totalsamplepoint data rows taken from alldata. It
        /// reads addresscnt and address, so these must still describe the file that filled alldata.
        /// </summary>
        void new_csv_file(string filename, uint totalsamplepoint)
        {

            System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
            // Encoding.UTF8 puts a byte-order mark at the start; the header block ends lines with
            // a bare '\n', while WriteLine rows end with Environment.NewLine.
            System.IO.StreamWriter sr = new StreamWriter(file, Encoding.UTF8);
            string content = "Waveform Data Version,1.0\nYmax,3000" + '\n' + "Ymin,-3000" + '\n'
                + "Tsample(ms)," + this.samplejiange.ToString() + '\n'
                + "TotalSampleOfOneScreen," + totalsamplepoint.ToString() + '\n' + "Startdataindex,0" + '\n';
            sr.Write(content);
            // The first column is the timestamp, followed by one column per channel address in
            // header order.
            content = "采样时间,";
            for (int i = 0; i < addresscnt; i++)
            {
                content += address[i].ToString();
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            // Five rows follow with one value per column: the ARGB value of Color.Red, then 2,
            // True, 1 and the point count.
            content = Color.Red.ToArgb().ToString() + ",";
            for (int i = 0; i < addresscnt; i++)
            {
                content += Color.Red.ToArgb().ToString();
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            content = "2,";
            for (int i = 0; i < addresscnt; i++)
            {
                content += "2";
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            content = true.ToString() + ",";
            for (int i = 0; i < addresscnt; i++)
            {
                content += true.ToString();
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            content = "1,";
            for (int i = 0; i < addresscnt; i++)
            {
                content += "1";
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            content = totalsamplepoint.ToString() + ",";
            for (int i = 0; i < addresscnt; i++)
            {
                content += totalsamplepoint.ToString();
                if (i < (addresscnt - 1))
                    content += ",";
            }
            sr.WriteLine(content);

            // Each row is one record: its timestamp, then the channel values in header order.
            for (uint im = 0; im < totalsamplepoint; im++)
            {
                content = alldata[0, im].ToString() + ',';
                for (int i = 0; i < addresscnt; i++)
                {
                    content += alldata[i + 1, im].ToString();
                    if (i < (addresscnt - 1))
                        content += ",";
                }
                sr.WriteLine(content);
            }
            sr.Close();
           

        }
        /// <summary>
        /// Decodes every good record into alldata and writes a CSV whenever 1,048,576 records
        /// collect, plus a final one for the rest when the end marker is reached.
        /// </summary>
        private void button4_Click(object sender, EventArgs e)
        {
            ushort crc;
            int errorcnt;
            uint t1;
            uint t2;
            uint t3;
            uint t4;
            byte[] tmpdata = new byte[128];
            bool flag = false;
            uint xiabiao;
            uint maxitems;


            //打开文件
            if (filename_txt.Text == "")
            {
                System.Windows.Forms.MessageBox.Show("请打开USB波形文件");
                return;
            }
            errorcnt = 0;

            bytesperitem = 4;
            xiabiao = 0;
            maxitems = 1048576;

            using System.IO.FileStream file = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            addresscnt = 0;
            file.Seek(0, SeekOrigin.Begin);


            file.Read(tmpdata, 0, 4);
            if (tmpdata[3] != (byte)',')
            {
                System.Windows.Forms.MessageBox.Show("文件格式不正确");
                file.Close();
                return;
            }
            samplejiange = (tmpdata[0] - 0x30) * 100 + (tmpdata[1] - 0x30) * 10 + (tmpdata[2] - 0x30);
            file.Read(tmpdata, 0, 7);
            while ((tmpdata[0] >= (byte)'0' && tmpdata[0] <= (byte)'9') && (addresscnt < 16))
            {
                if ((tmpdata[4] != (byte)',') || tmpdata[6] != (byte)',')
                {
                    System.Windows.Forms.MessageBox.Show("文件格式不正确");
                    file.Close();
                    return;
                }
                address[addresscnt] = (tmpdata[0] - 0x30) * 1000 + (tmpdata[1] - 0x30) * 100 + (tmpdata[2] - 0x30) * 10 + (tmpdata[3] - 0x30);
                datatype[addresscnt] = tmpdata[5] - 0x30;
                if (datatype[addresscnt] == 1 || datatype[addresscnt] == 3)
                    bytesperitem += 2;
                else
                    bytesperitem += 4;
                addresscnt++;
                file.Read(tmpdata, 0, 7);
            }

            // One row for timestamps plus one per channel, 1,048,576 columns each; with 16
            // channels that is 17 × 1,048,576 ints, about 71 million bytes.
            alldata = new int[addresscnt+1,maxitems];

            file.Seek(256, SeekOrigin.Begin);

            while (true)
            {
                file.Read(tmpdata, 0, bytesperitem + 2);
                flag = true;
                for (int i = 0; i < (bytesperitem + 2); i++)
                {
                    if (tmpdata[i] != 0xff)
                    {
                        flag = false;
                        break;
                    }
                }

                // Ends on an all-0xFF record or after more than 200 consecutive CRC failures,
                // writing whatever has collected since the last chunk, if anything.
                if (flag || errorcnt > 200)
                {
                    // The name is the path in lower case with each ".dat" removed, then the
                    // chunk's first and last timestamps: D:\Log\Run1.DAT holding 5000 to 95000
                    // becomes d:\log\run1_5000_95000.csv.
                    if (xiabiao > 0)
                        new_csv_file(filename_txt.Text.ToLower().Replace(".dat", "") + "_" + alldata[0, 0].ToString() + "_" + alldata[0, xiabiao - 1].ToString() + ".csv"
                            , xiabiao);
                    System.Windows.Forms.MessageBox.Show("分割完成");
                    break;
                }

                crc = Funct_CRC16(tmpdata, bytesperitem);
                if (((crc & 0xff) == tmpdata[bytesperitem]) && ((crc >> 8 & 0xff) == tmpdata[bytesperitem + 1]))
                {
                    t4 = ((uint)tmpdata[3]) << 24;
                    t3 = ((uint)tmpdata[2] << 16) & 0x00ff0000;
                    t2 = ((uint)tmpdata[1] << 8) & 0x0000ff00;
                    t1 = tmpdata[0];
                    t1 = t4 | t3 | t2 | t1;
                    alldata[0, xiabiao] = (int)t1;
                    int index = 4;
                    for (int i = 0; i < addresscnt; i++)
                    {
                        if (datatype[i] == 1)
                        {
                            short tmp16 = tmpdata[index + 1];
                            tmp16 <<= 8;
                            tmp16 |= tmpdata[index];
                            index += 2;
                            alldata[1 + i, xiabiao] = tmp16;
                        }
                        else if (datatype[i] == 3)
                        {
                            // crc is reused here; its CRC value is no longer needed after the
                            // comparison above.
                            crc = tmpdata[index + 1];
                            crc <<= 8;
                            crc |= tmpdata[index];
                            index += 2;
                            alldata[1 + i, xiabiao] = crc;
                        }
                        else if (datatype[i] == 2)
                        {
                            // Built directly in an int, so bit 7 of the top byte sets the sign.
                            int tmpi32 = tmpdata[index + 3];
                            tmpi32 <<= 8;
                            tmpi32 |= tmpdata[index + 2];
                            tmpi32 <<= 8;
                            tmpi32 |= tmpdata[index + 1];
                            tmpi32 <<= 8;
                            tmpi32 |= tmpdata[index];
                            index += 4;
                            alldata[1 + i, xiabiao] = tmpi32;
                        }
                        else if (datatype[i] == 4)
                        {
                            uint tmp32 = tmpdata[index + 3];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 2];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index + 1];
                            tmp32 <<= 8;
                            tmp32 |= tmpdata[index];
                            index += 4;
                            alldata[1 + i, xiabiao] = (int)tmp32;
                        }
                    }
                    xiabiao++;
                    // A full alldata goes to its own CSV and is refilled from column 0; later
                    // columns keep old values, but new_csv_file writes only the first xiabiao.
                    if (xiabiao >= maxitems)
                    {
                        new_csv_file(filename_txt.Text.ToLower().Replace(".dat", "") + "_" + alldata[0, 0].ToString() + "_" + alldata[0,xiabiao-1].ToString() + ".csv"
                            , xiabiao);
                        xiabiao = 0;
                    }
                    // A good record resets the count of consecutive failures.
                    errorcnt = 0;
                }
                else
                {
                    errorcnt++;
                    // The same one-byte slide as in button2_Click.
                    file.Seek(-(bytesperitem + 1), SeekOrigin.Current);
                }
            }
            file.Close();
        }

        private void button6_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < graphControl1.curves.Count; i++)
                graphControl1.curves[i].show = true;
            graphControl1.Refresh();
        }

        private void button5_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < graphControl1.curves.Count; i++)
                graphControl1.curves[i].show = false;
            graphControl1.Refresh();
        }


        private void button7_Click(object sender, EventArgs e)
        {
            graphControl1.zoomInX();
        }

        private void button8_Click(object sender, EventArgs e)
        {
            graphControl1.zoomOutX();
        }
    }
}
