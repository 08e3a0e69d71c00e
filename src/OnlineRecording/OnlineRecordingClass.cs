using System;
using System.Collections.Generic;

using MelriNo.Io;
using MelriNo.Recording;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Device;
using MelriNo.Recording.Device.EventRecording;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Measurement.Recording.Devices;

namespace MelriNo.Hmg4k.Device.OnlineRecording
{
    /// <summary>
    /// A recording made live from the device: the recording with what the device reports while it records (state,
    /// trigger state, duration, record number). Jobs change it and pages draw it under MyRecordingLocker, which is
    /// the recording itself.
    /// </summary>
    public class OnlineRecordingClass : RecordingClass
    {
        /// <summary>Time window of the zoomed live chart; zero when the configuration has no zoom range.</summary>
        private TimeSpan zoomRange;

        /// <summary>A command given too late for the poll it was meant for; the next poll sends it.</summary>
        private RecordingCommandEnum pendingCommand;

        /// <summary>The device's recording state, as its last answer reported it.</summary>
        public RecordingStateEnum State { get; set; }

        /// <summary>Where an event recording stands with its begin event and trigger.</summary>
        public TriggerStateEnum TriggerState { get; set; }

        /// <summary>The RecordingModeEnum value the recording was started with.</summary>
        public int RecordingMode { get; private set; }

        /// <summary>The device's number of the last record received.</summary>
        public uint CurrentRecordNumber { get; private set; }

        /// <summary>Time since the start of the recording (cycle), as the device counts it.</summary>
        public TimeSpan Duration { get; set; }

        /// <summary>A channel value left the measuring range at some time of the recording.</summary>
        public bool ChannelValueError { get; set; }

        /// <summary>The lock under which jobs change and pages draw the recording.</summary>
        public object MyRecordingLocker
        {
            get { return this; }
        }

        /// <summary>The live chart shows only the last zoom range instead of the whole recording.</summary>
        public bool ZoomActive
        {
            get { return this.ViewManager.SelectedView.TimeWindow.HasValue; }
            set { this.ViewManager.SelectedView.TimeWindow = value && this.zoomRange > TimeSpan.Zero ? this.zoomRange : (TimeSpan?)null; }
        }

        /// <summary>
        /// Takes the channels the device records (in min/max log mode two per channel: minimum and maximum) and the
        /// mode and zoom range of the configuration; the records start empty.
        /// </summary>
        public void Setup(IList<MeasurementChannelInformationClass> channels, RecordingConfigurationClass configuration)
        {
            bool minMax = configuration.RecordingMode == RecordingModeEnum.FlowRecording && configuration.LogDataMode == LogDataModeEnum.MinMaxValue;
            this.MetaData.Channels.Clear();
            this.ClearRecords();
            foreach (MeasurementChannelInformationClass channel in channels)
            {
                foreach (string suffix in minMax ? new[] { " min", " max" } : new[] { "" })
                {
                    this.MetaData.Channels.Add(new RecordingChannelMetaDataClass
                    {
                        Caption = (channel.Id + " " + channel.Name).Trim() + suffix,
                        Unit = channel.Unit,
                        Decimals = channel.Decimals,
                        LowerValue = channel.Range.LowerValue,
                        UpperValue = channel.Range.UpperValue
                    });
                }
            }
            this.RecordingMode = configuration.RecordingMode;
            this.zoomRange = configuration.ZoomRange > 0 ? new TimeSpan(TimeListClass.GetTicks(configuration.ZoomRange)) : TimeSpan.Zero;
            this.ZoomActive = true;
        }

        /// <summary>Empties the recording for its next cycle; the channels and the view stay.</summary>
        public void ReInit()
        {
            this.ClearRecords();
            this.Duration = TimeSpan.Zero;
            this.CurrentRecordNumber = 0;
            this.ChannelValueError = false;
            this.TakePendingCommand();
        }

