/*
 * Drives the firmware update wizard page by page, pressing the footer's forward button and
 * checking which named page control is visible. The server is python3's http.server on a free
 * loopback port, serving a folder tree found above the test binaries. xUnit builds a new instance
 * per test, so each test gets its own temp folder and an auto answer installed in the constructor.
 * Dispose resets that answer, closes the dialog and deletes the folder. Every test sets the static
 * DeviceUpdatePageClass.UpdateUrl before the wizard requests anything.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>
    /// The firmware download wizard as the start opens it, against folders served by python3's http.server.
    /// </summary>
    public class UpdateTests : IDisposable
    {
        /// <summary>
        /// Unique per test instance; Dispose deletes it recursively, together with everything the
        /// tests saved or served from it.
        /// </summary>
        private readonly string folder = Path.Combine(Path.GetTempPath(), "hmg4k-update-" + Guid.NewGuid().ToString("N"));
        private DeviceUpdateDialogClass dialog;

        public UpdateTests()
        {
            Directory.CreateDirectory(this.folder);
            // Messages are answered with OK; the folder prompt gets the answer the test puts in folderAnswer.
            StandardWindows.AutoAnswer = (kind, text) => kind == "Folder" ? this.folderAnswer : "Ok";
        }

        /// <summary>
        /// Read each time the folder prompt is answered, because the lambda captures this, so a
        /// test can change the answer between clicks.
        /// </summary>
        private string folderAnswer;

        [Fact]
        public void LatestFirmwareIsDownloadedWithItsContentIntoTheChosenFolder()
        {
            using (LinkClass link = new LinkClass())
            using (ServerClass server = new ServerClass(StandInFolder()))
            {
                DeviceUpdatePageClass.UpdateUrl = server.Url;
                this.Open(link.Device);

                this.Forward();
                Assert.True(this.Visible("ShowLatestUpdate"));
                Assert.Equal("Hmg4k_V02R17.bin", this.UpdatePage.GetText("UpdateDataTextBox"));

                this.Forward();
                Assert.True(this.Visible("SaveUpdate"));
                string before = this.UpdatePage.GetText("UpdateSaveAsTextBox");
                // A folder that was never created is refused, and the save-as text keeps its old
                // value. Only an existing folder gives that folder joined with the firmware file
                // name.
                this.folderAnswer = Path.Combine(this.folder, "missing");
                this.Click("SaveAsLink");
                Assert.Equal(before, this.UpdatePage.GetText("UpdateSaveAsTextBox"));
                this.folderAnswer = this.folder;
                this.Click("SaveAsLink");
                string target = Path.Combine(this.folder, "Hmg4k_V02R17.bin");
                Assert.Equal(target, this.UpdatePage.GetText("UpdateSaveAsTextBox"));

                // The last Forward downloads the file. The saved bytes must equal the served file
                // under Firmware/48, and the finished step allows only Back.
                this.Forward();
                UiClass.WaitFor(() => this.Visible("UpdateInfo"));
                Assert.Equal(File.ReadAllBytes(Path.Combine(StandInFolder(), "Firmware", "48", "Hmg4k_V02R17.bin")), File.ReadAllBytes(target));
                Assert.False(this.dialog.UpdatePage.NextEnabled);
                Assert.True(this.dialog.UpdatePage.BackEnabled);
            }
        }

        [Fact]
        public void WithoutDeviceAllFirmwareIsListedAndTheChosenOneIsSaved()
        {
            using (ServerClass server = new ServerClass(StandInFolder()))
            {
                DeviceUpdatePageClass.UpdateUrl = server.Url;
                // With no device, the wizard lists every firmware, newest first, instead of
                // picking the latest one.
                this.Open(null);

                this.Forward();
                Assert.True(this.Visible("ShowAllUpdates"));
                ComboBox list = (ComboBox)this.Find("UpdateListBox");
                Assert.Equal(new[] { "Hmg4k_V02R17.bin", "Hmg4k_V02R15.bin" }, list.Items.Cast<object>().Select(item => item.ToString()));

                // Forward with nothing chosen leaves the page on ShowAllUpdates. Only after an
                // item is selected does it move to SaveUpdate with that file's name.
                this.Forward();
                Assert.True(this.Visible("ShowAllUpdates"));
                list.SelectedIndex = 1;
                this.Forward();
                Assert.True(this.Visible("SaveUpdate"));
                Assert.EndsWith("Hmg4k_V02R15.bin", this.UpdatePage.GetText("UpdateSaveAsTextBox"));
            }
        }

        [Fact]
        public void DeviceWithTheNewestFirmwareFindsNoNewUpdate()
        {
            using (ServerClass server = new ServerClass(StandInFolder()))
            {
                // Platform 48 matches the served Firmware/48 folder, and version 2 release 17
                // equals the newest file Hmg4k_V02R17.bin, so nothing newer is offered.
                Hmg4kDeviceClass device = new Hmg4kDeviceClass(null) { PlatformId = 48 };
                device.DeviceId.Version = 2;
                device.DeviceId.Release = 17;
                DeviceUpdatePageClass.UpdateUrl = server.Url;
                this.Open(device);

                this.Forward();
                Assert.True(this.Visible("NoNewUpdateFound"));
                Assert.False(this.dialog.UpdatePage.NextEnabled);
            }
        }

        [Fact]
        public void NoServerOrAnUnreadableControlFileGivesTheErrorStep()
        {
            // FreePort releases the port before returning, so nothing listens there and the
            // request fails.
            DeviceUpdatePageClass.UpdateUrl = "http://127.0.0.1:" + ServerClass.FreePort() + "/Firmware/";
            this.Open(null);
            this.Forward();
            Assert.True(this.Visible("ErrorOnUpdateRequest"));
            Assert.False(this.dialog.UpdatePage.NextEnabled);

            this.Click("Back");
            Assert.True(this.Visible("Start"));

            // A second cause for the same step: a control file whose XML is cut off, served from a
            // folder inside this test's temp folder.
            string served = Path.Combine(this.folder, "served");
            Directory.CreateDirectory(Path.Combine(served, "Firmware", "48"));
            File.WriteAllText(Path.Combine(served, "Firmware", "48", "ControlFile.xml"), "<ControlFile><Firmwares>");
            using (ServerClass server = new ServerClass(served))
            {
                DeviceUpdatePageClass.UpdateUrl = server.Url;
                this.Forward();
                Assert.True(this.Visible("ErrorOnUpdateRequest"));
            }
        }

        public void Dispose()
        {
            StandardWindows.AutoAnswer = null;
            // The dialog is still null if a test failed before Open; after closing, its form is
            // disposed as well.
            if (this.dialog != null)
            {
                this.dialog.BaseDialog.Close();
                this.dialog.BaseDialog.Form.Dispose();
            }
            Directory.Delete(this.folder, true);
        }

        private PageClass UpdatePage
        {
            get { return this.dialog.UpdatePage.Page; }
        }

        private void Open(Hmg4kDeviceClass device)
        {
            this.dialog = new DeviceUpdateDialogClass(device);
            this.dialog.BaseDialog.Show();
            // Waits until IsOpen so that later lookups and clicks find the dialog open.
            UiClass.WaitFor(() => this.dialog.BaseDialog.IsOpen);
        }

        private Control Find(string name)
        {
            return UiClass.Find<Control>(this.dialog.BaseDialog.Form, name);
        }

        private bool Visible(string name)
        {
            // Lets pending window messages run first, so a page switched by the last click reports
            // its new visibility.
            Application.DoEvents();
            return this.Find(name).Visible;
        }

        private void Click(string name)
        {
            UiClass.Press(this.dialog.BaseDialog.Form, name);
        }

        /// <summary>The footer's Forward button.</summary>
        private void Forward()
        {
            // The footer's ApplicationSpecific button serves as Forward. When it is disabled the
            // call does nothing, and the test's next assertion shows that the page did not change.
            Button forward = (Button)this.Find(FooterButtonEnum.ApplicationSpecific.ToString());
            if (forward.Enabled)
            {
                forward.PerformClick();
            }
        }

        private static string StandInFolder()
        {
            DirectoryInfo directory = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test binaries' folder through its parents until one of them holds
            // stubs/update-server.
            while (!Directory.Exists(Path.Combine(directory.FullName, "stubs", "update-server")))
            {
                directory = directory.Parent;
            }
            return Path.Combine(directory.FullName, "stubs", "update-server");
        }

        /// <summary>python3's http.server serving a folder on a free 127.0.0.1 port.</summary>
        private sealed class ServerClass : IDisposable
        {
            private readonly Process process;

            public ServerClass(string root)
            {
                int port = FreePort();
                // The tests place their served files under Firmware in root, so the URL points
                // there.
                this.Url = "http://127.0.0.1:" + port + "/Firmware/";
                this.process = Process.Start(new ProcessStartInfo("python3",
                    "-m http.server --bind 127.0.0.1 " + port + " --directory \"" + root + "\"")
                    { UseShellExecute = false, RedirectStandardError = true, RedirectStandardOutput = true });
                // Both redirected streams are read asynchronously so that the server's log output
                // cannot fill the pipes and stall it.
                this.process.BeginErrorReadLine();
                this.process.BeginOutputReadLine();
                // Polls up to 100 times with 50 ms pauses, about 5 seconds, then fails the test if
                // the port still refuses connections.
                for (int i = 0; i < 100 && !Listening(port); i++)
                {
                    Thread.Sleep(50);
                }
                Assert.True(Listening(port), "the update server does not start");
            }

            public string Url { get; }

            public static int FreePort()
            {
                // Port 0 lets the system pick a free loopback port, which is read back and
                // released for the caller.
                TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                return port;
            }

            private static bool Listening(int port)
            {
                try
                {
                    using (TcpClient client = new TcpClient())
                    {
                        // A successful connect means the server is listening; a refused one raises
                        // SocketException, which is mapped to false.
                        client.Connect(IPAddress.Loopback, port);
                        return true;
                    }
                }
                catch (SocketException)
                {
                    return false;
                }
            }

            public void Dispose()
            {
                // Kills the process, then waits until it has exited before its handle is disposed.
                this.process.Kill();
                this.process.WaitForExit();
                this.process.Dispose();
            }
        }
    }
}
