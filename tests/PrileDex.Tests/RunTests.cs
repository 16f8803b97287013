/*
 * Drives whole runs through the private key handler on a form whose port is open on isp_device.py.
 * Each test then checks two logs in order: the form's log text and the device process's stdout
 * log. Some tests pause and resume the device process with signals to hold a run at a known step.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using PrileDex;
using Xunit;

namespace PrileDex.Tests
{
    /// <summary>Program (F10), Dump (F1) and Stop (F12) against the device stand-in.</summary>
    public class RunTests : FormTest
    {
        private string Log => Form.richTextBox1.Text;

        /// <summary>
        /// Invokes the private KeyDown handler by reflection, so a key acts just as a real keypress
        /// would, on the calling thread.
        /// </summary>
        private void Press(Keys key) => Call("fmMain_KeyDown", Form, new KeyEventArgs(key));

        private void Check(string box) => ((CheckBox)Get(box)).Checked = true;

        /// <summary>Shows the form on the stand-in, chooses the image and presses F10.</summary>
        private void Program(string image)
        {
            // Only the first call starts the device and opens the port; later calls in the same
            // test reuse both.
            if (!Form.Visible) ShowWithPortOpen();
            ((TextBox)Get("textBox_FilePath")).Text = image;
            Press(Keys.F10);
        }

        private static byte[] Padded(string image)
        {
            byte[] data = File.ReadAllBytes(image);
            // Rounds the length up to a whole KiB, and Resize fills the new tail with zeros; 3000
            // gives (3000 + 1023) / 1024 * 1024 = 3072.
            Array.Resize(ref data, (data.Length + 1023) / 1024 * 1024);
            return data;
        }

        private static void AssertInOrder(string text, params string[] parts)
        {
            int at = 0;
            foreach (string part in parts)
            {
                // Each search starts where the previous part matched, so parts must appear in the
                // given order.
                at = text.IndexOf(part, at, StringComparison.Ordinal);
                Assert.True(at >= 0, "\"" + part + "\" missing in order from:\n" + text);
            }
        }

        [Fact]
        public void Program_with_defaults_boots_erases_sectors_programs_verifies_and_reboots()
        {
            string image = WriteImage(3000);
            Program(image);

            AssertInOrder(Log, "D/L Start", "Erase Block ... Done", "Program Info Block ... Done", "Verify Info. Block ... Done",
                "Program Memory Block ... Done", "Verify Memory Block ... Done", "=== The D/L process has completed. ===",
                "Reboot ... Done", "D/L Stop");
            Assert.True((bool)Get("bResult_DL"));
            // The program commands start at offset 0 and end at 0xB00 = 2816, which is 3072 − 256,
            // the start of the last 256-byte page of the padded image.
            AssertInOrder(DeviceLog, "text 'reboot 0'", "0x06 init/erase 1 at 0x00000002", "0x06 init/erase 1 at 0x00000003",
                "0x05 program 64 at 0x04000000", "0x05 program 64 at 0x04000B00");

            // The run must have left the port closed, since Open on an open port throws.
            Port.Open();
            // The run ends with Define.bStop set, which would end the read loop at once.
            typeof(fmMain).Assembly.GetType("PrileDex.Define").GetField("bStop").SetValue(null, false);
            // 12 reads of 256 bytes cover the 3072 bytes of the padded image.
            byte[] flash = new byte[3072];
            for (int page = 0; page < 12; page++)
            {
                // Invoke writes the out parameter back into args[1].
                object[] args = { (uint)(page * 256), null };
                Assert.True((bool)Call("MagpieE_PageReadFlash", args));
                ((byte[])args[1]).CopyTo(flash, page * 256);
            }
            Assert.Equal(Padded(image), flash);
        }

        [Fact]
        public void A_second_Program_waits_for_a_slow_boot_mode_reply()
        {
            // The first run is a full Program, so the second one below starts against a device
            // that has already rebooted once.
            Program(WriteImage(3000));
            // The stand-in answers "reboot 0" half a second late.
            SignalDevice("STOP");
            new Thread(() => { Thread.Sleep(500); SignalDevice("CONT"); }) { IsBackground = true }.Start();
            Press(Keys.F10);

            Assert.DoesNotContain("Enter boot mode fail", Log);
            Assert.Contains("=== The D/L process has completed. ===", Log);
        }

        [Fact]
        public void Program_with_Erase_All_and_Skip_Reboot_0_erases_all_and_sends_no_reboot_text()
        {
            Check("cb_EraseAll");
            // This box makes the run skip the reboot text, as the test name and the asserts below
            // show.
            Check("cb_RebootCommand");
            Program(WriteImage(3000));

            Assert.Contains("=== The D/L process has completed. ===", Log);
            Assert.Contains("0x80 erase all", DeviceLog);
            Assert.DoesNotContain("reboot 0", DeviceLog);
            // With Erase All, no single sector above the first is erased.
            Assert.DoesNotContain("init/erase 1 at 0x00000003", DeviceLog);
        }

        [Fact]
        public void Program_reports_a_missing_file_and_a_path_without_bin()
        {
            foreach (var (path, message) in new[] { ("", "Please choose D / L file !!!"), ("/tmp/image.hex", "Please choose Bin file !!!") })
            {
                // The empty path is checked first, then a path that does not end in .bin; the
                // buttons must be enabled again after each one.
                Program(path);

                Assert.Contains(message, Log);
                Assert.True(Form.btn_Program.Enabled && Form.btn_GetFlash.Enabled && ((Button)Get("btn_Load")).Enabled);
            }
            Assert.DoesNotContain("D/L Start", Log);
            // No command reached the device.
            Assert.DoesNotContain("0x", DeviceLog);
        }

        [Fact]
        public void Dump_after_Program_writes_the_flash_beside_the_executable()
        {
            string image = WriteImage(3000);
            Check("cb_RebootCommand");
            Program(image);
            string dump = Path.Combine((string)Get("AppDirectory"), "DumpFlash.bin");
            // Deleting first ensures that the file read below was written by this dump.
            File.Delete(dump);

            Press(Keys.F1);

            AssertInOrder(Log, "Dump Start", "Dump Info. Block ... Done", "Dump Memory Block ... Done", "Dump Stop");
            Assert.True((bool)Get("bResult_DL"));
            byte[] data = File.ReadAllBytes(dump);
            // The whole flash that the dump covers: the image, then the stand-in's erased pages.
            Assert.Equal(520192, data.Length);
            Assert.Equal(Padded(image), data.Take(3072));
            Assert.True(data.Skip(3072).All(b => b == 0xFF));
        }

        [Fact]
        public void F12_stops_a_running_Program()
        {
            Check("cb_RebootCommand");
            // This timer ticks on the test thread's message loop, so it fires while Program
            // further down is still running the F10 handler.
            var timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                if (!Log.Contains("Program Memory Block ...")) return;
                timer.Stop();
                // The page program that is under way ignores Define.bStop: a paused device holds
                // it there, so the worker cannot run on to "completed" before the UI thread aborts it.
                SignalDevice("STOP");
                Press(Keys.F12);
                // Program waits for the aborted worker, which shows its exception in a MessageBox
                // on its own thread: this thread lets the device go on and closes the box.
                new Thread(() =>
                {
                    // Searches for up to 100 × 100 ms = 10 s.
                    for (int i = 0; i < 100; i++)
                    {
                        Thread.Sleep(100);
                        for (int f = 0; f < Application.OpenForms.Count; f++)
                        {
                            Form box = Application.OpenForms[f];
                            // Any other visible form is taken as the worker's box.
                            if (box == Form || !box.Visible) continue;
                            SignalDevice("CONT");
                            // The box belongs to the worker's thread, so it is closed through
                            // Invoke.
                            box.Invoke(new MethodInvoker(box.Close));
                            return;
                        }
                    }
                }) { IsBackground = true }.Start();
            };
            timer.Start();

            // A 300 KiB image keeps memory programming busy long enough for the timer to catch it.
            Program(WriteImage(300 * 1024));

            // Program returns only after the worker thread has ended.
            Assert.False(((Thread)Get("Thread_Func")).IsAlive);
            AssertInOrder(Log, "Program Memory Block ...", "Stop Time", "Total Time", "D/L Stop");
            Assert.DoesNotContain("completed", Log);
            Assert.DoesNotContain(": NG", Log);
        }
    }
}