        /// <summary>Marks the start of the recording (cycle) now; the device's first answer gives the state.</summary>
        public void StartOnlineRecording()
        {
            this.MetaData.Common.StartTime = DateTime.Now;
            this.MetaData.Common.Aborted = false;
            this.State = RecordingStateEnum.Waiting;
            this.TriggerState = TriggerStateEnum.WaitingForBeginEvent;
        }

        /// <summary>
        /// Closes the recording before it is saved: remarks set before the first record go to the first record, or
        /// are dropped without records; aborted marks a recording that ended by an error.
        /// </summary>
        public void Finish(bool aborted)
        {
            for (int i = this.Remarks.Count - 1; i >= 0; i--)
            {
                if (this.Remarks[i].RecordIndex < 0)
                {
                    this.Remarks.RemoveAt(i);
                    if (this.Records.Count > 0)
                    {
                        this.Remarks.Insert(i, new RemarkClass(0, (int)this.Records[0].Number));
                    }
                }
            }
            this.MetaData.Common.Aborted = aborted;
        }

        /// <summary>Whether a channel value left its measuring range during the recording.</summary>
        public bool HasChannelValueError()
        {
            return this.ChannelValueError;
        }

        /// <summary>Keeps a command for the next poll (thread-safe).</summary>
        public void SetPendingCommand(RecordingCommandEnum command)
        {
            lock (this)
            {
                this.pendingCommand = command;
            }
        }

        /// <summary>The command kept for the next poll, which is then cleared.</summary>
        public RecordingCommandEnum TakePendingCommand()
        {
            lock (this)
            {
                RecordingCommandEnum command = this.pendingCommand;
                this.pendingCommand = RecordingCommandEnum.None;
                return command;
            }
        }

        /// <summary>The state as the information strip shows it.</summary>
        public string GetStateText()
        {
            switch (this.State)
            {
                case RecordingStateEnum.Waiting:
                    return "Waiting for the begin event";
                case RecordingStateEnum.Running:
                    return "Recording";
                case RecordingStateEnum.StopRequested:
                    return "Cycle ended, restarting";
                case RecordingStateEnum.Done:
                    return "Finished";
                default:
                    return "Recording error";
            }
        }

        /// <summary>The trigger state of an event recording with triggers; "" otherwise (no trigger row).</summary>
        public string GetTriggerStateText(bool isOneShot, bool hasTriggers)
        {
            if (isOneShot || !hasTriggers || this.RecordingMode < RecordingModeEnum.TimeRecording)
            {
                return "";
            }
            switch (this.TriggerState)
            {
                case TriggerStateEnum.WaitingForBeginEvent:
                    return "Waiting for the begin event";
                case TriggerStateEnum.WaitingForTrigger:
                    return "Waiting for the trigger";
                case TriggerStateEnum.Triggered:
                    return "Triggered";
                default:
                    return "Finished";
            }
        }

        /// <summary>Reads a device answer: state, trigger state, duration, value error, then the new records, which are appended.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.State = (RecordingStateEnum)reader.ReadByte();
            this.TriggerState = (TriggerStateEnum)reader.ReadByte();
            this.Duration = new TimeSpan(reader.ReadInt64());
            this.ChannelValueError = reader.ReadBoolean();
            for (int count = reader.ReadInt32(); count > 0; count--)
            {
                RecordClass record = RecordClass.Read(reader, this.MetaData.Channels.Count);
                this.AddRecord(record);
                this.CurrentRecordNumber = record.Number;
            }
        }

        /// <summary>Writes state, trigger state, duration, value error and all records (the device's answer).</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.State);
            writer.WriteByte((byte)this.TriggerState);
            writer.WriteInt64(this.Duration.Ticks);
            writer.WriteBoolean(this.ChannelValueError);
            writer.WriteInt32(this.Records.Count);
            foreach (RecordClass record in this.Records)
            {
                record.Write(writer);
            }
        }
    }
}
