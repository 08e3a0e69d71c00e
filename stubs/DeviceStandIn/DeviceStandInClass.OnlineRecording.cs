// Stand-in for the measuring device (not the real device): its online recording.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using MelriNo.Io;
using MelriNo.Recording.Device;
using MelriNo.Recording.Device.EventRecording;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Hmg4k.Measurement.Recording.Devices;

namespace MelriNo.Hmg4k.StandIn
{
    public partial class DeviceStandInClass
    {
        /// <summary>Most bytes of an answer's content (the frame length is 16 bits).</summary>
        private const int AnswerLimit = 60000;

        /// <summary>Seconds between two evaluations of the event log.</summary>
        private const double LogInterval = 0.01;

        /// <summary>Records the device keeps for the PC; more end the recording with an error.</summary>
        private const int MaxBufferedRecords = 200000;

        /// <summary>The recording memory: state, trigger state, duration and the records the PC has not fetched.</summary>
        private readonly OnlineRecordingClass recorder = new OnlineRecordingClass { State = RecordingStateEnum.Done };

        /// <summary>Event curve: the records before the trigger, numbered when the trigger keeps them.</summary>
        private readonly Queue<RecordClass> preTrigger = new Queue<RecordClass>();

        /// <summary>Device clock minus the stand-in's clock, set by the prepare command.</summary>
        private TimeSpan clockOffset;

        /// <summary>The answer to the last start command: "" when recording, else why not.</summary>
        private string startRefusal = "";

        private List<HmgChannelClass> recordedChannels = new List<HmgChannelClass>();

        /// <summary>Clock seconds and device time at the start of the cycle.</summary>
        private double cycleStart;
        private DateTime cycleStartTime;

        /// <summary>Seconds between two steps (curve: the sample interval) and the next step's number.</summary>
        private double step;
        private long stepIndex;

        private uint recordNumber;
        private int cycles;

        /// <summary>Cycle seconds of the begin event, the start of the capture (negative before) and the last log entry.</summary>
        private double beginTime;
        private double captureStart;
        private double lastEntry;

        private bool manualTrigger;
        private bool triggerHeld;

        /// <summary>Event log: minimum and maximum of each channel since the last entry.</summary>
        private double[] minValues;
        private double[] maxValues;

        private bool Recording
        {
            get { return this.recorder.State == RecordingStateEnum.Waiting || this.recorder.State == RecordingStateEnum.Running; }
        }

        /// <summary>Prepare, start/restart, data polls and commands of the online recording.</summary>
        private void RegisterOnlineRecording()
        {
            this.writes[ContentTypeEnum.PrepareOnlineRecording] = (sub, reader) =>
            {
                this.clockOffset = reader.ReadDateTime() - DateTime.Now;
                this.recorder.ClearRecords();
                this.recorder.State = RecordingStateEnum.Done;
                this.cycles = 0;
            };
            this.writes[ContentTypeEnum.StartOnlineRecording] = (sub, reader) =>
            {
                this.recorder.MetaData.Common.StartTime = reader.ReadDateTime();
                this.StartCycle(sub == OnlineRecordingStartJobClass.Restart);
            };
            this.reads[ContentTypeEnum.StartOnlineRecording] = (sub, writer) =>
            {
                writer.WriteString(this.startRefusal);
                this.UpdateMeasurementChannels();
                this.Memory.MeasurementValues.WriteChannelInformation(writer);
            };
            this.reads[ContentTypeEnum.OnlineRecordingData] = (sub, writer) => this.WriteRecordingData(writer);
            this.writes[ContentTypeEnum.RecordingCommand] = (sub, reader) =>
            {
                RecordingCommandEnum command = (RecordingCommandEnum)reader.ReadByte();
                this.AdvanceRecording();
                if (command == RecordingCommandEnum.Stop && (this.Recording || this.recorder.State == RecordingStateEnum.StopRequested))
                {
                    this.recorder.State = RecordingStateEnum.Done;
                    this.recorder.TriggerState = TriggerStateEnum.Finished;
                }
                this.manualTrigger |= command == RecordingCommandEnum.Trigger && this.Recording;
            };
        }

