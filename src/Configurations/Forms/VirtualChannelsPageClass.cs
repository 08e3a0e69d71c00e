using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
    {
    /// <summary>
    /// Overview page listing four virtual channels, each with an on/off checkbox and a button that
    /// opens that channel's detail page.
    /// </summary>
    public class VirtualChannelsPageClass
        {
        #region private Felder und Eigenschaften
        DeviceDialogClass parent;


        Hmg4kDeviceClass Device
            {
            get
                {
                Hmg4kDeviceClass device = null;
                if (parent != null)
                    device = parent.Device;

                return device;
                }
            }
        #endregion

        #region public Konstruktoren
        public VirtualChannelsPageClass(DeviceDialogClass parent)
            {
            this.parent = parent;
            Page = new PageClass("VirtualChannelsPage", Texts.VirtualChannelSettings, 2);


            // Alle Daten vorhalten. Möglicherweise erfolgt ein Reset, wenn zu einer der Unterseiten
            // übergegangen wird.
            ResetRequestedChannelNumber();

            // TransmitRequest, like RequestedChannelNumber, is a flag the dialog polls and resets
            // after handling it.
            ResetTransmitRequest();

            // The count of four has to match the number of virtual channels in the sensor
            // configuration, because Refresh and UpdateData index them by the same n.
            for (int n = 0; n < 4; n++)
                {
                Page.InsertCheckBox(string.Format("VChannel{0}CheckBox", n), string.Format(Texts.VirtualChannel, n + 1), false);
                // Each AddClickEvent call binds to the control inserted just before it, so the
                // order of insert and subscribe matters.
                Page.AddClickEvent(CheckboxClicked);


                Page.InsertButton(string.Format("VChannel{0}Link", n), "", 35, true);
                Page.AddClickEvent(VChannelLinkClicked);
                Page.Stretch();
                }


            }


        private void VChannelLinkClicked(PageClass sender, PageEventArgs e)
            {
            for (int n = 0; n < 4; n++)
                {
                // The channel is recovered from the control name, e.g. "VChannel2Link" gives 2; a
                // name that matches none leaves the request unchanged.
                if (e.Name == string.Format("VChannel{0}Link", n))
                    {
                    RequestedChannelNumber = n;
                    return;
                    }
                }
            }


        private void CheckboxClicked(PageClass sender, PageEventArgs e)
            {
            // Eine Aktivierungsabfrage bedingt einen Wert-Transmit an den Rekorder
            TransmitRequest = true;
            }
        #endregion

        #region public Properties
        /// <summary>
        /// Die vorlagenbasierte Seite
        /// </summary>
        public PageClass Page
            {
            get;
            private set;
            }


        /// <summary>
        /// Gibt an, ob von der Seite ein Transmit angefordert wurde
        /// </summary>
        public bool TransmitRequest
            {
            get;
            private set;
            }


        /// <summary>
        /// Die von der Seite angeforderte Kanalnummer
        /// </summary>
        public int RequestedChannelNumber
            {
            get;
            private set;
            }
        #endregion

        #region public Methoden
        /// <summary>
        /// Setzt den Request für einen Transmit zurück
        /// </summary>
        public void ResetTransmitRequest()
            {
            TransmitRequest = false;
            }


        /// <summary>
        /// Setzt die Auswahl für die Darstellung des Kanals zurück
        /// </summary>
        public void ResetRequestedChannelNumber()
            {
            // -1 means no channel requested; valid requests are 0 to 3.
            RequestedChannelNumber = -1;
            }


        /// <summary>
        /// Die Methode refreshed die Anzeige der Page. Sie überträgt die aktuellen Daten von der
        /// Modellklasse auf die Viewklasse.
        /// </summary>
        public void Refresh()
            {
            // Alle Kanäle auf der Seite aktualisieren
            for (int n = 0; n < 4; n++)
                {
                VirtualChannelConfigurationClass virtualChannel =
                    Device.SensorConfiguration.VirtualChannels[n];

                Page.SetChecked(string.Format("VChannel{0}CheckBox", n), virtualChannel.Active);
                Page.SetText(string.Format("VChannel{0}Link", n), virtualChannel.ToString());

                // Inactive channels are never checked and so never marked as errors, whatever
                // their settings.
                ResultClass result = true;
                if (virtualChannel.Active)
                    result = virtualChannel.Check();
                Page.SetError(string.Format("VChannel{0}Link", n), "", result.ErrorMessage);
                }
            }


        /// <summary>
        /// Die Methode überträgt die Daten von der View- in die Model-Klasse
        /// </summary>
        public void UpdateData()
            {
            // Only the active flags are written back; names, formulas and ranges are edited on the
            // detail page.
            for (int n = 0; n < 4; n++)
                Device.SensorConfiguration.VirtualChannels[n].Active =
                    Page.GetChecked(string.Format("VChannel{0}CheckBox", n));
            }


        public void ClearErrors()
            {
            Page.ClearAllErrors();
            }
        #endregion        
        }
    }
