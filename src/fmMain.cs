/*
 * Main form of a serial-port flash tool. It loads a .bin image, pads it to 1 KB blocks and splits
 * it into pages. A worker thread then runs a request/acknowledge protocol over serialPort to
 * erase, program, verify and reboot the target, or reads its flash back into a dump file. The
 * packet builders frame a request as a command byte, a reserved byte, a 16-bit word count, a
 * little-endian address, an optional payload and a one-byte sum; the Send Command methods write
 * one request and poll BytesToRead until a reply of fixed length arrives or a timeout passes. The
 * UI thread starts the worker, then pumps messages until the worker sets Define.bStop, which F12
 * can also set to cancel. Dict_DownloadData holds the pages to write, Dict_ReadBackFlashData holds
 * the pages read back, and the last loaded path is kept in Path.dat under the startup folder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;      //判斷作業系統

using System.IO;          //Directory - Create , *.dat
using System.IO.Ports;    //Serial Port . 11/12

using System.Threading;   //Thread  . 11/12

namespace PrileDex
{
    public partial class fmMain : Form
    {
        /// <summary>
        /// Gives static access to the running form once fmMain_Load has assigned it; it stays null
        /// until the form has loaded.
        /// </summary>
        public static fmMain MainForm = null;

        /// <summary>
        /// AppDirectory is the folder of the entry assembly. btn_GetFlash_Click writes the dump
        /// file there, while the padded temp image and Path.dat use Application.StartupPath
        /// instead. The two folders can differ.
        /// </summary>
        private static string AppLocation = System.Reflection.Assembly.GetEntryAssembly().Location;
        private string AppDirectory = Path.GetDirectoryName(AppLocation);

        /// <summary>
        /// Shown modally at start-up and from COM &gt; Setting. After it closes, serialPort.IsOpen
        /// decides whether the download group box is enabled.
        /// </summary>
        private fmComport comport = new fmComport();
        private fmWait dlgWait = new fmWait();
		
		/// <summary>
		/// Worker for one program or dump run. Each click handler creates it anew, starts it, and
		/// waits for it by polling Define.bStop rather than by a blocking Join.
		/// </summary>
		private Thread Thread_Func;
        /// <summary>
        /// Wall-clock bounds of a run. They are taken on the UI thread just before the worker
        /// starts and after it has finished, and their difference is logged as Total Time.
        /// </summary>
        private DateTime Program_Start;
        private DateTime Program_Stop;
        /// <summary>
        /// sSaveResizebinPath is the startup folder. The padded temporary image and the "GalveVia
        /// Temp" folder that remembers the last loaded path both live under it.
        /// </summary>
        private String logFileName, sSaveResizebinPath = Application.StartupPath;
        /// <summary>
        /// sFloder_Path is the temp folder that holds Path.dat. It is rebuilt from
        /// sSaveResizebinPath each time it is used, so changing the startup folder changes where
        /// the last path is remembered.
        /// </summary>
        private String sHexValue = String.Empty, sHexSectorValue = String.Empty, sFloder_Path = String.Empty;
		
        /// <summary>
        /// Count of calibration words added into the sum in Calculate_NVRAM_Checksum. That method
        /// takes a parameter of the same name, which hides this constant inside its body.
        /// </summary>
        private const Int32 iCalData_Count = 21;
        /// <summary>
        /// Milliseconds slept after each single byte by the byte-by-byte senders (Disable_WDT,
        /// Enter_boot_Mode, Check_Disable_WDT_Value). For example, the nine bytes of the reboot
        /// text take about 9 × 25 = 225 ms to send.
        /// </summary>
        private int iCommandDelay = 25;

        /// <summary>
        /// Image split into pages keyed 0, 1, 2 and so on by DownloadFile_Partition. Every program
        /// and verify loop indexes it directly. A page index past the end of the image raises
        /// KeyNotFoundException, and the flow's catch turns that into a failed run.
        /// </summary>
        private Dictionary<int, Byte[]> Dict_DownloadData = new Dictionary<int, byte[]>();
        /// <summary>
        /// Pages read back from the device. The click handlers pre-fill it with zero pages before
        /// each run, the worker overwrites entries by key, and Write_BinFile saves it in key order
        /// 0 to Count − 1 as the dump file.
        /// </summary>
        private Dictionary<int, Byte[]> Dict_ReadBackFlashData = new Dictionary<int, byte[]>();

        /// <summary>
        /// Run outcome shared by the UI thread and the worker. The click handler sets it true
        /// before the start, the worker clears it on a failed step, and after the join the handler
        /// reads it to colour the summary lines green or red.
        /// </summary>
        private Boolean bResult_DL = false;
        public Boolean bSector = false;

		#region IC MagicID
        /// <summary>
        /// Values that Check_Model expects to read back as one word from 0xA00000FC.
        /// FW_Program_Magpie also compares the word it read against these values to name the IC in
        /// the log.
        /// </summary>
        private enum IC_SN : int
        {
            Magpie = 0x006011A2,
            Magpie_E = 0x06300EA1,
        };
        /// <summary>
        /// CheckFileFormat compares this value with the first four bytes of page 0, taken as a
        /// little-endian 32-bit word.
        /// </summary>
        private int iDL_Magic = 0x2001FFF0;
        #endregion

		#region DL 共用Address
        /// <summary>
        /// Register read by the remap queries, of which only bits 24..27 are reported, and written
        /// by Reboot.
        /// </summary>
        private UInt32 uRemap_Addr = 0x40048068;
        /// <summary>
        /// Address that MagpieE_GetPlatform reads as a single word.
        /// </summary>
        private UInt32 uPlateform_Addr = 0x26B0;
        private UInt32 FTREG_BASE_EFC = 0;
        /// <summary>
        /// Start address of the memory block in FW_Program_Magpie and FW_Dump_Magpie. Their loops
        /// add DL_PageSize per page from here.
        /// </summary>
        private UInt32 FTEFC_MEMB_BASE;
        /// <summary>
        /// Start of the four-page info block in the Magpie flows, which is written and dumped after
        /// the memory block.
        /// </summary>
        private UInt32 FTEFC_INFB_BASE;
        #endregion

        /// <summary>
        /// Chosen from the UI culture in fmMain_Load. Since bOS_Type starts at 0, Traditional is
        /// also the value for every culture that is not one of the four Chinese names checked
        /// there.
        /// </summary>
        private enum OS_Type : int
        {
            Traditional = 0x00,
            Simplified = 0x01,
        }

		#region IC Type
        /// <summary>
        /// These values index the two items of comboBox_Type and are stored in bIC_Model. IC_Mode
        /// below uses the same numbers to choose the worker in the click handlers' switch
        /// statements, so the two enums must stay in step.
        /// </summary>
        private enum IC_Type : int
        {
            Magpie = 0,
            Magpie_E = 1,
        };
        #endregion
		
        #region IC Mode 
        private enum IC_Mode : int
        {
            Magpie = 0,
            Magpie_E = 1,
        };
        #endregion

        #region ISP Command
        /// <summary>
        /// Command byte placed at offset 0 of every ISP request. The packet builders take it from
        /// this set, and the init and partial-erase requests from VTISP_CMD.
        /// </summary>
        private enum VCISP_CMD : int
        {
            VCISP_CMD_PING = 0x00,
            VCISP_CMD_ACK = 0xFF,
            VCISP_CMD_BREAK = 0xCC,
            VCISP_CMD_WORD_READ = 0x01,
            VCISP_CMD_WORD_WRITE = 0x02,
            VCISP_CMD_READ_CHECKSUM = 0x03,
            VCISP_CMD_PAGE_PROGRAM = 0x05,
            VCISP_CMD_INIT_ERASE_PARTIAL = 0x06,
            VCISP_CMD_REBOOT = 0x07,
            VCISP_CMD_INIT_ERASE_ALL = 0x80,
        }
        /// <summary>
        /// Masks that split a status byte into a high and a low nibble. The reply checks below
        /// compare against literal bytes (0xFF, then zeros) instead of using these values.
        /// </summary>
        private enum VTISP_ACK_STATUS : int
        {
            VTISP_ACKH_MASK = 0xF0,
            VTISP_ACKH_OK = 0x00,
            VTISP_ACKH_CHECKSUM = 0x10,
            VTISP_ACKH_TIMEOUT = 0x20,
            VTISP_ACKH_UNKNOWN = 0xE0,
            VTISP_ACKT_MASK = 0x0F,
            VTISP_ACKT_OK = 0x00,
            VTISP_ACKT_CHECKSUM = 0x01,
            VTISP_ACKT_UNKNOWN = 0x0E,
        }
        /// <summary>
        /// Command set used by Pkt_Initial, vtefc_init_no_erase and do_vtefc_erase_partial. All
        /// three put VTISP_CMD_VTEFC_INIT_ERASE (0x06) in byte 0.
        /// </summary>
        private enum VTISP_CMD : int
        {
            VTISP_CMD_PING = 0x00,
            VTISP_CMD_ACK = 0xFF,
            VTISP_CMD_BREAK = 0xCC,
            VTISP_CMD_WORD_READ = 0x01,
            VTISP_CMD_WORD_WRITE = 0x02,
            VTISP_CMD_READ_CHECKSUM = 0x03,
            VTISP_CMD_PAGE_PROGRAM = 0x05,
            VTISP_CMD_VTEFC_INIT_ERASE = 0x06,
            VTISP_CMD_VTEFC_INIT_ONLY = 0x07,
            VTISP_CMD_VTEFC_ERASE = 0x08,
        }
        /// <summary>
        /// Erase type 3, which both erase packets place in byte 4 and which is the only byte their
        /// checksum covers.
        /// </summary>
        private enum VTISP_FLASH_ERASE_TYPE : int
        {
            SECTOR_ERASE = 0x03,
        }
        #endregion

        /// <summary>
        /// Page size in bytes used for packets, partitioning and every loop. Each load path shown
        /// sets it to 256 before use. Pkt_Program and Pkt_Sirius_Program size their frames from it,
        /// so it must match the length of the pages in Dict_DownloadData.
        /// </summary>
        private Int32 DL_PageSize = 512;         //Magpie_E (256)
        /// <summary>
        /// Image length in bytes after padding; the page count is DL_Size / DL_PageSize.
        /// btn_GetFlash_Click sets it to 520192 for a dump, and a program run sets it again from
        /// the file it reads.
        /// </summary>
        private Int32 DL_Size = 264192;
        /// <summary>
        /// The TX, RX and retry values are overwritten from the hidden text boxes (20, 10, 3) at
        /// the start of each run. iRX_Delay is the sleep used in the ping methods. With iLoop_Delay
        /// at 0, the per-page Thread.Sleep only yields the rest of the time slice.
        /// </summary>
        private Int32 iTX_Delay = 13, iRX_Delay = 5, iLoop_Delay = 0, iRetry = 3;
        /// <summary>
        /// Sent as-is by both ping methods and by Magpie_DummyWrite. Each of them accepts only 0xFF
        /// followed by three zero bytes as the answer.
        /// </summary>
        private Byte[] bDummy_Send = new byte[] { 0x0F, 0x1F, 0x2F, 0x3F };
        private Byte[] bReboot_Send = new byte[] { 0x02, 0x00, /*---- Size ----*/ 0x01, 0x00, /*---- Addr ----*/ 0x20, 0x00, 0x00, 0x54,/*---- Data ----*/ 0x80, 0x00, 0x00, 0x02,/*checksum*/0xF6 };
        /// <summary>
        /// Sent as-is by GetRemoteUpgrade_CodeVersion.
        /// </summary>
        private Byte[] bRemoteUpgradeVersion = new byte[] { 0xC0, 0x11, 0x40, 0x00, 0x00, 0xC0 };
        private Byte[] bRemoteUpgradeReboot = new byte[] { 0xC0, 0x0B,  0x40,/********/0x00,/********/0x05, /*Data MAC I4*/ 0x01, 0x20,0x00, /*Addr MAC I4*/0x01,0x00, /******/0xC0 };

		#region Timeout Value
        /// <summary>
        /// All timeouts are in seconds and are compared with time elapsed by DateTime.Now inside
        /// the polling loops. A reply that has not reached its full length by then counts as a
        /// failure of that attempt.
        /// </summary>
        private Double dTimeout_Check = 3.00;
        private Double dTimeout_Ping = 3.00;
        private Double dTimeout_GetUpgradeCodeVersion = 1.00;
        private Double dTimeout_Remap = 3.00;
        private Double dTimeout_PageUnlock = 10.00;
        private Double dTimeout_Program = 10.00;
        private Double dTimeout_PageLock = 10.00;
        private Double dTimeout_Dummy = 10.00;
        private Double dTimeout_PageRead = 10.00;
        private Double dTimeout_GetPlatform = 3.00;
        private Double dTimeout_Initial = 3.00;
        private Double dTimeout_Verify = 10.0;
        #endregion
		
        /// <summary>
        /// Gates F10 and F1 in fmMain_KeyDown. It is cleared while a run is active, so a second run
        /// cannot start from the keyboard while the click handler is pumping messages.
        /// </summary>
        private bool bHot_Key = true;
        /// <summary>
        /// Holds 0 or 1 from OS_Type and chooses the encoding passed to the file readers and
        /// writers.
        /// </summary>
        private byte bOS_Type = 0;
        /// <summary>
        /// Holds an IC_Type value. Each image load, program run and dump run shown sets it to
        /// Magpie_E.
        /// </summary>
        private byte bIC_Model = 0;
        /// <summary>
        /// Copied from cb_RebootCommand on each program run. When true, the text reboot command is
        /// not sent and the run goes straight to the binary protocol.
        /// </summary>
        private bool bNoRebootCommand = true;
        /// <summary>
        /// Encoding name used by the Simplified branch. Because it is utf-8, that branch yields the
        /// same UTF-8 encoding as the Traditional branch.
        /// </summary>
        private String sOS_Simplified_Model = "utf-8";
        private Double totalSec;                //Total Time

        public fmMain()
        {
            InitializeComponent();
        }

        #region UI Update
        /// <summary>
        /// Resets a progress bar's range from any thread. Off the UI thread it calls itself again
        /// through Invoke, which blocks the worker until the UI thread has applied the values, so
        /// the worker's later reads see them.
        /// </summary>
        private void UpdateProgress_Initial(ProgressBar pb, int iMax, int iMin, int iStep)
        {
            if (pb.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateProgress_Initial(pb, iMax, iMin, iStep)));
            }
            else
            {
                pb.Maximum = iMax;
                pb.Minimum = iMin;
                pb.Step = iStep;
                pb.Value = 0;
            }
        }
        /// <summary>
        /// Uses the same marshalling as UpdateProgress_Initial. A value outside Minimum..Maximum
        /// makes ProgressBar throw ArgumentOutOfRangeException on the UI thread, and Invoke carries
        /// that exception back to the calling worker.
        /// </summary>
        private void UpdateProgress(ProgressBar pb, int iValue)
        {
            if (pb.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateProgress(pb, iValue)));
            }
            else
            {
                pb.Value = iValue;
            }
        }
        /// <summary>
        /// Colour codes are 0 red, 1 lime green and 3 magenta. Any other code, such as 2 or 5,
        /// keeps the label's current colour and only replaces the text.
        /// </summary>
        private void UpdateLabel(Label lb, String sValue, byte bColor)
        {
            if (lb.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateLabel(lb, sValue, bColor)));
            }
            else
            {
                if (bColor == 0) lb.ForeColor = System.Drawing.Color.Red;
                else if (bColor == 1) lb.ForeColor = System.Drawing.Color.LimeGreen;
                else if (bColor == 3) lb.ForeColor = System.Drawing.Color.Magenta;
                lb.Text = sValue;
            }
        }
        /// <summary>
        /// SelectionColor set at the caret applies to the text appended next, so each line keeps
        /// its own colour: 0 red, 1 lime green, 2 white, 3 magenta, 5 yellow. Any other code reuses
        /// the last colour. A newline is added and the view scrolls to the end.
        /// </summary>
        private void UpdateRichTextBox(RichTextBox rtb, String sValue, byte bColor)
        {
            if (rtb.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => UpdateRichTextBox(rtb, sValue, bColor)));
            }
            else
            {
                if (bColor == 0) rtb.SelectionColor = System.Drawing.Color.Red;
                else if (bColor == 1) rtb.SelectionColor = System.Drawing.Color.LimeGreen;
                else if (bColor == 2) rtb.SelectionColor = System.Drawing.Color.White;
                else if (bColor == 5) rtb.SelectionColor = System.Drawing.Color.Yellow;
                else if (bColor == 3) rtb.SelectionColor = System.Drawing.Color.Magenta;
                rtb.AppendText(sValue + "\n");
                rtb.ScrollToCaret();
            }
        }
        #endregion

        #region Form Event
        /// <summary>
        /// KeyPreview is on, so these keys reach the form whichever control has focus. F12 works
        /// even during a run, because the click handlers keep pumping messages while they wait; it
        /// only sets Define.bStop, which the worker loops poll. F1 starts a dump even though
        /// btn_GetFlash is hidden.
        /// </summary>
        private void fmMain_KeyDown(object sender, KeyEventArgs e)
        {
            if (bHot_Key && e.KeyCode == Keys.F10) btn_Program_Click(sender, e);
            if (bHot_Key && e.KeyCode == Keys.F1) btn_GetFlash_Click(sender, e);
            if (e.KeyCode == Keys.F12) btn_stop_Click_1(sender, e);
        }
        private void fmMain_Load(object sender, EventArgs e)
        {
            MainForm = this;

            // Only the four Chinese culture names change bOS_Type; every other culture keeps the
            // default 0 and therefore UTF-8.
            String sCulture = CultureInfo.CurrentCulture.Name;
            if (sCulture == "zh-CN" || sCulture == "zh-CHS")
                bOS_Type = (byte)OS_Type.Simplified;
            else if (sCulture == "zh-TW" || sCulture == "zh-CHT")
                bOS_Type = (byte)OS_Type.Traditional;

            // The port dialog is centred on the screen the first time and on the parent form
            // afterwards. If the port is still closed when it returns, the download group stays
            // disabled until COM > Setting leaves the port open.
            if (!serialPort.IsOpen)
            {
                comport.StartPosition = FormStartPosition.CenterScreen;
                comport.ShowDialog();
                comport.StartPosition = FormStartPosition.CenterParent;
            }
            if (!serialPort.IsOpen)
            {
                groupBox1.Enabled = false;
            }

            // Removes a temp image left by an earlier session. Read_BinFile opens that file
            // without truncating, so a longer old file would otherwise keep stale bytes past the
            // new end.
            if (File.Exists(sSaveResizebinPath + "\\TempBinFile.bin"))
            {
                File.Delete(sSaveResizebinPath + "\\TempBinFile.bin");
            }

            // Restores the last used image. The first line of Path.dat is taken as its path, and
            // the file is read, padded and partitioned so Program works without pressing Load. Any
            // failure, such as a moved or deleted image, lands in the catch and only clears the
            // path box.
            try
            {
                sFloder_Path = sSaveResizebinPath + "\\GalveVia Temp";
                logFileName = sFloder_Path + "\\Path.dat";
                if (File.Exists(logFileName))
                {
                    StreamReader sr = null;
                    if (bOS_Type == (int)OS_Type.Traditional)
                        sr = new StreamReader(logFileName, System.Text.Encoding.UTF8);
                    else if (bOS_Type == (int)OS_Type.Simplified)
                        sr = new StreamReader(logFileName, System.Text.Encoding.GetEncoding(sOS_Simplified_Model));

                    using (sr)
                    if (sr != null)
                    {
                        String sLine;
                        if ((sLine = sr.ReadLine()) != null)
                        {
                            openFileDialog1.FileName = sLine;
                            textBox_FilePath.Text = sLine;

                            byte[] bData;
                            uint uLength;
                            Read_BinFile(bOS_Type, textBox_FilePath.Text, out bData, out uLength);
                            // Every load treats the image as Magpie_E with 256-byte pages. The
                            // combo box selection is kept in step even though the box is hidden.
                            bIC_Model = (byte)IC_Type.Magpie_E;
                            DL_Size = (int)uLength;
                            DL_PageSize = 256;
                            comboBox_Type.SelectedIndex = bIC_Model;
                            DownloadFile_Partition(DL_Size, DL_PageSize, bData);
                            btn_Program.Enabled = true;
                        }
                        sr.Close();
                    }
                }
            }
            catch (Exception)
            {
                textBox_FilePath.Text = String.Empty;
            }
        }
        /// <summary>
        /// Environment.Exit ends the process at once, so a background worker still running stops
        /// with it. Closing the port first releases the device before the process ends.
        /// </summary>
        private void fmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }
            Environment.Exit(0);
        }
        /// <summary>
        /// Matches the download group's state to whatever port state the dialog leaves behind,
        /// enabling it again once a port opens.
        /// </summary>
        private void mi_setting_Click(object sender, EventArgs e)
        {
            comport.ShowDialog();
            if (!serialPort.IsOpen) groupBox1.Enabled = false;
            else groupBox1.Enabled = true;
        }
        private void mi_exit_Click(object sender, EventArgs e)
        {
            Environment.Exit(0);
        }
        /// <summary>
        /// Only F12 reaches this handler. Setting Define.bStop makes the worker loops end at their
        /// next check and releases the click handler's wait loop.
        /// </summary>
        private void btn_stop_Click_1(object sender, EventArgs e)
        {
            Define.bStop = true;
        }
        #endregion

        #region Bin File
        /// <summary>
        /// Copies the image into Dict_DownloadData as consecutive pages. The count is
        /// iDownload_Size / iPage_Size rounded down, so a tail shorter than a page would be
        /// dropped; images from Read_BinFile are multiples of 1024 and split exactly, for example
        /// 2048 bytes at 256 gives keys 0 to 7. DoEvents runs for every byte, keeping the form
        /// responsive while this copy runs on the UI thread.
        /// </summary>
        private void DownloadFile_Partition(int iDownload_Size, int iPage_Size, byte[] bData)
        {
            Dict_DownloadData.Clear();
            for (int iPage = 0; iPage < iDownload_Size / iPage_Size; iPage++)
            {
                byte[] bPage = new byte[iPage_Size];
                for (int i = 0; i < iPage_Size; i++)
                {
                    bPage[i] = bData[iPage * iPage_Size + i];
                    Application.DoEvents();
                }
                Dict_DownloadData.Add(iPage, bPage);
                Application.DoEvents();
            }
        }
        /// <summary>
        /// Returns the file's bytes padded with zeros up to the next multiple of 1024, with iLength
        /// set to that padded length. A padded result is also written to TempBinFile.bin under the
        /// startup folder. A file that is already a multiple of 1024 is returned as read, and the
        /// temp file is opened but nothing is written to it.
        /// </summary>
        public void Read_BinFile(byte bOS_Info, string sFilePath, out byte[] bData, out uint iLength)
        {
            byte[] bRead = null;
            byte[] bPadded = null;
            uint uFileLength = 0;
            int iBlockSize = 1024, iPaddedLength = 0;
            System.Text.Encoding encoding = null;

            if (bOS_Info == (byte)OS_Type.Traditional)
                encoding = System.Text.Encoding.UTF8;
            else if (bOS_Info == (byte)OS_Type.Simplified)
                encoding = System.Text.Encoding.GetEncoding(sOS_Simplified_Model);

            if (encoding != null)
            {
                // The source is opened for reading only; a locked file fails here with an exception
                // to the caller.
                using FileStream fsRead = File.Open(sFilePath, FileMode.Open, FileAccess.Read);
                using FileStream fsTemp = File.Open(sSaveResizebinPath + "\\TempBinFile.bin", FileMode.OpenOrCreate, FileAccess.ReadWrite);
                // The encoding only affects text; ReadBytes and Write(byte) pass bytes through
                // unchanged, so either OS_Type gives identical image data.
                BinaryReader br = new BinaryReader(fsRead, encoding);
                BinaryWriter bw = new BinaryWriter(fsTemp, encoding);

                uFileLength = Convert.ToUInt32(fsRead.Length);
                // Counts 1024-byte blocks until they cover the file. For 1500 bytes, iCount goes
                // 1024, then 2048 and stops with iBlocks 2, so iPaddedLength is 2048 and bytes
                // 1500 to 2047 become zero.
                if (uFileLength % iBlockSize != 0)
                {
                    int iCount = 0, iBlocks = 0;
                    while (iCount < uFileLength)
                    {
                        iCount += iBlockSize;
                        iBlocks++;
                        Application.DoEvents();
                    }
                    iPaddedLength = iBlocks * iBlockSize;
                }

                bRead = br.ReadBytes((int)uFileLength);

                if (uFileLength % iBlockSize != 0)
                {
                    bPadded = new byte[iPaddedLength];
                    for (int i = 0; i < iPaddedLength; i++)
                    {
                        // Indexes past the last file byte get 0. uFileLength − 1 is unsigned but
                        // cannot wrap here, because an empty file is a multiple of 1024 and never
                        // enters this branch.
                        if (i > uFileLength - 1) bPadded[i] = 0;
                        else bPadded[i] = bRead[i];
                        bw.Write(bPadded[i]);
                        Application.DoEvents();
                    }
                }

                fsRead.Flush();
                br.Close();
                bw.Close();
                fsTemp.Close();
                fsRead.Close();
            }

            // bPadded is assigned only in the padding branch, which has this same condition, so
            // the array chosen here is always the one that was filled.
            if (uFileLength % iBlockSize != 0)
            {
                iLength = (uint)iPaddedLength;
                bData = bPadded.ToArray();
            }
            else
            {
                iLength = uFileLength;
                bData = bRead.ToArray();
            }
        }
        /// <summary>
        /// Writes each page in key order from 0 to Count − 1, so the keys must run without gaps
        /// from 0 or the indexer throws. FileMode.OpenOrCreate does not truncate an existing file,
        /// which is why btn_GetFlash_Click deletes the old dump first. Nothing is written when
        /// bOS_Info matches neither OS_Type.
        /// </summary>
        public void Write_BinFile(byte bOS_Info, string sFilePath, Dictionary<int, byte[]> Dict_Value)
        {
            System.Text.Encoding encoding = null;

            if (bOS_Info == (byte)OS_Type.Traditional)
                encoding = System.Text.Encoding.UTF8;
            else if (bOS_Info == (byte)OS_Type.Simplified)
                encoding = System.Text.Encoding.GetEncoding(sOS_Simplified_Model);

            if (encoding == null) return;

            FileStream fs = File.Open(sFilePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
            BinaryWriter bw = new BinaryWriter(fs, encoding);
            for (int i = 0; i < Dict_Value.Count; i++)
            {
                bw.Write(Dict_Value[i]);
                Application.DoEvents();
            }
            bw.Close();
            fs.Close();
        }
        /// <summary>
        /// The button is disabled while the dialog and the load run, so a second click cannot start
        /// another load. On OK the image is padded and partitioned as in fmMain_Load, Program is
        /// enabled, and Path.dat is rewritten. Any exception shows a message and disables Program,
        /// so a half-loaded image cannot be programmed.
        /// </summary>
        private void btn_Load_Click(object sender, EventArgs e)
        {
            btn_Load.Enabled = false;
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                try
                {
                    // Deleted first because Read_BinFile opens the temp file without truncating
                    // it.
                    if (File.Exists(sSaveResizebinPath + "\\TempBinFile.bin"))
                    {
                        File.Delete(sSaveResizebinPath + "\\TempBinFile.bin");
                    }
                    textBox_FilePath.Text = openFileDialog1.FileName;

                    byte[] bData;
                    uint uLength;
                    Read_BinFile(bOS_Type, openFileDialog1.FileName, out bData, out uLength);
                    bIC_Model = (byte)IC_Type.Magpie_E;
                    DL_Size = (int)uLength;
                    DL_PageSize = 256;
                    comboBox_Type.SelectedIndex = bIC_Model;
                    DownloadFile_Partition(DL_Size, DL_PageSize, bData);
                    btn_Program.Enabled = true;

                    // Path.dat is deleted and recreated so that it holds only the new path, on the
                    // first line that fmMain_Load reads back.
                    sFloder_Path = sSaveResizebinPath + "\\GalveVia Temp";
                    if (!Directory.Exists(sFloder_Path))
                    {
                        Directory.CreateDirectory(sFloder_Path);
                    }
                    logFileName = sFloder_Path + "\\Path.dat";
                    if (File.Exists(logFileName))
                    {
                        File.Delete(logFileName);
                    }

                    FileStream fs1 = new FileStream(logFileName, FileMode.Create);
                    StreamWriter sw = new StreamWriter(fs1);
                    if (bOS_Type == (int)OS_Type.Traditional)
                    {
                        sw.Write(textBox_FilePath.Text, System.Text.Encoding.UTF8);
                    }
                    else if (bOS_Type == (int)OS_Type.Simplified)
                    {
                        sw.Write(textBox_FilePath.Text, System.Text.Encoding.GetEncoding(sOS_Simplified_Model));
                    }
                    sw.Flush();
                    sw.Close();
                    fs1.Close();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Error: " + ex);
                    btn_Program.Enabled = false;
                }
            }
            btn_Load.Enabled = true;
            this.Focus();
        }
        /// <summary>
        /// Assembles bytes 0 to 3 of page 0 of Dict_DownloadData as a little-endian word; for
        /// example, bytes F0 FF 01 20 give 0x2001FFF0. It succeeds only on an exact match with
        /// iDL_Magic and throws KeyNotFoundException when there is no page 0.
        /// </summary>
        private bool CheckFileFormat(Dictionary<int, Byte[]> Dict_Data)
        {
            Boolean bResult = false;
            byte[] bMagic = new byte[4];

            Array.Copy(Dict_DownloadData[0], 0, bMagic, 0, 4);
            int iMagic = bMagic[3] << 24 | bMagic[2] << 16 | bMagic[1] << 8 | bMagic[0];
            if (iDL_Magic == iMagic) bResult = true;

            return bResult;
        }
        #endregion

        #region DL Flow
        /// <summary>
        /// Key values written to a page address by the Magpie page steps: PROG by Magpie_PageUnlock
        /// before a page is programmed and LOCK by Magpie_PageLock after it. PAGE_ERASE and
        /// MASS_ERASE share the value 0x20.
        /// </summary>
        private enum FTEFC_CMD_KEY: int
        {
            FTEFC_KEY_SECTOR_ERASE      = 0x30,
            FTEFC_KEY_PAGE_ERASE        = 0x20,
            FTEFC_KEY_MASS_ERASE        = 0x20,
            FTEFC_KEY_WRONLY            = 0xe8,
            FTEFC_KEY_PROG              = 0xf8,
            FTEFC_KEY_LOCK              = 0xd0,
        }
        /// <summary>
        /// Copied from cb_EraseAll on each program run. In FW_Program_Sirius, true selects
        /// vtefc_erase_all and false selects vtefc_erase_partial.
        /// </summary>
        private Boolean bEraseAll_EN = true;
        /// <summary>
        /// Builds the 9-byte erase-all request. type is a byte, so bytes 5 to 7 (type shifted right
        /// by 8, 16 and 24) are always 0. With size 1 and type 3 the packet is 80 00 01 00 03 00 00
        /// 00 03, the last byte being the sum of bytes 4 to 7.
        /// </summary>
        private Byte[] do_vtefc_erase_all(uint size, byte type)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VCISP_CMD.VCISP_CMD_INIT_ERASE_ALL;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = type;
            data[5] = (byte)((type >> 8) & 0xFF);
            data[6] = (byte)((type >> 16) & 0xFF);
            data[7] = (byte)((type >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        /// <summary>
        /// Same layout as do_vtefc_erase_all with 0x06 in byte 0. For size 1 and type 3 the packet
        /// is 06 00 01 00 03 00 00 00 03.
        /// </summary>
        private Byte[] do_vtefc_erase_partial(uint size, byte type)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VTISP_CMD.VTISP_CMD_VTEFC_INIT_ERASE;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = type;
            data[5] = (byte)((type >> 8) & 0xFF);
            data[6] = (byte)((type >> 16) & 0xFF);
            data[7] = (byte)((type >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        /// <summary>
        /// Sends the erase-all request and waits up to dTimeout_Initial (3 s) for a four-byte
        /// reply, succeeding only on FF 00 00 00. The length test is exact: a read that takes the
        /// list from fewer than four bytes to more than four never matches, and the call then ends
        /// at the timeout. There is no Define.bStop check, so F12 does not shorten this wait.
        /// </summary>
        private bool vtefc_erase_all()
        {
            Boolean bResult = false;

            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            // Discarding both buffers first keeps bytes from earlier exchanges from being counted
            // as part of this reply.
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = do_vtefc_erase_all(1, (byte)VTISP_FLASH_ERASE_TYPE.SECTOR_ERASE);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                }
            } while (!((Timeout > dTimeout_Initial)));
            // Reached only when the loop ran out of time; a complete reply jumps past this test to
            // CheckReply.
            if (Timeout > dTimeout_Initial)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x00) && (bData_List[3] == 0x00))
                {
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Same send-and-wait as vtefc_erase_all, using the partial-erase packet, with the same
        /// exact four-byte FF 00 00 00 reply deciding success and the same 3 s limit.
        /// </summary>
        private bool vtefc_erase_partial()
        {
            Boolean bResult = false;

            byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = do_vtefc_erase_partial(1, (byte)VTISP_FLASH_ERASE_TYPE.SECTOR_ERASE);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {

                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                }
            } while (!((Timeout > dTimeout_Initial)));
            if (Timeout > dTimeout_Initial)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x00) && (bData_List[3] == 0x00))
                {
                    bResult = true;
                }
            }

            return bResult;
        }
        #endregion
        #region DL Function(Packet)
        /// <summary>
        /// Adds length bytes starting at index 4, skipping the command, reserved and count bytes,
        /// with byte arithmetic wrapping at 256. For example, a read of uRemap_Addr puts 68 80 04
        /// 40 in bytes 4 to 7, whose sum 0x12C keeps the low byte 0x2C. Replies are checked with
        /// the same function because their data also starts at index 4.
        /// </summary>
        private byte do_checksum(byte[] data,uint length)
        {
            byte csum = 0x00;
            uint n = 4;

            while (length-- != 0)
            {
                csum += data[n];
                n++;
            }

            return csum;
        }

        /// <summary>
        /// Frame used by Magpie_PageProgram: the WORD_WRITE command, the word count, a
        /// little-endian address, then DL_PageSize data bytes and a sum over the address plus the
        /// data. For 256-byte pages the frame is 265 bytes and callers pass size 64. bData must
        /// hold at least DL_PageSize bytes, or Array.Copy throws.
        /// </summary>
        private byte[] Pkt_Program(uint addr, uint size, byte[] bData)
        {
            byte[] data = new byte[DL_PageSize + 9];

            data[0] = (byte)VCISP_CMD.VCISP_CMD_WORD_WRITE;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((addr >> 0) & 0xFF);
            data[5] = (byte)((addr >> 8) & 0xFF);
            data[6] = (byte)((addr >> 16) & 0xFF);
            data[7] = (byte)((addr >> 24) & 0xFF);
            Array.Copy(bData, 0, data, 8, DL_PageSize);
            data[data.Length - 1] = do_checksum(data, (uint)(DL_PageSize + 4));
            return data;
        }
        /// <summary>
        /// Same frame as Pkt_Program with PAGE_PROGRAM (0x05) as the command. Sirius_PageProgram
        /// and test_PageProgram send it.
        /// </summary>
        private byte[] Pkt_Sirius_Program(uint addr, uint size, byte[] bData)
        {
            byte[] data = new byte[DL_PageSize + 9];

            data[0] = (byte)VCISP_CMD.VCISP_CMD_PAGE_PROGRAM;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((addr >> 0) & 0xFF);
            data[5] = (byte)((addr >> 8) & 0xFF);
            data[6] = (byte)((addr >> 16) & 0xFF);
            data[7] = (byte)((addr >> 24) & 0xFF);
            Array.Copy(bData, 0, data, 8, DL_PageSize);
            data[data.Length - 1] = do_checksum(data, (uint)(DL_PageSize + 4));
            return data;
        }

        private void UpdateByteData(byte[] sDataOut)
        {

        }

        /// <summary>
        /// Single-word write: the count is fixed at 1, the address and the value are both
        /// little-endian, and the checksum covers those 8 bytes. For example, value 0xF8 to address
        /// 0 gives bytes 4 to 11 as 00 00 00 00 F8 00 00 00 and checksum F8.
        /// </summary>
        private byte[] Pkt_Write(uint addr,uint data)
        {
            byte[] data1 = new byte[9 + 4];

            data1[0] = (byte)VCISP_CMD.VCISP_CMD_WORD_WRITE;
            data1[1] = 0x00;
            data1[2] = 0x01;
            data1[3] = 0x00;
            data1[4] = (byte)((addr >> 0) & 0xFF);
            data1[5] = (byte)((addr >> 8) & 0xFF);
            data1[6] = (byte)((addr >> 16) & 0xFF);
            data1[7] = (byte)((addr >> 24) & 0xFF);
            data1[8] = (byte)((data >> 0) & 0xFF);
            data1[9] = (byte)((data >> 8) & 0xFF);
            data1[10] = (byte)((data >> 16) & 0xFF);
            data1[11] = (byte)((data >> 24) & 0xFF);
            data1[12] = do_checksum(data1, 4 + 4);
            return data1;
        }
        /// <summary>
        /// Builds the same 13 bytes as Pkt_Write. Disable_WDT, Pmu_Pass_Key and Reg_Addr_Reboot
        /// send it.
        /// </summary>
        private byte[] Pkt_WDT_Write(uint addr, uint data)
        {
            byte[] data1 = new byte[9 + 4];

            data1[0] = (byte)VCISP_CMD.VCISP_CMD_WORD_WRITE;
            data1[1] = 0x00;
            data1[2] = 0x01;
            data1[3] = 0x00;
            data1[4] = (byte)((addr >> 0) & 0xFF);
            data1[5] = (byte)((addr >> 8) & 0xFF);
            data1[6] = (byte)((addr >> 16) & 0xFF);
            data1[7] = (byte)((addr >> 24) & 0xFF);
            data1[8] = (byte)((data >> 0) & 0xFF);
            data1[9] = (byte)((data >> 8) & 0xFF);
            data1[10] = (byte)((data >> 16) & 0xFF);
            data1[11] = (byte)((data >> 24) & 0xFF);
            data1[12] = do_checksum(data1, 4 + 4);
            return data1;
        }
        /// <summary>
        /// Read request with no payload: a count in 32-bit words, the address, and a sum of the
        /// four address bytes. The reply is four header bytes, count × 4 data bytes and a sum over
        /// the data, so a one-word read is answered with 9 bytes and a 64-word page read with 261.
        /// </summary>
        private byte[] Pkt_Read(uint addr,uint size)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VCISP_CMD.VCISP_CMD_WORD_READ;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((addr >> 0) & 0xFF);
            data[5] = (byte)((addr >> 8) & 0xFF);
            data[6] = (byte)((addr >> 16) & 0xFF);
            data[7] = (byte)((addr >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        /// <summary>
        /// Same frame as Pkt_Read with READ_CHECKSUM. Sirius_Verify expects a 9-byte reply and
        /// compares its data word with a local sum of the page's words.
        /// </summary>
        private byte[] Pkt_Checksum(uint addr,uint size)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VCISP_CMD.VCISP_CMD_READ_CHECKSUM;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((addr >> 0) & 0xFF);
            data[5] = (byte)((addr >> 8) & 0xFF);
            data[6] = (byte)((addr >> 16) & 0xFF);
            data[7] = (byte)((addr >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        /// <summary>
        /// 9-byte init request: command 0x06, the count, and a 32-bit type whose four bytes are the
        /// only ones summed into the checksum.
        /// </summary>
        private byte[] Pkt_Initial(uint size,uint type)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VTISP_CMD.VTISP_CMD_VTEFC_INIT_ERASE;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((type >> 0) & 0xFF);
            data[5] = (byte)((type >> 8) & 0xFF);
            data[6] = (byte)((type >> 16) & 0xFF);
            data[7] = (byte)((type >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        /// <summary>
        /// Builds the same bytes as Pkt_Initial. Sirius_Initial sends it with size 1 and type 2,
        /// which gives 06 00 01 00 02 00 00 00 02.
        /// </summary>
        private byte[] vtefc_init_no_erase(uint size, uint type)
        {
            byte[] data = new byte[9 + 0];

            data[0] = (byte)VTISP_CMD.VTISP_CMD_VTEFC_INIT_ERASE;
            data[1] = 0x00;
            data[2] = (byte)((size >> 0) & 0xFF);
            data[3] = (byte)((size >> 8) & 0xFF);
            data[4] = (byte)((type >> 0) & 0xFF);
            data[5] = (byte)((type >> 8) & 0xFF);
            data[6] = (byte)((type >> 16) & 0xFF);
            data[7] = (byte)((type >> 24) & 0xFF);
            data[8] = do_checksum(data, 4);
            return data;
        }
        #endregion
        #region DL Function(Function)
        /// <summary>
        /// Writes the LOCK key to the page address and waits up to dTimeout_PageLock for 4 bytes.
        /// It accepts 0xFF followed by three bytes whose sum is 0; since bytes are never negative,
        /// that means three zeros. If Define.bStop ends the wait before the timeout, the method
        /// falls through with fewer bytes and returns false.
        /// </summary>
        private Boolean Magpie_PageLock(uint Addr)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Write(Addr, (uint)FTEFC_CMD_KEY.FTEFC_KEY_LOCK);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_PageLock) || (Define.bStop == true)));
            if (Timeout > dTimeout_PageLock)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00)) bResult = true;
            }

            return bResult;
        }
        /// <summary>
        /// Sends a word write one byte at a time with iCommandDelay between bytes, then sleeps 10
        /// ms; the 13 bytes at 25 ms take about 335 ms. No reply is read, so the result is true
        /// unless a serial call throws.
        /// </summary>
        private Boolean Disable_WDT(uint Addr, uint TestKey)
        {
            Boolean bResult = false;
            byte[] buff;
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_WDT_Write(Addr, TestKey);
            for (int i = 0; i < buff.Length; i++)
            {
                byte[] buff1 = new byte[1];
                buff1[0] = buff[i];
                serialPort.Write(buff1, 0, 1);
                Thread.Sleep(iCommandDelay);
            }
            Thread.Sleep(10);
            bResult = true;
            return bResult;
        }
        /// <summary>
        /// Sends one word write in a single Write call and returns true without reading. Any reply
        /// stays in the input buffer until the next method's discard clears it.
        /// </summary>
        private Boolean Pmu_Pass_Key(uint Addr, uint TestKey)
        {
            Boolean bResult = false;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            byte[] buff = Pkt_WDT_Write(Addr, TestKey);
            serialPort.Write(buff, 0, buff.Length);

            bResult = true;
            return bResult;
        }
        /// <summary>
        /// Succeeds as soon as 4 or more bytes arrive, whatever their content.
        /// </summary>
        private Boolean Reg_Addr_Reboot(uint Addr, uint TestKey)
        {
            Boolean bResult = false;
            byte[] buff;

            // The reply is polled but its content is never examined; the length test alone decides
            // the result.
            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_WDT_Write(Addr, TestKey);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    if (bData_List.Count >= 4)
                    {
                        bResult = true;
                        goto CheckReply;
                    }
                }
            } while (!((Timeout > dTimeout_PageLock) || (Define.bStop == true)));
            // A Define.bStop exit before the timeout skips this return and ends at CheckReply with
            // bResult still false.
            if (Timeout > dTimeout_PageLock)
            {
                return bResult;
            }
            CheckReply:;
            return bResult;
        }
        /// <summary>
        /// Wakes the console with five carriage returns, then types "reboot 0\r" one byte at a
        /// time. Success is text containing "GALVEVIA" or "Ready" within dTimeout_PageLock.
        /// </summary>
        private Boolean Enter_boot_Mode()
        {
            Boolean bResult = false;
            int iDataLen;
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;
            String sReceived = String.Empty, sValue = String.Empty;
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            // Five carriage returns, 10 ms apart, are sent before the command text.
            for (int i = 0; i < 5; i++)
            {
                serialPort.Write("\r");
                Thread.Sleep(10);
            }
            sValue = "reboot 0\r";
            // Encoding.Default is the system code page on the .NET Framework; the command is plain
            // ASCII, so each character becomes exactly one byte.
            Byte[] sendData = System.Text.Encoding.Default.GetBytes(sValue);

            for (int i = 0; i < sendData.Length; i++)
            {
                byte[] buff1 = new byte[1];
                buff1[0] = sendData[i];
                serialPort.Write(buff1, 0, 1);
                Thread.Sleep(iCommandDelay);
            }

            // A 50 ms pause separates the last command byte from the start of the timed wait.
            Thread.Sleep(50);
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    // Text is accumulated across reads, so a keyword split between two reads is
                    // still found by the Contains test below.
                    sReceived += System.Text.Encoding.Default.GetString(bData, 0, iDataLen);
                    Application.DoEvents();
                }
                if ((sReceived.Contains("GALVEVIA")) || (sReceived.Contains("Ready")))
                {
                    bResult = true;
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_PageLock) || (Define.bStop == true)));
            if (Timeout > dTimeout_PageLock)
            {
                return bResult;
            }
            CheckReply:;
            return bResult;
        }
        /// <summary>
        /// Sends bDummy_Send and waits up to dTimeout_Ping for 0xFF followed by three zeros. Unlike
        /// Magpie_PingDevice it does not check Define.bStop, so only a reply or the timeout ends
        /// the wait.
        /// </summary>
        private Boolean MagpieE_PingDevice()
        {
            Boolean bResult = false;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            //Initial
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            // Whatever arrives right after the discard is read and then dropped, because the list
            // is cleared again before the ping is sent.
            if ((iDataLen = serialPort.BytesToRead) > 0)
            {
                byte[] bData = new byte[iDataLen];
                serialPort.Read(bData, 0, iDataLen);
                bData_List.AddRange(bData);

                Thread.Sleep(iRX_Delay);
                Application.DoEvents();
            }

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(bDummy_Send, 0, bDummy_Send.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];
                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }
                // The count is tested on every pass, even without new bytes, so a reply completed
                // on an earlier pass is still caught.
                if (bData_List.Count == 4)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_Ping)));
            if (Timeout > dTimeout_Ping)
            {

                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00))
                {
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Reads one word at 0xA00000FC. It returns the word when the 9-byte reply has the header
        /// FF 00 01 00 and a matching sum, −1 when the loop ends past dTimeout_Check, and 0 for a
        /// bad header or sum.
        /// </summary>
        private int Get_Model()
        {
            int iResult = 0;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(0xA00000FC, 1);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }

                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (Timeout < dTimeout_Check);
            if (Timeout > dTimeout_Check) return -1;
            CheckReply:;

            if (bData_List.Count == 9)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        // Data bytes 4 to 7 are little-endian, so bytes 56 34 12 00 give
                        // 0x00123456.
                        iResult = bData_List[7] << 24 | bData_List[6] << 16 | bData_List[5] << 8 | bData_List[4];
                    }
                }
            }

            return iResult;
        }
        /// <summary>
        /// Same read as Get_Model, but the word is compared with the IC_SN value for bModel.
        /// iGetValue returns the word read, or 0 on a bad header or sum and −1 on timeout, so the
        /// caller can name the IC it actually found.
        /// </summary>
        private Boolean Check_Model(byte bModel, out int iGetValue)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            int iGet_Model = 0, iSetValue = 0;

            // A bModel matching neither case leaves iSetValue at 0.
            switch (bModel)
            {
                case (int)IC_Type.Magpie_E:
                    iSetValue = (int)IC_SN.Magpie_E;
                    break;
                case (int)IC_Type.Magpie:
                    iSetValue = (int)IC_SN.Magpie;
                    break;
            }
			
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(0xA00000FC, 1);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }

                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            }
            while (!(Timeout > dTimeout_Check));
            if (Timeout > dTimeout_Check)
            {
                iGetValue = -1;
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 9)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        iGet_Model = (bData_List[7] << 24 | bData_List[6] << 16 | bData_List[5] << 8 | bData_List[4]);
                        if (iGet_Model == iSetValue)
                        {
                            bResult = true;
                        }
                    }
                }
            }

            iGetValue = iGet_Model;

            return bResult;
        }

        #endregion
        #region DL Function(Send Command)
        /// <summary>
        /// Sends bDummy_Send after each page step in the Magpie flows and needs the same 0xFF and
        /// three zero bytes within dTimeout_Dummy. A Define.bStop exit before the timeout returns
        /// false.
        /// </summary>
        private Boolean Magpie_DummyWrite()
        {
            Boolean bResult = false;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(bDummy_Send, 0, bDummy_Send.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];
                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_Dummy) || (Define.bStop == true)));
            if (Timeout > dTimeout_Dummy) return bResult;
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00)) bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// Writes the key word to one register, waits 100 ms, then writes 2 to uRemap_Addr through
        /// Reg_Addr_Reboot. Pmu_Pass_Key returns true unless it throws, so a false result comes
        /// only from an exception caught here. After a failed reboot write it logs, re-enables the
        /// controls and still returns true. It ends with a 1 s sleep on every path.
        /// </summary>
        private Boolean Reboot()
        {
            Boolean bResult = false;

            try
            {
                if(!Pmu_Pass_Key(1074036844, 3030750855))
                {
                    UpdateRichTextBox(richTextBox1, "Write pmu pass key fail !!!", 3);
                    // Controls are changed through Invoke because Reboot runs on the worker
                    // thread.
                    this.Invoke(new MethodInvoker(() => btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true));
                    return bResult;
                }
                else
                    UpdateRichTextBox(richTextBox1, "Write pmu pass key ... Done", 1);
                    
                Thread.Sleep(100);
                if(!Reg_Addr_Reboot(uRemap_Addr, 2))
                {
                    UpdateRichTextBox(richTextBox1, "Auto reboot fail,Please restart manually. !!!", 3);
                    this.Invoke(new MethodInvoker(() => btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true));
                }
                else
                    UpdateRichTextBox(richTextBox1, "Reboot ... Done\n", 1);
                    
                bResult = true;
            }
            catch (Exception)
            {

            }

            Thread.Sleep(1000);

            return bResult;
        }
        /// <summary>
        /// Sends bRemoteUpgradeVersion and waits up to 1 s for exactly 20 bytes. Only the first
        /// nine are compared with fixed values; the other eleven are ignored.
        /// </summary>
        private Boolean GetRemoteUpgrade_CodeVersion()
        {
            Boolean bResult = false;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(bRemoteUpgradeVersion, 0, bRemoteUpgradeVersion.Length);

            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 20)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();

            } while (!(Timeout > dTimeout_GetUpgradeCodeVersion));
            if (Timeout > dTimeout_GetUpgradeCodeVersion)
                return bResult;
            CheckReply:;

            if (bData_List.Count == 20)
            {
                if ((bData_List[0] == 0xC0) && (bData_List[1] == 0x11) && (bData_List[2] == 0x40) && (bData_List[3] == 0x00) && (bData_List[4] == 0x0E) && (bData_List[5] == 0x06) && (bData_List[6] == 0x30) && (bData_List[7] == 0x00) && (bData_List[8] == 0x0A))
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// Same exchange as MagpieE_PingDevice, but Define.bStop also ends the wait.
        /// FW_Program_Magpie calls it up to iRetry times before giving up.
        /// </summary>
        private Boolean Magpie_PingDevice()
        {
            Boolean bResult = false;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            //Initial
            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            if ((iDataLen = serialPort.BytesToRead) > 0)
            {
                byte[] bData = new byte[iDataLen];
                serialPort.Read(bData, 0, iDataLen);
                bData_List.AddRange(bData);

                Thread.Sleep(iRX_Delay);
                Application.DoEvents();
            }

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            serialPort.Write(bDummy_Send, 0, bDummy_Send.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];
                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }
                if (bData_List.Count == 4)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_Ping) || (Define.bStop == true)));
            if (Timeout > dTimeout_Ping)
            {

                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00))
                {
                    bResult = true;
                }
            }

            return bResult;
        }

        /// <summary>
        /// After a 500 ms pause, sends a one-word read of 0x06000000 one byte at a time, then waits
        /// for 9 bytes and compares only data bytes 4 to 7 with fixed values; the header and the
        /// sum are not checked. The loop uses dTimeout_Ping and the test after it uses
        /// dTimeout_Remap, both 3 s here.
        /// </summary>
        private Boolean Check_Disable_WDT_Value()
        {
            Boolean bResult = false;
            Byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(0x06000000, 1);

            Thread.Sleep(500);
            for (int i = 0; i < buff.Length; i++)
            {
                byte[] buff1 = new byte[1];
                buff1[0] = buff[i];
                serialPort.Write(buff1, 0, 1);
                Thread.Sleep(iCommandDelay);
            }

            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }
                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_Ping) || (Define.bStop == true)));
            if (Timeout > dTimeout_Remap)
            {
                return bResult;
            }
            CheckReply:;
            if(bData_List.Count == 9)
            {              
                if(bData_List[4] == 0x00 && bData_List[5] == 0xFC && bData_List[6] == 0x01 && bData_List[7] == 0x20)
                {
                    bResult = true;
                }
                else
                {
                    bResult = false;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Reads one word at uRemap_Addr and returns bits 24 to 27, so results range from 0 to 15;
        /// for example, a register value of 0x05000000 gives 5. It returns −1 on timeout, a wrong
        /// header or a wrong sum. Only the wrong-header case writes a log line.
        /// </summary>
        private int Magpie_GetRemap()
        {
            int iResult = -1;
            byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(uRemap_Addr, 1);
            serialPort.Write(buff, 0, buff.Length);

            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }
                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_Ping) || (Define.bStop == true)));
            // The loop waits on dTimeout_Ping while this test uses dTimeout_Remap; both are 3 s,
            // so a timed-out wait returns −1 here.
            if (Timeout > dTimeout_Remap)
            {
                return  iResult;
            }
            CheckReply:;
            
            String ss;

            if (bData_List.Count == 9)
            {
                ss = string.Empty;

                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        iResult = bData_List[7] << 24 | bData_List[6] << 16 | bData_List[5] << 8 | bData_List[4];
                        iResult = ((iResult >> 24) & 0x0F);
                        ss = iResult.ToString() + "\n";
                    }
                }
                else
                {
                    UpdateRichTextBox(richTextBox1, "Remap ... " + "-1" + ss, 0);
                }
            }

            return iResult;
        }
        /// <summary>
        /// Same read and decode as Magpie_GetRemap, but it sleeps 1 s before each poll and has no
        /// DoEvents or Define.bStop check. With the 3 s limit it polls about four times, so it can
        /// block its caller for about 4 s; btn_GetFlash_Click calls it on the UI thread.
        /// </summary>
        private int Sirius_GetRemap()
        {
            int iResult = -1;
            byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(uRemap_Addr, 1);
            serialPort.Write(buff, 0, buff.Length);

            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                Thread.Sleep(1000);
                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                }
                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
            } while (!(Timeout > dTimeout_Ping));
            if (Timeout > dTimeout_Remap)
            {
                return iResult;
            }
            CheckReply:;

            String ss;

            if (bData_List.Count == 9)
            {
                ss = string.Empty;

                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        iResult = bData_List[7] << 24 | bData_List[6] << 16 | bData_List[5] << 8 | bData_List[4];
                        iResult = ((iResult >> 24) & 0x0F);
                        ss = iResult.ToString() + "\n";
                    }
                }
                else
                {
                    UpdateRichTextBox(richTextBox1, "Remap ... " + "-1" + ss, 0);
                }
            }

            return iResult;
        }
        /// <summary>
        /// Returns the whole 32-bit word at uPlateform_Addr, or −1 on timeout, a bad header
        /// (logged) or a bad sum. A stored value of 0xFFFFFFFF also comes back as −1, so a caller
        /// cannot tell it from a failure.
        /// </summary>
        private int MagpieE_GetPlatform()
        {
            int iResult = -1;

            byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Read(uPlateform_Addr, 1);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }

                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while (!(Timeout > dTimeout_GetPlatform));
            if (Timeout > dTimeout_GetPlatform) return iResult;
            CheckReply:;
            if (bData_List.Count == 9)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        iResult = bData_List[7] << 24 | bData_List[6] << 16 | bData_List[5] << 8 | bData_List[4];
                    }
                }
                else UpdateRichTextBox(richTextBox1, "Platform ... -1", 0);
            }
            return iResult;
        }
        /// <summary>
        /// Sends the init packet from vtefc_init_no_erase and polls once a second, up to
        /// dTimeout_Initial, for FF 00 00 00. Like Sirius_GetRemap it ignores Define.bStop.
        /// </summary>
        private Boolean Sirius_Initial()
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = vtefc_init_no_erase(1, 2);
            serialPort.Write(buff, 0, buff.Length);

            bData_List.Clear();
            timeStart = DateTime.Now;

            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                Thread.Sleep(1000);
                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                }
                if (bData_List.Count == 4)
                {
                    goto CheckReply;
                }
            } while (!(Timeout > dTimeout_Initial));
            if (Timeout > dTimeout_Initial)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if (bData_List[0] == 0xFF && bData_List[1] == 0x00 && bData_List[2] == 0x00 && bData_List[3] == 0x00)
                {
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Asks the device for the sum of DL_PageSize / 4 words at Addr and compares it with the
        /// same sum taken over page iIndex of Dict_DownloadData. The buffers are not discarded
        /// before sending, so any leftover input bytes count toward the 9 expected.
        /// </summary>
        private Boolean Sirius_Verify(uint Addr, int iIndex)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            buff = Pkt_Checksum(Addr, (uint)(DL_PageSize / 4));
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                }
                if (bData_List.Count == 9)
                {
                    goto CheckReply;
                }
            } while (Timeout < dTimeout_Verify);
            if (Timeout > dTimeout_Verify)
            {
                return bResult;
            }
            CheckReply:;

            if (bData_List.Count == 9)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x01) && (bData_List[3] == 0x00))
                {
                    if (bData_List[bData_List.Count - 1] == do_checksum(bData_List.ToArray(), 4))
                    {
                        // Words are read little-endian and the int sum wraps silently, since C#
                        // arithmetic is unchecked by default. For example, an erased 256-byte page
                        // of 0xFF is 64 words of −1, summing to −64 = 0xFFFFFFC0, so the reply
                        // must carry C0 FF FF FF in bytes 4 to 7.
                        int iPageSum = 0;
                        List<Byte> bPage_List = Dict_DownloadData[iIndex].ToList();
                        for (int i = 0; i < bPage_List.Count; i += 4)
                        {
                            iPageSum += bPage_List[i + 3] << 24 | bPage_List[i + 2] << 16 | bPage_List[i + 1] << 8 | bPage_List[i];
                        }

                        if (((iPageSum >> 0) & 0xFF) == bData_List[4] && ((iPageSum >> 8) & 0xFF) == bData_List[5]
                            && ((iPageSum >> 16) & 0xFF) == bData_List[6] && ((iPageSum >> 24) & 0xFF) == bData_List[7])
                        {
                            bResult = true;
                        }
                    }
                }
            }

            return bResult;
        }
        /// <summary>
        /// Reads one page. It requests DL_PageSize / 4 words, waits for DL_PageSize + 5 bytes (261
        /// for 256-byte pages), checks the last byte against the sum of the data bytes, and copies
        /// bytes from index 4 onward into bFlash_Data. On failure bFlash_Data is a fresh zero page.
        /// </summary>
        private Boolean Magpie_PageReadFlash(uint Addr, out byte[] bFlash_Data)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            bFlash_Data = new byte[DL_PageSize];
            buff = Pkt_Read(Addr, (uint)(DL_PageSize / 4));
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                }
                if (bData_List.Count == DL_PageSize + 5)
                {
                    goto CheckReply;
                }
            } while ((Timeout < dTimeout_PageRead) && (Define.bStop == false));
            if (Timeout > dTimeout_PageRead) return bResult;
            CheckReply:;

            if (bData_List.Count == DL_PageSize + 5)
            {
                byte bChecksum = do_checksum(bData_List.ToArray(), (uint)DL_PageSize);
                if (bData_List[bData_List.Count - 1] == bChecksum)
                {
                    for (int i = 0; i < DL_PageSize; i++)
                    {
                        bFlash_Data[i] = bData_List[4 + i];
                    }
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Same as Magpie_PageReadFlash, but it sets bit 26 (0x04000000) in the address itself, so
        /// callers pass the plain offset.
        /// </summary>
        private Boolean MagpieE_PageReadFlash(uint Addr, out byte[] bFlash_Data)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            bFlash_Data = new byte[DL_PageSize];
            buff = Pkt_Read(Addr | 0x04000000, (uint)(DL_PageSize / 4));
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);
                    Application.DoEvents();
                }
                if (bData_List.Count == DL_PageSize + 5)
                {
                    goto CheckReply;
                }
                Application.DoEvents();
            } while ((Timeout < dTimeout_PageRead) && (Define.bStop == false));
            if (Timeout > dTimeout_PageRead) return bResult;
            CheckReply:;

            if (bData_List.Count == DL_PageSize + 5)
            {
                byte bChecksum = do_checksum(bData_List.ToArray(), (uint)DL_PageSize);
                if (bData_List[bData_List.Count - 1] == bChecksum)
                {
                    for (int i = 0; i < DL_PageSize; i++)
                    {
                        bFlash_Data[i] = bData_List[4 + i];
                        Application.DoEvents();
                    }
                    bResult = true;
                }
            }

            return bResult;
        }
        /// <summary>
        /// Sends the page read request and returns true at once with a zero page. The reply is left
        /// unread in the input buffer.
        /// </summary>
        private Boolean test_PageReadFlash(uint Addr, out byte[] bFlash_Data)
        {
            bFlash_Data = new byte[DL_PageSize];

            byte[] buff = Pkt_Read(Addr, (uint)(DL_PageSize / 4));
            serialPort.Write(buff, 0, buff.Length);

            return true;
        }
        /// <summary>
        /// Sends one Pkt_Program frame and waits up to dTimeout_Program for 0xFF followed by three
        /// zero bytes. Define.bStop ends the wait with false.
        /// </summary>
        private Boolean Magpie_PageProgram(uint Addr, byte[] bDL_Data)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Program(Addr, (uint)(DL_PageSize / 4), bDL_Data);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();
            } while ((Timeout < dTimeout_Program) && (Define.bStop == false));
            if (Timeout > dTimeout_Program) return bResult;
            CheckReply:;

            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00)) bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// Writes the PROG key to the page address and waits for the same acknowledge.
        /// FW_Program_Magpie runs it before each page write and Magpie_PageLock after.
        /// </summary>
        private Boolean Magpie_PageUnlock(uint Addr)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Write(Addr, (uint)FTEFC_CMD_KEY.FTEFC_KEY_PROG);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();
            } while (!((Timeout > dTimeout_PageUnlock) || (Define.bStop == true)));
            if (Timeout > dTimeout_PageUnlock)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] + bData_List[2] + bData_List[3] == 0x00)) bResult = true;
            }

            return bResult;
        }
        /// <summary>
        /// Sends one PAGE_PROGRAM frame and waits up to dTimeout_Program (10 s) for exactly FF 00
        /// 00 00. It has no DoEvents or Define.bStop check, so F12 takes effect only between pages.
        /// </summary>
        private Boolean Sirius_PageProgram(uint Addr, byte[] bDL_Data)
        {
            Boolean bResult = false;
            byte[] buff;

            int iDataLen;

            List<Byte> bData_List = new List<Byte>();

            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Sirius_Program(Addr, (uint)(DL_PageSize / 4), bDL_Data);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                }
            } while (!(Timeout > dTimeout_Program));
            if (Timeout > dTimeout_Program)
            {
                return bResult;
            }
            CheckReply:;
            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x00) && (bData_List[3] == 0x00))
                    bResult = true;
            }
            return bResult;
        }
        /// <summary>
        /// Same exchange as Sirius_PageProgram, with DoEvents added inside the wait.
        /// </summary>
        private Boolean test_PageProgram(uint Addr, byte[] bDL_Data)
        {
            Boolean bResult = false;
            byte[] buff;
            int iDataLen;
            List<Byte> bData_List = new List<Byte>();
            DateTime timeNow, timeStart;
            Double Timeout = 0.00;

            serialPort.DiscardInBuffer();
            serialPort.DiscardOutBuffer();
            buff = Pkt_Sirius_Program(Addr, (uint)(DL_PageSize / 4), bDL_Data);
            serialPort.Write(buff, 0, buff.Length);
            bData_List.Clear();
            timeStart = DateTime.Now;
            do
            {
                timeNow = DateTime.Now;
                Timeout = (timeNow - timeStart).TotalSeconds;

                if ((iDataLen = serialPort.BytesToRead) > 0)
                {
                    byte[] bData = new byte[iDataLen];

                    serialPort.Read(bData, 0, iDataLen);
                    bData_List.AddRange(bData);

                    if (bData_List.Count == 4)
                    {
                        goto CheckReply;
                    }
                    Application.DoEvents();
                }
                Application.DoEvents();
            } while (Timeout < dTimeout_Program);
            if (Timeout > dTimeout_Program)
            {
                return bResult;
            }
            CheckReply:;

            if (bData_List.Count == 4)
            {
                if ((bData_List[0] == 0xFF) && (bData_List[1] == 0x00) && (bData_List[2] == 0x00) && (bData_List[3] == 0x00))
                    bResult = true;
            }
            return bResult;
        }

        /// <summary>
        /// Worker for Magpie_E images. It reads the remap, initialises and erases, programs and
        /// verifies 8 pages as the info block, then programs and verifies every page from the same
        /// start address, and finally reboots. Each step is retried up to iRetry times; the last
        /// failure logs, clears bResult_DL and jumps to DownloadStop. The catch also leads there,
        /// so the method finishes by setting Define.bStop, which releases btn_Program_Click's wait.
        /// </summary>
        private void FW_Program_Sirius()
        {
            UInt32 Page_Address, Final_Address;
            int Download_Page_Index = 0, Total_Download_Page_Count = 0;
            float percent_Progress = 0;
            Boolean bRetry = false;
            bSector =false;

            try
            {
                
                // If iRetry is 0, none of these retry loops run and each step is skipped without
                // failing the run.
                for (int i = 0; i < iRetry; i++)
                {
                    if (Sirius_GetRemap() == -1)
                    {
                        if (i == (iRetry - 1))
                        {
                            UpdateRichTextBox(richTextBox1, "Get Remap fail ... ", 0);
                            bResult_DL = false; goto DownloadStop;
                        }
                    }
                    else break;
                }

                #region Initial
                for (int i = 0; i < iRetry; i++)
                {
                    if (Sirius_Initial() != true)
                    {
                        if (i == (iRetry - 1))
                        {
                        UpdateRichTextBox(richTextBox1, "Initial ... NG", 0);
                        UpdateRichTextBox(richTextBox1, "Please check IC model or bin file first", 0);
                        bResult_DL = false;
                            goto DownloadStop;
                        }
                    }
                    else break;
                }
                Thread.Sleep(1000);
                #endregion

                #region Erase Flash
                UpdateRichTextBox(richTextBox1, "Erase Block ...", 1);
                if (bEraseAll_EN)
                {
                    // bRetry only marks a failed attempt that will be retried. A pass leaves it
                    // false and breaks; a failure sets it, and it is reset here so the next
                    // attempt starts clean.
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (vtefc_erase_all() != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Erase All Blocks: NG", 0);
                                goto DownloadStop;
                            }
                            else bRetry = true;
                        }
                        if (bRetry == false)
                        {
                            bRetry = false;
                            break;
                        }
                        else bRetry = false;
                    }
                }
                else
                {
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (vtefc_erase_partial() != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Erase Partial Sectors: NG", 0);
                                goto DownloadStop;
                            }
                            else bRetry = true;
                        }


                        if (bRetry == false)
                        {
                            bRetry = false;
                            break;
                        }
                        else bRetry = false;
                    }
                }
                UpdateRichTextBox(richTextBox1, "Erase Block ... Done", 1);
                #endregion
                
                #region Progrma Info Block
                Page_Address = 0x04000000;
                // Eight pages: 0x04000000 + 256 × 8 = 0x04000800 is the first address not written.
                // An image of fewer than 8 pages fails in this loop with KeyNotFoundException,
                // which the catch below turns into a failed run.
                Final_Address = (UInt32)(Page_Address + DL_PageSize * 8);

                Download_Page_Index = 0;
                Total_Download_Page_Count = 0;
                UpdateProgress_Initial(progressBar_Status, 7, 0, 1);
                UpdateRichTextBox(richTextBox1, "Program Info. Block ...", 1);
                do
                {
                    #region Write Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Sirius_PageProgram(Page_Address, Dict_DownloadData[Download_Page_Index]) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry ", 0);
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 1);
                            break;
                        }
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Total_Download_Page_Count);
                    percent_Progress = progressBar_Status.Value + 1;
                    // The label counts pages from 1, showing 1/8 up to 8/8.
                    UpdateLabel(label_DL_Status, "Program Page:" + percent_Progress.ToString() + "/8", 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Program Info Block ... Done", 1);
                #endregion
                #region Verify Info Block
                // Verification reads the same 8 addresses through Sirius_Verify, comparing the
                // device's sums with Dict_DownloadData pages 0 to 7.
                Page_Address = 0x04000000;
                Final_Address = (UInt32)(Page_Address + DL_PageSize * 8);

                Download_Page_Index = 0;
                Total_Download_Page_Count = 0;
                UpdateProgress_Initial(progressBar_Status, 7, 0, 1);
                UpdateRichTextBox(richTextBox1, "Verify Info. Block ...", 1);
                do
                {
                    #region Verify Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Sirius_Verify(Page_Address,Download_Page_Index) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry ", 0);
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 1);
                            break;
                        }
                    }
                    #endregion

                    UpdateProgress(progressBar_Status, Total_Download_Page_Count);
                    UpdateLabel(label_DL_Status, "Verify Page: " + (progressBar_Status.Value + 1).ToString() + "/" + 8, 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Verify Info. Block ... Done", 1);
                    #endregion
                #region Progrma Memory
                // Ceiling of DL_Size / DL_PageSize; padded images split exactly, for example
                // 264192 / 256 = 1032 pages. Convert.ToInt16 throws OverflowException above 32767
                // pages, and the catch turns that into a failed run.
                int iPageCount = Convert.ToInt16(Math.Ceiling(((double)DL_Size / (double)DL_PageSize)));
                // Starts again at 0x04000000 and index 0, so pages 0 to 7 are sent a second time
                // before the rest of the image.
                Page_Address = 0x04000000;
                Final_Address = (UInt32)(Page_Address + DL_PageSize * iPageCount);

                Download_Page_Index = 0;
                Total_Download_Page_Count = 0;
                // Maximum is iPageCount − 1 because the value runs from 0 to iPageCount − 1 while
                // the label adds 1.
                UpdateProgress_Initial(progressBar_Status, iPageCount - 1, 0, 1);
                UpdateRichTextBox(richTextBox1, "Program Memory Block ...", 1);
                do
                {
                    #region Write Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Sirius_PageProgram(Page_Address, Dict_DownloadData[Download_Page_Index]) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry ", 0);
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 1);
                            break;
                        }
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Total_Download_Page_Count);
                    UpdateLabel(label_DL_Status, "Program: " + (progressBar_Status.Value + 1).ToString() + " / " + iPageCount, 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Program Memory Block ... Done", 1);
                #endregion
                #region Verify Memory
                // Verification covers the same range as programming, page by page, through the
                // device-side sums of Sirius_Verify.
                Page_Address = 0x04000000;
                Final_Address = (UInt32)(Page_Address + DL_PageSize * iPageCount);

                Download_Page_Index = 0;
                Total_Download_Page_Count = 0;
                UpdateProgress_Initial(progressBar_Status, iPageCount - 1, 0, 1);
                UpdateRichTextBox(richTextBox1, "Verify Memory Block ...", 1);
                do
                {
                    #region Verify Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Sirius_Verify(Page_Address, Download_Page_Index) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry ", 0);
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;

                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 1);
                            break;
                        }
                    }
                    #endregion

                    UpdateProgress(progressBar_Status, Total_Download_Page_Count);
                    UpdateLabel(label_DL_Status, "Verify: " + (progressBar_Status.Value + 1).ToString() + " / " + iPageCount, 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Verify Memory Block ... Done", 1);
                UpdateRichTextBox(richTextBox1, "=== The D/L process has completed. ===", 5);
                #endregion
                // Reboot is reached only after every program and verify pass has succeeded.
                if(!Reboot())
                {
                    bResult_DL = false;
                    goto DownloadStop;
                }
            }
            catch (Exception ex)
            {
                bResult_DL = false;
                MessageBox.Show(ex.Message);
            }

        // Every exit path, including the catch, reaches this label. Define.bStop is the only
        // completion signal the UI thread watches.
        DownloadStop:;
            Define.bStop = true;
        }

        /// <summary>
        /// Worker for Magpie images. It pings, reads the remap and checks the model, then writes
        /// the memory block from image page 4 onward and the info block from pages 0 to 3,
        /// verifying each block by reading pages back and comparing bytes. Every page goes through
        /// unlock, program, lock and a dummy write, each retried up to iRetry times.
        /// </summary>
        private void FW_Program_Magpie()
        {
            UInt32 Page_Address, Final_Address;
            int Download_Page_Index = 0, Flash_Address_Offset = 0;
            byte[] bFlash_Data;
            try 
            {
                #region Check UPS
                for (int i = 0; i < iRetry; i++)
                {
                    if (Magpie_PingDevice() != true)
                    {
                        if (i == (iRetry - 1))
                        {
                            bResult_DL = false;
                            UpdateRichTextBox(richTextBox1, "sending pinging request ... NACK\n", 0);
                            goto DownloadStop;
                        }

                        
                    }
                    else break;

                    Application.DoEvents();
                }

                for (int i = 0; i < iRetry; i++)
                {
                    if (Magpie_GetRemap() == -1)
                    {
                        if(i == (iRetry - 1))
                        {
                            bResult_DL = false;
                            goto DownloadStop;
                        }
                    }
                    else break;
                    Application.DoEvents();
                }

                // On the last failed model check, the value read is named in the log (Magpie_E,
                // Magpie or eight hex digits) before the mismatch message. On success the name is
                // logged in green.
                for (int i = 0; i < iRetry; i++)
                {
                    int iGetModel = 0;
                    if (Check_Model((byte)IC_Type.Magpie, out iGetModel) != true)
                    {
                        if (i == (iRetry - 1))
                        {
                            switch (iGetModel)
                            {
                                case (int)IC_SN.Magpie_E:
                                    UpdateRichTextBox(richTextBox1, "IC Model: Magpie_E", 0);
                                    break;
                                case (int)IC_SN.Magpie:
                                    UpdateRichTextBox(richTextBox1, "IC Model: Magpie", 0);
                                    break;
                                default:
                                    UpdateRichTextBox(richTextBox1, "IC Model: " + iGetModel.ToString("X8"), 0);
                                    break;
                            }
                            bResult_DL = false;
                            UpdateRichTextBox(richTextBox1, "Programming mismatch between F/W and IC Model ... \n", 0);
                            goto DownloadStop;
                        }

                        
                    }
                    else
                    {
                        switch (iGetModel)
                        {
                            case (int)IC_SN.Magpie_E:
                                UpdateRichTextBox(richTextBox1, "IC Model: Magpie_E", 1);
                                break;
                            case (int)IC_SN.Magpie:
                                UpdateRichTextBox(richTextBox1, "IC Model: Magpie", 1);
                                break;
                            default:
                                UpdateRichTextBox(richTextBox1, "IC Model: " + iGetModel.ToString("X8"), 1);
                                break;
                        }
                        break;
                    }
                    Application.DoEvents();
                }
                #endregion

                // For example, with 8 pages the memory loop writes image pages 4 to 7 at
                // FTEFC_MEMB_BASE + 0 to + 768 and stops at base + 256 × (8 − 4) = base + 1024.
                int iPageCount = Convert.ToInt16(Math.Ceiling(((double)DL_Size / (double)DL_PageSize)));
                Page_Address = FTEFC_MEMB_BASE;
                Final_Address = (UInt32)(FTEFC_MEMB_BASE + DL_PageSize * (iPageCount - 4));

                // Flash_Address_Offset is the Dict_DownloadData key and runs 4 ahead of
                // Download_Page_Index, which drives the progress bar.
                Flash_Address_Offset = 4;
                Download_Page_Index = 0;
                // Maximum is iPageCount − 5 because progress runs from 0 to iPageCount − 5 over
                // the iPageCount − 4 memory pages.
                UpdateProgress_Initial(progressBar_Status, iPageCount - 1 - 4, 0, 1);
                UpdateRichTextBox(richTextBox1, "Program Memory Block ...", 1);
                do
                {
                    #region Write Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageUnlock(Page_Address) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Unlock: Retry " + i.ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Unlock: NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Unlock: Retry ", 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    // The page is written only after its unlock succeeded; a failure in any of the
                    // four steps stops the whole run.
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageProgram(Page_Address, Dict_DownloadData[Flash_Address_Offset]) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Write Page" + Flash_Address_Offset.ToString() + ": Retry ", 0);
                                UpdateRichTextBox(richTextBox1, "Write Page" + Flash_Address_Offset.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Write Page" + Flash_Address_Offset.ToString() + ": Retry " + (i + 1).ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageLock(Page_Address) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Lock: Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Lock: NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Page" + Flash_Address_Offset.ToString() + " Lock: Retry " + (i).ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_DummyWrite() != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "send dummy : Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "send dummy : NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "send dummy : Retry " + (i).ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);
                    UpdateLabel(label_DL_Status, (progressBar_Status.Value + 1).ToString() + "/" + (iPageCount - 4).ToString(), 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;
                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Program Memory Block ... Done", 1);
				
                Page_Address = FTEFC_MEMB_BASE;
                Final_Address = (UInt32)(FTEFC_MEMB_BASE + DL_PageSize * ((iPageCount) - 4));

                Flash_Address_Offset = 4;
                Download_Page_Index = 0;
                UpdateProgress_Initial(progressBar_Status, iPageCount - 4, 0, 1);
                UpdateRichTextBox(richTextBox1, "Verify Memory Block ...", 1);
                do
                {
                    #region Verify Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageReadFlash(Page_Address, out bFlash_Data) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Flash_Address_Offset.ToString() + ": Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Flash_Address_Offset.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            // The page read is stored under the same key as the image page before
                            // the byte-by-byte comparison.
                            Dict_ReadBackFlashData[Flash_Address_Offset] = bFlash_Data;
                            // Pages with key 510 or more are read but not compared. The retry loop
                            // then reads them iRetry times and moves on without failing the run.
                            if (Flash_Address_Offset < 510)
                            {
                                if (Dict_DownloadData[Flash_Address_Offset].SequenceEqual(Dict_ReadBackFlashData[Flash_Address_Offset]) != true)
                                {
                                    if (i == (iRetry - 1))
                                    {
                                        bResult_DL = false;
                                        UpdateRichTextBox(richTextBox1, "Verify Page" + Flash_Address_Offset.ToString() + ": Retry " + (i + 1).ToString(), 0);
                                        UpdateRichTextBox(richTextBox1, "Verify Page" + Flash_Address_Offset.ToString() + ": NG", 0);
                                        goto DownloadStop;
                                    }
                                }
                                else
                                {
                                    if (i > 0) UpdateRichTextBox(richTextBox1, "Verify Page" + Flash_Address_Offset.ToString() + ": Retry " + i.ToString(), 1);
                                    break;
                                }
                            }
                        }
                        Application.DoEvents();
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);
                    UpdateLabel(label_DL_Status, "Verify Page: " + (progressBar_Status.Value + 1).ToString() + "/" + (iPageCount - 4).ToString(), 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;
                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Verify Memory Block ... Done", 1);
                #region Progrma Info Block
                // Info block: image pages 0 to 3 go to four pages from FTEFC_INFB_BASE, after the
                // memory block has been written and verified.
                Page_Address = FTEFC_INFB_BASE;
                Final_Address = (UInt32)(FTEFC_INFB_BASE + DL_PageSize * 4);

                Download_Page_Index = 0;
                UpdateProgress_Initial(progressBar_Status, 3, 0, 1);
                UpdateRichTextBox(richTextBox1, "Program Info. Block ...", 1);
                do
                {
                    #region Write Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageUnlock(Page_Address) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Unlock: Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Unlock: NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Unlock: Retry " + i.ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageProgram(Page_Address, Dict_DownloadData[Download_Page_Index]) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Write Page" + Download_Page_Index.ToString() + ": Retry " + i.ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageLock(Page_Address) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Lock: Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Lock: NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "Page" + Download_Page_Index.ToString() + " Lock: Retry " + i.ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_DummyWrite() != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "send dummy : Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "send dummy : NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            if (i > 0) UpdateRichTextBox(richTextBox1, "send dummy : Retry " + (i).ToString(), 1);
                            break;
                        }
                        Application.DoEvents();
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);
                    // Progress is shown against a fixed total of 4.
                    UpdateLabel(label_DL_Status, "Program Page: " + (progressBar_Status.Value + 1).ToString() + "/" + "4", 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;
                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Program Info Block ... Done", 1);
                #endregion

                #region Verify Info Block
                // Reads back the four info pages and compares them byte by byte with
                // Dict_DownloadData keys 0 to 3.
                Page_Address = FTEFC_INFB_BASE;
                Final_Address = (UInt32)(FTEFC_INFB_BASE + DL_PageSize * 4);

                Download_Page_Index = 0;
                UpdateProgress_Initial(progressBar_Status, 3, 0, 1);
                UpdateRichTextBox(richTextBox1, "Verify Info. Block ...", 1);
                do
                {
                    #region Verify Page n
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageReadFlash(Page_Address, out bFlash_Data) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 0);
                                UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            Dict_ReadBackFlashData[Download_Page_Index] = bFlash_Data;
                            if (Dict_DownloadData[Download_Page_Index].SequenceEqual(Dict_ReadBackFlashData[Download_Page_Index]) != true)
                            {
                                if (i == (iRetry - 1))
                                {
                                    bResult_DL = false;
                                    UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry " + (i + 1).ToString(), 0);
                                    UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": NG", 0);
                                    goto DownloadStop;
                                }
                            }
                            else
                            {
                                if (i > 0) UpdateRichTextBox(richTextBox1, "Verify Page" + Download_Page_Index.ToString() + ": Retry " + i.ToString(), 1);
                                break;
                            }
                        }
                        Application.DoEvents();
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);

                    UpdateLabel(label_DL_Status, "Verify Page: " + (progressBar_Status.Value + 1).ToString() + "/" + "4", 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;
                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Verify Info. Block ... Done", 1);
                // Reboot runs only after both blocks have been written and verified.
                if(!Reboot())
                {
                    bResult_DL = false;
                    goto DownloadStop;
                }
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex);
            }

        DownloadStop:;
            Define.bStop = true;
        }

        /// <summary>
        /// Runs one program cycle on the UI thread. It reopens the port, checks the path,
        /// optionally sends the text reboot command, reloads and re-partitions the image, saves the
        /// path, and resets the buffers and UI. Then it starts the worker and pumps messages until
        /// Define.bStop. Afterwards it logs timing in green or red according to bResult_DL, closes
        /// the port, deletes the temp image and re-enables the controls.
        /// </summary>
        private void btn_Program_Click(object sender, EventArgs e)
        {
            // All run controls and the hot keys are disabled up front, and every early return
            // below must re-enable them.
            bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = false;
            Int32 iBinIndex = 0;
            bNoRebootCommand = cb_RebootCommand.Checked;
            #region Can Bus Initial

            #region Serial Port initial

            try
            {
                // Closing first makes Open start from a fresh handle even if the dialog left the
                // port open. An open failure, such as a port in use by another program, shows the
                // message and ends the run.
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                return;
            }
            #endregion
            try
            {
                // The temp image is deleted before Read_BinFile writes it again, since that method
                // does not truncate.
                if (File.Exists(sSaveResizebinPath + "\\TempBinFile.bin"))
                {
                    File.Delete(sSaveResizebinPath + "\\TempBinFile.bin");
                }
                if (textBox_FilePath.Text == String.Empty)
                {
                    UpdateRichTextBox(richTextBox1, "Please choose D / L file !!!", 0);
                    bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                    return;
                }

                // Case-sensitive search anywhere in the path: a name like app.bin passes, while
                // APP.BIN is rejected.
                iBinIndex = textBox_FilePath.Text.IndexOf(".bin");
                if (iBinIndex < 0)
                {
                    UpdateRichTextBox(richTextBox1, "Please choose Bin file !!!", 0);
                    bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                    return;
                }

                // The boot-mode wait ends early on Define.bStop, which the last run left set.
                Define.bStop = false;
                // Runs only when the skip box is unchecked. On failure the port is closed, so the
                // next run reopens it from scratch.
                if (!bNoRebootCommand)
                {
                    if (!Enter_boot_Mode())
                    {
                        UpdateRichTextBox(richTextBox1, "Enter boot mode fail !!!\nPlease re-power on !!!", 0);
                        if (serialPort.IsOpen)
                        {
                            serialPort.Close();
                        }
                        bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                        return;
                    }
                }
                Thread.Sleep(100);
                byte[] bData;
                uint uLength;
                // The image is read from disk again here, so the file's contents at this moment
                // are what gets programmed, not what was loaded earlier.
                Dict_DownloadData.Clear();

                Read_BinFile(bOS_Type, textBox_FilePath.Text, out bData, out uLength);
                bIC_Model = (byte)IC_Type.Magpie_E;
                DL_Size = (int)uLength;
                DL_PageSize = 256;
                comboBox_Type.SelectedIndex = bIC_Model;
                DownloadFile_Partition(DL_Size, DL_PageSize, bData);

                sFloder_Path = sSaveResizebinPath + "\\GalveVia Temp";

                if (!Directory.Exists(sFloder_Path))
                {
                    Directory.CreateDirectory(sFloder_Path);
                }
                logFileName = sFloder_Path + "\\Path.dat";
                if (File.Exists(logFileName))
                {
                    File.Delete(logFileName);
                }

                // Path.dat is recreated so the path just used becomes the one restored at the next
                // start-up.
                FileStream fs1 = new FileStream(logFileName, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs1);
                if (bOS_Type == (int)OS_Type.Traditional)
                {
                    sw.Write(textBox_FilePath.Text,System.Text.Encoding.UTF8);
                }
                else if (bOS_Type == (int)OS_Type.Simplified)
                {
                    sw.Write(textBox_FilePath.Text, System.Text.Encoding.GetEncoding(sOS_Simplified_Model));
                }
                sw.Flush();
                sw.Close();
                fs1.Close();
            }
            catch (Exception)
            {
                // Any file error, including a missing or locked image, ends here with the same
                // message as an empty path.
                UpdateRichTextBox(richTextBox1, "Please choose D / L file !!!", 0);
                bHot_Key = btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                return;
            }
            #endregion
            #region Arrangement Data
            // bResult_DL starts true and only the worker clears it; bEraseAll_EN picks the erase
            // packet FW_Program_Sirius sends.
            Define.bStop = false; bResult_DL = true;
            bEraseAll_EN = cb_EraseAll.Checked;

            Dict_ReadBackFlashData.Clear();
            // One zero page for each key from 0 to DL_Size / DL_PageSize − 1, so the Magpie verify
            // can assign read-back pages by key.
            for (int i = 0; i < DL_Size / DL_PageSize; i++)
            {
                Byte[] Temp = new byte[DL_PageSize];
                Dict_ReadBackFlashData.Add(i, Temp);
                Application.DoEvents();
            }

            richTextBox1.Clear();
            label_DL_Status.Text = String.Empty;
            label_DL_Status.ForeColor = System.Drawing.Color.LightGreen;
            // The worker resets the range per stage with UpdateProgress_Initial; this only clears
            // the bar before the first stage.
            progressBar_Status.Maximum = DL_Size / DL_PageSize;
            progressBar_Status.Minimum = 0;
            progressBar_Status.Step = 1;
            progressBar_Status.Value = 0;

            // The hidden boxes hold 20, 10 and 3 by default. Text that does not parse as a 16-bit
            // integer makes Convert throw here.
            iTX_Delay = Convert.ToInt16(textBox_Delay_TX.Text);
            iRX_Delay = Convert.ToInt16(textBox_Delay_RX.Text);
            iRetry = Convert.ToInt16(textBox_Retry.Text);

            Program_Start = DateTime.Now;
            UpdateRichTextBox(richTextBox1, "======== D/L Start ========", 1);
            UpdateRichTextBox(richTextBox1, "Start Time: " + Program_Start.ToString("yyyy-MM-dd HH:mm:ss") + "\n", 1);

            // bIC_Model was set to Magpie_E above, so this switch starts FW_Program_Sirius.
            switch (bIC_Model)
            {
                case (byte)IC_Mode.Magpie:
                    Thread_Func = new Thread(FW_Program_Magpie);
                    break;
                case (byte)IC_Mode.Magpie_E:
                    Thread_Func = new Thread(FW_Program_Sirius);
                    break;
                default:
                    break;
            }
            // A background thread cannot keep the process alive after the form exits.
            Thread_Func.IsBackground = true;
            Thread_Func.Start();
            // The wait pumps messages instead of blocking, so the form keeps painting, F12 is
            // handled, and the worker's Invoke calls get serviced. A plain Join here would leave
            // those Invoke calls waiting on a blocked UI thread.
            while (Define.bStop == false)
            {
                Thread.Sleep(0);
                Application.DoEvents();             //转交控制权产生动画效果
            }
            // The worker sets Define.bStop as its last statement, so it is normally finished by
            // now. Abort covers a thread still running.
            // Join waits for an aborted worker's box, so that it and the log never use the X server
            // at once.
            if (Thread_Func.IsAlive) Thread_Func.Abort();
            Program_Stop = DateTime.Now;
            Thread_Func.Join();

            if (bResult_DL == true)
            {
                UpdateRichTextBox(richTextBox1, "Stop Time: " + Program_Stop.ToString("yyyy-MM-dd HH:mm:ss"), 1);
                totalSec = (Program_Stop - Program_Start).TotalSeconds;
                UpdateRichTextBox(richTextBox1, "Total Time(Sec): " + totalSec.ToString("0.00"), 1);
                UpdateRichTextBox(richTextBox1, "======== D/L Stop ========", 1);
            }
            else
            {
                UpdateRichTextBox(richTextBox1, "Stop Time: " + Program_Stop.ToString("yyyy-MM-dd HH:mm:ss"), 0);
                totalSec = (Program_Stop - Program_Start).TotalSeconds;
                UpdateRichTextBox(richTextBox1, "Total Time(Sec): " + totalSec.ToString("0.00"), 0);
                UpdateRichTextBox(richTextBox1, "======== D/L Stop ========", 0);
            }

            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (serialPort.IsOpen)
            {
                serialPort.Close();
            }

            // The padded temp image is removed after every run, whatever the outcome.
            if (File.Exists(sSaveResizebinPath + "\\TempBinFile.bin"))
            {
                File.Delete(sSaveResizebinPath + "\\TempBinFile.bin");
            }
            #endregion
            bHot_Key = true;
            btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
        }

        /// <summary>
        /// Dumps 8 info pages, then the memory area that follows them, into Dict_ReadBackFlashData.
        /// Both passes read through bit 26 (0x04000000); the memory pass goes on from index 8.
        /// </summary>
        private void FW_Dump_Magpie_E()
        {
            try
            {
                UInt32 Page_Address, Final_Address;
                int Download_Page_Index = 0, Total_Download_Page_Count = 0;

                #region Dump Info Block
                Page_Address = 0x04000000;
                Final_Address = (UInt32)(Page_Address + DL_PageSize * 8);

                Download_Page_Index = 0;
                Total_Download_Page_Count = 0;
                UpdateProgress_Initial(progressBar_Status, 7, 0, 1);
                UpdateRichTextBox(richTextBox1, "Dump Info. Block ...", 1);
                do
                {
                    #region Read Page n
                    byte[] bFlash_Data;
                    // Info pages get one attempt each, while the memory pages below are retried up
                    // to iRetry times.
                    if (Magpie_PageReadFlash(Page_Address | 0x04000000, out bFlash_Data) != true)
                    {
                        bResult_DL = false;
                        UpdateRichTextBox(richTextBox1, "Dump Page" + Download_Page_Index.ToString() + ": NG", 0);
                        goto DownloadStop;
                    }
                    else
                    {
                        Dict_ReadBackFlashData[Download_Page_Index] = bFlash_Data;
                    }
                    #endregion
                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    // Progress is set to the count minus one, so it runs from 0 to 7 against
                    // Maximum 7.
                    UpdateProgress(progressBar_Status, Total_Download_Page_Count - 1);
                    UpdateLabel(label_DL_Status, "Dump Page: " + (progressBar_Status.Value + 1).ToString() + "/" + (8).ToString(), 3);

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Dump Info. Block ... Done", 1);
                #endregion

                #region Dump Memory Area

                // With DL_Size 520192 and 256-byte pages: pages 8..2031, 2032 - 8 = 2024 pages,
                // ending at 256 × 2032 = 520192.
                Page_Address = (UInt32)(DL_PageSize * 8);
                Final_Address = (UInt32)(DL_PageSize * (DL_Size / DL_PageSize));

                // Keys continue from 8, matching the page offset, so Dict_ReadBackFlashData holds
                // the dump in address order for Write_BinFile.
                Download_Page_Index = 8;
                Total_Download_Page_Count = 0;
                UpdateProgress_Initial(progressBar_Status, (DL_Size / DL_PageSize) - 8, 0, 1);
                UpdateRichTextBox(richTextBox1, "Dump Memory Block ...", 1);
                do
                {
                    #region Read Page n
                    byte[] bFlash_Data;
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageReadFlash(Page_Address | 0x04000000, out bFlash_Data) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Dump Page" + Download_Page_Index.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            Dict_ReadBackFlashData[Download_Page_Index] = bFlash_Data;
                            break;
                        }
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Total_Download_Page_Count);
                    UpdateLabel(label_DL_Status, "Dump Page: " + (progressBar_Status.Value + 1).ToString() + "/" + ((DL_Size / DL_PageSize) - 8).ToString(), 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Download_Page_Index = Download_Page_Index + 1;
                    Total_Download_Page_Count += 1;

                    Thread.Sleep(iLoop_Delay);
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Dump Memory Block ... Done", 1);
                #endregion

            }
            catch (Exception ex)
            {
                MessageBox.Show("Error: " + ex);
            }

        DownloadStop:;
            Define.bStop = true;
        }
        /// <summary>
        /// Dumps the Magpie layout: memory pages from FTEFC_MEMB_BASE are stored under keys 4
        /// onward, then four info pages from FTEFC_INFB_BASE under keys 0 to 3, so the saved file
        /// puts the info block first.
        /// </summary>
        private void FW_Dump_Magpie()
        {
            try
            {
                UInt32 Page_Address, Final_Address;
                int Flash_Address_Offset;
                int Download_Page_Index = 0;

                #region Dump Memory Block
                Page_Address = FTEFC_MEMB_BASE;
                // The memory pass covers DL_Size / DL_PageSize − 4 pages, leaving the first four
                // keys for the info block read afterwards.
                Final_Address = (UInt32)(FTEFC_MEMB_BASE + DL_PageSize * (DL_Size / DL_PageSize - 4));

                Flash_Address_Offset = 4;
                Download_Page_Index = 0;
                UpdateProgress_Initial(progressBar_Status, (DL_Size / DL_PageSize) - 4, 0, 1);
                UpdateRichTextBox(richTextBox1, "Dump Memory Block ...", 1);
                do
                {
                    #region Read Page n
                    byte[] bFlash_Data;
                    for (int i = 0; i < iRetry; i++)
                    {
                        if (Magpie_PageReadFlash(Page_Address, out bFlash_Data) != true)
                        {
                            if (i == (iRetry - 1))
                            {
                                bResult_DL = false;
                                UpdateRichTextBox(richTextBox1, "Dump Page" + Flash_Address_Offset.ToString() + ": NG", 0);
                                goto DownloadStop;
                            }
                        }
                        else
                        {
                            Dict_ReadBackFlashData[Flash_Address_Offset] = bFlash_Data;
                            break;
                        }
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);
                    UpdateLabel(label_DL_Status, "Dump Page: " + (progressBar_Status.Value + 1).ToString() + "/" + ((DL_Size / DL_PageSize) - 4).ToString(), 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;

                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Dump Memory Block ... Done", 1);

                #endregion
                #region Dump Info Block
                Page_Address = FTEFC_INFB_BASE;
                Final_Address = (UInt32)(FTEFC_INFB_BASE + DL_PageSize * 4);

                Download_Page_Index = 0;
                UpdateProgress_Initial(progressBar_Status, 3, 0, 1);
                UpdateRichTextBox(richTextBox1, "Dump Info. Block ...", 1);
                do
                {
                    #region Read Page n
                    byte[] bFlash_Data;
                    // Info pages are read once each, with no retry; a single failed read ends the
                    // dump.
                    if (Magpie_PageReadFlash(Page_Address, out bFlash_Data) != true)
                    {
                        bResult_DL = false;
                        UpdateRichTextBox(richTextBox1, "Dump Page" + Download_Page_Index.ToString() + ": NG", 0);
                        goto DownloadStop;
                    }
                    else
                    {
                        Dict_ReadBackFlashData[Download_Page_Index] = bFlash_Data;
                    }
                    #endregion
                    UpdateProgress(progressBar_Status, Download_Page_Index);
                    UpdateLabel(label_DL_Status, "Dump Page: " + (progressBar_Status.Value + 1).ToString() + "/" + "4", 3);

                    Page_Address = (UInt32)(Page_Address + DL_PageSize);
                    Flash_Address_Offset = Flash_Address_Offset + 1;
                    Download_Page_Index = Download_Page_Index + 1;
                    Thread.Sleep(iLoop_Delay);
                    Application.DoEvents();
                } while (!((Page_Address >= Final_Address) || (Define.bStop == true)));
                UpdateRichTextBox(richTextBox1, "Dump Info. Block ... Done", 1);
                #endregion
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        DownloadStop:;
            Define.bStop = true;
        }

        /// <summary>
        /// Runs a dump on the UI thread. It opens the port, reads the remap up to iRetry times,
        /// starts FW_Dump_Magpie_E and pumps messages until Define.bStop. It then logs timing and
        /// writes Dict_ReadBackFlashData to the file named in the hidden box, in AppDirectory. The
        /// file is written even after a failed run and then holds zero pages for anything not read.
        /// </summary>
        private void btn_GetFlash_Click(object sender, EventArgs e)
        {
            btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled=false;
            #region Can Bus Initial

            #region Serial Port initial
            try
            {
                if (serialPort.IsOpen) serialPort.Close();
                serialPort.Open();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
                return;
            }
            #endregion
            #endregion

            iTX_Delay = Convert.ToInt16(textBox_Delay_TX.Text);
            iRX_Delay = Convert.ToInt16(textBox_Delay_RX.Text);
            iRetry = Convert.ToInt16(textBox_Retry.Text);


            #region Arrangement Data
            bHot_Key = false;
            Define.bStop = false; bResult_DL = true;

            Dict_ReadBackFlashData.Clear();
            // Pre-filled using the DL_Size of the previous load, since DL_Size is set to 520192
            // only further down. The worker's indexer writes add any keys beyond that.
            for (int i = 0; i < DL_Size / DL_PageSize; i++)
            {
                Byte[] Temp = new byte[DL_PageSize];
                Dict_ReadBackFlashData.Add(i, Temp);
                Application.DoEvents();
            }

            richTextBox1.Clear();
            label_DL_Status.Text = string.Empty;
            label_DL_Status.ForeColor = System.Drawing.Color.LightGreen;
            progressBar_Status.Maximum = DL_Size / DL_PageSize;
            progressBar_Status.Minimum = 0;
            progressBar_Status.Step = 1;
            progressBar_Status.Value = 0;

            // An existing dump file is deleted first because Write_BinFile opens it without
            // truncating.
            logFileName = AppDirectory + "\\" + textBox_Dump_FileName.Text + ".bin";
            if (File.Exists(logFileName))
                File.Delete(logFileName);

            UpdateRichTextBox(richTextBox1, "================= Dump Start =================", 1);
            Program_Start = DateTime.Now;
            UpdateRichTextBox(richTextBox1, "Start Time: " + Program_Start.ToString("yyyy-MM-dd HH-mm-ss"), 1);

            for (int i = 0; i < iRetry; i++)
            {
                // Sirius_GetRemap runs here on the UI thread and can block the form for several
                // seconds per try.
                if (Sirius_GetRemap() == -1)
                {
                    if (i == (iRetry - 1))
                    {
                        bResult_DL = false;
                        Define.bStop = true;
                        // On remap failure the worker is never started. Thread_Func may still hold
                        // the previous run's finished thread, so the checks and Join below return
                        // at once.
                        goto DownloadStop;
                    }
                }
                else break;
                Application.DoEvents();
            }

            UpdateRichTextBox(richTextBox1, "IC Model: Magpie_E", 1);
            bIC_Model = (byte)IC_Type.Magpie_E;
            comboBox_Type.SelectedIndex = bIC_Model;
            // Fixed dump size: 520192 / 256 = 2032 pages.
            DL_Size = 520192;
            DL_PageSize = 256;

            switch (bIC_Model)
            {
                case (byte)IC_Mode.Magpie:
                    Thread_Func = new Thread(FW_Dump_Magpie);
                    break;
                case (byte)IC_Mode.Magpie_E:
                    Thread_Func = new Thread(FW_Dump_Magpie_E);
                    break;
                default:
                    break;
            }

            Thread_Func.IsBackground = true;
            Thread_Func.Start();
        #endregion

        DownloadStop:;
            #region Download End
            // The same message-pumping wait as in btn_Program_Click keeps the worker's Invoke
            // calls serviced until it sets Define.bStop.
            while (Define.bStop == false)
            {
                Thread.Sleep(0);
                Application.DoEvents();
            }
            if (Thread_Func != null && Thread_Func.IsAlive) Thread_Func.Abort();
            Program_Stop = DateTime.Now;
            if (Thread_Func != null) Thread_Func.Join();
            if (bResult_DL == true)
            {
                UpdateRichTextBox(richTextBox1, "Stop Time: " + Program_Stop.ToString("yyyy-MM-dd HH-mm-ss"), 1);
                totalSec = (Program_Stop - Program_Start).TotalSeconds;
                UpdateRichTextBox(richTextBox1, "Total Time(Sec): " + totalSec.ToString("0.00"), 1);
                UpdateRichTextBox(richTextBox1, "================= Dump Stop =================", 1);
            }
            else
            {
                UpdateRichTextBox(richTextBox1, "Stop Time: " + Program_Stop.ToString("yyyy-MM-dd HH-mm-ss"), 0);
                totalSec = (Program_Stop - Program_Start).TotalSeconds;
                UpdateRichTextBox(richTextBox1, "Total Time(Sec): " + totalSec.ToString("0.00"), 0);
                UpdateRichTextBox(richTextBox1, "================= Dump Stop =================", 0);
            }

            Write_BinFile(bOS_Type, logFileName, Dict_ReadBackFlashData);

            GC.Collect();
            GC.WaitForPendingFinalizers();

            if (serialPort.IsOpen) serialPort.Close();
            #endregion
            bHot_Key = true;
            btn_Program.Enabled = btn_Load.Enabled = btn_GetFlash.Enabled = cb_EraseAll.Enabled = cb_RebootCommand.Enabled = true;
        }

        
        /// <summary>
        /// Sums 32-bit little-endian words from pages Start_Index to End_Index and stores the low
        /// 32 bits of the sum, little-endian, at byte 140 + (iCalData_Count − 8) × 4 of page
        /// End_Index, changing that page in place. Each page is read as 256 bytes. With
        /// iCalData_Count 21 it sums the first 176 words (155 + 21), which needs at least three
        /// pages, and writes at byte 192.
        /// </summary>
        private void Calculate_NVRAM_Checksum(ref Dictionary<int, Byte[]> Dict_NVRAM, int Start_Index, int End_Index, int iCalData_Count)
        {
            List<Int32> iData_Buffs = new List<Int32>();
            Int32 iData_Buff = 0, iCounter = 0;
            for (iCounter = Start_Index; iCounter <= End_Index; iCounter++)
            {
                Byte[] bData = Dict_NVRAM[iCounter];
                for(int i=0;i<256;i+=4)
                {
                    iData_Buffs.Add(bData[i+3] << 24 | bData[i+2] << 16 | bData[i+1] << 8 | bData[i]);
                    Application.DoEvents();
                }
                Application.DoEvents();
            }
            // The two loops together cover words 0 to 154 + iCalData_Count; any further words
            // collected are ignored.
            for (iCounter = 0; iCounter <= 154; iCounter++)
            {
                iData_Buff += iData_Buffs[iCounter];
                Application.DoEvents();
            }
            for (iCounter = 155; iCounter < 155 + iCalData_Count; iCounter++)
            {
                iData_Buff += iData_Buffs[iCounter];
                Application.DoEvents();
            }

            int CS_Index = 140 + ((iCalData_Count - 8) * 4);
            Byte[] CS_Buff = Dict_NVRAM[End_Index];
            // The sum wraps in Int32. Masking with a long constant sign-extends the int first, so
            // the top byte comes out correctly even when the sum is negative.
            CS_Buff[CS_Index + 3] = (byte)((iData_Buff & 0xFF000000L) >> 24);
            CS_Buff[CS_Index + 2] = (byte)((iData_Buff & 0x00FF0000) >> 16);
            CS_Buff[CS_Index + 1] = (byte)((iData_Buff & 0x0000FF00) >> 8);
            CS_Buff[CS_Index] = (byte)((iData_Buff & 0x000000FF));

            Array.Copy(CS_Buff, 140, Dict_NVRAM[End_Index], 140, 4);
        }
        #endregion
    }
}
