using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Document;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Recording;
using MelriNo.Recording.Device;
using MelriNo.Recording.Device.EventRecording;
using MelriNo.Recording.Reference;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Hmg4k.Measurement.Recording.Devices;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>The measured values dialog, the online recording as the user runs it, and the recording jobs' rules.</summary>
    public class OnlineRecordingTests
    {
        /// <summary>A user's click on an enabled button.</summary>
        private static void Click(Form form, string name)
        {
            Control button = UiClass.Find<Control>(form, name);
            // OnClick raised by reflection does not check Enabled, so the test checks it here to
            // click only what a user could click.
            Assert.True(button.Enabled, name + " is disabled");
            UiClass.Click(button);
        }

        private static MeasurementValuesDialogClass OpenMeasuredValues(LinkClass link, DocumentManagerClass documents)
        {
            MeasurementValuesDialogClass dialog = new MeasurementValuesDialogClass("Test", "MeasuredValuesTest", link.Device,
                (sender, e) => { }, documents, new ReferenceRecordingManagerClass());
            dialog.Show();
            // The dialog polls on its own; the wait, up to 10 s, ends once channel 0 has a value.
            UiClass.WaitFor(() => link.Device.MeasurementChannelCount > 0 && link.Device.MeasurementValues.IsAvailable(0), 10000);
            return dialog;
        }

        [Fact]
        public void MeasuredValuesDialogPollsAndDrawsTheValues()
        {
            using (LinkClass link = new LinkClass())
            {
                MeasurementValuesDialogClass dialog = OpenMeasuredValues(link, new DocumentManagerClass());
                try
                {
                    double first = link.Device.MeasurementValues.GetValue(0);
                    // A second, different value shows that polling goes on after the first.
                    UiClass.WaitFor(() => link.Device.MeasurementValues.GetValue(0) != first);
                    PictureBox table = UiClass.Find<TableControl>(dialog, "MeasurementValuePictureBoxControl").TablePictureBox;
                    using (Bitmap bitmap = new Bitmap(table.Width, table.Height))
                    {
                        table.DrawToBitmap(bitmap, new Rectangle(0, 0, table.Width, table.Height));
                        int dark = 0;
                        // Every second pixel in each direction is sampled; more than 100 dark
                        // samples, brightness under 0.3, count as drawn text.
                        for (int x = 0; x < bitmap.Width; x += 2)
                        {
                            for (int y = 0; y < bitmap.Height; y += 2)
                            {
                                dark += bitmap.GetPixel(x, y).GetBrightness() < 0.3 ? 1 : 0;
                            }
                        }
                        Assert.True(dark > 100, "the values are not drawn");
                    }
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        /// <summary>
        /// The user's path: Start Recording in the measured values dialog opens the recording dialog; Start records
        /// (the values stay current without polling, and the measured values dialog refuses to close); Remark; Stop
        /// saves the file (past a shorter file of the same name), opens it, and the recording loads back with the
        /// stand-in's records. A second recording into a missing folder tells the user why it is not saved.
        /// </summary>
        [Fact]
        public void RecordingStartedStoppedAndSavedHoldsTheRecordsAndLoadsBack()
        {
            string folder = Path.Combine(Path.GetTempPath(), "hmg4k-rec-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            // The real settings path is kept and replaced by a file in the temporary folder, so
            // the writes below touch nothing else; finally restores it.
            string settings = ApplicationSettings.FilePath;
            ApplicationSettings.FilePath = Path.Combine(folder, "settings.ini");
            List<string> messages = new List<string>();
            // Every message box is answered with "Ok" and its text collected, so no dialog blocks
            // and the texts can be checked.
            StandardWindows.AutoAnswer = (kind, text) =>
            {
                messages.Add(text);
                return "Ok";
            };
            DocumentManagerClass documents = new DocumentManagerClass();
            try
            {
                using (LinkClass link = new LinkClass())
                {
                    link.Run(new ReceiveCompleteSensorConfigurationJobClass(link.Device));
                    ApplicationSettings.Ini.SelectSection("OnlineRecordingSaveFilePage");
                    // The save page is set to save at once into the temporary folder under the
                    // base name Test.
                    ApplicationSettings.Ini.WriteInt32("SaveMode", MelriNo.Device.Configuration.Recording.SaveModeEnum.Immediately);
                    ApplicationSettings.Ini.WriteString("Directory", folder + Path.DirectorySeparatorChar);
                    ApplicationSettings.Ini.WriteString("FileName", "Test");
                    // An empty file with the Test- prefix is already there; the later Test-0*
                    // filter leaves it out, so exactly one saved recording must match.
                    File.WriteAllText(Path.Combine(folder, "Test-1_x.herf4"), "");
                    MeasurementValuesDialogClass values = OpenMeasuredValues(link, documents);
                    // ApplicationSpecific1 in the measured values dialog opens the recording
                    // dialog.
                    Click(values.BaseDialog.Form, "ApplicationSpecific1");
                    Form recording = null;
                    // The recording dialog is the open form that holds a CustomButton1.
                    UiClass.WaitFor(() => (recording = Application.OpenForms.Cast<Form>()
                        .FirstOrDefault(f => f.Controls.Find("CustomButton1", true).Any())) != null, 10000);
                    // CustomButton1 starts the recording here and stops it later; CustomButton4,
                    // enabled once recording, is used for the remark.
                    Click(recording, "CustomButton1");
                    UiClass.WaitFor(() => link.Device.OnlineRecordingActive && UiClass.Find<Control>(recording, "CustomButton4").Enabled, 10000);

                    double value = link.Device.MeasurementValues.GetValue(0);
                    // The value has to keep changing while recording.
                    UiClass.WaitFor(() => link.Device.MeasurementValues.GetValue(0) != value);
                    // The close is refused during the recording: the form stays visible and a
                    // message is given.
                    values.Close();
                    Assert.True(values.BaseDialog.Form.Visible, "the measured values dialog closed during the recording");
                    Assert.NotEmpty(messages);
                    Assert.False(UiClass.Find<Control>(recording, "Close").Enabled);

                    // About 1.2 s of pumping in all, before and after the remark, lets at least 10
                    // records at 100 ms each accumulate.
                    UiClass.Pump(700);
                    Click(recording, "CustomButton4");
                    UiClass.Pump(500);
                    Click(recording, "CustomButton1");
                    // Stopping saves the file and opens it as a document, so the wait ends on one
                    // document.
                    UiClass.WaitFor(() => documents.Documents.Count == 1, 10000);
                    UiClass.WaitFor(() => UiClass.Find<Control>(recording, "Close").Enabled);
                    Assert.False(link.Device.OnlineRecordingActive);

                    string file = Directory.GetFiles(folder, "Test-0*.herf4").Single();
                    // The saved name carries the counter 000000 and two six-digit groups.
                    Assert.Matches(@"^Test-000000_\d{6}-\d{6}\.herf4$", Path.GetFileName(file));
                    RecordingClass loaded = new RecordingClass { FilePath = (PathClass)file };
                    Assert.True(loaded.LoadFromFile());
                    IList<HmgChannelClass> channels = link.StandIn.Memory.SensorConfiguration.GetActiveChannelList();
                    Assert.Equal(channels.Select(c => c.Id), loaded.MetaData.Channels.Select(c => c.Caption.Split(' ')[0]));
                    Assert.True(loaded.Records.Count >= 10, loaded.Records.Count + " records");
                    // Records count up from 1 in 100 ms steps: the fourth record, i = 3, has
                    // number 4 and time 300 ms.
                    for (int i = 0; i < loaded.Records.Count; i++)
                    {
                        Assert.Equal((uint)(i + 1), loaded.Records[i].Number);
                        Assert.Equal(TimeSpan.FromMilliseconds(100 * i), loaded.Records[i].Time);
                    }
                    Assert.Single(loaded.Remarks);
                    // The opened document holds as many records as the file loaded here.
                    Assert.Equal(loaded.Records.Count, documents.Documents[0].Records.Count);

                    // A folder that does not exist; the second recording can then not be saved and
                    // the user is told why.
                    link.Device.RecordingConfiguration.PcFolderName = (PathClass)(Path.Combine(folder, "missing") + Path.DirectorySeparatorChar);
                    Click(recording, "CustomButton1");
                    UiClass.WaitFor(() => link.Device.OnlineRecordingActive, 10000);
                    Click(recording, "CustomButton1");
                    UiClass.WaitFor(() => UiClass.Find<Control>(recording, "Close").Enabled, 10000);
                    Assert.Contains(messages, m => m.Contains("missing"));

                    // Without a running recording the close is accepted, and the recording dialog
                    // closes with it.
                    values.Close();
                    UiClass.WaitFor(() => !values.BaseDialog.Form.Visible && !recording.Visible);
                }
            }
            finally
            {
                // ToList copies the open forms first, because disposing a form removes it from
                // OpenForms.
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    form.Dispose();
                }
                StandardWindows.AutoAnswer = null;
                ApplicationSettings.FilePath = settings;
                Directory.Delete(folder, true);
            }
        }

        /// <summary>Sends the configuration with the mode, prepares and starts; returns the started recording.</summary>
        private static OnlineRecordingClass Start(LinkClass link, int mode)
        {
            // The configuration is transmitted before prepare and start so that the mode given is
            // the one the device records with.
            link.Device.RecordingConfiguration.RecordingMode = mode;
            link.Run(new TransmitRecordingConfigurationJobClass(link.Device));
            link.Run(new PrepareOnlineRecordingJobClass(link.Device));
            OnlineRecordingClass recording = new OnlineRecordingClass();
            StartOnlineRecordingJobClass start = new StartOnlineRecordingJobClass(link.Device, recording);
            link.Run(start);
            // Result serves both as the condition and for its error message.
            Assert.True(start.Result, start.Result.ErrorMessage);
            return recording;
        }

        /// <summary>Polls as the recording dialog does until the condition holds; check runs after every poll.</summary>
        private static void Poll(LinkClass link, OnlineRecordingClass recording, Func<bool> condition, Action check = null)
        {
            // Fails after 15 s; the do-while polls at least once even when the condition already
            // holds.
            Stopwatch watch = Stopwatch.StartNew();
            do
            {
                Assert.True(watch.ElapsedMilliseconds < 15000, "the recording does not get there");
                Thread.Sleep(20);
                // Each poll is a fresh job without a command, as the recording dialog sends them.
                link.Run(new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.None));
                check?.Invoke();
            }
            while (!condition());
        }

        [Fact]
        public void StopGivenAfterAPollGoesWithTheNextAndEndsInDone()
        {
            using (LinkClass link = new LinkClass())
            {
                OnlineRecordingClass recording = Start(link, RecordingModeEnum.Manual);
                Poll(link, recording, () => recording.Records.Count >= 3);
                // The Stop is set on a job that has already run, so it cannot go out with that
                // job; the state is still Running.
                OnlineRecordingJobClass job = new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.None);
                link.Run(job);
                job.Command = RecordingCommandEnum.Stop;
                Assert.Equal(RecordingStateEnum.Running, recording.State);
                // This next poll carries no command itself, yet the recording ends in Done, so the
                // Stop went out with it.
                link.Run(new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.None));
                Assert.Equal(RecordingStateEnum.Done, recording.State);
                int count = recording.Records.Count;
                // A poll after Done adds no record, and the current record number equals the
                // record count.
                link.Run(new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.None));
                Assert.Equal(count, recording.Records.Count);
                Assert.Equal((uint)count, recording.CurrentRecordNumber);
            }
        }

        [Fact]
        public void ThresholdEventTriggersTheCaptureOfAnEventCurve()
        {
            using (LinkClass link = new LinkClass())
            {
                HmgChannelClass channel = link.StandIn.Memory.SensorConfiguration.GetActiveChannelList()[0];
                double lower = channel.Range.LowerValue;
                double span = channel.Range.UpperValue - lower;
                link.Run(new ReceiveExtendedMeasurementValuesJobClass(link.Device));
                // over is true when the current value lies in the lower half of the range.
                // Example: range 0 to 100 and value 30 give over = true, threshold 60 and trend 0,
                // and the first record must then lie above 60.
                bool over = link.Device.MeasurementValues.GetValue(0) < lower + 0.5 * span;
                RecordingEventClass recordingEvent = link.Device.RecordingConfiguration.EventSet.Trigger.Events[0];
                recordingEvent.Active = true;
                recordingEvent.EventSource = 1;
                recordingEvent.EncodedChannelIndex = channel.EncodedIndex;
                recordingEvent.Threshold = lower + (over ? 0.6 : 0.4) * span;
                recordingEvent.ThresholdTrend = over ? 0 : 1;
                OnlineRecordingClass recording = Start(link, RecordingModeEnum.TimeRecording);
                bool waited = false;
                // Before the trigger no record may arrive, and the state must have been
                // WaitingForTrigger at least once.
                Poll(link, recording, () => recording.TriggerState == TriggerStateEnum.Triggered, () =>
                {
                    waited |= recording.TriggerState == TriggerStateEnum.WaitingForTrigger;
                    Assert.True(recording.TriggerState == TriggerStateEnum.Triggered || recording.Records.Count == 0);
                });
                Assert.True(waited, "the capture began before the threshold was crossed");
                Assert.Equal(RecordingStateEnum.Running, recording.State);
                Poll(link, recording, () => recording.Records.Count > 0);
                // The first captured record lies past the threshold on the side chosen above.
                Assert.Equal(over, recording.Records[0].Values[0] > recordingEvent.Threshold);
                Assert.Equal("Triggered", recording.GetTriggerStateText(false, true));
            }
        }

        [Fact]
        public void ManualTriggerWritesAMinMaxEntryIntoTheEventLog()
        {
            using (LinkClass link = new LinkClass())
            {
                RecordingConfigurationClass configuration = link.Device.RecordingConfiguration;
                // In min/max mode each channel gives two metadata channels and two values per
                // entry.
                configuration.LogDataMode = LogDataModeEnum.MinMaxValue;
                configuration.EventSet.Trigger.ManualTrigger = ManualTriggerEnum.On;
                OnlineRecordingClass recording = Start(link, RecordingModeEnum.FlowRecording);
                int channels = link.Device.MeasurementValues.Count;
                Assert.Equal(2 * channels, recording.MetaData.Channels.Count);
                Poll(link, recording, () => recording.State == RecordingStateEnum.Running);
                // After running for a while without a trigger, one more poll must still bring no
                // records.
                Thread.Sleep(300);
                link.Run(new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.None));
                Assert.Empty(recording.Records);
                // The manual trigger goes out with this job; the polls after it collect exactly
                // one entry.
                link.Run(new OnlineRecordingJobClass(link.Device, recording, RecordingCommandEnum.Trigger));
                Poll(link, recording, () => recording.Records.Count > 0);
                Assert.Single(recording.Records);
                RecordClass entry = recording.Records[0];
                for (int i = 0; i < channels; i++)
                {
                    // Value 2i is the channel's min and 2i+1 its max; they must differ, with min
                    // below max.
                    Assert.True(entry.Values[2 * i] < entry.Values[2 * i + 1], "min not below max");
                }
            }
        }

        [Fact]
        public void EndEventEndsACycleAndTheLastRepetitionIsDone()
        {
            using (LinkClass link = new LinkClass())
            {
                RecordingEventSetClass eventSet = link.Device.RecordingConfiguration.EventSet;
                eventSet.EndEvent.Active = true;
                eventSet.EndEvent.EventSource = 3;
                // The end event is set 1.5 s ahead; the repeat settings allow a second cycle.
                eventSet.EndEvent.EventDateTime = DateTime.Now.AddSeconds(1.5);
                eventSet.RepeatingMode = 2;
                eventSet.RepeatingCount = 2;
                OnlineRecordingClass recording = Start(link, RecordingModeEnum.TimeRecording);
                Poll(link, recording, () => recording.State == RecordingStateEnum.StopRequested);
                // The range allows for poll timing around the 1.5 s end.
                Assert.InRange(recording.Records.Count, 10, 20);
                // The recording is reinitialised and started again on the PC side before the
                // device is restarted for the next cycle.
                recording.ReInit();
                recording.StartOnlineRecording();
                RestartOnlineRecordingJobClass restart = new RestartOnlineRecordingJobClass(link.Device, recording);
                link.Run(restart);
                Assert.True(restart.Result, restart.Result.ErrorMessage);
                Poll(link, recording, () => recording.State == RecordingStateEnum.Done);
                restart = new RestartOnlineRecordingJobClass(link.Device, recording);
                link.Run(restart);
                // After the second cycle the repeat count is used up, so a further restart fails.
                Assert.False(restart.Result);
            }
        }
    }
}
