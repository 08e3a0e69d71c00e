using System.Collections.Generic;
using System.Linq;
using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations.Forms;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The trigger of an event set: up to four events (without date/time), how they combine, and whether the
    /// user may trigger by hand.
    /// </summary>
    public class RecordingTriggerClass
    {
        /// <summary>Number of the events each combination needs active (index = EventCombination).</summary>
        private static readonly int[] combinedEvents = { 0, 2, 3, 4, 4 };

        /// <summary>The captions of the four events.</summary>
        private static string[] EventTexts
        {
            get { return new string[] { Texts.TriggerEvent1, Texts.TriggerEvent2, Texts.TriggerEvent3, Texts.TriggerEvent4 }; }
        }

        public RecordingTriggerClass(RecordingConfigurationClass configuration)
        {
            this.Events = Enumerable.Range(0, 4).Select(i => new RecordingEventClass(configuration, false)).ToArray();
        }

        /// <summary>The four trigger events, zero-based.</summary>
        public IList<RecordingEventClass> Events { get; }

        /// <summary>0 none (each active event triggers), 1 = 1∧2, 2 = 1∧2∧3, 3 = 1∧2∧3∧4, 4 = (1∧2)∨(3∧4).</summary>
        public int EventCombination { get; set; }

        /// <summary>ManualTriggerEnum value.</summary>
        public int ManualTrigger { get; set; }

        /// <summary>True if an event or the manual trigger can trigger.</summary>
        public bool HasTriggers()
        {
            return this.ManualTrigger == ManualTriggerEnum.On || this.Events.Any(e => e.Active);
        }

        /// <summary>
        /// In the manual recording mode the trigger is not used and always fine; otherwise the active events
        /// must be valid and a combination needs all the events it names active.
        /// </summary>
        public ResultClass Check(bool isManualRecordingMode)
        {
            if (isManualRecordingMode)
            {
                return true;
            }
            if (this.EventCombination < 0 || this.EventCombination >= combinedEvents.Length || this.ManualTrigger < ManualTriggerEnum.Off || this.ManualTrigger > ManualTriggerEnum.On)
            {
                return new ResultClass("The trigger settings are out of range.");
            }
            for (int i = 0; i < this.Events.Count; i++)
            {
                ResultClass result = this.Events[i].Check();
                if (!result)
                {
                    return new ResultClass(EventTexts[i] + ": " + result.ErrorMessage);
                }
            }
            int needed = combinedEvents[this.EventCombination];
            if (this.Events.Take(needed).Any(e => !e.Active))
            {
                return new ResultClass("The event combination needs trigger events 1 to " + needed + " active.");
            }
            return true;
        }

        /// <summary>The combination or the active events, and the manual trigger; "None" without triggers.</summary>
        public override string ToString()
        {
            string[] combinationTexts = { "", Texts.Event1And2, Texts.Event12And3, Texts.Event123And4, Texts.Event1And2Or3And4 };
            List<string> parts = new List<string>();
            if (this.EventCombination > 0 && this.EventCombination < combinationTexts.Length)
            {
                parts.Add(combinationTexts[this.EventCombination]);
            }
            else
            {
                parts.AddRange(Enumerable.Range(0, 4).Where(i => this.Events[i].Active).Select(i => EventTexts[i]));
            }
            if (this.ManualTrigger == ManualTriggerEnum.On)
            {
                parts.Add(Texts.ManualTrigger);
            }
            return parts.Count == 0 ? Texts.None : string.Join(", ", parts);
        }

        /// <summary>Reads the trigger in the layout Write gives.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.EventCombination = reader.ReadInt32();
            this.ManualTrigger = reader.ReadInt32();
            foreach (RecordingEventClass recordingEvent in this.Events)
            {
                recordingEvent.Read(reader);
            }
        }

        /// <summary>Writes combination, manual trigger and the four events.</summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteInt32(this.EventCombination);
            writer.WriteInt32(this.ManualTrigger);
            foreach (RecordingEventClass recordingEvent in this.Events)
            {
                recordingEvent.Write(writer);
            }
        }
    }
}
