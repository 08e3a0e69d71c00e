using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Ports;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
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

        /// <summary>Pumps window messages for the time given.</summary>
        public static void Pump(int milliseconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            WaitFor(() => watch.ElapsedMilliseconds >= milliseconds, milliseconds + 5000);
        }

        /// <summary>The one control of this name and type under parent.</summary>
        public static T Find<T>(Control parent, string name) where T : Control
        {
            return parent.Controls.Find(name, true).OfType<T>().Single();
        }

        /// <summary>The one control of this name and type in the dialog's window.</summary>
        public static T Find<T>(ManagedDialogClass dialog, string name) where T : Control
        {
            return Find<T>(dialog.BaseDialog.Form, name);
        }

        /// <summary>Presses the button of this name under parent with PerformClick.</summary>
        public static void Press(Control parent, string button)
        {
            Find<Button>(parent, button).PerformClick();
        }

        /// <summary>A user's click on any control (check boxes and links too).</summary>
        public static void Click(Control control)
        {
            Raise(control, "OnClick");
        }

        /// <summary>A user's click on the control of this name in the dialog's window.</summary>
        public static void Click(ManagedDialogClass dialog, string name)
        {
            Click(Find<Control>(dialog, name));
        }

        /// <summary>Raises a control's event method (OnClick, OnLeave) as the user's action does.</summary>
        public static void Raise(Control control, string method)
        {
            typeof(Control).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>The error message marked on a page's field ("" if none).</summary>
        public static string ErrorOf(PageClass page, string name)
        {
            Dictionary<string, string> errors = (Dictionary<string, string>)typeof(PageClass)
                .GetField("errors", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            string message;
            return errors.TryGetValue(name, out message) ? message : "";
        }

        /// <summary>A device dialog (not shown, no refresh) on the link's device, the parent pages need.</summary>
        public static DeviceDialogClass Dialog(LinkClass link)
        {
            return new DeviceDialogClass("TestDialog" + Guid.NewGuid().ToString("N"), link.Device, false);
        }

        /// <summary>Works the next modal dialog with act once it is up; closes it after 20 s at the latest.</summary>
        public static System.Windows.Forms.Timer OnModal(Action<Form> act)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            bool acted = false;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
            timer.Tick += (sender, e) =>
            {
                Form form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal && f.Visible);
                if (form != null && !acted)
                {
                    acted = true;
                    act(form);
                }
                else if (form != null && DateTime.Now > end)
                {
                    form.Close();
                }
            };
            timer.Start();
            return timer;
        }

        /// <summary>Runs show, which opens a modal dialog, works the dialog with act once it is up, then closes it.</summary>
        public static MessageResultEnum RunModal(Func<MessageResultEnum> show, Action<Form> act)
        {
            using (OnModal(form =>
            {
                try
                {
                    act(form);
                }
                finally
                {
                    form.Close();
                }
            }))
            {
                return show();
            }
        }
    }
}
