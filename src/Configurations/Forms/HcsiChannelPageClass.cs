/*
 * Builds a page that shows the name of one HCSI channel and, when a smart sensor is attached, a
 * read-only panel with its channel number, device id, item and serial number, calibration date and
 * measuring range. Refresh selects the channel and fills the page; ValidateData checks the name
 * and UpdateData writes it back to that channel. Refresh must come first, because both later steps
 * use the channel it stores.
 */
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class HcsiChannelPageClass
    {
        private DeviceDialogClass parent;
        private HcsiChannelConfigurationClass hcsiChannel;

        public int ChannelNumber { get; private set; }

        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass device = null;

                if (parent != null)
                {
                    device = parent.Device;
                }
                return device;
            }
        }

        /// <summary>
        /// The page starts empty; the text boxes are filled only by Refresh.
        /// </summary>
        public HcsiChannelPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            Page = new PageClass("HcsiSensorInfoPage", Texts.HcsiSensorInformationCaption, 2);

            Page.InsertCaptionLabel("NameCaption", Texts.Name);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("NameTextBox", "", 25);
            Page.Anchor();

            Page.BeginSubpanel("HcsiSubpanel", 2, 2);

            Page.InsertCaptionLabel("ChannelNumberCaption", Texts.ChannelNumber);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("ChannelNumberTextBox", "", 25);
            Page.Anchor();

            Page.InsertCaptionLabel("DeviceIdLabel", Texts.SmartSensor);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("DeviceIdTextBox", "", 25);
            Page.Anchor();

            Page.InsertCaptionLabel("MatNrSerialNrLabel", Texts.ItemSerialNumber);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("MatNrSerialNrTextBox", "", 25);
            Page.Anchor();

            Page.InsertCaptionLabel("LastCalibrationDateLabel", Texts.LastCalibartionDate);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("LastCalibrationDateTextBox", "", 25);
            Page.Anchor();

            Page.InsertCaptionLabel("MeasuringRangeLabel", Texts.MeasuringRange);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("MeasuringRangeTextBox", "", 25);
            Page.Anchor();

            Page.EndSubPanel();
        }

        /// <summary>
        /// The channel number is zero-based and indexes the device's HCSI channels directly. With
        /// onlyHcsiSmartSensorInfos set, the caption and the name box are left alone so a name
        /// being edited is kept, and only the sensor panel is updated.
        /// </summary>
        public void Refresh(int channelNumber, bool onlyHcsiSmartSensorInfos)
        {
            ChannelNumber = channelNumber;

            hcsiChannel = Device.SensorConfiguration.HcsiChannels[channelNumber];

            if (!onlyHcsiSmartSensorInfos)
            {
                // Shown numbers are one-based, so channel 0 appears as channel 1.
                Page.ReplaceText(string.Format(Texts.ConfigurationChannelKMask, channelNumber + 1));
                Page.SetText("NameTextBox", hcsiChannel.Name);
            }

            // The whole sensor panel is hidden when no sensor information exists, and its boxes
            // then keep their previous text.
            Page.SetVisibility("HcsiSubpanel", hcsiChannel.HcsiSensorInformation.Exists);

            if (hcsiChannel.HcsiSensorInformation.Exists)
            {
                Page.SetText("ChannelNumberTextBox", (hcsiChannel.HcsiSensorInformation.ChannelNumber + 1).Format());

                Page.SetText("DeviceIdTextBox", hcsiChannel.HcsiSensorInformation.DeviceId.Format());
                // The serial part joins the serial addition and the low 20 bits of the id with no
                // separator, after the material number and a slash.
                Page.SetText("MatNrSerialNrTextBox", string.Format("{0} / {1}{2}", hcsiChannel.HcsiSensorInformation.MaterialNumber, hcsiChannel.HcsiSensorInformation.SerialAddition, hcsiChannel.HcsiSensorInformation.Id & 0xFFFFF));
                Page.SetText("LastCalibrationDateTextBox", hcsiChannel.HcsiSensorInformation.LastCalibrationDate.FormatDate());
                Page.SetText("MeasuringRangeTextBox", hcsiChannel.HcsiSensorInformation.MeasuringRange.ToString());
            }
        }

        public void UpdateData()
        {
            // Only the name is written back; the sensor fields are read-only.
            hcsiChannel.Name = Page.GetText("NameTextBox");
        }

        public void ValidateData()
        {
            // All errors are cleared first so errors from an earlier check do not remain; only the
            // name is then checked, allowing 0 to 31 characters.
            Page.ClearAllErrors();

            string name = Page.GetText("NameTextBox");
            ResultClass result = Validator.ValidateInputLength(name, 0, 31);
            Page.SetError("NameTextBox", "", result.ErrorMessage);
        }

        public PageClass Page { get; private set; }
    }
}