        /// <summary>Starts a recording, or its next cycle; a configuration the device cannot record is refused.</summary>
        private void StartCycle(bool restart)
        {
            RecordingConfigurationClass configuration = this.Memory.RecordingConfiguration;
            ResultClass channels = configuration.GetChannelError();
            this.startRefusal = !channels ? channels.ErrorMessage : !configuration.IsValid() ? "The recording configuration is not valid."
                : restart && this.recorder.State != RecordingStateEnum.StopRequested ? "There is no cycle to restart." : "";
            if (this.startRefusal.Length > 0)
            {
                return;
            }
            this.cycles = restart ? this.cycles : 0;
            this.recordedChannels = this.Memory.SensorConfiguration.GetActiveChannelList().ToList();
            this.cycleStart = this.clock.Elapsed.TotalSeconds;
            this.cycleStartTime = DateTime.Now + this.clockOffset;
            this.step = configuration.RecordingMode == RecordingModeEnum.FlowRecording ? LogInterval
                : Seconds(configuration.CurveSampleRate);
            this.stepIndex = 0;
            this.recordNumber = 0;
            this.beginTime = 0;
            this.captureStart = -1;
            this.lastEntry = 0;
            this.manualTrigger = false;
            this.triggerHeld = false;
            this.preTrigger.Clear();
            this.minValues = null;
            this.recorder.ClearRecords();
            this.recorder.Duration = TimeSpan.Zero;
            this.recorder.ChannelValueError = false;
            bool eventMode = configuration.RecordingMode >= RecordingModeEnum.TimeRecording;
            this.recorder.State = eventMode ? RecordingStateEnum.Waiting : RecordingStateEnum.Running;
            this.recorder.TriggerState = eventMode ? TriggerStateEnum.WaitingForBeginEvent : TriggerStateEnum.Triggered;
        }

        /// <summary>
        /// Answers a poll: state and as many waiting records as fit, then the measured values. While records still
        /// wait, an ended recording reports Running, so the PC has every record when it sees the end.
        /// </summary>
        private void WriteRecordingData(BufferWriterClass writer)
        {
            this.AdvanceRecording();
            this.UpdateMeasurementValues();
            MemoryStream values = new MemoryStream();
            this.Memory.MeasurementValues.Write(new BufferWriterClass(values));
            int valueCount = this.recorder.Records.Count > 0 ? this.recorder.Records[0].Values.Length : 0;
            int count = Math.Min(this.recorder.Records.Count, (AnswerLimit - (int)values.Length - 32) / (12 + 8 * valueCount));
            OnlineRecordingClass answer = new OnlineRecordingClass
            {
                State = this.recorder.Records.Count > count && !this.Recording ? RecordingStateEnum.Running : this.recorder.State,
                TriggerState = this.recorder.TriggerState,
                Duration = this.recorder.Duration,
                ChannelValueError = this.recorder.ChannelValueError
            };
            answer.Records.AddRange(this.recorder.Records.Take(count));
            this.recorder.Records.RemoveRange(0, count);
            answer.Write(writer);
            writer.WriteData(values.ToArray(), 0, (int)values.Length);
        }

        /// <summary>Takes every step of the recording that is due by now.</summary>
        private void AdvanceRecording()
        {
            double now = this.clock.Elapsed.TotalSeconds - this.cycleStart;
            while (this.Recording && this.stepIndex * this.step <= now)
            {
                this.Step(this.stepIndex * this.step);
                this.stepIndex++;
            }
            if (!this.Recording)
            {
                return;
            }
            this.recorder.Duration = TimeSpan.FromSeconds(now);
            IEnumerable<int> active = this.Memory.SensorConfiguration.GetActiveChannelList().Select(c => c.EncodedIndex);
            if (this.recorder.Records.Count > MaxBufferedRecords || !active.SequenceEqual(this.recordedChannels.Select(c => c.EncodedIndex)))
            {
                this.recorder.State = RecordingStateEnum.Error;
            }
        }

