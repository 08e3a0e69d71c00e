/*
 * Builds the summary page for analog smart ports A to H, where each row has a check box for the
 * port's active flag and a button showing the port's summary text. Clicking a button stores its
 * index in RequestedChannelNumber, and ticking any box sets TransmitRequest. Both stay set until
 * their Reset methods run, and -1 means no channel is requested. Refresh copies every port's state
 * and check errors into the controls, and UpdateData writes the check boxes back to the ports'
 * Active flags.
 */
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms {
    public class AnalogSmartPortsPageClass {
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;

        private MelriNo.Hmg4k.Device.Hmg4kDeviceClass Device => (this.parent != null) ? this.parent.Device : null;

        public PageClass Page
        {
            get;
            private set;
        }

        public AnalogSmartPortsPageClass( MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent ) {
            this.parent = parent;

            this.Page = new PageClass( "AnalogSmartPortsSummaryPage", Texts.AnalogPortAtoH, 2 );

            this.ResetRequestedChannelNumber();
            this.ResetTransmitRequest();
            for( int i = 0;
                i < 8;
                i++ ) {
                // (char)('A' + i) labels the ports 'A' for i = 0 through 'H' for i = 7.
                // ChannelButtonClicked, Refresh and UpdateData rebuild the "Channel{i}..." names,
                // so the format must stay identical in all of them.
                this.Page.InsertCheckBox( string.Format( "Channel{0}CheckBox", i ), string.Format( Texts.ChannelMask, (char)( 'A' + i ) ), false );
                this.Page.AddClickEvent( new PageEventHandler( this.CheckboxClicked ) );
                this.Page.InsertButton( string.Format( "Channel{0}Button", i ), "", 35, true );
                this.Page.AddClickEvent( new PageEventHandler( this.ChannelButtonClicked ) );
                this.Page.Stretch();
            }
        }

        /// <summary>
        /// Compares the event's control name with each of the eight button names; an unmatched name
        /// leaves the current request as it is.
        /// </summary>
        private void ChannelButtonClicked( PageClass sender, PageEventArgs e ) {
            for( int i = 0;
                i < 8;
                i++ ) {
                if( e.Name == string.Format( "Channel{0}Button", i ) ) {
                    this.RequestedChannelNumber = i;
                    return;
                }
            }
        }

        private void CheckboxClicked( PageClass sender, PageEventArgs e ) {
            // Records only that some check box changed, not which one; UpdateData later reads all
            // eight.
            this.TransmitRequest = true;
        }

        public void ResetTransmitRequest() {
            this.TransmitRequest = false;
        }

        public bool TransmitRequest
        {
            get;
            private set;
        }

        public void ResetRequestedChannelNumber() {
            // -1 marks "no request", since valid channels are 0 to 7.
            this.RequestedChannelNumber = -1;
        }

        public int RequestedChannelNumber
        {
            get;
            private set;
        }

        public void Refresh() {
            for( int i = 0;
                i < 8;
                i++ ) {
                AnalogSmartPortConfigurationClass conf = this.Device.SensorConfiguration.AnalogSmartPorts[ i ];

                this.Page.SetChecked( string.Format( "Channel{0}CheckBox", i ), conf.Active );
                this.Page.SetText( string.Format( "Channel{0}Button", i ), conf.ToString() );
                // Inactive ports start from a success result, so their error is cleared instead of
                // showing Check failures.
                ResultClass result = true;
                if( conf.Active )
                    result = conf.Check();
                this.Page.SetError( string.Format( "Channel{0}Button", i ), "", result.ErrorMessage );
            }
        }

        /// <summary>
        /// Overwrites the Active flag of all eight ports with the current check box states.
        /// </summary>
        public void UpdateData() {
            for( int i = 0;
                i < 8;
                i++ )
                this.Device.SensorConfiguration.AnalogSmartPorts[ i ].Active = this.Page.GetChecked( string.Format( "Channel{0}CheckBox", i ) );
        }
    }
}
