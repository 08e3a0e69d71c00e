/*
 * Builds and drives the configuration page for one analog smart port, picked by channel number
 * from the device's sensor configuration. The constructor lays out a port-mode combo, a name box
 * and nested subpanels for automatic sensor recognition, manual signal choice, measuring range and
 * Pt unit. Refresh must run before the other refresh, update and validation methods, because it
 * sets AnalogSmartPort, which they all read. Selection handlers switch subpanel visibility. The
 * two button handlers only record a requested measuring range or HSI sensor information, which
 * stays set until the matching Reset method clears it. UpdateData copies control values back into
 * the port object, and ValidateData checks only the name length.
 */
using System.Collections.Generic;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms {
    public class AnalogSmartPortPageClass {
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;

        /// <summary>
        /// Resolves the device through the owning dialog on each access and yields null when no
        /// parent was given.
        /// </summary>
        private MelriNo.Hmg4k.Device.Hmg4kDeviceClass Device => (this.parent != null) ? this.parent.Device : null;

        public AnalogSmartPortConfigurationClass AnalogSmartPort
        {
            get;
            set;
        }

        public AnalogSmartPortPageClass( MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent ) {
            this.parent = parent;
            // Starts with no measuring-range request pending, so a fresh page does not report a
            // click that never happened.
            this.ResetRequestedMeasuringRange();

            this.Page = new PageClass( "AnalogSmartPortPage", Texts.Configuration, 2 );

            this.Page.InsertCaptionLabel( "PortModeCaption", Texts.Mode );
            this.Page.SetWidthGroup( "Caption" );
            // Item order sets the meaning of the selected index used as PortMode everywhere: 0 is
            // automatic sensor recognition, 1 is manual configuration.
            this.Page.InsertComboListBox<string>( "PortModeComboListBox", -1, 35, this.GetPortModeComboListBoxItems() );
            this.Page.Stretch();
            this.Page.AddIndexChangedEvent( new PageEventHandler( this.PortModeComboListBoxChanged ) );

            this.Page.InsertCaptionLabel( "NameCaption", Texts.Name );
            this.Page.SetWidthGroup( "Caption" );
            this.Page.InsertTextBox( "NameTextBox", "", 35 );
            this.Page.Anchor();

            // Shown only in automatic mode, and only when the port reports an HSI state above
            // None; RefreshSmartSensorInfo decides this.
            this.Page.BeginCoveredSubpanel( "PortMode0Subpanel", 2, 2 );
            this.Page.InsertCaptionLabel( "SensorRecognitionCaption0", Texts.SensorRecognition );
            this.Page.SetWidthGroup( "Caption" );
            this.Page.InsertButton( "SensorRecognitionButton0", "", 35, true );
            this.Page.Stretch();
            this.Page.AddClickEvent( new PageEventHandler( this.SensorRecognitionButtonClick ) );
            this.Page.EndSubPanel();

            // The manual-mode panel holds the signal combo, MeasuringRangeSubpanel with
            // HsiSubpanel nested inside it, and PtSubpanel. Hiding MeasuringRangeSubpanel
            // therefore also hides the second sensor recognition button.
            this.Page.BeginSubpanel( "PortMode1Subpanel", 2, 2 );
            this.Page.InsertCaptionLabel( "AnalogSignalCaption", Texts.AnalogSignal );
            this.Page.SetWidthGroup( "Caption" );
            // Filled here for channel 0, so signals 1 and 2 are left out until Refresh reloads the
            // list for the real channel.
            this.Page.InsertComboListBox<AnalogSignalClass>( "AnalogSignalComboListBox", -1, 35, this.GetAnalogSignalComboListBoxItems( 0 ) );
            this.Page.AddIndexChangedEvent( new PageEventHandler( this.AnalogSignalComboListBoxChanged ) );
            this.Page.Stretch();

            this.Page.BeginCoveredSubpanel( "MeasuringRangeSubpanel", 2, 2 );
            this.Page.InsertCaptionLabel( "MeasuringRangeCaption", Texts.MeasuringRange );
            this.Page.SetWidthGroup( "Caption" );
            this.Page.InsertButton( "MeasuringRangeButton", "", 35, true );
            this.Page.Stretch();
            this.Page.AddClickEvent( new PageEventHandler( this.MeasuringRangeButtonClick ) );

            this.Page.BeginSubpanel( "HsiSubpanel", 2, 2 );
            this.Page.InsertCaptionLabel( "SensorRecognitionCaption1", Texts.SensorRecognition );
            this.Page.SetWidthGroup( "Caption" );
            this.Page.InsertButton( "SensorRecognitionButton1", "", 35, true );
            this.Page.Stretch();
            this.Page.AddClickEvent( new PageEventHandler( this.SensorRecognitionButtonClick ) );
            this.Page.EndSubPanel();

            this.Page.EndSubPanel();

            this.Page.BeginSubpanel( "PtSubpanel", 2, 2 );
            this.Page.InsertCaptionLabel( "PtUnitCaption", Texts.MeasuringRange );
            this.Page.SetWidthGroup( "Caption" );
            this.Page.InsertComboListBox<string>( "PtUnitComboListBox", -1, 35, this.GetPtUnitComboListBoxItems() );
            this.Page.Stretch();
            this.Page.EndSubPanel();

            this.Page.EndSubPanel();
        }

        private void AnalogSignalComboListBoxChanged( PageClass sender, PageEventArgs e ) {
            this.RefreshSmartSensorInfo();
            AnalogSignalClass item = sender.GetSelectedItem<AnalogSignalClass>( e.Name );
            // For a Pt100 or Pt1000 signal, the Pt unit combo replaces the measuring-range button;
            // the two panels are never visible together.
            bool isPtSignal = item.SignalType == AnalogSignalClass.StPt100 || item.SignalType == AnalogSignalClass.StPt1000;
            this.Page.SetVisibility( "PtSubpanel", isPtSignal );
            this.Page.SetVisibility( "MeasuringRangeSubpanel", !isPtSignal );
        }

        /// <summary>
        /// Copies the device's analog signal list in order, but skips indices 1 and 2 unless the
        /// channel is 7 (port H). With five signals, channel 0 gets indices 0, 3 and 4, while
        /// channel 7 gets all five.
        /// </summary>
        private IList<AnalogSignalClass> GetAnalogSignalComboListBoxItems( int channelNr ) {
            List<AnalogSignalClass> list = new List<AnalogSignalClass>();
            AnalogSignalListClass analogSignalList = this.Device.SensorConfiguration.AnalogSignalList;
            for( int i = 0;
                i < analogSignalList.Count;
                i++ ) {
                if( channelNr != 7 && ( i == 1 || i == 2 ) )
                    continue;
                list.Add( analogSignalList.GetSignal( i ) );
            }
            return list;
        }

        private IList<string> GetPtUnitComboListBoxItems() {
            List<string> list = new List<string>();
            list.Add( Texts.PtUnit0 );
            list.Add( Texts.PtUnit1 );
            list.Add( Texts.PtUnit2 );
            return list;
        }

        private void PortModeComboListBoxChanged( PageClass sender, PageEventArgs e ) {
            this.RefreshSmartSensorInfo();
        }

        /// <summary>
        /// Called after the owner has handled a range request, so the next click is detected as
        /// new.
        /// </summary>
        public void ResetRequestedMeasuringRange() {
            this.RequestedMeasuringRange = null;
        }

        public void ResetRequestedHsiSensorInformation() {
            this.RequestedHsiSensorInformation = null;
        }

        public MeasuringRangeClass RequestedMeasuringRange
        {
            get;
            private set;
        }

        public HsiSensorInformationClass RequestedHsiSensorInformation
        {
            get;
            private set;
        }

        private void MeasuringRangeButtonClick( PageClass sender, PageEventArgs e ) {
            // Stores a reference to the port's current range instead of changing anything; the
            // request stays visible until ResetRequestedMeasuringRange.
            this.RequestedMeasuringRange = this.AnalogSmartPort.MeasuringRange;
        }

        /// <summary>
        /// Shared by both sensor recognition buttons, so a click in automatic or manual mode
        /// records the same HSI information request.
        /// </summary>
        private void SensorRecognitionButtonClick( PageClass sender, PageEventArgs e ) {
            this.RequestedHsiSensorInformation = this.AnalogSmartPort.HsiSensorInformation;
        }

        private IList<string> GetPortModeComboListBoxItems() {
            List<string> list = new List<string>();
            list.Add( Texts.AutomaticSensorRecognition );
            list.Add( Texts.ManualConfiguration );
            return list;
        }

        public PageClass Page
        {
            get;
            private set;
        }

        public int ChannelNumber
        {
            get;
            private set;
        }


        /// <summary>
        /// With onlySmartSensorInfos true, only the port selection and the sensor-recognition
        /// display are updated, and the user's edits in the other controls are kept.
        /// </summary>
        public void Refresh( int channelNumber, bool onlySmartSensorInfos ) {
            this.ChannelNumber = channelNumber;
            this.AnalogSmartPort = this.Device.SensorConfiguration.AnalogSmartPorts[ channelNumber ];
            if( !onlySmartSensorInfos ) {
                // (char)('A' + channelNumber) gives 'A' for 0 through 'H' for 7.
                this.Page.ReplaceText( string.Format( Texts.ConfigurationChannelMask, (char)( 'A' + channelNumber ) ) );
                // Port mode must be selected before RefreshMeasuringRangeButton, which reads that
                // index to decide whether to check the range.
                this.Page.SetSelectedIndex( "PortModeComboListBox", this.AnalogSmartPort.PortMode );
                this.Page.SetText( "NameTextBox", this.AnalogSmartPort.Name );
                this.RefreshAnalogSignalComboListBox( this.ChannelNumber );
                this.RefreshMeasuringRangeButton();
                this.Page.SetSelectedIndex( "PtUnitComboListBox", this.AnalogSmartPort.PtUnit );
            }
            this.RefreshSmartSensorInfo();
        }

        public void RefreshAnalogSignalComboListBox( int channelNr ) {
            // The items are replaced before the port's stored signal is selected, so that
            // selection is made among the list for the current channel.
            this.Page.SetListItems<AnalogSignalClass>( "AnalogSignalComboListBox", this.GetAnalogSignalComboListBoxItems( this.ChannelNumber ) );
            this.Page.SetSelectedItem<AnalogSignalClass>( "AnalogSignalComboListBox", this.AnalogSmartPort.AnalogSignal );
        }

        public void RefreshMeasuringRangeButton() {
            this.Page.SetText( "MeasuringRangeButton", this.AnalogSmartPort.MeasuringRange.ToString() );
            // Starts as a success result, so in automatic mode the button shows no range error and
            // only manual mode runs Check.
            ResultClass result = true;
            if( this.Page.GetSelectedIndex( "PortModeComboListBox" ) == 1 )
                result = this.AnalogSmartPort.MeasuringRange.Check();
            this.Page.SetError( "MeasuringRangeButton", "", result.ErrorMessage );
        }

        public void RefreshSmartSensorInfo() {
            string sensorText = Texts.AsppNoSensor;
            int portMode = this.Page.GetSelectedIndex( "PortModeComboListBox" );
            int analogSignalIndex = this.Page.GetSelectedIndex( "AnalogSignalComboListBox" );
            // The HSI button inside the measuring-range panel appears only in manual mode with the
            // first signal selected and an HSI state above None.
            this.Page.SetVisibility( "HsiSubpanel", portMode == 1 && analogSignalIndex == 0 && this.AnalogSmartPort.HsiSensorInformation.PortState > HsiPortStateEnum.None );
            this.Page.SetVisibility( "PortMode0Subpanel", portMode == 0 && this.AnalogSmartPort.HsiSensorInformation.PortState > HsiPortStateEnum.None );
            this.Page.SetVisibility( "PortMode1Subpanel", portMode == 1 );
            // Manual mode with the first signal shows the device id only when the HSI state is
            // AnalogSignal. Automatic mode always shows it. Every other case keeps the no-sensor
            // text.
            if( portMode == 1 && analogSignalIndex == 0 ) {
                if( this.AnalogSmartPort.HsiSensorInformation.PortState == HsiPortStateEnum.AnalogSignal )
                    sensorText = this.AnalogSmartPort.HsiSensorInformation.GetCompleteDeviceId();
            } else if( portMode == 0 )
                sensorText = this.AnalogSmartPort.HsiSensorInformation.GetCompleteDeviceId();
            // Both recognition buttons get the same text, so whichever panel is visible shows the
            // current sensor.
            this.Page.SetText( "SensorRecognitionButton0", sensorText );
            this.Page.SetText( "SensorRecognitionButton1", sensorText );
        }

        public void UpdateData() {
            // PortMode is written first because the following condition reads it back from the
            // port object.
            this.AnalogSmartPort.PortMode = this.Page.GetSelectedIndex( "PortModeComboListBox" );
            this.AnalogSmartPort.Name = this.Page.GetText( "NameTextBox" );
            // In automatic mode the signal and Pt unit stay as they were.
            if( this.AnalogSmartPort.PortMode == 1 ) {
                this.AnalogSmartPort.AnalogSignal = this.Page.GetSelectedItem<AnalogSignalClass>( "AnalogSignalComboListBox" );
                // The Pt unit is stored only for Pt100 or Pt1000 signals; for other signals the
                // port's earlier PtUnit is left unchanged.
                if( this.AnalogSmartPort.AnalogSignal.SignalType == AnalogSignalClass.StPt100 || this.AnalogSmartPort.AnalogSignal.SignalType == AnalogSignalClass.StPt1000 )
                    this.AnalogSmartPort.PtUnit = this.Page.GetSelectedIndex( "PtUnitComboListBox" );
            }
        }

        public bool ValidateData() {
            // Clearing first also removes the measuring-range error set by
            // RefreshMeasuringRangeButton, so only the name result remains afterwards.
            this.Page.ClearAllErrors();
            string text = this.Page.GetText( "NameTextBox" );
            ResultClass result = Validator.ValidateInputLength( text, 0, AnalogSmartPortConfigurationClass.MaxNameLength );
            this.Page.SetError( "NameTextBox", "", result.ErrorMessage );
            // Only the name length, from 0 up to MaxNameLength, decides validity; the ResultClass
            // is returned through its conversion to bool.
            return result;
        }

        public void ClearErrors() {
            this.Page.ClearAllErrors();
        }
    }
}
