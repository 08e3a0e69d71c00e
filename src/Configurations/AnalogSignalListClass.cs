using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The analog signals the device offers for its analog ports: the predefined ones (HSI sensor, Pt100 and
    /// Pt1000 at entries 0 to 2, then standard current and voltage signals) followed by the user's own.
    /// </summary>
    public class AnalogSignalListClass
    {
        /// <summary>Most signals the list holds.</summary>
        public const int MaxCount = 32;

        private readonly List<AnalogSignalClass> signals = new List<AnalogSignalClass>();

        public AnalogSignalListClass()
        {
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StHsi, AnalogSignalClass.UqCurrent, 4000, 20000));
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StPt100, AnalogSignalClass.UqVoltage, 0, 0));
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StPt1000, AnalogSignalClass.UqVoltage, 0, 0));
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StStandard, AnalogSignalClass.UqCurrent, 4000, 20000));
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StStandard, AnalogSignalClass.UqCurrent, 0, 20000));
            this.signals.Add(new AnalogSignalClass(AnalogSignalClass.StStandard, AnalogSignalClass.UqVoltage, 0, 10000));
        }

        public int Count
        {
            get { return this.signals.Count; }
        }

        public AnalogSignalClass GetSignal(int index)
        {
            return this.signals[index];
        }

        /// <summary>Only signals the user added may be deleted.</summary>
        public bool IsDeletable(int index)
        {
            return this.signals[index].SignalType == AnalogSignalClass.StCustom;
        }

        /// <summary>Adds a signal that passes its Check, is not yet listed and fits into the list.</summary>
        public ResultClass AddSignal(AnalogSignalClass signal)
        {
            ResultClass result = signal.Check();
            if (!result)
            {
                return result;
            }
            if (this.signals.Contains(signal))
            {
                return new ResultClass("The analog signal " + signal + " is already in the list.");
            }
            if (this.signals.Count >= MaxCount)
            {
                return new ResultClass(string.Format("The list holds at most {0} analog signals.", MaxCount));
            }
            this.signals.Add(signal);
            return true;
        }

        /// <summary>Removes the given signals, as far as they may be deleted.</summary>
        public void RemoveAnalogSignals(List<AnalogSignalClass> analogSignals)
        {
            this.signals.RemoveAll(s => s.SignalType == AnalogSignalClass.StCustom && analogSignals.Contains(s));
        }

        public void Read(BufferReaderClass reader)
        {
            this.signals.Clear();
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                this.signals.Add(AnalogSignalClass.Read(reader));
            }
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.signals.Count);
            foreach (AnalogSignalClass signal in this.signals)
            {
                signal.Write(writer);
            }
        }
    }
}
