namespace PrileDex
{
    partial class fmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fmMain));
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.fileToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_setting = new System.Windows.Forms.ToolStripMenuItem();
            this.mi_exit = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripMenuItem();
            this.serialPort = new System.IO.Ports.SerialPort(this.components);
            this.textBox_FilePath = new System.Windows.Forms.TextBox();
            this.btn_Load = new System.Windows.Forms.Button();
            this.comboBox_Type = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox_Dump_FileName = new System.Windows.Forms.TextBox();
            this.btn_GetFlash = new System.Windows.Forms.Button();
            this.btn_Program = new System.Windows.Forms.Button();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.label_DL_Status = new System.Windows.Forms.Label();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.label_COM = new System.Windows.Forms.Label();
            this.progressBar_Status = new System.Windows.Forms.ProgressBar();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.comboBox1 = new System.Windows.Forms.ComboBox();
            this.textBox_Retry = new System.Windows.Forms.TextBox();
            this.textBox_Delay_RX = new System.Windows.Forms.TextBox();
            this.textBox_Delay_TX = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.label_Stopbit = new System.Windows.Forms.Label();
            this.label_Databit = new System.Windows.Forms.Label();
            this.label_Parity = new System.Windows.Forms.Label();
            this.label_Baudrate = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.cb_EraseAll = new System.Windows.Forms.CheckBox();
            this.cb_RebootCommand = new System.Windows.Forms.CheckBox();
            this.menuStrip1.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.Color.White;
            this.menuStrip1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.fileToolStripMenuItem,
            this.toolStripMenuItem2});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Padding = new System.Windows.Forms.Padding(8, 2, 0, 2);
            this.menuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.menuStrip1.Size = new System.Drawing.Size(246, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mi_setting,
            this.mi_exit});
            this.fileToolStripMenuItem.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.fileToolStripMenuItem.Name = "fileToolStripMenuItem";
            this.fileToolStripMenuItem.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.F)));
            this.fileToolStripMenuItem.Size = new System.Drawing.Size(50, 20);
            this.fileToolStripMenuItem.Text = "&COM";
            // 
            // mi_setting
            // 
            this.mi_setting.Name = "mi_setting";
            this.mi_setting.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.S)));
            this.mi_setting.Size = new System.Drawing.Size(163, 22);
            this.mi_setting.Text = "&Setting";
            this.mi_setting.Click += new System.EventHandler(this.mi_setting_Click);
            // 
            // mi_exit
            // 
            this.mi_exit.Name = "mi_exit";
            this.mi_exit.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Alt | System.Windows.Forms.Keys.E)));
            this.mi_exit.Size = new System.Drawing.Size(163, 22);
            this.mi_exit.Text = "&Exit";
            this.mi_exit.Click += new System.EventHandler(this.mi_exit_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(12, 20);
            // 
            // serialPort
            // 
            this.serialPort.DtrEnable = true;
            this.serialPort.ReadBufferSize = 2000;
            this.serialPort.RtsEnable = true;
            // 
            // textBox_FilePath
            // 
            this.textBox_FilePath.Location = new System.Drawing.Point(6, 21);
            this.textBox_FilePath.Name = "textBox_FilePath";
            this.textBox_FilePath.Size = new System.Drawing.Size(214, 22);
            this.textBox_FilePath.TabIndex = 33;
            // 
            // btn_Load
            // 
            this.btn_Load.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(255)))), ((int)(((byte)(128)))));
            this.btn_Load.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Load.Location = new System.Drawing.Point(12, 365);
            this.btn_Load.Name = "btn_Load";
            this.btn_Load.Size = new System.Drawing.Size(107, 34);
            this.btn_Load.TabIndex = 34;
            this.btn_Load.Text = "Load";
            this.btn_Load.UseVisualStyleBackColor = false;
            this.btn_Load.Click += new System.EventHandler(this.btn_Load_Click);
            // 
            // comboBox_Type
            // 
            this.comboBox_Type.FormattingEnabled = true;
            this.comboBox_Type.Items.AddRange(new object[] {
            "Magpie",
            "Magpie-E"});
            this.comboBox_Type.Location = new System.Drawing.Point(61, 40);
            this.comboBox_Type.Name = "comboBox_Type";
            this.comboBox_Type.Size = new System.Drawing.Size(171, 24);
            this.comboBox_Type.TabIndex = 47;
            this.comboBox_Type.Text = "Magpie";
            this.comboBox_Type.Visible = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 94);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(73, 16);
            this.label1.TabIndex = 46;
            this.label1.Text = "File Name";
            this.label1.Visible = false;
            // 
            // textBox_Dump_FileName
            // 
            this.textBox_Dump_FileName.Location = new System.Drawing.Point(6, 113);
            this.textBox_Dump_FileName.Name = "textBox_Dump_FileName";
            this.textBox_Dump_FileName.Size = new System.Drawing.Size(171, 22);
            this.textBox_Dump_FileName.TabIndex = 45;
            this.textBox_Dump_FileName.Text = "DumpFlash";
            this.textBox_Dump_FileName.Visible = false;
            // 
            // btn_GetFlash
            // 
            this.btn_GetFlash.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(128)))), ((int)(((byte)(0)))));
            this.btn_GetFlash.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_GetFlash.Location = new System.Drawing.Point(6, 141);
            this.btn_GetFlash.Name = "btn_GetFlash";
            this.btn_GetFlash.Size = new System.Drawing.Size(171, 34);
            this.btn_GetFlash.TabIndex = 44;
            this.btn_GetFlash.Text = "Dump (F1)";
            this.btn_GetFlash.UseVisualStyleBackColor = false;
            this.btn_GetFlash.Visible = false;
            this.btn_GetFlash.Click += new System.EventHandler(this.btn_GetFlash_Click);
            // 
            // btn_Program
            // 
            this.btn_Program.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(128)))), ((int)(((byte)(128)))), ((int)(((byte)(255)))));
            this.btn_Program.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btn_Program.Location = new System.Drawing.Point(125, 365);
            this.btn_Program.Name = "btn_Program";
            this.btn_Program.Size = new System.Drawing.Size(107, 34);
            this.btn_Program.TabIndex = 42;
            this.btn_Program.Text = "Program (F10)";
            this.btn_Program.UseVisualStyleBackColor = false;
            this.btn_Program.Click += new System.EventHandler(this.btn_Program_Click);
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.Color.Black;
            this.richTextBox1.Font = new System.Drawing.Font("Arial Narrow", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.richTextBox1.ForeColor = System.Drawing.Color.Lime;
            this.richTextBox1.Location = new System.Drawing.Point(6, 92);
            this.richTextBox1.Margin = new System.Windows.Forms.Padding(2, 3, 2, 3);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new System.Drawing.Size(214, 108);
            this.richTextBox1.TabIndex = 41;
            this.richTextBox1.Text = "";
            this.richTextBox1.WordWrap = false;
            // 
            // label_DL_Status
            // 
            this.label_DL_Status.AutoSize = true;
            this.label_DL_Status.Font = new System.Drawing.Font("Arial Narrow", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label_DL_Status.ForeColor = System.Drawing.Color.Magenta;
            this.label_DL_Status.Location = new System.Drawing.Point(90, 44);
            this.label_DL_Status.Name = "label_DL_Status";
            this.label_DL_Status.Size = new System.Drawing.Size(0, 16);
            this.label_DL_Status.TabIndex = 37;
            this.label_DL_Status.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.Filter = "*.bin | *.BIN";
            // 
            // label_COM
            // 
            this.label_COM.AutoSize = true;
            this.label_COM.ForeColor = System.Drawing.Color.Blue;
            this.label_COM.Location = new System.Drawing.Point(6, 18);
            this.label_COM.Name = "label_COM";
            this.label_COM.Size = new System.Drawing.Size(0, 14);
            this.label_COM.TabIndex = 47;
            // 
            // progressBar_Status
            // 
            this.progressBar_Status.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(192)))), ((int)(((byte)(0)))));
            this.progressBar_Status.Location = new System.Drawing.Point(6, 63);
            this.progressBar_Status.Name = "progressBar_Status";
            this.progressBar_Status.Size = new System.Drawing.Size(214, 23);
            this.progressBar_Status.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar_Status.TabIndex = 48;
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btn_GetFlash);
            this.groupBox1.Controls.Add(this.textBox_Dump_FileName);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBox_FilePath);
            this.groupBox1.Controls.Add(this.richTextBox1);
            this.groupBox1.Controls.Add(this.label_DL_Status);
            this.groupBox1.Controls.Add(this.progressBar_Status);
            this.groupBox1.Controls.Add(this.comboBox1);
            this.groupBox1.Location = new System.Drawing.Point(12, 57);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(228, 205);
            this.groupBox1.TabIndex = 48;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "F/W Download";
            // 
            // comboBox1
            // 
            this.comboBox1.Enabled = false;
            this.comboBox1.FormattingEnabled = true;
            this.comboBox1.Location = new System.Drawing.Point(49, 94);
            this.comboBox1.Name = "comboBox1";
            this.comboBox1.Size = new System.Drawing.Size(171, 24);
            this.comboBox1.TabIndex = 49;
            this.comboBox1.Text = "V6300E+VC7000";
            // 
            // textBox_Retry
            // 
            this.textBox_Retry.Location = new System.Drawing.Point(130, 46);
            this.textBox_Retry.Name = "textBox_Retry";
            this.textBox_Retry.Size = new System.Drawing.Size(46, 22);
            this.textBox_Retry.TabIndex = 54;
            this.textBox_Retry.Text = "3";
            this.textBox_Retry.Visible = false;
            // 
            // textBox_Delay_RX
            // 
            this.textBox_Delay_RX.Location = new System.Drawing.Point(78, 46);
            this.textBox_Delay_RX.Name = "textBox_Delay_RX";
            this.textBox_Delay_RX.Size = new System.Drawing.Size(46, 22);
            this.textBox_Delay_RX.TabIndex = 53;
            this.textBox_Delay_RX.Text = "10";
            this.textBox_Delay_RX.Visible = false;
            // 
            // textBox_Delay_TX
            // 
            this.textBox_Delay_TX.Location = new System.Drawing.Point(26, 46);
            this.textBox_Delay_TX.Name = "textBox_Delay_TX";
            this.textBox_Delay_TX.Size = new System.Drawing.Size(46, 22);
            this.textBox_Delay_TX.TabIndex = 52;
            this.textBox_Delay_TX.Text = "20";
            this.textBox_Delay_TX.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(111, 27);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(41, 16);
            this.label4.TabIndex = 51;
            this.label4.Text = "Retry";
            this.label4.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(78, 27);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(26, 16);
            this.label3.TabIndex = 50;
            this.label3.Text = "RX";
            this.label3.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(47, 27);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(25, 16);
            this.label2.TabIndex = 49;
            this.label2.Text = "TX";
            this.label2.Visible = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.label_COM);
            this.groupBox2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.groupBox2.Location = new System.Drawing.Point(12, 262);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(228, 41);
            this.groupBox2.TabIndex = 49;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Status";
            // 
            // label_Stopbit
            // 
            this.label_Stopbit.AutoSize = true;
            this.label_Stopbit.ForeColor = System.Drawing.Color.Blue;
            this.label_Stopbit.Location = new System.Drawing.Point(464, 18);
            this.label_Stopbit.Name = "label_Stopbit";
            this.label_Stopbit.Size = new System.Drawing.Size(0, 14);
            this.label_Stopbit.TabIndex = 4;
            // 
            // label_Databit
            // 
            this.label_Databit.AutoSize = true;
            this.label_Databit.ForeColor = System.Drawing.Color.Blue;
            this.label_Databit.Location = new System.Drawing.Point(291, 18);
            this.label_Databit.Name = "label_Databit";
            this.label_Databit.Size = new System.Drawing.Size(0, 14);
            this.label_Databit.TabIndex = 3;
            // 
            // label_Parity
            // 
            this.label_Parity.AutoSize = true;
            this.label_Parity.ForeColor = System.Drawing.Color.Blue;
            this.label_Parity.Location = new System.Drawing.Point(377, 18);
            this.label_Parity.Name = "label_Parity";
            this.label_Parity.Size = new System.Drawing.Size(0, 14);
            this.label_Parity.TabIndex = 2;
            // 
            // label_Baudrate
            // 
            this.label_Baudrate.AutoSize = true;
            this.label_Baudrate.ForeColor = System.Drawing.Color.Blue;
            this.label_Baudrate.Location = new System.Drawing.Point(138, 18);
            this.label_Baudrate.Name = "label_Baudrate";
            this.label_Baudrate.Size = new System.Drawing.Size(0, 14);
            this.label_Baudrate.TabIndex = 1;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
            this.pictureBox1.Location = new System.Drawing.Point(28, 22);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(185, 37);
            this.pictureBox1.TabIndex = 32;
            this.pictureBox1.TabStop = false;
            // 
            // cb_EraseAll
            // 
            this.cb_EraseAll.AutoSize = true;
            this.cb_EraseAll.BackColor = System.Drawing.Color.Red;
            this.cb_EraseAll.Location = new System.Drawing.Point(12, 310);
            this.cb_EraseAll.Name = "cb_EraseAll";
            this.cb_EraseAll.Size = new System.Drawing.Size(200, 20);
            this.cb_EraseAll.TabIndex = 55;
            this.cb_EraseAll.Text = "Erase All(Include Cal. Data)";
            this.cb_EraseAll.UseVisualStyleBackColor = false;
            // 
            // cb_RebootCommand
            // 
            this.cb_RebootCommand.AutoSize = true;
            this.cb_RebootCommand.BackColor = System.Drawing.Color.Red;
            this.cb_RebootCommand.Location = new System.Drawing.Point(12, 339);
            this.cb_RebootCommand.Name = "cb_RebootCommand";
            this.cb_RebootCommand.Size = new System.Drawing.Size(182, 20);
            this.cb_RebootCommand.TabIndex = 56;
            this.cb_RebootCommand.Text = "Skip Reboot 0 command";
            this.cb_RebootCommand.UseVisualStyleBackColor = false;
            // 
            // fmMain
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(246, 402);
            this.Controls.Add(this.cb_RebootCommand);
            this.Controls.Add(this.cb_EraseAll);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.comboBox_Type);
            this.Controls.Add(this.textBox_Retry);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.textBox_Delay_RX);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.textBox_Delay_TX);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.menuStrip1);
            this.Controls.Add(this.btn_Program);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.btn_Load);
            this.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Bold);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.MaximizeBox = false;
            this.Name = "fmMain";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Sirius(Ver:0.0.1)";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.fmMain_FormClosing);
            this.Load += new System.EventHandler(this.fmMain_Load);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.fmMain_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem fileToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem mi_setting;
        private System.Windows.Forms.ToolStripMenuItem mi_exit;
        internal System.IO.Ports.SerialPort serialPort;
        private System.Windows.Forms.TextBox textBox_FilePath;
        private System.Windows.Forms.Button btn_Load;
        private System.Windows.Forms.Label label_DL_Status;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        public System.Windows.Forms.RichTextBox richTextBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox_Dump_FileName;
        private System.Windows.Forms.ComboBox comboBox_Type;
        public System.Windows.Forms.Button btn_Program;
        public System.Windows.Forms.Button btn_GetFlash;
        public System.Windows.Forms.Label label_COM;
        private System.Windows.Forms.ProgressBar progressBar_Status;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        public System.Windows.Forms.Label label_Baudrate;
        public System.Windows.Forms.Label label_Parity;
        public System.Windows.Forms.Label label_Databit;
        public System.Windows.Forms.Label label_Stopbit;
        private System.Windows.Forms.TextBox textBox_Delay_RX;
        private System.Windows.Forms.TextBox textBox_Delay_TX;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox_Retry;
        private System.Windows.Forms.ComboBox comboBox1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Windows.Forms.ToolStripMenuItem toolStripMenuItem2;
        private System.Windows.Forms.CheckBox cb_EraseAll;
        private System.Windows.Forms.CheckBox cb_RebootCommand;
    }
}
