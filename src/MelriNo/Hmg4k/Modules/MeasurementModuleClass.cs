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

        /// <summary>Where saved recordings open.</summary>
        private readonly DocumentManagerClass documentManager;

        /// <summary>The reference curves for new time recordings.</summary>
        private readonly ReferenceRecordingManagerClass referenceRecordingManager;

        public MeasurementModuleClass(Hmg4kDeviceClass device, DocumentManagerClass documentManager, ReferenceRecordingManagerClass referenceRecordingManager)
        {
            this.device = device;
            this.documentManager = documentManager;
            this.referenceRecordingManager = referenceRecordingManager;
        }

        /// <summary>Opens the measured values dialog, or brings it to the front; without an open link it says so.</summary>
        public void ShowMeasurementValues()
        {
            if (DialogManager.Show(DialogName))
            {
                return;
            }
            if (this.device.Connection.Port == null)
            {
                StandardWindows.ShowMessage(MessageIconEnum.Warning, "Measured values", "Connect to the device first.", MessageButtonsEnum.Ok);
                return;
            }
            new MeasurementValuesDialogClass(WorkspaceSettingsClass.ReadName(), DialogName, this.device, null,
                this.documentManager, this.referenceRecordingManager).Show();
        }
    }
}
