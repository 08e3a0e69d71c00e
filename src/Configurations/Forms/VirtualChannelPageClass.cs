using System;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
    {
    /// <summary>
    /// Seite mit den Einstellungen für einzelne virtuelle Kanäle
    /// </summary>
    public class VirtualChannelPageClass
        {
        #region private Felder und Eigenschaften
        /// <summary>
        /// The owning dialog; it may be null, in which case Device yields null and every member
        /// that reads the sensor configuration will fail.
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


        VirtualChannelConfigurationClass VirtualChannel
            {
            get;
            set;
            }
        #endregion

        #region public Konstruktoren
        /// <summary>
        /// Konstruktor
        /// </summary>
        /// <param name="parent"></param>
        public VirtualChannelPageClass(DeviceDialogClass parent)
            {
            this.parent = parent;

            // Starts with no pending request, so the dialog only switches to the measuring range
            // page after a button click.
            ResetRequestedMeasuringRange();


            // The last argument is taken to be the column count the page is laid out with; each
            // row below fills both columns with a caption and a field.
            Page = new PageClass("VirtualChannelPage", Texts.Configuration, 2);


            Page.InsertCaptionLabel("NameCaption", Texts.Name);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("NameTextBox", "", 35);
            Page.Anchor();


            Page.InsertCaptionLabel("FormulaCaption", Texts.Formula);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("FormulaTextBox", "", 35);
            Page.Anchor();


            Page.InsertCaptionLabel("MeasuringRangeCaption", Texts.MeasuringRange);
            Page.SetWidthGroup("Caption");
            Page.InsertButton("MeasuringRangeButton", "", 35, true);
            Page.Anchor();
            // The handler only records the request; the dialog must poll RequestedMeasuringRange
            // and call ResetRequestedMeasuringRange once it has acted on it.
            Page.AddClickEvent(MeasuringRangeButtonClick);
            }
        #endregion

        #region public Properties
        /// <summary>
        /// Die von der Seite angeforderte Messbereichconfiguration
        /// </summary>
        public MeasuringRangeClass RequestedMeasuringRange
            {
            get;
            private set;
            }


        /// <summary>
        /// Die die vorlagenbasierte Seite der virtuellen Kanäle
        /// </summary>
        public PageClass Page
            {
            get;
            private set;
            }
        #endregion

        #region public Methoden
        private void MeasuringRangeButtonClick(PageClass sender, PageEventArgs e)
            {
            // Refresh must have run first, otherwise VirtualChannel is still null and this throws.
            RequestedMeasuringRange = VirtualChannel.MeasuringRange;
            }


        /// <summary>
        /// Setzt die Anforderung für einen Messbereichswechsel zurück
        /// </summary>
        public void ResetRequestedMeasuringRange()
            {
            RequestedMeasuringRange = null;
            }


        /// <summary>
        /// Refreshed die Seite zur Anzeige der Daten eines bestimmten virtuellen Kanals
        /// </summary>
        /// <param name="channelNumber">Index des virtuellen Kanals (Anzeige-Index minus 1, also 0..3)</param>
        public void Refresh(int channelNumber)
            {
            // The caption shows the 1-based channel number, so index 0 is shown as channel 1.
            Page.ReplaceText(
                string.Format(Texts.VirtualChannelSettingsCaption, channelNumber + 1));


            // channelNumber indexes the device's virtual channel list directly; a value outside
            // its bounds throws here before the page is changed further.
            VirtualChannel = Device.SensorConfiguration.VirtualChannels[channelNumber];


            Page.SetText("NameTextBox", VirtualChannel.Name);
            Page.SetText("FormulaTextBox", VirtualChannel.Formula);


            RefreshMeasuringRangeButton();
            }


        /// <summary>
        /// Die Funktion aktualisiert die Anzeige des Messbereiches des virtuellen Kanals auf
        /// dieser Seite
        /// </summary>
        public void RefreshMeasuringRangeButton()
            {
            // Shows the range as text and marks it as an error right away if its own check fails,
            // so an invalid range is visible without opening it.
            Page.SetText("MeasuringRangeButton", VirtualChannel.MeasuringRange.ToString());

            ResultClass result = VirtualChannel.MeasuringRange.Check();
            Page.SetError("MeasuringRangeButton", "", result.ErrorMessage);
            }


        /// <summary>
        /// Aktualisiert die Daten des virtuellen Kanals aus den Texteingabefeldern der Seite.
        /// </summary>
        public void UpdateData()
            {
            // Takes the text as entered; run ValidateData first, since no length or formula check
            // happens here.
            VirtualChannel.Name = Page.GetText("NameTextBox");
            VirtualChannel.Formula = Page.GetText("FormulaTextBox");
            }


        /// <summary>
        /// Prüft die eingegebenen Daten auf Plausibilität. Dazu markiert die Methode eventuell
        /// Fehlerdaten und gibt true zurück, wenn die Daten valide sind. Andernfalls gibt sie
        /// false zurück.
        /// </summary>
        /// <returns></returns>
        public bool ValidateData()
            {
            // Earlier marks are cleared first so that the result of HasError below reflects only
            // this pass.
            Page.ClearAllErrors();

            // Name validieren
            string name = Page.GetText("NameTextBox");
            // Names may be empty and at most 31 characters long.
            ResultClass result = Validator.ValidateInputLength(name, 0, 31);
            Page.SetError("NameTextBox", "", result.ErrorMessage);

            // Formel validieren
            string formula = Page.GetText("FormulaTextBox");
            result = Validator.ValidateInputLength(formula, 0, 127);
            // The formula is only parsed when its length is acceptable (0 to 127 characters), so
            // an overlong entry reports the length error rather than a syntax error.
            if (result)
                result = VirtualChannel.CheckFormula(formula, true);
            Page.SetError("FormulaTextBox", "", result.ErrorMessage);

            // Valid only when neither field is marked, including marks set by the checks above.
            return !Page.HasError();
            }


        /// <summary>
        /// Die Methode entfernt alle Fehler von der Seite
        /// </summary>
        public void ClearErrors()
            {
            Page.ClearAllErrors();
            }
        #endregion
        }
    }
