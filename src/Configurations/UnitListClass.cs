using System.Collections.Generic;

using MelriNo.Io;
using MelriNo.ForwardCommunication.Symbols;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The units the device offers for measuring ranges. Entry 0 is the empty unit; the predefined units follow,
    /// then the units the user added, which alone may be deleted.
    /// </summary>
    public class UnitListClass
    {
        /// <summary>Most units the list holds.</summary>
        public const int MaxCount = 64;

        /// <summary>Longest unit text.</summary>
        public const int MaxLength = 13;

        private static readonly string[] predefined =
        {
            "", "bar", "psi", "MPa", "°C", "°F", "K", "l/min", "USG/min", "Hz", "U/min", "%", "V", "mA", "s", "min", "h"
        };

        private readonly List<UnitClass> units = new List<UnitClass>();

        /// <summary>How many units at the start of the list the device predefines.</summary>
        private int predefinedCount;

        public UnitListClass()
        {
            foreach (string unit in predefined)
            {
                this.units.Add(new UnitClass(unit));
            }
            this.predefinedCount = predefined.Length;
        }

        public int Count
        {
            get { return this.units.Count; }
        }

        public UnitClass GetUnit(int index)
        {
            return this.units[index];
        }

        public bool IsDeletable(int index)
        {
            return index >= this.predefinedCount;
        }

        /// <summary>True if a unit with exactly this text is listed.</summary>
        public bool Contains(string unit)
        {
            return this.units.Contains(new UnitClass(unit));
        }

        /// <summary>Adds a unit the user may later delete; refuses a listed, too long or surplus unit.</summary>
        public ResultClass AddUnit(string unit)
        {
            unit = unit ?? "";
            if (this.Contains(unit))
            {
                return new ResultClass("The unit '" + unit + "' is already in the list.");
            }
            if (unit.Length > MaxLength)
            {
                return new ResultClass(string.Format("A unit has at most {0} characters.", MaxLength));
            }
            if (this.units.Count >= MaxCount)
            {
                return new ResultClass(string.Format("The list holds at most {0} units.", MaxCount));
            }
            this.units.Add(new UnitClass(unit));
            return true;
        }

        /// <summary>Removes the given units, as far as they may be deleted.</summary>
        public void RemoveUnits(List<UnitClass> unitsToRemove)
        {
            for (int i = this.units.Count - 1; i >= this.predefinedCount; i--)
            {
                if (unitsToRemove.Contains(this.units[i]))
                {
                    this.units.RemoveAt(i);
                }
            }
        }

        public void Read(BufferReaderClass reader)
        {
            this.units.Clear();
            int count = reader.ReadByte();
            this.predefinedCount = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                this.units.Add(new UnitClass(reader.ReadString()));
            }
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.units.Count);
            writer.WriteByte((byte)this.predefinedCount);
            foreach (UnitClass unit in this.units)
            {
                writer.WriteString((string)unit);
            }
        }
    }
}
