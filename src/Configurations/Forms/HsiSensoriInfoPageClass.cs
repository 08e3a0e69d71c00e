/*
 * Builds a read-only page describing the sensor on an analog smart port, whose layout is fixed at
 * construction by the port state. An analog sensor gets a last calibration date and measuring
 * range. A smart sensor instead gets one check box per channel, which reflects and edits the
 * port's active-channel bits. UpdateData writes the check boxes back into those bits, and
 * DataToBeTransmitted tells the owner that only the smart state has editable data.
 */
using MelriNo.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    public class HsiSensoriInfoPageClass
    {
        private HsiSensorInformationClass hsiSensorInformation;
        private AnalogSmartPortConfigurationClass analogSmartPort;

        public HsiSensoriInfoPageClass(AnalogSmartPortConfigurationClass analogSmartPort)
        {
            this.analogSmartPort = analogSmartPort;
            hsiSensorInformation = analogSmartPort.HsiSensorInformation;

            Page = new PageClass("HsiSensorInfoPage", Texts.HsiSensorInfoCaption, 2);

            string nameCaption = Texts.AnalogSensor;
            // The first caption names a digital sensor for the smart state and an analog sensor
            // for any other state.
            if (hsiSensorInformation.PortState == HsiPortStateEnum.SmartSignal)
            {
                nameCaption = Texts.DigitalSensor;
            }
            Page.InsertCaptionLabel("NameCaptionLabel", nameCaption);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("AsNameTextBox", hsiSensorInformation.GetCompleteDeviceId(), 25);
            Page.Anchor();

            Page.InsertCaptionLabel("MatSerNrCaptionLabel", Texts.ItemSerialNumber);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("MatSerNrTextBox", string.Format("{0} / {1}", hsiSensorInformation.GetMaterialNumber(), hsiSensorInformation.GetSerialNumber()), 25);
            Page.Anchor();

            Page.InsertCaptionLabel("StateCaptionLabel", Texts.State);
            Page.SetWidthGroup("Caption");
            Page.InsertReadOnlyTextBox("StateTextBox", hsiSensorInformation.GetState(), 25);
            Page.Anchor();

            if (hsiSensorInformation.PortState == HsiPortStateEnum.AnalogSignal)
            {
                Page.InsertCaptionLabel("LastCalibrationDateCaptionLabel", Texts.LastCalibartionDate);
                Page.SetWidthGroup("Caption");
                Page.InsertReadOnlyTextBox("LastCalibrationDateTextBox", hsiSensorInformation.GetLastCalibrationDate(), 25);
                Page.Anchor();

                Page.InsertCaptionLabel("AsMeasuringRangeCaptionLabel", Texts.MeasuringRange);
                Page.SetWidthGroup("Caption");
                // Only the first measuring range, index 0, is shown.
                Page.InsertReadOnlyTextBox("AsMeasuringRangeTextBox", hsiSensorInformation.GetMeasuringRangeString(0), 25);
                Page.Anchor();
            }
            else if (hsiSensorInformation.PortState == HsiPortStateEnum.SmartSignal)
            {
                for (int sc = 0; sc < hsiSensorInformation.ChannelCount; sc++)
                {
                    // Bit sc of SmartChannelsActive sets the box's initial state, and the label is
                    // one-based. For example, with bit 1 set, "Channel1CheckBox" starts checked
                    // and is labelled as channel 2.
                    Page.InsertCheckBox(string.Format("Channel{0}CheckBox", sc), string.Format(Texts.HsiChannelMask, sc + 1, hsiSensorInformation.GetChannelName(sc)), BitCoding.Get(analogSmartPort.SmartChannelsActive, sc));
                    Page.NextRow();
                }
            }
        }

        /// <summary>
        /// True only in the smart state, the one layout with editable check boxes.
        /// </summary>
        public bool DataToBeTransmitted
        {
            get
            {
                return hsiSensorInformation.PortState == HsiPortStateEnum.SmartSignal;
            }
        }

        public PageClass Page { get; private set; }

        public void UpdateData()
        {
            // Each channel's bit is set or cleared from its box, so the bits for all channels
            // below ChannelCount are rewritten, while higher bits pass through BitCoding.Set
            // unchanged.
            for (int cc = 0; cc < hsiSensorInformation.ChannelCount; cc++)
            {
                bool checkd = Page.GetChecked(string.Format("Channel{0}CheckBox", cc));
                analogSmartPort.SmartChannelsActive = BitCoding.Set(analogSmartPort.SmartChannelsActive, cc, checkd);
            }
        }
    }
}
