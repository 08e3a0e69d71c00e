// Replacement for the maker's library MelriNo.Hsi.Device: display settings of the measured values, kept in the settings file.
using System;

namespace MelriNo.Hsi.Device
{
    /// <summary>What the measured values display shows; read from and written to ApplicationSettings.</summary>
    public class MeasurementSettingsClass
    {
        /// <summary>Shows bars and min/max values as a table.</summary>
        public MeasurementSettingsClass()
        {
            this.ShowBars = true;
            this.ShowMinMaxValues = true;
            this.PanelIllustration = PanelIllustrationEnum.Table;
        }

        /// <summary>Show a bar per channel.</summary>
        public bool ShowBars { get; set; }

        /// <summary>Show the minimum and maximum values.</summary>
        public bool ShowMinMaxValues { get; set; }

        /// <summary>Table or panel size.</summary>
        public PanelIllustrationEnum PanelIllustration { get; set; }

        /// <summary>Reads the settings from the section; keys are prefix + name, missing keys keep the current value.</summary>
        public void ReadFromApplicationSettings(string sectionName, string prefix)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            this.ShowBars = ApplicationSettings.Ini.ReadBoolean(prefix + "ShowBars", this.ShowBars);
            this.ShowMinMaxValues = ApplicationSettings.Ini.ReadBoolean(prefix + "ShowMinMaxValues", this.ShowMinMaxValues);
            int illustration = ApplicationSettings.Ini.ReadInt32(prefix + "PanelIllustration", (int)this.PanelIllustration);
            if (Enum.IsDefined(typeof(PanelIllustrationEnum), illustration))
            {
                this.PanelIllustration = (PanelIllustrationEnum)illustration;
            }
        }

        /// <summary>Writes the settings into the section; keys are prefix + name.</summary>
        public void WriteToApplicationSettings(string sectionName, string prefix)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);
            ApplicationSettings.Ini.WriteBoolean(prefix + "ShowBars", this.ShowBars);
            ApplicationSettings.Ini.WriteBoolean(prefix + "ShowMinMaxValues", this.ShowMinMaxValues);
            ApplicationSettings.Ini.WriteInt32(prefix + "PanelIllustration", (int)this.PanelIllustration);
        }
    }
}
