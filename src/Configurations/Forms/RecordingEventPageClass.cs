/*
 * Builds and drives a settings page for one recording event. A source combo chooses among digital
 * port, threshold, window and, optionally, time, and each choice shows its own subpanel of inputs.
 * Refresh must run first: it stores the event that the channel handler and UpdateData later read
 * and write, rebuilds the source and channel lists, and loads every input from that event.
 * ValidateData marks bad number or date text on the page. UpdateData copies back only the inputs
 * of the chosen source. The channel lists come from the device's active sensor channels, reached
 * through the parent dialog.
 */
using System;
using System.Collections.Generic;
using MelriNo.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Die Seite, auf der die Parameter des Aufzeichnungsevents konfiguriert werden. Die gleiche Seite wird auch
    /// zum Ersetzen der Event-Logging-Tabelle benutzt. Deshalb wird in "withTime" unterschieden, ob auch Zeit als
    /// Aufzeichnungsstart zur Verfügung steht.
    /// </summary>
    public class RecordingEventPageClass
    {
        /// <summary>
        /// Die Seite, über die die Seite aufgerufen wurde.
        /// </summary>
        private MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent;
        /// <summary>
        /// Das HMG4000-Gerät
        /// </summary>
        private MelriNo.Hmg4k.Device.Hmg4kDeviceClass Device
        {
            // Yields null when no parent dialog was given. Every member here that reads Device
            // dereferences it, so a parent with a device is needed from construction on, because
            // the constructor already fills the channel lists.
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
        public RecordingEventPageClass(
            MelriNo.Hmg4k.Device.Forms.DeviceDialogClass parent)
        {
            this.parent = parent;
            // The page is built only once, so the item lists filled here are initial contents that
            // Refresh replaces. The source list starts with the time entry, so it has four entries
            // until Refresh passes withTime.
            this.Page = new PageClass("RecoringEventPage", "", 2);
            this.Page.InsertCaptionLabel("EventSourceCaptionLabel", Texts.Condition);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("EventSourceComboListBox", -1, 25, GetEventSourceComboListBoxItems(true));
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(EventSourceComboListBoxChanged);
            // Each of the four subpanels holds the inputs of one source, and
            // EventSourceComboListBoxChanged switches their visibility by source index.
            this.Page.BeginCoveredSubpanel("EsDigitalInputSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("DigitalInputCaptionLabel", Texts.Port);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("DigitalInputComboListBox", -1, 25, GetDigitalInputComboListBoxItems());
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("SwitchingDirectionCaptionLabel", Texts.SwitchingDirection);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("SwitchingDirectionComboListBox", -1, 25, GetSwitchingDirectionComboListBoxItems());
            this.Page.Anchor();
            this.Page.EndSubPanel();
            this.Page.BeginCoveredSubpanel("EsThresholdSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("ThresholdExtendedChannelIndexCaptionLabel", Texts.MeasuringChannel);
            this.Page.SetWidthGroup("Caption");
            // Both channel combos get the active channel list and share one change handler. That
            // handler keeps their selections equal, so a channel picked for threshold also holds
            // for window.
            this.Page.InsertComboListBox<HmgChannelClass>("ThresholdExtendedChannelIndexComboListBox", -1, 25, GetExtendedChannelIndexComboListBoxItems());
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(ExtendedChannelIndexComboListBoxChanged);
            this.Page.InsertCaptionLabel("ThresholdCaptionLabel", Texts.Threshold);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("ThresholdTextBox", "", 25);
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("ThresholdTrendCaptionLabel", Texts.ThresholdTrend);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("ThresholdTrendComboListBox", -1, 25, GetThresholdTrendComboListBoxItems());
            this.Page.Anchor();
            this.Page.EndSubPanel();
            this.Page.BeginCoveredSubpanel("EsWindowSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("WindowExtendedChannelIndexCaptionLabel", Texts.MeasuringChannel);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<HmgChannelClass>("WindowExtendedChannelIndexComboListBox", -1, 25, GetExtendedChannelIndexComboListBoxItems());
            this.Page.Anchor();
            this.Page.AddIndexChangedEvent(ExtendedChannelIndexComboListBoxChanged);
            this.Page.InsertCaptionLabel("LowerWindowBorderCaptionLabel", Texts.LowerWindowBorder);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("LowerWindowBorderTextBox", "", 25);
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("UpperWindowBorderCaptionLabel", Texts.UpperWindowBorder);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("UpperWindowBorderTextBox", "", 25);
            this.Page.Anchor();
            this.Page.InsertCaptionLabel("WindowTrendCaptionLabel", Texts.ThresholdTrend);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox<string>("WindowTrendComboListBox", -1, 25, GetWindowTrendComboListBoxItems());
            this.Page.Anchor();
            this.Page.EndSubPanel();
            // Unlike the three subpanels above, this one is opened with BeginSubpanel rather than
            // BeginCoveredSubpanel. The source handler still sets its visibility for index 3.
            this.Page.BeginSubpanel("EsDateTimeSubpanel", 2, 2);
            this.Page.InsertCaptionLabel("EventDateTimeCaptionLabel", Texts.DateTime);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("EventDateTextBox", "", 25);
            this.Page.Anchor();
            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Stellt die Einträge der Fensterbedingung-Bedingung-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetWindowTrendComboListBoxItems()
        {
            List<string> items = new List<string>();

            // The entry order gives the stored code: 0 is inside and 1 is outside, and UpdateData
            // writes it as WindowTrend.
            items.Add(Texts.WindowTrendInside);
            items.Add(Texts.WindowTrendOutside);

            return items;
        }

        /// <summary>
        /// Die Messkrets-Auswahl wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void ExtendedChannelIndexComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            // index is the row in whichever channel combo fired the event. Mirroring it into the
            // other combo keeps threshold and window on the same channel.
            int index = sender.GetSelectedIndex(e.Name);
            if (e.Name.StartsWith("Threshold"))
            {
                sender.SetSelectedIndex("WindowExtendedChannelIndexComboListBox", index);
            }
            else
            {
                sender.SetSelectedIndex("ThresholdExtendedChannelIndexComboListBox", index);
            }
            // The chosen channel's decimals reformat the three values stored in RecordingEvent,
            // not the text in the boxes, so edits there that were not yet saved are replaced.
            // RecordingEvent is only set once Refresh has run.
            int decimals = this.Device.SensorConfiguration.CurrentChannelList[index].Decimals;
            sender.SetText("ThresholdTextBox", RecordingEvent.Threshold.Format(decimals));
            sender.SetText("LowerWindowBorderTextBox", RecordingEvent.LowerWindowBorder.Format(decimals));
            sender.SetText("UpperWindowBorderTextBox", RecordingEvent.UpperWindowBorder.Format(decimals));
        }

        /// <summary>
        /// Stellt die Einträge der Messkreis-Auswahl zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<HmgChannelClass> GetExtendedChannelIndexComboListBoxItems()
        {
            // Called once per channel combo by the constructor and by Refresh. Channels enabled or
            // disabled in the sensor configuration therefore appear only after the next Refresh.
            return this.Device.SensorConfiguration.GetActiveChannelList();
        }

        /// <summary>
        /// Stellt die Einträge der Schwellwertbedingung-Bedingung-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetThresholdTrendComboListBoxItems()
        {
            List<string> items = new List<string>();

            // The entry order gives the stored code: 0 is over the value and 1 is under it, and
            // UpdateData writes it as ThresholdTrend.
            items.Add(Texts.ThresholdTrendOverValue);
            items.Add(Texts.ThresholdTrendUnderValue);

            return items;
        }

        /// <summary>
        /// Stellt die Einträge der Schaltrichtung-Bedingung-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetSwitchingDirectionComboListBoxItems()
        {
            List<string> items = new List<string>();

            // The entry order gives the stored code: 0 is switched on and 1 is switched off, and
            // UpdateData writes it as SwitchingDirection.
            items.Add(Texts.SwitchingDirectionSwitchedOn);
            items.Add(Texts.SwitchingDirectionSwitchedOff);

            return items;
        }

        /// <summary>
        /// Stellt die Einträge der Digital-Eingang-Bedingung-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetDigitalInputComboListBoxItems()
        {
            List<string> items = new List<string>();

            // The entry order gives the DigitalInput code that UpdateData stores: 0 for the first
            // input and 1 for the second.
            items.Add(Texts.DigitalInputI);
            items.Add(Texts.DigitalInputJ);

            return items;
        }

        /// <summary>
        /// Die Quell-Bedingung-ComboBox wurde verändert
        /// </summary>
        /// <param name="sender">Seite, die das Ereignis ausgelöst hat</param>
        /// <param name="e">Ereignisargumente</param>
        private void EventSourceComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            // For a valid index exactly one subpanel is shown: 0 digital port, 1 threshold, 2
            // window, 3 date and time. For -1, meaning nothing is selected, all four are hidden.
            // Index 3 can only occur when the list was built with the time entry.
            int index = sender.GetSelectedIndex(e.Name);
            sender.SetVisibility("EsDigitalInputSubpanel", index == 0);
            sender.SetVisibility("EsThresholdSubpanel", index == 1);
            sender.SetVisibility("EsWindowSubpanel", index == 2);
            sender.SetVisibility("EsDateTimeSubpanel", index == 3);
        }

        /// <summary>
        /// Stellt die Einträge der Quell-Bedingung-ComboBox zur Verfügung
        /// </summary>
        /// <returns>Einträge</returns>
        private IList<string> GetEventSourceComboListBoxItems(bool withTime)
        {
            List<string> items = new List<string>();

            // The entry order fixes the EventSource codes that the change handler, UpdateData and
            // ValidateData use: 0 digital port, 1 threshold, 2 window, 3 time. Time is appended
            // last, so the other codes stay the same whether or not it is present.
            items.Add(Texts.EventSourceDigitalPort);
            items.Add(Texts.EventSourceThreshold);
            items.Add(Texts.EventSourceWindow);
            if (withTime)
            {
                items.Add(Texts.EventSourceTime);
            }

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
        /// Das Aufzeichnungsereignis
        /// </summary>
        public RecordingEventClass RecordingEvent
        {
            get;
            private set;
        }

        /// <summary>
        /// Aktualisiert die Seite anhand der übergebenen Parameter
        /// </summary>
        /// <param name="recordingEvent">Das Aufzeichnungsereignis</param>
        /// <param name="withTime">Ob auch Zeit als Aufzeichnungsstart zur Verfügung steht.</param>
        public void Refresh(RecordingEventClass recordingEvent, bool withTime)
        {
            // The event is stored first because the channel change handler and UpdateData both
            // work on RecordingEvent.
            RecordingEvent = recordingEvent;
            // The lists are replaced before any index is selected, because the selections refer to
            // the new items. With withTime false the source list has three entries, so a stored
            // EventSource of 3 has no matching entry.
            this.Page.SetListItems("EventSourceComboListBox", GetEventSourceComboListBoxItems(withTime));
            this.Page.SetListItems("ThresholdExtendedChannelIndexComboListBox", GetExtendedChannelIndexComboListBoxItems());
            this.Page.SetListItems("WindowExtendedChannelIndexComboListBox", GetExtendedChannelIndexComboListBoxItems());
            this.Page.SetSelectedIndex("EventSourceComboListBox", recordingEvent.EventSource);
            this.Page.SetSelectedIndex("DigitalInputComboListBox", recordingEvent.DigitalInput);
            this.Page.SetSelectedIndex("SwitchingDirectionComboListBox", recordingEvent.SwitchingDirection);
            // GetIndex turns the stored encoded channel into a row of the active list. Only the
            // threshold combo is set directly here.
            this.Page.SetSelectedIndex("ThresholdExtendedChannelIndexComboListBox", this.Device.SensorConfiguration.GetIndex(recordingEvent.EncodedChannelIndex));
            // The values are formatted here without channel decimals. The channel handler
            // reformats them with the channel's decimals when the channel selection changes.
            this.Page.SetText("ThresholdTextBox", recordingEvent.Threshold.Format());
            this.Page.SetSelectedIndex("ThresholdTrendComboListBox", recordingEvent.ThresholdTrend);
            this.Page.SetText("LowerWindowBorderTextBox", recordingEvent.LowerWindowBorder.Format());
            this.Page.SetText("UpperWindowBorderTextBox", recordingEvent.UpperWindowBorder.Format());
            this.Page.SetSelectedIndex("WindowTrendComboListBox", recordingEvent.WindowTrend);
            this.Page.SetText("EventDateTextBox", recordingEvent.EventDateTime.Format());
        }

        /// <summary>
        /// Aktualisiert die Daten anhand des aktuellen Eingabewertes aus der Seite
        /// </summary>
        public void UpdateData()
        {
            // The source is stored first, and then only the fields of that source are written.
            // Fields that belong to the other sources keep their previous values in the event.
            this.RecordingEvent.EventSource = this.Page.GetSelectedIndex("EventSourceComboListBox");
            if (this.RecordingEvent.EventSource == 2)
            {
                int recVariableIndex = this.Page.GetSelectedIndex("WindowExtendedChannelIndexComboListBox");
                // The channel and both borders are taken only while a channel is selected. With an
                // empty channel list they stay as before, but WindowTrend is still stored.
                if (recVariableIndex > -1)
                {
                    this.RecordingEvent.EncodedChannelIndex = this.Page.GetSelectedItem<HmgChannelClass>("WindowExtendedChannelIndexComboListBox").EncodedIndex;
                    this.RecordingEvent.LowerWindowBorder = this.Page.GetText("LowerWindowBorderTextBox").ParseDouble();
                    this.RecordingEvent.UpperWindowBorder = this.Page.GetText("UpperWindowBorderTextBox").ParseDouble();
                }
                this.RecordingEvent.WindowTrend = this.Page.GetSelectedIndex("WindowTrendComboListBox");
            }
            else if (this.RecordingEvent.EventSource == 1)
            {
                int recVariableIndex = this.Page.GetSelectedIndex("ThresholdExtendedChannelIndexComboListBox");
                // Without a selected channel, the channel, the threshold and the trend all keep
                // their previous values.
                if (recVariableIndex > -1)
                {
                    this.RecordingEvent.EncodedChannelIndex = this.Page.GetSelectedItem<HmgChannelClass>("ThresholdExtendedChannelIndexComboListBox").EncodedIndex;
                    this.RecordingEvent.Threshold = this.Page.GetText("ThresholdTextBox").ParseDouble();
                    this.RecordingEvent.ThresholdTrend = this.Page.GetSelectedIndex("ThresholdTrendComboListBox");
                }
            }
            else if (this.RecordingEvent.EventSource == 3)
            {
                this.RecordingEvent.EventDateTime = this.Page.GetText("EventDateTextBox").ParseDateTime();
            }
            else
            {
                // Reached for source 0 and also for any other index, such as -1 when nothing is
                // selected.
                this.RecordingEvent.DigitalInput = this.Page.GetSelectedIndex("DigitalInputComboListBox");
                this.RecordingEvent.SwitchingDirection = this.Page.GetSelectedIndex("SwitchingDirectionComboListBox");
            }
        }

        /// <summary>
        /// Prüft die Eingabedaten auf Gültigkeit
        /// </summary>
        /// <returns>true, wenn das Ergebnis gültig ist, sonst false</returns>
        public bool ValidateData()
        {
            // Errors are cleared first so that marks left from a previously chosen source do not
            // affect the result.
            this.Page.ClearAllErrors();
            int index = this.Page.GetSelectedIndex("EventSourceComboListBox");
            if (index == 2) // fenster
            {
                int recVariableIndex = this.Page.GetSelectedIndex("WindowExtendedChannelIndexComboListBox");
                if (recVariableIndex > -1)
                {
                    // Each border is checked on its own against the range from -MaxValue to
                    // MaxValue. These are the same texts that UpdateData parses with ParseDouble.
                    ResultClass result = Validator.ValidateFloatInput(this.Page.GetText("LowerWindowBorderTextBox"), -RecordingEventClass.MaxValue, RecordingEventClass.MaxValue);
                    this.Page.SetError("LowerWindowBorderTextBox", "", result.ErrorMessage);
                    result = Validator.ValidateFloatInput(this.Page.GetText("UpperWindowBorderTextBox"), -RecordingEventClass.MaxValue, RecordingEventClass.MaxValue);
                    this.Page.SetError("UpperWindowBorderTextBox", "", result.ErrorMessage);
                }
            }
            else if (index == 1) // schwelle
            {
                int recVariableIndex = this.Page.GetSelectedIndex("ThresholdExtendedChannelIndexComboListBox");
                if (recVariableIndex > -1)
                {
                    ResultClass result = Validator.ValidateFloatInput(this.Page.GetText("ThresholdTextBox"), -RecordingEventClass.MaxValue, RecordingEventClass.MaxValue);
                    this.Page.SetError("ThresholdTextBox", "", result.ErrorMessage);
                }
            }
            else if (index == 3)
            {
                // The date text checked here is the one UpdateData parses with ParseDateTime.
                // Source 0 has no typed input and needs no check.
                ResultClass result = Validator.ValidateDateTimeInput(this.Page.GetText("EventDateTextBox"));
                this.Page.SetError("EventDateTextBox", "", result.ErrorMessage);
            }
            // The result reflects only errors set during this call, because all earlier ones were
            // cleared at the start.
            return !this.Page.HasError();
        }
    }
}
