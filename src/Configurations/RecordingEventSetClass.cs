using System.Collections.Generic;
using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations.Forms;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// When an event recording runs: begin and end event, the trigger with its position in the recording, and
    /// how often the recording repeats.
    /// </summary>
    public class RecordingEventSetClass
    {
        private readonly RecordingConfigurationClass configuration;

        public RecordingEventSetClass(RecordingConfigurationClass configuration)
        {
            this.configuration = configuration;
            this.BeginEvent = new RecordingEventClass(configuration, true);
            this.EndEvent = new RecordingEventClass(configuration, true);
            this.Trigger = new RecordingTriggerClass(configuration);
        }

        public RecordingEventClass BeginEvent { get; }

        public RecordingEventClass EndEvent { get; }

        public RecordingTriggerClass Trigger { get; }

        /// <summary>0..10: tenths of the recording before the trigger (0 all after, 10 all before).</summary>
        public int TriggerPosition { get; set; }

        /// <summary>0 stop after one recording, 1 repeat without end, 2 repeat RepeatingCount times.</summary>
        public int RepeatingMode { get; set; }

        /// <summary>1..1000, used in repeating mode 2.</summary>
        public int RepeatingCount { get; set; } = 1;

        /// <summary>The begin, end and trigger checks, the ranges, and the rules between them.</summary>
        public ResultClass Check()
        {
            ResultClass result = this.BeginEvent.Check();
            if (!result)
            {
                return new ResultClass(Texts.BeginEvent + ": " + result.ErrorMessage);
            }
            result = this.EndEvent.Check();
            if (!result)
            {
                return new ResultClass(Texts.EndEvent + ": " + result.ErrorMessage);
            }
            result = this.Trigger.Check(this.configuration.RecordingMode == RecordingModeEnum.Manual);
            if (!result)
            {
                return new ResultClass(Texts.TriggerEvent + ": " + result.ErrorMessage);
            }
            if (this.TriggerPosition < 0 || this.TriggerPosition > 10 || this.RepeatingMode < 0 || this.RepeatingMode > 2
                || (this.RepeatingMode == 2 && (this.RepeatingCount < 1 || this.RepeatingCount > 1000)))
            {
                return new ResultClass("Trigger position or repetition out of range.");
            }
            if (this.TriggerPosition > 0 && !this.Trigger.HasTriggers())
            {
                return new ResultClass("A part before the trigger needs a trigger.");
            }
            if (this.BeginEvent.Active && this.EndEvent.Active && this.BeginEvent.EventSource == 3 && this.EndEvent.EventSource == 3
                && this.EndEvent.EventDateTime <= this.BeginEvent.EventDateTime)
            {
                return new ResultClass("The end time must lie after the begin time.");
            }
            return true;
        }

        /// <summary>The active begin event, trigger and end event; "None" if there are none.</summary>
        public override string ToString()
        {
            List<string> parts = new List<string>();
            if (this.BeginEvent.Active)
            {
                parts.Add(Texts.BeginEvent + ": " + this.BeginEvent);
            }
            if (this.Trigger.HasTriggers())
            {
                parts.Add(Texts.TriggerEvent + ": " + this.Trigger);
            }
            if (this.EndEvent.Active)
            {
                parts.Add(Texts.EndEvent + ": " + this.EndEvent);
            }
            return parts.Count == 0 ? Texts.None : string.Join("; ", parts);
        }

        /// <summary>Reads the event set in the layout Write gives.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.TriggerPosition = reader.ReadInt32();
            this.RepeatingMode = reader.ReadInt32();
            this.RepeatingCount = reader.ReadInt32();
            this.BeginEvent.Read(reader);
            this.EndEvent.Read(reader);
            this.Trigger.Read(reader);
        }

        /// <summary>Writes position, repetition, begin and end event and the trigger.</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteInt32(this.TriggerPosition);
            writer.WriteInt32(this.RepeatingMode);
            writer.WriteInt32(this.RepeatingCount);
            this.BeginEvent.Write(writer);
            this.EndEvent.Write(writer);
            this.Trigger.Write(writer);
        }
    }
}
