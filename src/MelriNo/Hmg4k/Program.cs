using System;
using System.Linq;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Ports;
using MelriNo.Hmg4k.Connection;
using MelriNo.Hmg4k.Connection.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k
{
    /// <summary>
    /// The start: one dialog with a button for each job of the program. It holds the run's port settings, its one
    /// link and the model of the device on it.
    /// </summary>
    public class Program
    {
        private const string TraceDialogName = "TraceDialog";

        private readonly PageClass page;

        private TraceDialogClass traceDialog;

        /// <summary>Creates the start dialog; portName prefills the connection settings.</summary>
        public Program(string portName)
        {
            this.Settings = new PortSettingsClass { PortName = portName };
            this.Connection = new ConnectionClass(this.Settings);
            this.Device = new Hmg4kDeviceClass(this.Connection);

            this.BaseDialog = new DialogClass();
            this.BaseDialog.Form.Text = "Measuring device";
            this.BaseDialog.Header.Caption = "Start";
            this.page = new PageClass("StartPage", "Start", 1);
            this.page.InsertLabel("StatusLabel", "Not connected");
            this.InsertButton("ConnectionSettingsButton", "Connection settings", () => this.ShowConnectionSettings());
            this.InsertButton("ConnectButton", "Connect", () => this.Connect());
            Modules.MeasurementModuleClass measurement = new Modules.MeasurementModuleClass(this.Device,
                new MelriNo.Document.DocumentManagerClass(), new MelriNo.Recording.Reference.ReferenceRecordingManagerClass());
            this.InsertButton("MeasurementValuesButton", "Measured values", () => measurement.ShowMeasurementValues());
            this.InsertButton("ChannelInformationButton", "Channel information", () =>
            {
                // The dialog opens with the channels as they are now; its Refresh reads them again.
                if (DialogManager.Show("ChannelInformationDialog") == false)
                {
                    if (this.IsConnected)
                    {
                        new ReceiveMeasurementChannelInformationJobClass(this.Device).Run();
                    }
                    new MelriNo.Hmg4k.Device.Forms.MeasurementChannelInformationDialogClass("ChannelInformationDialog", this.Device).Show();
                }
            });
            this.InsertButton("TraceButton", "Trace", () => this.ShowTrace());
            this.InsertButton("FirmwareUpdateButton", "Firmware update", () => this.ShowFirmwareUpdate());
            this.BaseDialog.PageBox.Add(this.page);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            this.BaseDialog.Closed += (sender, e) => this.Connection.Close();
        }

        /// <summary>The start dialog.</summary>
        public DialogClass BaseDialog { get; }

        /// <summary>The port settings of this run, edited by the connection settings dialog.</summary>
        public PortSettingsClass Settings { get; }

        /// <summary>The link to the device; open after a successful Connect.</summary>
        public ConnectionClass Connection { get; }

        /// <summary>The model of the device on the link.</summary>
        public Hmg4kDeviceClass Device { get; }

        /// <summary>True once Connect opened the link and the device identified itself.</summary>
        public bool IsConnected { get; private set; }

        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Program start = new Program(Environment.GetEnvironmentVariable("HMG4K_PORT") ?? "");
            Application.Run(start.BaseDialog.Form);
            // Dialogs still open (the trace) go with the start, and forms left to the finalizer are disposed now,
            // while the drawing library still works (under Mono their finalizer may otherwise run after it has shut
            // down and fail).
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                form.Dispose();
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>Opens the connection settings dialog on the run's port settings.</summary>
        public MessageResultEnum ShowConnectionSettings()
        {
            return new ConnectionSettingsDialog(this.Settings).ShowModal();
        }

        /// <summary>
        /// (Re)opens the link with the current settings and identifies the device; a port that cannot be opened or a
        /// device that does not answer gives a message.
        /// </summary>
        public bool Connect()
        {
            ResultClass result;
            Cursor.Current = Cursors.WaitCursor;
            lock (this.Connection.SyncRoot)
            {
                this.Connection.Close();
                this.IsConnected = false;
                result = this.Connection.Open();
                if (result == false)
                {
                    result = new ResultClass("The port '" + this.Settings.PortName + "' cannot be opened: " + result.ErrorMessage);
                }
                else
                {
                    ReceiveIdentificationJobClass job = new ReceiveIdentificationJobClass(this.Device);
                    job.Run();
                    if (job.ErrorMessage != null)
                    {
                        this.Connection.Close();
                        result = new ResultClass("No device answers on '" + this.Settings.PortName + "': " + job.ErrorMessage);
                    }
                }
            }
            Cursor.Current = Cursors.Default;
            if (result == false)
            {
                this.page.SetText("StatusLabel", "Not connected");
                StandardWindows.ShowMessage(MessageIconEnum.Error, "Connect", result.ErrorMessage, MessageButtonsEnum.Ok);
                return false;
            }
            this.IsConnected = true;
            this.OnConnected();
            return true;
        }

        /// <summary>Opens the trace dialog on the link, or brings it to the front.</summary>
        public TraceDialogClass ShowTrace()
        {
            if (this.traceDialog == null || DialogManager.IsOpen(TraceDialogName) == false)
            {
                this.traceDialog = new TraceDialogClass(TraceDialogName);
                this.traceDialog.Connection = this.Connection;
            }
            this.traceDialog.Show();
            return this.traceDialog;
        }

        /// <summary>
        /// Opens the firmware download wizard for the connected device (for none when not connected), against the
        /// update server that HMG4K_UPDATE_URL names when set.
        /// </summary>
        public void ShowFirmwareUpdate()
        {
            string url = Environment.GetEnvironmentVariable("HMG4K_UPDATE_URL");
            if (!string.IsNullOrEmpty(url))
            {
                MelriNo.Hmg4k.Device.Forms.DeviceUpdatePageClass.UpdateUrl = url.EndsWith("/") ? url : url + "/";
            }
            new DeviceUpdateDialogClass(this.IsConnected ? this.Device : null).BaseDialog.ShowModal();
        }

        /// <summary>After a successful Connect: shows the identified device.</summary>
        private void OnConnected()
        {
            DeviceIdClass id = this.Device.DeviceId;
            this.page.SetText("StatusLabel", string.Format("Connected: {0} {1}, firmware {2}.{3}",
                id.Family, id.Value, id.Version, id.Release));
            // The second page: the channel information of the connected device.
            new ReceiveMeasurementChannelInformationJobClass(this.Device).Run();
            this.BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.On;
            this.BaseDialog.PageBox.ListSelectable = true;
            this.BaseDialog.PageBox.Replace(new MelriNo.Hmg4k.Device.Forms.MeasurementChannelInformationPageClass(this.Device).Page);
        }

        private void InsertButton(string name, string text, Action click)
        {
            this.page.InsertButton(name, text);
            this.page.Anchor();
            this.page.AddClickEvent((sender, e) => click());
        }
    }
}
