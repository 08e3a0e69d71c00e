using System;
using System.Collections.Generic;
using System.Linq;
using MelriNo.Forms;
using MelriNo.Hsi.Device;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Die Seite, auf der die Parameter für die Aufzeichnung geändert werden
    /// </summary>
    public class RecordingConfigurationPageClass
    {
        /// <summary>
        /// Titel der übergeordneten Seite
        /// </summary>
        private string parentText;
        /// <summary>
        /// Die aktuellen globalen Einstellungen je Gerät
        /// </summary>
        private MeasurementSettingsClass measurementSettings;
        /// <summary>
        /// Der übergeordnete Dialog
        /// </summary>
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;
        /// <summary>
        /// kleinster einstellbarer Zoomwert
        /// </summary>
        private int zrMin;
        /// <summary>
        /// größter einstellbarer Zoomwert
        /// </summary>
        private int zrMax;
        /// <summary>
        /// Das HMG4000-Gerät
        /// </summary>
        private MelriNo.Hmg4k.Device.Hmg4kDeviceClass Device
        {
            get
            {
                MelriNo.Hmg4k.Device.Hmg4kDeviceClass device = null;
                if (parent != null)
                {
                    device = parent.Device;
                }
                return device;
            }
        }

        /// <summary>
        /// Initialisert eine neue Instanz
        /// </summary>
        /// <param name="parent">übergeordneter Dialog</param>
        /// <param name="parentText">Titel der übergeordneten Seite</param>
        /// <param name="measurementSettings">Die aktuellen globalen Einstellungen je Gerät</param>
        public RecordingConfigurationPageClass(
            MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent, string parentText, MeasurementSettingsClass measurementSettings)
        {
            this.parent = parent;
            this.parentText = parentText;
            this.measurementSettings = measurementSettings;
            // Clears the file-settings request flag at construction.
            this.ResetRequestFileSettingsPage();
            // zrMin and zrMax must be known before the zoom list is built below. This call reads
            // Device, so parent must already be set.
            HandleZoomRangeLimits();
            this.Page = new PageClass("RecordingCurveConfigurationPage", Texts.RecordingConfigurationCaption, 2);
            this.Page.InsertCaptionLabel("RecordingModeCaption", Texts.RecordingMode);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("RecordingModeComboListBox", -1, 35, GetRecordingModeComboListBoxItems());
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(RecordingModeComboListBoxChanged);
            this.Page.InsertCaptionLabel("SensorConfigurationCaption", Texts.SensorConfiguration);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertButton("SensorConfigurationButton", "", 35, true);
            this.Page.Anchor();
            this.Page.AddClickEvent(SensorConfigurationButtonClick);
            this.Page.BeginCoveredSubpanel("CurveSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("CurveSampleRateCaption", Texts.SampleRate);
            this.Page.SetWidthGroup("Caption");
            // The sample rate list covers time codes 1 to 25, so a stored rate is the list index +
            // 1.
            this.Page.InsertComboListBox<string>("CurveSampleRateComboListBox", -1, 35, TimeListClass.GetTimeListItems(1, 25, false));
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(CurveSampleRateComboListBoxIndexChanged);
            this.Page.InsertCaptionLabel("MaxDurationCaption", Texts.MaxDuration);
            this.Page.SetWidthGroup("Caption");
            // The duration list covers codes 16 to 35, so a stored duration is the list index +
            // 16.
            this.Page.InsertComboListBox<string>("MaxDurationComboListBox", -1, 35, TimeListClass.GetTimeListItems(16, 35, false));
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(MaxDurationComboListBoxChanged);
            this.Page.InsertCaptionLabel("ZoomRangeCaption", Texts.ZoomRange);
            this.Page.SetWidthGroup("Caption");
            // The true argument makes the zoom list contain an extra first entry ahead of the
            // codes zrMin to zrMax. See ZoomRangeComboListBoxChanged for the mapping.
            this.Page.InsertComboListBox<string>("ZoomRangeComboListBox", -1, 35, TimeListClass.GetTimeListItems(zrMin, zrMax, true));
            this.Page.AddIndexChangedEvent(ZoomRangeComboListBoxChanged);
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("FileSettingsCaption", Texts.FileSettings);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertButton("FileSettingsButton", "", 35, true);
            this.Page.Anchor();
            this.Page.AddClickEvent(FileSettingsButtonClick);
            this.Page.InsertCaptionLabel("EventSetCaption", Texts.EventSettings);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertButton("EventSetButton", "", 35, true);
            this.Page.Anchor();
            this.Page.AddClickEvent(EventSetButtonClick);
            this.Page.EndSubPanel();
            // The log elements go into their own subpanel after the curve subpanel.
            InsertLogSubpanel();
        }

        /// <summary>
        /// Die Abtastrate wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void CurveSampleRateComboListBoxIndexChanged(PageClass sender, PageEventArgs e)
        {
            // Written to the device at once, because HandleZoomRangeLimits reads the new rate from
            // there.
            this.Device.RecordingConfiguration.CurveSampleRate = sender.GetSelectedIndex(e.Name) + 1;
            HandleZoomRangeLimits();
            // The zoom list is rebuilt because zrMin depends on the sample rate. It then shows the
            // zoom that HandleZoomRangeLimits kept: 0 as the extra first entry, a code k as entry
            // k - zrMin + 1.
            sender.SetListItems("ZoomRangeComboListBox", TimeListClass.GetTimeListItems(zrMin, zrMax, true));
            sender.SetSelectedIndex("ZoomRangeComboListBox", this.Device.RecordingConfiguration.ZoomRange == 0 ? 0 : this.Device.RecordingConfiguration.ZoomRange - zrMin + 1);
            RefreshErrorState();
         }

        /// <summary>
        /// Fügt das Unterpanel für die Log-Elemente ein
        /// </summary>
        private void InsertLogSubpanel()
        {
            this.Page.BeginSubpanel("LogSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("LogMaxDurationCaption", Texts.MaxDuration);
            this.Page.SetWidthGroup("Caption");
            // Same code range as the curve duration box. Both boxes are kept in sync by
            // MaxDurationComboListBoxChanged.
            this.Page.InsertComboListBox<string>("LogMaxDurationComboListBox", -1, 35, TimeListClass.GetTimeListItems(16, 35, false));
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(MaxDurationComboListBoxChanged);
            this.Page.InsertCaptionLabel("LogFileSettingsCaption", Texts.FileSettings);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertButton("LogFileSettingsButton", "", 35, true);
            this.Page.Anchor();
            this.Page.AddClickEvent(LogFileSettingsButtonClick);
            this.Page.InsertCaptionLabel("LogEventSetCaption", Texts.EventSettings);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertButton("LogEventSetButton", "", 35, true);
            this.Page.Anchor();
            this.Page.AddClickEvent(LogEventSetButtonClick);
            this.Page.InsertCaptionLabel("LogDataModeCaption", Texts.LogData);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("LogDataModeComboListBox", -1, 35, GetLogDataModeComboListBoxItems());
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("AdditionalLogEntriesCaption", Texts.AdditionalLogEntries);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("AdditionalLogEntriesComboListBox", -1, 35, GetAdditionalLogEntriesComboListBoxItems());
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(AdditionalLogEntriesComboListBoxChanged);
            this.Page.BeginSubpanel("LogTimeSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("LogEntryTimeCaption", Texts.LogEntryTime);
            this.Page.SetWidthGroup("Caption");
            // The entry time list covers codes 13 to 30, so a stored entry time is the list index
            // + 13.
            this.Page.InsertComboListBox<string>("LogEntryTimeComboListBox", -1, 35, TimeListClass.GetTimeListItems(13, 30, false));
            this.Page.Anchor();
            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Das Auswahlfeld für die zusätzlichen Logeinträge wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void AdditionalLogEntriesComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);
            // The entry time is only shown for index 1, the time entry. UpdateData reads it only
            // in that case.
            sender.SetVisibility("LogTimeSubpanel", index == 1);
        }

        /// <summary>
        /// Stellt die Einträge der Logging-Mode-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetLogDataModeComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.DataModeCurrentValues);
            items.Add(Texts.DataModeMinMaxValue);

            return items;
        }

        /// <summary>
        /// Stellt die Einträge der AdditionalLogEntries-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetAdditionalLogEntriesComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.AdditionalLogEntriesNone);
            items.Add(Texts.AdditionalLogEntriesTime);

            return items;
        }

        /// <summary>
        /// Der Event-Set-Button für LOG wurde gedrückt
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void LogEventSetButtonClick(PageClass sender, PageEventArgs e)
        {
             RequestEventSetPage = true;
        }

        /// <summary>
        /// Der Dateibedingung-Button für LOG wurde gedrückt
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void LogFileSettingsButtonClick(PageClass sender, PageEventArgs e)
        {
            RequestFileSettingsPage = true;
        }

        /// <summary>
        /// Die Zoombereich-ComboBox wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void ZoomRangeComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);
            // Index 0 is the extra first entry and is stored as 0. Index k > 0 is stored as zrMin
            // + k - 1. With zrMin = 18, index 0 gives 0, index 1 gives 18 and index 3 gives 20.
            this.Device.RecordingConfiguration.ZoomRange = index + zrMin;
            if (this.Device.RecordingConfiguration.ZoomRange <= zrMin)
            {
                this.Device.RecordingConfiguration.ZoomRange =  0;
            }
            else
            {
                this.Device.RecordingConfiguration.ZoomRange--;
            }
            RefreshErrorState();
        }

        /// <summary>
        /// Die Maximale-Dauer-ComboBox wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void MaxDurationComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);
            // Both duration boxes share this handler. The other box is set to the same index so
            // curve and log show one duration.
            this.Device.RecordingConfiguration.MaxDuration = index + 16;
            if (e.Name.StartsWith("Log"))
            {
                sender.SetSelectedIndex("MaxDurationComboListBox", index);
            }
            else
            {
                sender.SetSelectedIndex("LogMaxDurationComboListBox", index);
            }
            // zrMax depends on the duration, so the limits and the zoom list are recomputed, and the
            // list shows the zoom that was kept.
            HandleZoomRangeLimits();
            sender.SetListItems("ZoomRangeComboListBox", TimeListClass.GetTimeListItems(zrMin, zrMax, true));
            sender.SetSelectedIndex("ZoomRangeComboListBox", this.Device.RecordingConfiguration.ZoomRange == 0 ? 0 : this.Device.RecordingConfiguration.ZoomRange - zrMin + 1);
            RefreshErrorState();
        }

        /// <summary>
        /// Der Event-Set-Button für CURVE wurde gedrückt
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void EventSetButtonClick(PageClass sender, PageEventArgs e)
        {
             RequestEventSetPage = true;
        }

        /// <summary>
        /// Der Dateibedingung-Button für CURVE wurde gedrückt
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void FileSettingsButtonClick(PageClass sender, PageEventArgs e)
        {
            RequestFileSettingsPage = true;
        }
        /// <summary>
        /// Die Messkrets-Auswahl wurde gedrückt
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void SensorConfigurationButtonClick(PageClass sender, PageEventArgs e)
        {
            // A new dialog is only created when Show reports that none is shown under this name.
            if (!DialogManager.Show(parent.Name + ".SensorConfigurationDialog"))
            {
                SensorConfigurationDialogClass dialog = new SensorConfigurationDialogClass(parentText, parent.Name + ".SensorConfigurationDialog", this.Device, this.measurementSettings);
                dialog.ShowModal();
            }
        }

        /// <summary>
        /// Die Aufzeichnungsmode-ComboBox wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void RecordingModeComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);
            // Modes 0 to 2 are curve modes and show the curve subpanel. Only mode 2 (event curve)
            // shows the event button there. Mode 3 is log.
            Page.SetVisibility("CurveSubpanel", index < RecordingModeEnum.FlowRecording);
            Page.SetVisibility("EventSetCaption", index == RecordingModeEnum.TimeRecording);
            Page.SetVisibility("EventSetButton", index == RecordingModeEnum.TimeRecording);
            // Stored at once so RefreshErrorState checks against the new mode.
            this.Device.RecordingConfiguration.RecordingMode = index;
            RefreshEventSetButtons();
            RefreshErrorState();
        }

        /// <summary>
        /// Stellt die Einträge der Aufzeichnungsmode-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetRecordingModeComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.RecordingModeInfinity);
            items.Add(Texts.RecordingModeLimited);
            items.Add(Texts.RecordingModeEventCurve);
            items.Add(Texts.RecordingModeEventLog);

            return items;
        }

        /// <summary>
        /// Die Seite
        /// </summary>
        public PageClass Page
        {
            get;
            private set;
        }

        /// <summary>
        /// Aktualisiert die Seite
        /// </summary>
        public void Refresh()
        {
            RecordingConfigurationClass recordingConfiguration = Device.RecordingConfiguration;
            RefreshSaveFileButtons();
            RefreshEventSetButtons();
            RefreshSensorConfigurationButton();
            Page.SetSelectedIndex("RecordingModeComboListBox", recordingConfiguration.RecordingMode);
            // Inverse of the sample rate mapping: code - 1 gives the list index.
            Page.SetSelectedIndex("CurveSampleRateComboListBox", recordingConfiguration.CurveSampleRate - 1);
            Page.SetSelectedIndex("MaxDurationComboListBox", recordingConfiguration.MaxDuration - 16);
            // Inverse of the zoom mapping: codes below zrMin, including 0, select the extra first
            // entry. With zrMin = 18, the code 20 gives index 3.
            int index = recordingConfiguration.ZoomRange - zrMin;
            if (index < 0)
            {
                index = 0;
            }
            else
            {
                index++;
            }
            Page.SetSelectedIndex("ZoomRangeComboListBox", index);
            Page.SetText("EventSetButton", recordingConfiguration.EventSet.ToString());
            Page.SetText("LogEventSetButton", recordingConfiguration.EventSet.ToString());
            Page.SetSelectedIndex("LogMaxDurationComboListBox", recordingConfiguration.MaxDuration - 16);
            Page.SetSelectedIndex("LogDataModeComboListBox", recordingConfiguration.LogDataMode);
            Page.SetSelectedIndex("AdditionalLogEntriesComboListBox", recordingConfiguration.AdditionalLogEntries);
            // Inverse of the entry time mapping: code - 13 gives the list index.
            Page.SetSelectedIndex("LogEntryTimeComboListBox", recordingConfiguration.LogEntryTime - 13);
       }

        /// <summary>
        /// Aktualisiert die Daten anhand des aktuellen Eingabewertes aus der Seite
        /// </summary>
        public void UpdateData()
        {
            RecordingConfigurationClass recordingConfiguration = Device.RecordingConfiguration;
            recordingConfiguration.RecordingMode = Page.GetSelectedIndex("RecordingModeComboListBox");
            // Modes 0 to 2 read the curve boxes; mode 3 reads the log boxes.
            if (recordingConfiguration.RecordingMode < RecordingModeEnum.FlowRecording) // curve
            {
                recordingConfiguration.CurveSampleRate = Page.GetSelectedIndex("CurveSampleRateComboListBox") + 1;
                recordingConfiguration.MaxDuration = Page.GetSelectedIndex("MaxDurationComboListBox") + 16;
                // Same mapping as ZoomRangeComboListBoxChanged: index 0 is stored as 0, and index
                // k > 0 as zrMin + k - 1.
                recordingConfiguration.ZoomRange = Page.GetSelectedIndex("ZoomRangeComboListBox") + zrMin;
                if (recordingConfiguration.ZoomRange == zrMin)
                {
                    recordingConfiguration.ZoomRange = 0;
                }
                else
                {
                    recordingConfiguration.ZoomRange--;
                }
            }
            else // log
            {
                recordingConfiguration.MaxDuration = Page.GetSelectedIndex("LogMaxDurationComboListBox") + 16;
                recordingConfiguration.LogDataMode = Page.GetSelectedIndex("LogDataModeComboListBox");
                recordingConfiguration.AdditionalLogEntries = Page.GetSelectedIndex("AdditionalLogEntriesComboListBox");
                // The entry time is only taken when time entries are chosen; otherwise the earlier
                // value stays.
                if (recordingConfiguration.AdditionalLogEntries == 1)
                {
                    recordingConfiguration.LogEntryTime = Page.GetSelectedIndex("LogEntryTimeComboListBox") + 13;
                }
            }
        }

        /// <summary>
        /// Prüft die Eingabedaten auf Gültigkeit
        /// </summary>
        /// <returns>true, wenn das Ergebnis gültig ist, sonst false</returns>
        public bool ValidateData()
        {
            return true;
        }

        /// <summary>
        /// Ob die Seite der Event-Setting-Button ausgelöst hat
        /// </summary>
        public bool RequestEventSetPage
        {
            get;
            set;
        }

        /// <summary>
        /// Ob die Seite der Datei-Einstellungs-Button ausgelöst hat
        /// </summary>
        public bool RequestFileSettingsPage
        {
            get;
            set;
        }

        /// <summary>
        /// Setzt das Flag für den Datei-Einstellungs-Button zurück
        /// </summary>
        public void ResetRequestFileSettingsPage()
        {
            this.RequestFileSettingsPage = false;
        }

        /// <summary>
        /// Ob die Seite der Sensorkonfigurations-Button ausgelöst hat
        /// </summary>
        public bool RequestSensorConfigurationPage
        {
            get;
            set;
        }

        /// <summary>
        /// Aktualisiert die Anzeige des Event-Set-Buttons
        /// </summary>
        public void RefreshEventSetButtons()
        {
            Page.SetText("EventSetButton", Device.RecordingConfiguration.EventSet.ToString());
            Page.SetText("LogEventSetButton", Device.RecordingConfiguration.EventSet.ToString());
        }

        /// <summary>
        /// Aktualisiert die Fehler-Zeichnung der Buttons und ComboBoxen
        /// </summary>
        public void RefreshErrorState()
        {
            ResultClass result;
            // The event set is only checked in the two event modes.
            if (Device.RecordingConfiguration.RecordingMode == RecordingModeEnum.TimeRecording || Device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
            {
                result = Device.RecordingConfiguration.EventSet.Check();
                Page.SetError("EventSetButton", "", result.ErrorMessage);
                Page.SetError("LogEventSetButton", "", result.ErrorMessage);
            }
            // Duration, sample rate and zoom only apply to curve modes, so log mode skips them.
            if (Device.RecordingConfiguration.RecordingMode != RecordingModeEnum.FlowRecording)
            {
                result = Device.RecordingConfiguration.GetDurationError();
                Page.SetError("MaxDurationComboListBox", "", result.ErrorMessage);
                result = Device.RecordingConfiguration.GetSampleRateError();
                Page.SetError("CurveSampleRateComboListBox", "", result.ErrorMessage);
                result = Device.RecordingConfiguration.GetZoomRangeError();
                Page.SetError("ZoomRangeComboListBox", "", result.ErrorMessage);
            }
            // The channel selection is checked in every mode.
            result = Device.RecordingConfiguration.GetChannelError();
            Page.SetError("SensorConfigurationButton", "", result.ErrorMessage);
       }

        /// <summary>
        /// Aktualisiert die Anzeige der Datei-Einstellungs-Buttons
        /// </summary>
        public void RefreshSaveFileButtons()
        {
            string filePath = (string)Device.RecordingConfiguration.PcFolderName + (string)Device.RecordingConfiguration.PcFileName;
            // Longer paths are shortened to "..." followed by the last folder and the file name.
            // For example, folder "C:\a\b\Data\" and file "f.csv" give "...\Data\f.csv".
            if (filePath.Length > 49)
            {
                string path = (string)Device.RecordingConfiguration.PcFolderName;
                // Drops the last character, expected to be the trailing separator, so LastIndexOf
                // finds the separator in front of the last folder.
                path = path.Substring(0, path.Length - 1);
                int pos = path.LastIndexOfAny(new char[] { '\\', '/' });
                filePath = "..." + path.Substring(pos) + "\\" + (string)Device.RecordingConfiguration.PcFileName;
            }
            Page.SetText("FileSettingsButton", filePath);
            Page.SetText("LogFileSettingsButton", filePath);
        }

        /// <summary>
        /// Aktualisiert die Anzeige des Messkreis-Buttons
        /// </summary>
        public void RefreshSensorConfigurationButton()
        {
            Page.SetText("SensorConfigurationButton", Device.SensorConfiguration.GetActiveChannelListString());
        }

        /// <summary>
        /// Aktualisiert den einstellmöglichen Zoombereich
        /// </summary>
        public void HandleZoomRangeLimits()
        {
            // zrMax is MaxDuration - 1, clamped to 15 to 35. A duration of 20 gives 19, 40 gives
            // 35 and 16 gives 15.
            zrMax = Math.Max(Math.Min(Device.RecordingConfiguration.MaxDuration - 1, 35), 15);
            // The zoom range must span at least 500 sample intervals.
            long minZoomTicks = TimeListClass.GetTicks(Device.RecordingConfiguration.CurveSampleRate) * RecordingConfigurationClass.MinZoomSamples;
            // If no code is long enough, zrMin stays above zrMax, which marks an empty zoom range.
            zrMin = zrMax + 1;
            for (int i = 1; i < 36; i++)
            {
                if (TimeListClass.GetTicks(i) >= minZoomTicks)
                {
                    // zrMin is never below 15, even when a shorter code would already span 500
                    // samples.
                    if (i < 15)
                    {
                        zrMin = 15;
                    }
                    else
                    {
                        zrMin = i;
                    }
                    break;
                }
            }
            // A zoom of 0 is kept as it is. Any other value is clamped to zrMin to zrMax, or set
            // to 0 when the range is empty.
            if (Device.RecordingConfiguration.ZoomRange != 0)
            {
                if (zrMin <= zrMax)
                {
                    this.Device.RecordingConfiguration.ZoomRange = Math.Max(Math.Min(this.Device.RecordingConfiguration.ZoomRange, zrMax), zrMin);
                }
                else
                {
                    this.Device.RecordingConfiguration.ZoomRange = 0;
                }
            }
        }
    }
}
