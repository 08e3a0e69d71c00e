using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms {
    public class DigitalPortsPageClass {
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;

        private MelriNo.Hmg4k.Device.Hmg4kDeviceClass Device => (this.parent != null) ? this.parent.Device : null;

        public PageClass Page
        {
            get;
            private set;
        }

        public DigitalPortsPageClass( MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent ) {
            this.parent = parent;

            this.Page = new PageClass( "DigitalPortsPage", Texts.DigitalPortCaption, 2 );

            this.ResetRequestedChannelNumber();
            this.ResetTransmitRequest();
            for( int i = 0;
                i < 2;
                i++ ) {
                // (char)('I' + i) labels the ports 'I' and 'J', continuing after analog ports A to
                // H. The "Channel{i}..." names must match those used in the handlers, Refresh and
                // UpdateData.
                this.Page.InsertCheckBox( string.Format( "Channel{0}CheckBox", i ), string.Format( Texts.ChannelMask, (char)( 'I' + i ) ), false );
                this.Page.AddClickEvent( new PageEventHandler( this.CheckboxClicked ) );
                this.Page.InsertButton( string.Format( "Channel{0}Button", i ), "", 35, true );
                this.Page.AddClickEvent( new PageEventHandler( this.ChannelButtonClicked ) );
                this.Page.Stretch();
            }
        }

        /// <summary>
        /// Matches the event's control name against the two button names; the stored index is 0 or
        /// 1, not the letter shown.
        /// </summary>
        private void ChannelButtonClicked( PageClass sender, PageEventArgs e ) {
            for( int i = 0;
                i < 2;
                i++ ) {
                if( e.Name == string.Format( "Channel{0}Button", i ) ) {
                    this.RequestedChannelNumber = i;
                    return;
                }
            }
        }

        private void CheckboxClicked( PageClass sender, PageEventArgs e ) {
            // Any check box click sets the flag, without recording which port changed.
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
            // -1 marks "no request", since valid indices are only 0 and 1.
            this.RequestedChannelNumber = -1;
        }

        public int RequestedChannelNumber
        {
            get;
            private set;
        }

        public void Refresh() {
            for( int i = 0;
                i < 2;
                i++ ) {
                DigitalPortConfigurationClass conf = this.Device.SensorConfiguration.DigitalPorts[ i ];
                // UpdateUnit runs before the summary text and Check are read, so both see whatever
                // it updates for the current port mode.
                conf.UpdateUnit( conf.PortMode );

                this.Page.SetChecked( string.Format( "Channel{0}CheckBox", i ), conf.Active );
                this.Page.SetText( string.Format( "Channel{0}Button", i ), conf.ToString() );
                // Starts as a success result, so inactive ports show no error and only active
                // ports are checked.
                ResultClass result = true;
                if( conf.Active )
                    result = conf.Check();
                this.Page.SetError( string.Format( "Channel{0}Button", i ), "", result.ErrorMessage );
            }
        }
        /// <summary>
        /// Writes both check box states back to the ports' Active flags, replacing their earlier
        /// values.
        /// </summary>
        public void UpdateData() {
            for( int i = 0;
                i < 2;
                i++ )
                this.Device.SensorConfiguration.DigitalPorts[ i ].Active = this.Page.GetChecked( string.Format( "Channel{0}CheckBox", i ) );
        }
    }
}