        /// <summary>One step at tau seconds of the cycle: events, trigger, records and the end of the cycle.</summary>
        private void Step(double tau)
        {
            RecordingConfigurationClass configuration = this.Memory.RecordingConfiguration;
            RecordingEventSetClass eventSet = configuration.EventSet;
            int mode = configuration.RecordingMode;
            double t = this.cycleStart + tau;
            double maxDuration = Seconds(configuration.MaxDuration);
            double[] values = this.recordedChannels.Select(c => SignalValue(c, t)).ToArray();
            for (int i = 0; i < values.Length; i++)
            {
                MeasuringRangeClass range = this.recordedChannels[i].Range;
                double span = range.UpperValue - range.LowerValue;
                this.recorder.ChannelValueError |= values[i] < range.LowerValue - 0.03 * span || values[i] > range.UpperValue + 0.03 * span;
            }
            if (mode < RecordingModeEnum.TimeRecording)
            {
                if (mode == RecordingModeEnum.OneShot && tau >= maxDuration)
                {
                    this.EndCycle(tau, false);
                    return;
                }
                this.AddRecord(tau, values);
                return;
            }
            if (this.recorder.State == RecordingStateEnum.Waiting)
            {
                this.manualTrigger = false;
                if (eventSet.BeginEvent.Active && !this.Holds(eventSet.BeginEvent, t, tau))
                {
                    return;
                }
                this.recorder.State = RecordingStateEnum.Running;
                this.recorder.TriggerState = eventSet.Trigger.HasTriggers() ? TriggerStateEnum.WaitingForTrigger : TriggerStateEnum.Triggered;
                this.beginTime = tau;
                this.lastEntry = tau;
                this.captureStart = eventSet.Trigger.HasTriggers() ? -1 : tau;
            }
            bool trigger = this.TriggerHolds(eventSet.Trigger, t, tau) || (this.manualTrigger && eventSet.Trigger.ManualTrigger == ManualTriggerEnum.On);
            bool rising = trigger && !this.triggerHeld;
            this.triggerHeld = trigger;
            this.manualTrigger = false;
            if (eventSet.EndEvent.Active && this.Holds(eventSet.EndEvent, t, tau))
            {
                this.EndCycle(tau, true);
                return;
            }
            if (mode == RecordingModeEnum.TimeRecording)
            {
                double before = maxDuration * eventSet.TriggerPosition / 10;
                if (this.captureStart < 0)
                {
                    this.preTrigger.Enqueue(new RecordClass(0, TimeSpan.FromSeconds(tau), values));
                    while (this.preTrigger.Peek().Time.TotalSeconds < tau - before - 1e-9)
                    {
                        this.preTrigger.Dequeue();
                    }
                    if (rising)
                    {
                        this.captureStart = tau;
                        this.recorder.TriggerState = TriggerStateEnum.Triggered;
                        while (this.preTrigger.Count > 0)
                        {
                            RecordClass record = this.preTrigger.Dequeue();
                            this.AddRecord(record.Time.TotalSeconds, record.Values);
                        }
                    }
                }
                else if (tau - this.captureStart >= maxDuration - before)
                {
                    this.EndCycle(tau, true);
                }
                else
                {
                    this.AddRecord(tau, values);
                }
                return;
            }
            this.LogStep(configuration, tau, values, rising, maxDuration);
        }

        /// <summary>
        /// Event log: an entry at each trigger and, with time entries, every log entry time; the entry holds the
        /// current values, or per channel the minimum and maximum since the last entry.
        /// </summary>
        private void LogStep(RecordingConfigurationClass configuration, double tau, double[] values, bool rising, double maxDuration)
        {
            if (tau - this.beginTime >= maxDuration)
            {
                this.EndCycle(tau, true);
                return;
            }
            if (this.minValues == null)
            {
                this.minValues = (double[])values.Clone();
                this.maxValues = (double[])values.Clone();
            }
            for (int i = 0; i < values.Length; i++)
            {
                this.minValues[i] = Math.Min(this.minValues[i], values[i]);
                this.maxValues[i] = Math.Max(this.maxValues[i], values[i]);
            }
            bool timeEntry = configuration.AdditionalLogEntries == 1
                && tau - this.lastEntry >= Seconds(configuration.LogEntryTime);
            if (!rising && !timeEntry)
            {
                return;
            }
            if (rising)
            {
                this.recorder.TriggerState = TriggerStateEnum.Triggered;
            }
            this.AddRecord(tau, configuration.LogDataMode == LogDataModeEnum.MinMaxValue
                ? values.Select((v, i) => new[] { this.minValues[i], this.maxValues[i] }).SelectMany(pair => pair).ToArray() : values);
            this.lastEntry = tau;
            this.minValues = null;
        }

