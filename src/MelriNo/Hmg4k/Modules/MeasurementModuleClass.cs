using MelriNo.Forms;
using MelriNo.Document;
using MelriNo.Recording.Reference;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Settings.Workspace;

namespace MelriNo.Hmg4k.Modules
{
    /// <summary>
    /// The measuring part of the start: the measured values dialog of the device, from which the sensor
    /// configuration and the recording dialogs open, with the document and reference recording managers of the run.
    /// </summary>
    public class MeasurementModuleClass
    {
        /// <summary>Name of the measured values dialog; its children are named below it.</summary>
        public const string DialogName = "MeasurementValuesDialog";

        private readonly Hmg4kDeviceClass device;

        public MeasurementModuleClass(Hmg4kDeviceClass device, DocumentManagerClass documentManager, ReferenceRecordingManagerClass referenceRecordingManager)
        {
            this.device = device;
            this.DocumentManager = documentManager;
            this.ReferenceRecordingManager = referenceRecordingManager;
        }

        /// <summary>Where saved recordings open.</summary>
        public DocumentManagerClass DocumentManager { get; }

        /// <summary>The reference curves for new time recordings.</summary>
        public ReferenceRecordingManagerClass ReferenceRecordingManager { get; }

        /// <summary>The open measured values dialog; null when none is open.</summary>
        public MeasurementValuesDialogClass Dialog { get; private set; }

        /// <summary>Opens the measured values dialog, or brings it to the front; without an open link it says so.</summary>
        public MeasurementValuesDialogClass ShowMeasurementValues()
        {
            if (DialogManager.Show(DialogName))
            {
                return this.Dialog;
            }
            if (this.device.Connection.Port == null)
            {
                StandardWindows.ShowMessage(MessageIconEnum.Warning, "Measured values", "Connect to the device first.", MessageButtonsEnum.Ok);
                return null;
            }
            this.Dialog = new MeasurementValuesDialogClass(WorkspaceSettingsClass.ReadName(), DialogName, this.device,
                (sender, e) => this.Dialog = null, this.DocumentManager, this.ReferenceRecordingManager);
            this.Dialog.Show();
            return this.Dialog;
        }
    }
}
