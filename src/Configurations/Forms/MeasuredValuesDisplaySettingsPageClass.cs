/*
 * Builds a settings page for how measured values are shown, pre-filled from the device's readout
 * filter and the measurement settings object, and writes the user's choices back to them in
 * UpdateData. The onlineRecordingActive flag fixed at construction decides whether the readout
 * filter combo and the min/max checkbox exist, and UpdateData and Refresh skip exactly those
 * controls under the same flag. Combo positions are cast directly to and from enums, so each entry
 * list must keep the order of its enum. Refresh only re-reads the readout filter from the device;
 * the other controls keep what the user set.
 */
using System.Collections.Generic;

using MelriNo.Forms;
using MelriNo.Hmg4k.Device;
using MelriNo.Hsi.Device;


namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Page to set measured values display settings
    /// </summary>
    public class MeasuredValuesDisplaySettingsPageClass
    {
        /// <summary>
        /// The page
        /// </summary>
        public PageClass Page { get; private set; }
        /// <summary>
        /// Must not change after construction: it decides both which controls were inserted and
        /// which ones UpdateData and Refresh touch, so the two stay in step only through this
        /// shared flag.
        /// </summary>
        bool onlineRecordingActive;
        Hmg4kDeviceClass device;
        MeasurementSettingsClass measurementSettings;
        
        /// <summary>
        /// Creates a new page for readout settings
        /// </summary>
        public MeasuredValuesDisplaySettingsPageClass(bool onlineRecordingActive, Hmg4kDeviceClass device, MeasurementSettingsClass measurementSettings)
        {
            this.onlineRecordingActive = onlineRecordingActive;
            this.device = device;
            this.measurementSettings = measurementSettings;

            Page = new PageClass("MeasurementSettings", Texts.MvdsCaption, 2);

            if (!onlineRecordingActive)
            {
                Page.InsertLabel("", Texts.MvSettingsReadoutFilter);
                Page.InsertComboListBox<string>("ReadoutFilterComboBox", 0, 25, GetReadoutComboBoxEntries());
                // The enum value is used as the list position, so entry n of
                // GetReadoutComboBoxEntries must stand for the enum member with value n.
                Page.SetSelectedIndex("ReadoutFilterComboBox", (int)device.ReadoutFilter);
            }

            Page.InsertLabel("", Texts.MvSettingsPanelIllustration);
            Page.InsertComboListBox<string>("PanelIllustrationComboBox", 0, 25, GetPanelIllustrationComboBoxEntries());
            Page.SetSelectedIndex("PanelIllustrationComboBox", (int)measurementSettings.PanelIllustration);

            if (!onlineRecordingActive)
            {
                Page.InsertCheckBox("MinMaxCheckbox", Texts.MvSettingsShowMinMaxValues, measurementSettings.ShowMinMaxValues);
                Page.Stretch();
            }
                        
            Page.InsertCheckBox("BarCheckbox", Texts.MvSettingsShowBars, measurementSettings.ShowBars);
            Page.Stretch();


        }

    
        /// <summary>
        /// Gets an option from a combobox
        /// </summary>
        /// <param name="name">The name of the combobox</param>
        /// <returns>The index of the selected item</returns>
        private int GetComboBoxOption(string name)
        {
            return Page.GetSelectedIndex(name);

        }

        /// <summary>
        /// Get ComboBoxEntries for the readout filter
        /// </summary>
        /// <returns></returns>
        private IList<string> GetReadoutComboBoxEntries()
        {
            List<string> retVal = new List<string>();
            retVal.Add(Texts.MvSettingsReadoutFilterFast);
            retVal.Add(Texts.MvSettingsReadoutFilterMedium);
            retVal.Add(Texts.MvSettingsReadoutFilterSlow);
            retVal.Add(Texts.MvSettingsReadoutFilterdLazy);
            retVal.Add(Texts.MvSettingsReadoutFilterdOff);

            return retVal.AsReadOnly();
        }

        /// <summary>
        /// Get ComboBoxEntries for the panel illustration
        /// </summary>
        /// <returns></returns>
        private IList<string> GetPanelIllustrationComboBoxEntries()
        {
            List<string> retVal = new List<string>();
            retVal.Add(Texts.MvSettingsTable);
            retVal.Add(Texts.MvSettingsPanelSizeM);
            retVal.Add(Texts.MvSettingsPanelSizeL);
            retVal.Add(Texts.MvSettingsPanelSizeXL);
            retVal.Add(Texts.MvSettingsPanelSizeXXL);
            
            return retVal.AsReadOnly();
        
        }

        /// <summary>
        /// Update the settings
        /// </summary>
        internal void UpdateData()
        {
            if (!onlineRecordingActive)
            {
                // Reverse of the constructor's cast: the selected position becomes the enum value,
                // so a reordered entry list would store a different filter.
                device.ReadoutFilter = (ReadoutFilterEnum)(GetComboBoxOption("ReadoutFilterComboBox"));
                measurementSettings.ShowMinMaxValues = Page.GetChecked("MinMaxCheckbox");
            }

            // Written whether or not online recording is active, since these two controls are
            // always on the page.
            measurementSettings.PanelIllustration = (PanelIllustrationEnum)(GetComboBoxOption("PanelIllustrationComboBox"));
            measurementSettings.ShowBars = Page.GetChecked("BarCheckbox");
        }

        /// <summary>
        /// Refresh the page
        /// </summary>
        public void Refresh()
        {
            if (!onlineRecordingActive)
            {
                // Shows a readout filter that changed on the device while the page was open;
                // skipped when the combo was never created.
                Page.SetSelectedIndex("ReadoutFilterComboBox", (int)device.ReadoutFilter);
            }
        }
    }
}