        private void AddRecord(double tau, double[] values)
        {
            this.recorder.Records.Add(new RecordClass(++this.recordNumber, TimeSpan.FromSeconds(tau), values));
        }

        /// <summary>Ends a cycle: the last one (or one that does not repeat) is Done, else the PC is asked to restart.</summary>
        private void EndCycle(double tau, bool repeatable)
        {
            RecordingEventSetClass eventSet = this.Memory.RecordingConfiguration.EventSet;
            this.cycles++;
            this.recorder.TriggerState = TriggerStateEnum.Finished;
            this.recorder.Duration = TimeSpan.FromSeconds(tau);
            this.recorder.State = repeatable && (eventSet.RepeatingMode == 1 || (eventSet.RepeatingMode == 2 && this.cycles < eventSet.RepeatingCount))
                ? RecordingStateEnum.StopRequested : RecordingStateEnum.Done;
        }

        /// <summary>Whether an event holds at the step (digital inputs: the switching happened since the last step).</summary>
        private bool Holds(RecordingEventClass recordingEvent, double t, double tau)
        {
            if (!recordingEvent.Active)
            {
                return false;
            }
            if (recordingEvent.EventSource == 0)
            {
                bool now = DigitalInput(recordingEvent.DigitalInput, t);
                bool last = DigitalInput(recordingEvent.DigitalInput, t - this.step);
                return recordingEvent.SwitchingDirection == 0 ? now && !last : !now && last;
            }
            if (recordingEvent.EventSource == 3)
            {
                return this.cycleStartTime + TimeSpan.FromSeconds(tau) >= recordingEvent.EventDateTime;
            }
            HmgChannelClass channel = this.recordedChannels.FirstOrDefault(c => c.EncodedIndex == recordingEvent.EncodedChannelIndex);
            if (channel == null)
            {
                return false;
            }
            double value = SignalValue(channel, t);
            if (recordingEvent.EventSource == 1)
            {
                return recordingEvent.ThresholdTrend == 0 ? value > recordingEvent.Threshold : value < recordingEvent.Threshold;
            }
            bool inside = value >= recordingEvent.LowerWindowBorder && value <= recordingEvent.UpperWindowBorder;
            return recordingEvent.WindowTrend == 0 ? inside : !inside;
        }

        /// <summary>Whether the trigger events hold in their combination (none: any active event).</summary>
        private bool TriggerHolds(RecordingTriggerClass trigger, double t, double tau)
        {
            bool[] e = trigger.Events.Select(x => this.Holds(x, t, tau)).ToArray();
            switch (trigger.EventCombination)
            {
                case 1:
                    return e[0] && e[1];
                case 2:
                    return e[0] && e[1] && e[2];
                case 3:
                    return e[0] && e[1] && e[2] && e[3];
                case 4:
                    return (e[0] && e[1]) || (e[2] && e[3]);
                default:
                    return e.Any(x => x);
            }
        }

        /// <summary>The time span of a time code (TimeListClass) in seconds.</summary>
        private static double Seconds(int code)
        {
            return TimeListClass.GetTicks(code) / (double)TimeSpan.TicksPerSecond;
        }

        /// <summary>Digital input I (0) is on every other 2 s, input J (1) every other 3 s.</summary>
        private static bool DigitalInput(int input, double t)
        {
            return Math.Floor(t / (2.0 + input)) % 2 == 1;
        }
    }
}
