/*
 * Drives the recording configuration, event set, event and trigger pages inside a device dialog on
 * a LinkClass, then runs transmit or receive jobs and compares the outcome with the recording
 * configuration in link.StandIn.Memory. The UI tests share one order: receive the sensor
 * configuration, add the page and show the dialog, Refresh to fill the controls, set controls,
 * ValidateData, UpdateData to write link.Device.RecordingConfiguration, then run a job. Each of
 * those tests closes its dialog in a finally block. The file settings test points the static
 * ApplicationSettings.FilePath at a temporary folder and restores it afterwards. The last two
 * tests call TimeListClass and RecordingConfigurationClass rules directly, with no UI.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using MelriNo.Device.Configuration.Recording;
using MelriNo.Forms;
using MelriNo.Hsi.Device;
using MelriNo.Io;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>The recording configuration pages as the user drives them, the jobs, and the time and zoom rules.</summary>
    public class RecordingConfigurationTests
    {
        /// <summary>A device dialog on the link's device (sensor configuration received) showing the page.</summary>
        private static DeviceDialogClass OpenDialog(LinkClass link)
        {
            // The receive job fills link.Device.SensorConfiguration. The assert stops a test here
            // when no active channel came back, because the event page chooses its channel by
            // index into that list.
            link.Run(new ReceiveCompleteSensorConfigurationJobClass(link.Device));
            Assert.NotEmpty(link.Device.SensorConfiguration.GetActiveChannelList());
            return UiClass.Dialog(link);
        }

        /// <summary>
        /// The page is added before Show so that it is the page on display. In Windows Forms a
        /// child control reports Visible as false while its form is hidden, so the visibility
        /// asserts only hold after WaitFor sees the form visible.
        /// </summary>
        private static void Show(DeviceDialogClass dialog, PageClass page)
        {
            dialog.BaseDialog.PageBox.Add(page);
            dialog.Show();
            UiClass.WaitFor(() => dialog.BaseDialog.Form.Visible);
        }

        /// <summary>
        /// Transmit jobs write this object and receive jobs read it, so comparing it with
        /// link.Device.RecordingConfiguration shows what actually crossed the link.
        /// </summary>
        private static RecordingConfigurationClass Memory(LinkClass link)
        {
            return link.StandIn.Memory.RecordingConfiguration;
        }

        /// <summary>
        /// Selected indices map to stored codes with offsets: LogMaxDuration index 4 arrives in
        /// memory as 20, and LogEntryTime index 5 arrives as 18. Recording mode index 3 arrives as
        /// FlowRecording.
        /// </summary>
        [Fact]
        public void ConfigurationPageShowsTheFieldsOfTheModeAndTransmitsThem()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = OpenDialog(link);
                RecordingConfigurationPageClass page = new RecordingConfigurationPageClass(dialog, "Test", new MeasurementSettingsClass());
                Show(dialog, page.Page);
                try
                {
                    // Before any change, the curve subpanel is shown and the event set button is
                    // hidden. Recording mode index 2 is the only one here that brings the button
                    // up.
                    page.Refresh();
                    Assert.True(UiClass.Find<Control>(dialog, "CurveSubpanel").Visible);
                    Assert.False(UiClass.Find<Control>(dialog, "EventSetButton").Visible);
                    page.Page.SetSelectedIndex("RecordingModeComboListBox", 2);
                    Assert.True(UiClass.Find<Control>(dialog, "EventSetButton").Visible);
                    page.Page.SetSelectedIndex("RecordingModeComboListBox", 3);
                    Assert.False(UiClass.Find<Control>(dialog, "CurveSubpanel").Visible);
                    Assert.True(UiClass.Find<Control>(dialog, "LogSubpanel").Visible);
                    Assert.False(UiClass.Find<Control>(dialog, "LogTimeSubpanel").Visible);
                    // The log time subpanel stays hidden while AdditionalLogEntries is at index 0
                    // and appears at index 1, which is stored as 1.
                    page.Page.SetSelectedIndex("AdditionalLogEntriesComboListBox", 1);
                    Assert.True(UiClass.Find<Control>(dialog, "LogTimeSubpanel").Visible);
                    page.Page.SetSelectedIndex("LogMaxDurationComboListBox", 4);
                    page.Page.SetSelectedIndex("LogDataModeComboListBox", 1);
                    page.Page.SetSelectedIndex("LogEntryTimeComboListBox", 5);
                    // ValidateData only checks the controls, and UpdateData copies them into the
                    // device configuration. IsValid then checks the combination of fields on the
                    // configuration object itself.
                    Assert.True(page.ValidateData());
                    page.UpdateData();
                    Assert.True(link.Device.RecordingConfiguration.IsValid());

                    link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
                    RecordingConfigurationClass memory = Memory(link);
                    Assert.Equal(RecordingModeEnum.FlowRecording, memory.RecordingMode);
                    Assert.Equal(20, memory.MaxDuration);
                    Assert.Equal(LogDataModeEnum.MinMaxValue, memory.LogDataMode);
                    Assert.Equal(1, memory.AdditionalLogEntries);
                    Assert.Equal(18, memory.LogEntryTime);

                    // The mode is changed only on the local object so that the receive job has to
                    // overwrite it. The page showing index 3 again after Refresh therefore proves
                    // the values came back from memory.
                    link.Device.RecordingConfiguration.RecordingMode = RecordingModeEnum.Manual;
                    link.Run(new ReceiveExtendedRecordingConfigurationJobClass(link.Device));
                    page.Refresh();
                    Assert.Equal(3, page.Page.GetSelectedIndex("RecordingModeComboListBox"));
                    Assert.Equal(5, page.Page.GetSelectedIndex("LogEntryTimeComboListBox"));
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// The duration list index is the code minus 16, and the sample rate list index is the code
        /// minus 1. For example, index 23 - 16 = 7 selects duration code 23 (1 h).
        /// </summary>
        [Fact]
        public void ZoomListFollowsSampleRateAndDurationAndAZoomLeftBehindMovesIntoIt()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = OpenDialog(link);
                RecordingConfigurationPageClass page = new RecordingConfigurationPageClass(dialog, "Test", new MeasurementSettingsClass());
                Show(dialog, page.Page);
                try
                {
                    page.Refresh();
                    ComboBox zoom = UiClass.Find<ComboBox>(dialog, "ZoomRangeComboListBox");
                    page.Page.SetSelectedIndex("MaxDurationComboListBox", 23 - 16);
                    // Changing the sample rate rebuilds the zoom list at once, before any
                    // UpdateData, and the next lines read the rebuilt list.
                    page.Page.SetSelectedIndex("CurveSampleRateComboListBox", 10 - 1);
                    // 1 s samples: 500 of them need 10 min (code 19); below 1 h (code 23): off + 19..22.
                    Assert.Equal(5, zoom.Items.Count);
                    // "off" is still in the rebuilt list, so it stays chosen and Start takes it.
                    Assert.Equal(0, zoom.SelectedIndex);
                    // Index 1 is the first entry after "off", which is code 19. Selecting it
                    // writes ZoomRange straight into the device configuration.
                    page.Page.SetSelectedIndex("ZoomRangeComboListBox", 1);
                    Assert.Equal(19, link.Device.RecordingConfiguration.ZoomRange);
                    Assert.False(page.Page.HasError());

                    // 2 s samples need 20 min (code 21): the chosen 10 min no longer spans 500 samples
                    // and moves up to 20 min, shown as the chosen entry.
                    page.Page.SetSelectedIndex("CurveSampleRateComboListBox", 11 - 1);
                    // Three entries remain: "off", 21 and 22. Code 19 is gone, so the stored 19 is
                    // raised to the smallest remaining code, 21, which sits at index 1.
                    Assert.Equal(3, zoom.Items.Count);
                    Assert.Equal(21, link.Device.RecordingConfiguration.ZoomRange);
                    Assert.Equal(1, zoom.SelectedIndex);
                    Assert.False(page.Page.HasError());
                    Assert.True(link.Device.RecordingConfiguration.IsValid());

                    // 30 min chosen, then a 30 min duration: the zoom moves down to 20 min, and
                    // Refresh selects that entry.
                    page.Page.SetSelectedIndex("ZoomRangeComboListBox", 2);
                    // Index 6 selects duration code 22. Only zoom codes below the duration are
                    // offered, so 22 drops out and the stored zoom falls back to 21.
                    page.Page.SetSelectedIndex("MaxDurationComboListBox", 22 - 16);
                    Assert.Equal(21, link.Device.RecordingConfiguration.ZoomRange);
                    // ZoomRange already reads 21 before this call, but the combo's selection is
                    // only checked after Refresh.
                    page.Refresh();
                    Assert.Equal(1, zoom.SelectedIndex);
                    Assert.False(page.Page.HasError());

                    // A shorter duration than the zoom empties the list down to "off".
                    page.Page.SetSelectedIndex("MaxDurationComboListBox", 18 - 16);
                    // Index 2 selects duration code 18, which is below the lowest zoom code 19. No
                    // time entry is left, so only "off" remains and ZoomRange is reset to 0.
                    Assert.Equal(1, zoom.Items.Count);
                    Assert.Equal(0, link.Device.RecordingConfiguration.ZoomRange);
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// The event set page edits the event set of link.Device.RecordingConfiguration. Mode and
        /// repeating count are set before Refresh so that the page loads them.
        /// </summary>
        [Fact]
        public void EventSetPageSetsEventsTriggerPositionAndRepetition()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = OpenDialog(link);
                RecordingConfigurationClass configuration = link.Device.RecordingConfiguration;
                configuration.RecordingMode = RecordingModeEnum.TimeRecording;
                configuration.EventSet.RepeatingCount = 0;
                RecordingEventSetPageClass page = new RecordingEventSetPageClass(dialog);
                Show(dialog, page.Page);
                try
                {
                    page.Refresh(configuration.EventSet);
                    // The hidden count of the stop mode is checked neither by the page nor by the event set.
                    Assert.True(page.ValidateData());
                    Assert.True(configuration.EventSet.Check());
                    // Clicking the check box changes BeginEvent.Active at once, without
                    // UpdateData, and raises TransmitRequest.
                    UiClass.Click(dialog, "BeginEventCheckBox");
                    Assert.True(configuration.EventSet.BeginEvent.Active && page.TransmitRequest);
                    // The event and trigger buttons do not edit anything. They store the object
                    // they stand for in RequestedEvent or RequestedTrigger, and the test checks
                    // that reference.
                    UiClass.Click(dialog, "EndEventButton");
                    Assert.Same(configuration.EventSet.EndEvent, page.RequestedEvent);
                    UiClass.Click(dialog, "TriggerButton");
                    Assert.Same(configuration.EventSet.Trigger, page.RequestedTrigger);

                    page.Page.SetSelectedIndex("TriggerPositionComboListBox", 3);
                    page.Page.SetSelectedIndex("RepeatingModeComboListBox", 2);
                    // RepeatingMode index 2 brings up the finite repeat subpanel. The count typed
                    // there is range checked by ValidateData: 1001 is refused and 12 is accepted.
                    Assert.True(UiClass.Find<Control>(dialog, "FiniteRepeatSubpanel").Visible);
                    page.Page.SetText("RepeatingCountTextBox", "1001");
                    Assert.False(page.ValidateData());
                    page.Page.SetText("RepeatingCountTextBox", "12");
                    Assert.True(page.ValidateData());
                    // UpdateData writes TriggerPosition 3, RepeatingMode 2 and RepeatingCount 12,
                    // which the transmit below carries into memory unchanged.
                    page.UpdateData();
                    // A part before the trigger needs a trigger.
                    Assert.False(configuration.EventSet.Check());
                    // With the manual trigger switched on, the same trigger position passes Check.
                    configuration.EventSet.Trigger.ManualTrigger = ManualTriggerEnum.On;
                    Assert.True(configuration.EventSet.Check());

                    link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
                    RecordingEventSetClass memory = Memory(link).EventSet;
                    Assert.True(memory.BeginEvent.Active);
                    // The end event was only requested through its button, never activated, so it
                    // stays inactive in memory.
                    Assert.False(memory.EndEvent.Active);
                    Assert.Equal(3, memory.TriggerPosition);
                    Assert.Equal(2, memory.RepeatingMode);
                    Assert.Equal(12, memory.RepeatingCount);
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// The event under test is trigger event 1. Its DigitalInput is set beforehand so the test
        /// can show that editing the threshold source leaves that field alone.
        /// </summary>
        [Fact]
        public void EventPageEditsAThresholdOnAnActiveChannelAndKeepsTheOtherFields()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = OpenDialog(link);
                RecordingEventClass recordingEvent = link.Device.RecordingConfiguration.EventSet.Trigger.Events[1];
                recordingEvent.DigitalInput = 1;
                RecordingEventPageClass page = new RecordingEventPageClass(dialog);
                Show(dialog, page.Page);
                try
                {
                    page.Refresh(recordingEvent, false);
                    // The event source list has three entries. Index 1 shows the threshold
                    // subpanel and hides the digital input one, and index 2 shows the window
                    // border boxes.
                    Assert.Equal(3, UiClass.Find<ComboBox>(dialog, "EventSourceComboListBox").Items.Count);
                    page.Page.SetSelectedIndex("EventSourceComboListBox", 1);
                    Assert.True(UiClass.Find<Control>(dialog, "EsThresholdSubpanel").Visible);
                    Assert.False(UiClass.Find<Control>(dialog, "EsDigitalInputSubpanel").Visible);
                    // The channel combo is indexed by position in the active channel list, but the
                    // event stores that channel's EncodedIndex. The last position is used so that
                    // position and encoded index are unlikely to coincide.
                    int last = link.Device.SensorConfiguration.GetActiveChannelList().Count - 1;
                    HmgChannelClass channel = link.Device.SensorConfiguration.GetActiveChannelList()[last];
                    page.Page.SetSelectedIndex("ThresholdExtendedChannelIndexComboListBox", last);
                    // A threshold of 2e10 is refused by ValidateData, while 12.5 written through
                    // Format is accepted and stored as 12.5.
                    page.Page.SetText("ThresholdTextBox", "2e10");
                    Assert.False(page.ValidateData());
                    page.Page.SetText("ThresholdTextBox", 12.5.Format());
                    page.Page.SetSelectedIndex("ThresholdTrendComboListBox", 1);
                    Assert.True(page.ValidateData());
                    page.UpdateData();
                    Assert.Equal(1, recordingEvent.EventSource);
                    Assert.Equal(channel.EncodedIndex, recordingEvent.EncodedChannelIndex);
                    Assert.Equal(12.5, recordingEvent.Threshold);
                    Assert.Equal(1, recordingEvent.ThresholdTrend);
                    Assert.Equal(1, recordingEvent.DigitalInput);
                    // Check is run on the event only after it has been made active by hand.
                    recordingEvent.Active = true;
                    Assert.True(recordingEvent.Check());

                    link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
                    RecordingEventClass memory = Memory(link).EventSet.Trigger.Events[1];
                    Assert.Equal(1, memory.EventSource);
                    Assert.Equal(channel.EncodedIndex, memory.EncodedChannelIndex);
                    Assert.Equal(12.5, memory.Threshold);

                    // The page leaves the window order to the event's check.
                    page.Page.SetSelectedIndex("EventSourceComboListBox", 2);
                    // Each border value is a valid number on its own, so ValidateData accepts
                    // lower 5 and upper 1. Only the event's Check rejects that order.
                    page.Page.SetText("LowerWindowBorderTextBox", "5");
                    page.Page.SetText("UpperWindowBorderTextBox", "1");
                    Assert.True(page.ValidateData());
                    page.UpdateData();
                    Assert.False(recordingEvent.Check());
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// The trigger page edits link.Device.RecordingConfiguration.EventSet.Trigger. Its controls
        /// count events from 1, so Trigger1 maps to Events[0] and Trigger3 to Events[2].
        /// </summary>
        [Fact]
        public void TriggerPageCombinesEventsAndTheManualTrigger()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = OpenDialog(link);
                RecordingTriggerClass trigger = link.Device.RecordingConfiguration.EventSet.Trigger;
                RecordingTriggerPageClass page = new RecordingTriggerPageClass(dialog);
                Show(dialog, page.Page);
                try
                {
                    page.Refresh(trigger);
                    UiClass.Click(dialog, "Trigger1EventCheckBox");
                    // As on the event set page, the check box activates the event directly and
                    // raises TransmitRequest.
                    Assert.True(trigger.Events[0].Active && page.TransmitRequest);
                    UiClass.Click(dialog, "Trigger3EventButton");
                    Assert.Same(trigger.Events[2], page.RequestedEvent);
                    // EventCombination index 1 is stored as 1, and ManualTrigger index 1 is stored
                    // as On.
                    page.Page.SetSelectedIndex("EventCombinationComboListBox", 1);
                    page.Page.SetSelectedIndex("ManualTriggerComboListBox", 1);
                    Assert.True(page.ValidateData());
                    page.UpdateData();
                    // Events 1 and 2 combined, but event 2 is off.
                    Assert.False(trigger.Check(false));
                    // Whether the inactive event 2 counts against the combination depends on the
                    // argument: Check(false) rejects it and Check(true) accepts it.
                    Assert.True(trigger.Check(true));
                    UiClass.Click(dialog, "Trigger2EventCheckBox");
                    Assert.True(trigger.Check(false));

                    link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
                    RecordingTriggerClass memory = Memory(link).EventSet.Trigger;
                    Assert.Equal(1, memory.EventCombination);
                    Assert.Equal(ManualTriggerEnum.On, memory.ManualTrigger);
                    // Events 1 and 2 are active. Event 3 was only requested through its button, so
                    // it stays inactive.
                    Assert.Equal(new[] { true, true, false, false }, memory.Events.Select(e => e.Active).ToArray());
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        [Fact]
        public void FileSettingsAreValidatedKeptBetweenRunsAndNeverSentToTheDevice()
        {
            // A fresh folder name taken from a Guid keeps parallel or repeated runs apart.
            string folder = Path.Combine(Path.GetTempPath(), "rec" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(folder);
            // FilePath is static, so the old value is kept and restored in the outer finally.
            // Without that, later tests would read the temporary settings file.
            string settings = ApplicationSettings.FilePath;
            ApplicationSettings.FilePath = Path.Combine(folder, "settings.ini");
            try
            {
                using (LinkClass link = new LinkClass())
                {
                    DeviceDialogClass dialog = OpenDialog(link);
                    RecordingConfigurationClass configuration = link.Device.RecordingConfiguration;
                    SaveFileSettingsPageClass page = new SaveFileSettingsPageClass(dialog, configuration);
                    Show(dialog, page.Page);
                    try
                    {
                        // Stored settings are read before Refresh so that the page shows them.
                        page.ReadFromApplicationSettings("OnlineRecordingSaveFilePage", "");
                        page.Refresh();
                        // A directory that does not exist is refused, and so is a file name
                        // containing "?".
                        page.Page.SetText("DirectoryTextBox", Path.Combine(folder, "missing"));
                        page.Page.SetText("FileNameTextBox", "Run");
                        Assert.False(page.ValidateData());
                        page.Page.SetText("DirectoryTextBox", folder);
                        page.Page.SetText("FileNameTextBox", "Run?");
                        Assert.False(page.ValidateData());
                        page.Page.SetText("FileNameTextBox", "Run");
                        page.Page.SetSelectedIndex("SaveModeComboListBox", 1);
                        Assert.True(page.ValidateData());
                        page.UpdateData();
                        // The folder is stored with a trailing backslash, so the comparison
                        // appends one.
                        Assert.Equal(folder + "\\", (string)configuration.PcFolderName);
                        Assert.Equal("Run", (string)configuration.PcFileName);
                        Assert.Equal(SaveModeEnum.Immediately, configuration.PcSaveMode);
                        page.WriteToApplicationSettings("OnlineRecordingSaveFilePage", "");

                        // A transmit followed by a receive leaves the three PC fields unchanged.
                        // The file name is never found in memory, so these fields stay on the PC
                        // side.
                        link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
                        link.Run(new ReceiveExtendedRecordingConfigurationJobClass(link.Device));
                        Assert.Equal(folder + "\\", (string)configuration.PcFolderName);
                        Assert.Equal("Run", (string)configuration.PcFileName);
                        Assert.Equal(SaveModeEnum.Immediately, configuration.PcSaveMode);
                        Assert.NotEqual("Run", (string)Memory(link).PcFileName);
                    }
                    finally
                    {
                        dialog.Close();
                    }

                    // The next run reads the settings file again.
                    ApplicationSettings.FilePath = Path.Combine(folder, "settings.ini");
                    // A new configuration object starts without the values, so reading the
                    // settings file is the only way it can get them.
                    RecordingConfigurationClass next = new RecordingConfigurationClass(link.Device);
                    new SaveFileSettingsPageClass(dialog, next).ReadFromApplicationSettings("OnlineRecordingSaveFilePage", "");
                    Assert.Equal(folder + "\\", (string)next.PcFolderName);
                    Assert.Equal("Run", (string)next.PcFileName);
                    Assert.Equal(SaveModeEnum.Immediately, next.PcSaveMode);
                }
            }
            finally
            {
                ApplicationSettings.FilePath = settings;
                // The recursive delete also removes settings.ini written by
                // WriteToApplicationSettings.
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void TimeListCodesIncreaseAndAnEmptyRangeKeepsOnlyTheLeadingEntry()
        {
            // Each code from FirstCode up to LastCode must give more ticks than the code before
            // it. The zoom and duration comparisons on the pages rely on this ordering.
            for (int code = TimeListClass.FirstCode; code < TimeListClass.LastCode; code++)
            {
                Assert.True(TimeListClass.GetTicks(code) < TimeListClass.GetTicks(code + 1), "code " + code);
            }
            Assert.Equal(TimeSpan.FromDays(28).Ticks, TimeListClass.GetTicks(35));
            // Codes 16 to 35 give 35 - 16 + 1 = 20 items, so both ends are inclusive and false
            // adds no leading entry.
            Assert.Equal(20, TimeListClass.GetTimeListItems(16, 35, false).Count);
            // From 23 down to 22 the range is empty, and true still adds the single leading entry,
            // as with "off" in the zoom list.
            Assert.Equal(1, TimeListClass.GetTimeListItems(23, 22, true).Count);
        }

        [Fact]
        public void ZoomRangeDurationAndSampleRateRules()
        {
            // The configuration is built on a device created with null and is checked without any
            // link or UI.
            RecordingConfigurationClass configuration = new RecordingConfigurationClass(new Hmg4kDeviceClass(null));
            // With sample rate 7 and duration 23, ZoomRange 0 and 16 are reported as errors while
            // 15 and 23 are not.
            configuration.CurveSampleRate = 7;
            configuration.MaxDuration = 23;
            Assert.True(configuration.GetZoomRangeError());
            configuration.ZoomRange = 15;
            Assert.False(configuration.GetZoomRangeError());
            configuration.ZoomRange = 16;
            Assert.True(configuration.GetZoomRangeError());
            configuration.ZoomRange = 23;
            Assert.False(configuration.GetZoomRangeError());

            // With sample rate 1, duration 21 passes and 20 is an error, so the smallest allowed
            // duration depends on the sample rate. Switching to FlowRecording makes duration 35 an
            // error as well.
            configuration.CurveSampleRate = 1;
            configuration.MaxDuration = 21;
            Assert.False(configuration.GetDurationError());
            configuration.MaxDuration = 20;
            Assert.True(configuration.GetDurationError());
            configuration.RecordingMode = RecordingModeEnum.FlowRecording;
            configuration.MaxDuration = 35;
            Assert.True(configuration.GetDurationError());

            configuration.RecordingMode = RecordingModeEnum.OneShot;
            configuration.CurveSampleRate = 23;
            configuration.MaxDuration = 23;
            Assert.False(configuration.GetSampleRateError());
            Assert.False(configuration.GetChannelError());
            // Sample rate and channel checks both pass, yet IsValid is false, so IsValid tests
            // more than those two rules.
            Assert.False(configuration.IsValid());
        }
    }
}
