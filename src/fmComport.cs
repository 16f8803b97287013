using System;
using System.Windows.Forms;

using System.IO.Ports;    //Serial Port

namespace PrileDex
{
    /// <summary>
    /// COM settings dialog. Opens fmMain's serialPort with the chosen settings and shows them in
    /// fmMain's status labels; closing it without opening leaves the port closed.
    /// </summary>
    public partial class fmComport : Form
    {
        public fmComport()
        {
            InitializeComponent();
        }

        private void fmComport_Load(object sender, EventArgs e)
        {
            // The list is editable, so a device path that is not listed can be typed.
            comboBox_Port.Items.Clear();
            comboBox_Port.Items.AddRange(SerialPort.GetPortNames());
            if (comboBox_Port.Text == String.Empty && comboBox_Port.Items.Count > 0) comboBox_Port.SelectedIndex = 0;
        }

        private void btn_Open_Click(object sender, EventArgs e)
        {
            SerialPort serialPort = fmMain.MainForm.serialPort;
            try
            {
                if (serialPort.IsOpen)
                {
                    serialPort.Close();
                }
                serialPort.PortName = comboBox_Port.Text;
                serialPort.BaudRate = Convert.ToInt32(comboBox_Baudrate.Text);
                serialPort.Parity = (Parity)Enum.Parse(typeof(Parity), comboBox_Parity.Text);
                serialPort.DataBits = Convert.ToInt32(comboBox_Databit.Text);
                serialPort.StopBits = (StopBits)Enum.Parse(typeof(StopBits), comboBox_Stopbit.Text);
                serialPort.Open();
            }
            catch (Exception ex)
            {
                // The dialog stays open for a correction.
                MessageBox.Show(ex.Message);
                return;
            }
            fmMain.MainForm.label_COM.Text = serialPort.PortName;
            fmMain.MainForm.label_Baudrate.Text = serialPort.BaudRate.ToString();
            fmMain.MainForm.label_Parity.Text = serialPort.Parity.ToString();
            fmMain.MainForm.label_Databit.Text = serialPort.DataBits.ToString();
            fmMain.MainForm.label_Stopbit.Text = serialPort.StopBits.ToString();
            this.Close();
        }
    }
}
