/*
 * Checks how the main form starts. Showing it brings up the COM dialog, and that dialog's Open
 * button opens the typed port. It also checks that Read_BinFile pads an image to whole KiB, and
 * that a saved Path.dat reloads an image when the form loads.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using PrileDex;
using Xunit;

namespace PrileDex.Tests
{
    public class StartTests : FormTest
    {
        [Fact]
        public void Start_shows_the_COM_dialog_whose_open_button_opens_the_typed_port()
        {
            StartDevice();
            var dialog = (fmComport)Get("comport");
            var timer = new Timer { Interval = 200 };
            // Show returns only after the dialog has closed, so this tick fills in the dialog and
            // clicks Open while Show is still running.
            timer.Tick += (s, e) =>
            {
                if (!dialog.Visible) return;
                timer.Stop();
                ((ComboBox)dialog.Controls["comboBox_Port"]).Text = PortPath;
                ((Button)dialog.Controls["btn_Open"]).PerformClick();
            };
            timer.Start();

            Form.Show();

            // The dialog reaches the port and labels through this static reference.
            Assert.Same(Form, fmMain.MainForm);
            Assert.True(Port.IsOpen);
            Assert.Equal(PortPath, Form.label_COM.Text);
            Assert.False(dialog.Visible);
            Assert.True(((GroupBox)Get("groupBox1")).Enabled);
        }

        [Fact]
        public void Read_BinFile_pads_with_zeros_to_a_multiple_of_1024()
        {
            // Each pair is a file length and its expected padded length: 1000 → 1024, 1025 → 2048,
            // and 2048 stays 2048.
            foreach (var (length, padded) in new[] { (2048, 2048u), (1000, 1024u), (1025, 2048u) })
            {
                string path = WriteImage(length);
                Form.Read_BinFile(0, path, out byte[] data, out uint dataLength);

                Assert.Equal(padded, dataLength);
                Assert.Equal(File.ReadAllBytes(path), data.Take(length));
                // Every byte past the file's end is zero.
                Assert.All(data.Skip(length), b => Assert.Equal(0, b));
            }
        }

        [Fact]
        public void Load_restores_the_image_named_in_Path_dat()
        {
            string image = WriteImage(3000);
            string folder = Path.Combine(Application.StartupPath, "GalveVia Temp");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "Path.dat"), image);
            // Disabled first, so the assert below proves that loading enabled it.
            Form.btn_Program.Enabled = false;

            ShowWithPortOpen();

            Assert.Equal(image, ((TextBox)Get("textBox_FilePath")).Text);
            Assert.True(Form.btn_Program.Enabled);
            // 12 is 3072 / 256, the page count that RunTests reads back for a 3000-byte image.
            Assert.Equal(12, ((System.Collections.Generic.Dictionary<int, byte[]>)Get("Dict_DownloadData")).Count);
        }
    }
}
