using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations.Forms;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// How the device records: mode, time codes (see TimeListClass), log settings and event set; plus the
    /// PC-only file settings, which the device never sees and a receive leaves as they are.
    /// </summary>
    public class RecordingConfigurationClass
    {
        /// <summary>Most records a curve recording may hold.</summary>
        public const long MaxRecordCount = 1000000;

        /// <summary>Fewest sample intervals a zoom range must span.</summary>
        public const int MinZoomSamples = 500;

        /// <param name="device">The device whose sensor configuration gives the active channels.</param>
        public RecordingConfigurationClass(Hmg4kDeviceClass device)
        {
            this.Device = device;
            this.EventSet = new RecordingEventSetClass(this);
            PathClass folder;
            this.PcFolderName = DirectoryUtilities.GetCurrentDirectory(out folder) ? folder : (PathClass)"";
            this.PcFileName = (PathClass)Texts.SfspDefaultFileName;
        }

        public Hmg4kDeviceClass Device { get; }

        /// <summary>RecordingModeEnum value: 0 infinite curve, 1 limited curve, 2 event curve, 3 event log.</summary>
        public int RecordingMode { get; set; }

        /// <summary>Sample interval of a curve, time code 1..25.</summary>
        public int CurveSampleRate { get; set; } = 7;

        /// <summary>Maximum duration, time code 16..35.</summary>
        public int MaxDuration { get; set; } = 23;

        /// <summary>Time window of the zoomed live chart: 0 off, else time code 15..35.</summary>
        public int ZoomRange { get; set; }

        /// <summary>LogDataModeEnum value.</summary>
        public int LogDataMode { get; set; }

        /// <summary>0 none, 1 time entries every LogEntryTime.</summary>
        public int AdditionalLogEntries { get; set; }

        /// <summary>Interval of the additional log entries, time code 13..30.</summary>
        public int LogEntryTime { get; set; } = 16;

        public RecordingEventSetClass EventSet { get; }

        /// <summary>PC only: MelriNo.Device.Configuration.Recording.SaveModeEnum value.</summary>
        public int PcSaveMode { get; set; }

        /// <summary>PC only: folder of the recording files, ending with a separator.</summary>
        public PathClass PcFolderName { get; set; }

        /// <summary>PC only: base name of the recording files.</summary>
        public PathClass PcFileName { get; set; }

        /// <summary>Whether MaxDuration is a duration code (16..35).</summary>
        private bool HasDurationCode
        {
            get { return this.MaxDuration >= 16 && this.MaxDuration <= 35; }
        }

        /// <summary>Whether CurveSampleRate is a sample interval code (1..25).</summary>
        private bool HasSampleRateCode
        {
            get { return this.CurveSampleRate >= 1 && this.CurveSampleRate <= 25; }
        }

        /// <summary>Whether the configuration can start a recording: every check of the mode passes.</summary>
        public bool IsValid()
        {
            if (this.RecordingMode < RecordingModeEnum.Manual || this.RecordingMode > RecordingModeEnum.FlowRecording
                || !this.GetDurationError() || !this.GetChannelError())
            {
                return false;
            }
            if (this.RecordingMode == RecordingModeEnum.FlowRecording)
            {
                if (this.LogDataMode < 0 || this.LogDataMode > 1 || this.AdditionalLogEntries < 0 || this.AdditionalLogEntries > 1
                    || (this.AdditionalLogEntries == 1 && (this.LogEntryTime < 13 || this.LogEntryTime > 30 || this.LogEntryTime >= this.MaxDuration)))
                {
                    return false;
                }
            }
            else if (!this.GetSampleRateError() || !this.GetZoomRangeError())
            {
                return false;
            }
            return this.RecordingMode < RecordingModeEnum.TimeRecording || this.EventSet.Check();
        }

        /// <summary>Duration code 16..35; a curve may not hold more than MaxRecordCount records.</summary>
        public ResultClass GetDurationError()
        {
            if (!this.HasDurationCode)
            {
                return new ResultClass("Choose a maximum duration.");
            }
            if (this.RecordingMode < RecordingModeEnum.FlowRecording && this.HasSampleRateCode
                && TimeListClass.GetTicks(this.MaxDuration) / TimeListClass.GetTicks(this.CurveSampleRate) > MaxRecordCount)
            {
                return new ResultClass("At this sample rate the duration holds more than " + MaxRecordCount + " records.");
            }
            return true;
        }

        /// <summary>Sample interval code 1..25, shorter than the duration.</summary>
        public ResultClass GetSampleRateError()
        {
            if (!this.HasSampleRateCode)
            {
                return new ResultClass("Choose a sample rate.");
            }
            if (this.HasDurationCode && this.CurveSampleRate >= this.MaxDuration)
            {
                return new ResultClass("The sample interval must be shorter than the duration.");
            }
            return true;
        }

        /// <summary>Zoom off, or a code 15..35 spanning at least MinZoomSamples intervals and shorter than the duration.</summary>
        public ResultClass GetZoomRangeError()
        {
            if (this.ZoomRange == 0)
            {
                return true;
            }
            if (this.ZoomRange < 15 || this.ZoomRange > 35)
            {
                return new ResultClass("Choose a zoom range.");
            }
            if (this.HasSampleRateCode
                && TimeListClass.GetTicks(this.ZoomRange) < MinZoomSamples * TimeListClass.GetTicks(this.CurveSampleRate))
            {
                return new ResultClass("The zoom range must span at least " + MinZoomSamples + " sample intervals.");
            }
            if (this.ZoomRange >= this.MaxDuration)
            {
                return new ResultClass("The zoom range must be shorter than the duration.");
            }
            return true;
        }

        /// <summary>At least one measuring channel must be active in the sensor configuration.</summary>
        public ResultClass GetChannelError()
        {
            if (this.Device.SensorConfiguration.GetActiveChannelList().Count == 0)
            {
                return new ResultClass("No measuring channel is active.");
            }
            return true;
        }

        /// <summary>Reads the device part in place; the PC-only fields stay.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.RecordingMode = reader.ReadInt32();
            this.CurveSampleRate = reader.ReadInt32();
            this.MaxDuration = reader.ReadInt32();
            this.ZoomRange = reader.ReadInt32();
            this.LogDataMode = reader.ReadInt32();
            this.AdditionalLogEntries = reader.ReadInt32();
            this.LogEntryTime = reader.ReadInt32();
            this.EventSet.Read(reader);
        }

        /// <summary>Writes the device part (everything but the PC-only fields).</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteInt32(this.RecordingMode);
            writer.WriteInt32(this.CurveSampleRate);
            writer.WriteInt32(this.MaxDuration);
            writer.WriteInt32(this.ZoomRange);
            writer.WriteInt32(this.LogDataMode);
            writer.WriteInt32(this.AdditionalLogEntries);
            writer.WriteInt32(this.LogEntryTime);
            this.EventSet.Write(writer);
        }
    }
}
