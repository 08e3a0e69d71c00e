using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Ports;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Hmg4k.StandIn;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>
    /// A pseudo-terminal pair made by socat, the device stand-in on one end and an open, identified link on the
    /// other, as README's start command joins them.
    /// </summary>
    public sealed class LinkClass : IDisposable
    {
        private readonly Process socat;

        private readonly string folder;

        public LinkClass()
        {
            this.folder = Path.Combine(Path.GetTempPath(), "hmg4k-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(this.folder);
            string pc = Path.Combine(this.folder, "pc");
            string device = Path.Combine(this.folder, "device");
            this.socat = Process.Start(new ProcessStartInfo("socat",
                "pty,raw,echo=0,link=" + pc + " pty,raw,echo=0,link=" + device) { UseShellExecute = false });
            for (int i = 0; i < 100 && !(File.Exists(pc) && File.Exists(device)); i++)
            {
                Thread.Sleep(50);
            }
            this.StandIn = new DeviceStandInClass(device);
            this.StandIn.Start();
            this.Settings = new PortSettingsClass { PortName = pc };
            this.Connection = new ConnectionClass(this.Settings);
            Assert.True(this.Connection.Open(), "the link does not open");
            this.Device = new Hmg4kDeviceClass(this.Connection);
            this.Run(new ReceiveIdentificationJobClass(this.Device));
        }

        public PortSettingsClass Settings { get; }

        public ConnectionClass Connection { get; }

        public Hmg4kDeviceClass Device { get; }

        public DeviceStandInClass StandIn { get; }

        /// <summary>Runs a job on this thread and asserts that it succeeded.</summary>
        public void Run(JobClass job)
        {
            job.Run();
            Assert.Null(job.ErrorMessage);
        }

        public void Dispose()
        {
            this.Connection.Close();
            try
            {
                this.socat.Kill();
            }
            catch (InvalidOperationException)
            {
            }
            Directory.Delete(this.folder, true);
        }
    }

    /// <summary>Drives the UI thread in tests.</summary>
    public static class UiClass
    {
        /// <summary>Pumps window messages until the condition holds; fails after the time given.</summary>
        public static void WaitFor(Func<bool> condition, int milliseconds = 5000)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < milliseconds, "timed out waiting on the UI");
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }
    }
}
