using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using PrileDex;

namespace PrileDex.Tests
{
    /// <summary>
    /// Base of the tests: starts stubs/isp_device.py on a path of its own, creates fmMain and
    /// reaches its private members by reflection. The form is never closed, since its
    /// FormClosing handler ends the process.
    /// </summary>
    public abstract class FormTest : IDisposable
    {
        protected const BindingFlags Members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;
        protected readonly fmMain Form = new fmMain();
        protected readonly string PortPath = "/tmp/ttyISP-test-" + Guid.NewGuid().ToString("N");
        private readonly StringBuilder deviceLog = new StringBuilder();
        private Process device;

        protected object Get(string name) => typeof(fmMain).GetField(name, Members).GetValue(Form);

        protected object Call(string name, params object[] args) => typeof(fmMain).GetMethod(name, Members).Invoke(Form, args);

        protected System.IO.Ports.SerialPort Port => (System.IO.Ports.SerialPort)Get("serialPort");

        protected string DeviceLog
        {
            get { lock (deviceLog) return deviceLog.ToString(); }
        }

        protected void StartDevice()
        {
            string dir = Path.GetDirectoryName(typeof(FormTest).Assembly.Location);
            while (!File.Exists(Path.Combine(dir, "stubs", "isp_device.py"))) dir = Path.GetDirectoryName(dir);
            device = Process.Start(new ProcessStartInfo("python3", "-u " + Path.Combine(dir, "stubs", "isp_device.py") + " " + PortPath)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            device.OutputDataReceived += (s, e) => { lock (deviceLog) deviceLog.AppendLine(e.Data); };
            device.BeginOutputReadLine();
            for (int i = 0; i < 100 && !File.Exists(PortPath); i++) Thread.Sleep(100);
        }

        /// <summary>Sends a signal such as STOP or CONT to the stand-in.</summary>
        protected void SignalDevice(string signal) => Process.Start("kill", "-" + signal + " " + device.Id).WaitForExit();

        /// <summary>Opens the port on the stand-in as the COM dialog would, then shows the form.</summary>
        protected void ShowWithPortOpen()
        {
            StartDevice();
            Port.PortName = PortPath;
            Port.Open();
            Form.Show();
        }

        /// <summary>A .bin image of the given length that starts with the magic word F0 FF 01 20.</summary>
        protected static string WriteImage(int length)
        {
            byte[] image = new byte[length];
            for (int i = 0; i < length; i++) image[i] = (byte)(i * 7 + 3);
            new byte[] { 0xF0, 0xFF, 0x01, 0x20 }.CopyTo(image, 0);
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".bin");
            File.WriteAllBytes(path, image);
            return path;
        }

        public void Dispose()
        {
            if (Port.IsOpen) Port.Close();
            Form.Hide();
            if (device != null && !device.HasExited) device.Kill();
            device?.WaitForExit();
            File.Delete(PortPath);
        }
    }
}
