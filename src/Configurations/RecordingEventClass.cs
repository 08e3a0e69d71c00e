using System;
using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations.Forms;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// One recording event: a digital input switching, a channel crossing a threshold or leaving/entering a
    /// window, or (begin and end events only) a date and time. Fields of the other sources keep their values.
    /// </summary>
    public class RecordingEventClass
    {
        /// <summary>Largest threshold or window border the device takes.</summary>
        public const double MaxValue = 9.999999999e9;

        private readonly RecordingConfigurationClass configuration;

        /// <param name="configuration">The configuration whose device holds the sensor configuration.</param>
        /// <param name="withTime">Whether the date/time source (3) is allowed.</param>
        public RecordingEventClass(RecordingConfigurationClass configuration, bool withTime)
        {
            this.configuration = configuration;
            this.WithTime = withTime;
            this.EventDateTime = DateTime.Today.AddDays(1);
        }

        /// <summary>Whether the date/time source is allowed (begin and end events).</summary>
        public bool WithTime { get; }

        public bool Active { get; set; }

        /// <summary>0 digital port, 1 threshold, 2 window, 3 date/time.</summary>
        public int EventSource { get; set; }

        /// <summary>0 input I, 1 input J.</summary>
        public int DigitalInput { get; set; }

        /// <summary>0 switched on, 1 switched off.</summary>
        public int SwitchingDirection { get; set; }

        /// <summary>The channel of a threshold or window event (HmgChannelClass.EncodedIndex).</summary>
        public int EncodedChannelIndex { get; set; }

        /// <summary>Threshold in channel units.</summary>
        public double Threshold { get; set; }

        /// <summary>0 over the threshold, 1 under it.</summary>
        public int ThresholdTrend { get; set; }

        public double LowerWindowBorder { get; set; }

        public double UpperWindowBorder { get; set; } = 1;

        /// <summary>0 inside the window, 1 outside.</summary>
        public int WindowTrend { get; set; }

        public DateTime EventDateTime { get; set; }

        /// <summary>The event's channel among the active channels, or null if it is not active.</summary>
        private HmgChannelClass Channel
        {
            get
            {
                SensorConfigurationClass sensorConfiguration = this.configuration.Device.SensorConfiguration;
                int index = sensorConfiguration.GetIndex(this.EncodedChannelIndex);
                return index < 0 ? null : sensorConfiguration.GetActiveChannelList()[index];
            }
        }

        /// <summary>An inactive event is always fine; an active one must fit its source and the active channels.</summary>
        public ResultClass Check()
        {
            if (!this.Active)
            {
                return true;
            }
            if (this.EventSource < 0 || this.EventSource > (this.WithTime ? 3 : 2))
            {
                return new ResultClass("The event has no valid condition.");
            }
            if (this.EventSource == 0 && (this.DigitalInput < 0 || this.DigitalInput > 1 || this.SwitchingDirection < 0 || this.SwitchingDirection > 1))
            {
                return new ResultClass("The digital event needs input I or J and a switching direction.");
            }
            if (this.EventSource == 1 || this.EventSource == 2)
            {
                if (this.Channel == null)
                {
                    return new ResultClass("The measuring channel of the event is not active.");
                }
                if (this.EventSource == 1 && Math.Abs(this.Threshold) > MaxValue)
                {
                    return new ResultClass("The threshold is out of range.");
                }
                if (this.EventSource == 2 && !(this.LowerWindowBorder < this.UpperWindowBorder && Math.Abs(this.LowerWindowBorder) <= MaxValue && Math.Abs(this.UpperWindowBorder) <= MaxValue))
                {
                    return new ResultClass("The lower window border must lie below the upper one.");
                }
            }
            return true;
        }

        /// <summary>The condition as text, e.g. "Threshold: A: Pressure over 10.5 bar".</summary>
        public override string ToString()
        {
            HmgChannelClass channel = this.Channel;
            string name = channel == null ? "?" : channel.ToString();
            int decimals = channel == null ? 3 : channel.Decimals;
            switch (this.EventSource)
            {
                case 0:
                    return Texts.EventSourceDigitalPort + ": " + (this.DigitalInput == 0 ? Texts.DigitalInputI : Texts.DigitalInputJ) + ", "
                        + (this.SwitchingDirection == 0 ? Texts.SwitchingDirectionSwitchedOn : Texts.SwitchingDirectionSwitchedOff);
                case 1:
                    return Texts.EventSourceThreshold + ": " + name + " " + (this.ThresholdTrend == 0 ? Texts.ThresholdTrendOverValue : Texts.ThresholdTrendUnderValue)
                        + " " + this.Threshold.Format(decimals);
                case 2:
                    return Texts.EventSourceWindow + ": " + name + " " + (this.WindowTrend == 0 ? Texts.WindowTrendInside : Texts.WindowTrendOutside)
                        + " " + this.LowerWindowBorder.Format(decimals) + " .. " + this.UpperWindowBorder.Format(decimals);
                default:
                    return Texts.EventSourceTime + ": " + this.EventDateTime.Format();
            }
        }

        /// <summary>Reads the event in the layout Write gives.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.Active = reader.ReadBoolean();
            this.EventSource = reader.ReadInt32();
            this.DigitalInput = reader.ReadInt32();
            this.SwitchingDirection = reader.ReadInt32();
            this.EncodedChannelIndex = reader.ReadInt32();
            this.Threshold = reader.ReadDouble();
            this.ThresholdTrend = reader.ReadInt32();
            this.LowerWindowBorder = reader.ReadDouble();
            this.UpperWindowBorder = reader.ReadDouble();
            this.WindowTrend = reader.ReadInt32();
            this.EventDateTime = reader.ReadDateTime();
        }

        /// <summary>Writes the event: the device layout of one event.</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
            writer.WriteInt32(this.EventSource);
            writer.WriteInt32(this.DigitalInput);
            writer.WriteInt32(this.SwitchingDirection);
            writer.WriteInt32(this.EncodedChannelIndex);
            writer.WriteDouble(this.Threshold);
            writer.WriteInt32(this.ThresholdTrend);
            writer.WriteDouble(this.LowerWindowBorder);
            writer.WriteDouble(this.UpperWindowBorder);
            writer.WriteInt32(this.WindowTrend);
            writer.WriteDateTime(this.EventDateTime);
        }
    }
}
