using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
    {
    /// <summary>
    /// Seite mit den Zusatzeinstellungen der Sensoren
    /// </summary>
    public class SensorAdditionalsPageClass
        {
        #region private Felder und Eigenschaften
        /// <summary>
        /// Owning dialog; the device is resolved through it, but this page itself never reads the
        /// device.
        /// </summary>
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


        /// <summary>
        /// Die vorlagenbasierte Seite
        /// </summary>
        public PageClass Page
            {
            get;
            private set;
            }
        #endregion

        #region public Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="parent"></param>
        public SensorAdditionalsPageClass(DeviceDialogClass parent)
            {
            this.parent = parent;
            // Resets the button flags before the page exists so the dialog sees no request yet;
            // AutoUnitsPageRequested is not reset here and starts as false by default.
            ResetAnalogSignalListPageRequested();
            ResetUnitListPageRequested();


            Page = new PageClass("SensorAdditionalsPage", Texts.SensorAdditionalsCaption, 1);


            // The three buttons only set request flags; the dialog opens the matching page and
            // then has to call the matching Reset method, otherwise the request persists.
            Page.InsertButton("AnalogSignalListButton", Texts.AnalogSignalList, 35, true);
            Page.Anchor();
            Page.AddClickEvent(AnalogSignalListButtonClick);


            Page.InsertButton("UnitListButton", Texts.UnitList, 35, true);
            Page.Anchor();
            Page.AddClickEvent(UnitListButtonClick);


            Page.InsertButton("AutoUnitsConfigurationButton", Texts.AutoUnitConfiguration, 35, true);
            Page.Anchor();
            Page.AddClickEvent(AutoUnitsConfigurationButtonClick);
            }


        private void AutoUnitsConfigurationButtonClick(PageClass sender, PageEventArgs e)
            {
            // Stays true until ResetAutoUnitsPageRequested is called.
            AutoUnitsPageRequested = true;
            }


        private void UnitListButtonClick(PageClass sender, PageEventArgs e)
            {
            UnitListPageRequested = true;
            }


        private void AnalogSignalListButtonClick(PageClass sender, PageEventArgs e)
            {
            AnalogSignalListPageRequested = true;
            }
        #endregion

        #region public Eventhandler (callbacks)
        /// <summary>
        /// Die Methode setzt den Request für analogsignalclick zurück
        /// </summary>
        public void ResetAnalogSignalListPageRequested()
            {
            AnalogSignalListPageRequested = false;
            }


        /// <summary>
        /// Prüft, ob der Analogsignal-Listen-Button angeklickt wurde
        /// </summary>
        public bool AnalogSignalListPageRequested
            {
            get;
            private set;
            }


        /// <summary>
        /// Die Methode setzt den Request für unitlistclick zurück
        /// </summary>
        public void ResetUnitListPageRequested()
            {
            UnitListPageRequested = false;
            }


        /// <summary>
        /// Prüft, ob der Einheiten-Listen-Button angeklickt wurde
        /// </summary>
        public bool UnitListPageRequested
            {
            get;
            private set;
            }
        
    
        /// <summary>
        /// Die Methode setzt den Request für die automatische Einheitenkonfiguration zurück
        /// </summary>
        public void ResetAutoUnitsPageRequested()
            {
            AutoUnitsPageRequested = false;
            }


        /// <summary>
        /// Prüft, ob der Button für die automatische Einheitenkonfiguration angeklickt wurde
        /// </summary>
        public bool AutoUnitsPageRequested
            {
            get;
            private set;
            }
        #endregion
        }
    }
