/*
 * Tests the connection settings dialog, the port list order, opening a missing port, when a device
 * dialog refreshes, and the refusal of an answer with a broken CRC. Message boxes are answered
 * through StandardWindows.AutoAnswer, which records each text and returns "Ok"; every test that
 * sets it resets it to null in finally, so message boxes in later tests behave normally again.
 * ProbeDialogClass records its hooks in a list, so a test can compare the order of refreshes, job
 * results and ready signals.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Ports;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Connection.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    public class ConnectionTests
    {
        /// <summary>A device dialog that logs its hooks; with refresh it reads the identification on every refresh.</summary>
        private class ProbeDialogClass : DeviceDialogClass
        {
            /// <summary>
            /// Shared between the UI thread and the test; the tests read it only after pumping or
            /// waiting.
            /// </summary>
            public readonly List<string> Events = new List<string>();

            public ProbeDialogClass(Hmg4kDeviceClass device, bool refresh)
                : base("ProbeDialog", device, refresh)
            {
                // A short interval lets a dozen refresh cycles pass within the wait of the refresh
                // test.
                this.SetRefreshInterval(5);
            }

            public void Start(JobClass job)
            {
                this.Schedule(job);
            }

            protected override void OnRefresh()
            {
                this.Events.Add("Refresh");
                // Each refresh queues one identification job, whose end raises Success or Error
                // and then Ready.
                this.Schedule(new ReceiveIdentificationJobClass(this.device));
            }

            protected override void OnTransmissionSuccess()
            {
                this.Events.Add("Success");
            }

            protected override void OnTransmissionError()
            {
                // CurrentJob is still the failed job here, so its ErrorMessage can go into the
                // log.
                this.Events.Add("Error " + this.CurrentJob.ErrorMessage);
            }

            protected override void OnTransmitterReady()
            {
                this.Events.Add("Ready");
            }
        }

        [Fact]
        public void ConnectionSettingsKeepBadInputOutAndWriteGoodInput()
        {
            // The program starts with an old port name and custom serial values, so the test can
            // see whether a refused Ok leaves them untouched.
            Program start = new Program("/dev/old");
            PortSettingsClass settings = start.Settings;
            settings.BaudRate = 9600;
            settings.DataBits = 7;
            settings.Parity = Parity.Even;
            settings.StopBits = StopBits.Two;
            List<string> messages = new List<string>();
            StandardWindows.AutoAnswer = (kind, text) =>
            {
                messages.Add(text);
                return "Ok";
            };
            try
            {
                string shown = null;
                bool stayedOpen = false;
                MessageResultEnum result = UiClass.RunModal(start.ShowConnectionSettings, form =>
                {
                    // The first run records what the dialog shows, then enters an empty port and a
                    // baud rate of 99 and presses Ok.
                    shown = UiClass.Find<ComboBox>(form, "PortName").Text + " " + UiClass.Find<ComboBox>(form, "Baudrate").Text;
                    UiClass.Find<ComboBox>(form, "PortName").Text = "";
                    UiClass.Find<ComboBox>(form, "Baudrate").Text = "99";
                    UiClass.Press(form, "Ok");
                    // A refused Ok must keep the form open; Cancel then ends the modal loop.
                    stayedOpen = form.Visible;
                    UiClass.Press(form, "Cancel");
                });
                Assert.Equal("/dev/old 9600", shown);
                Assert.True(stayedOpen);
                Assert.Equal(MessageResultEnum.Cancel, result);
                // Both bad fields are reported in one message, and nothing is written to the
                // settings.
                Assert.Single(messages);
                Assert.Contains("Comport", messages[0]);
                Assert.Contains("Baudrate", messages[0]);
                Assert.Equal("/dev/old", settings.PortName);
                Assert.Equal(9600, settings.BaudRate);
                Assert.Equal(Parity.Even, settings.Parity);

                result = UiClass.RunModal(start.ShowConnectionSettings, form =>
                {
                    UiClass.Find<ComboBox>(form, "PortName").Text = "/dev/new";
                    UiClass.Find<ComboBox>(form, "Baudrate").Text = "1000000";
                    UiClass.Press(form, "Ok");
                });
                Assert.Equal(MessageResultEnum.Ok, result);
                Assert.Single(messages);
                Assert.Equal(PortSettingsClass.KindEnum.SerialPort, settings.Kind);
                Assert.Equal("/dev/new", settings.PortName);
                Assert.Equal(1000000, settings.BaudRate);
                // A good Ok writes 8 data bits, no parity and one stop bit, replacing the Even
                // parity and two stop bits set at the start.
                Assert.Equal(8, settings.DataBits);
                Assert.Equal(Parity.None, settings.Parity);
                Assert.Equal(StopBits.One, settings.StopBits);
            }
            finally
            {
                StandardWindows.AutoAnswer = null;
                start.BaseDialog.Close();
            }
        }

        [Fact]
        public void PortsSortByNumberThenNamesWithoutNumber()
        {
            // PortComparer is a private nested type, so it is found and created through
            // reflection.
            Type comparerType = typeof(ConnectionSettingsDialog).GetNestedType("PortComparer", BindingFlags.NonPublic);
            IComparer<string> comparer = (IComparer<string>)Activator.CreateInstance(comparerType, true);
            string[] ports = { "ttyUSB0", "COM10", "COM2" };
            Array.Sort(ports, comparer);
            // Names sort by their number, so COM2 comes before COM10, and a name without a COM
            // number comes after them.
            Assert.Equal(new[] { "COM2", "COM10", "ttyUSB0" }, ports);
        }

        [Fact]
        public void ConnectToNoPortGivesMessage()
        {
            // A file name in the temp folder that does not exist, so opening it fails.
            Program start = new Program(Path.Combine(Path.GetTempPath(), "no-such-port"));
            List<string> messages = new List<string>();
            StandardWindows.AutoAnswer = (kind, text) =>
            {
                messages.Add(text);
                return "Ok";
            };
            try
            {
                Assert.False(start.Connect());
                Assert.False(start.IsConnected);
                Assert.Single(messages);
                // The failure is shown as a single message and Connect returns false.
                Assert.Contains("cannot be opened", messages[0]);
            }
            finally
            {
                StandardWindows.AutoAnswer = null;
                start.BaseDialog.Close();
            }
        }

        [Fact]
        public void DialogRefreshesOnlyBetweenJobsAndStopsAtClose()
        {
            using (LinkClass link = new LinkClass())
            {
                ProbeDialogClass dialog = new ProbeDialogClass(link.Device, true);
                dialog.Show();
                // Twelve events are four full cycles; the wait ends once they have arrived.
                UiClass.WaitFor(() => dialog.Events.Count >= 12);
                dialog.Close();
                int count = dialog.Events.Count;
                UiClass.Pump(300);
                // No event may follow Close, even after 300 ms of pumping.
                Assert.Equal(count, dialog.Events.Count);
                string[] cycle = { "Refresh", "Success", "Ready" };
                for (int i = 0; i < count; i++)
                {
                    // The fixed cycle shows a refresh is scheduled only after the previous job has
                    // ended and the transmitter is ready again.
                    Assert.Equal(cycle[i % 3], dialog.Events[i]);
                }
            }
        }

        [Fact]
        public void AnswerWithWrongCrcIsRefused()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hmg4k-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            string pc = Path.Combine(folder, "pc");
            string device = Path.Combine(folder, "device");
            // socat links two pseudo-terminals, one for the connection and one for the device end,
            // so the test needs socat on the path.
            Process socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + pc + " pty,raw,echo=0,link=" + device) { UseShellExecute = false });
            // The short timeout makes a lost answer end within the 800 ms pumped later.
            ConnectionClass connection = new ConnectionClass(new PortSettingsClass { PortName = pc }) { Timeout = 300 };
            ProbeDialogClass dialog = null;
            try
            {
                // socat creates the links shortly after it starts, so the test waits for both
                // files.
                UiClass.WaitFor(() => File.Exists(pc) && File.Exists(device));
                Assert.True(connection.Open());
                // A buffer size of 1 keeps writes to the device end from being held in the stream.
                FileStream deviceEnd = new FileStream(device, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
                // The device end answers the first request once, with a broken CRC.
                new Thread(() =>
                {
                    byte[] raw;
                    Hsi2FrameClass request = Hsi2FrameClass.Read(deviceEnd, out raw);
                    byte[] answer = new Hsi2FrameClass(FrameTypeEnum.Answer, request.ContentType, 0, new byte[] { 1, 2, 3 }).ToBytes();
                    // Flipping every bit of one byte near the end keeps the frame's length but
                    // makes its CRC wrong.
                    answer[answer.Length - 4] ^= 0xFF;
                    deviceEnd.Write(answer, 0, answer.Length);
                    deviceEnd.Flush();
                }) { IsBackground = true }.Start();

                dialog = new ProbeDialogClass(new Hmg4kDeviceClass(connection), false);
                dialog.Show();
                dialog.Start(new ReceiveIdentificationJobClass(dialog.Device));
                // A second job while the first is pending is ignored; it would end in a timeout error.
                dialog.Start(new ReceiveIdentificationJobClass(dialog.Device));
                // After the first two events, another 800 ms of pumping is more than the 300 ms
                // timeout, so a second job would have added a timeout error by then.
                UiClass.WaitFor(() => dialog.Events.Count >= 2);
                UiClass.Pump(800);
                Assert.Equal(2, dialog.Events.Count);
                // The broken CRC ends the job with an error, not a success, and Ready follows.
                Assert.Contains("CRC", dialog.Events[0]);
                Assert.StartsWith("Error", dialog.Events[0]);
                Assert.Equal("Ready", dialog.Events[1]);
            }
            finally
            {
                // Cleanup runs even on failure: the dialog, the port, the socat process and the
                // temp folder.
                dialog?.Close();
                connection.Close();
                socat.Kill();
                Directory.Delete(folder, true);
            }
        }
    }
}
