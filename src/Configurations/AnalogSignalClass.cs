using System;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// An analog signal an analog port can be set to: its type, whether it is a voltage or a current, and its
    /// range as fixed-point numbers with Decimals decimals (for example 4000 = 4 mA). Two signals with the same
    /// values are equal.
    /// </summary>
    public class AnalogSignalClass
    {
        /// <summary>Analog sensor with identification (HSI).</summary>
        public const int StHsi = 0;

        public const int StPt100 = 1;

        public const int StPt1000 = 2;

        /// <summary>A signal the device predefines.</summary>
        public const int StStandard = 3;

        /// <summary>A signal the user added.</summary>
        public const int StCustom = 4;

        /// <summary>Unit index of a voltage signal, "V".</summary>
        public const int UqVoltage = 0;

        /// <summary>Unit index of a current signal, "mA".</summary>
        public const int UqCurrent = 1;

        /// <summary>Decimals of the fixed-point range values.</summary>
        public const int Decimals = 3;

        public const int MinCurrentValue = 0;

        public const int MaxCurrentValue = 20000;

        public const int MinVoltageValue = -10000;

        public const int MaxVoltageValue = 10000;

        /// <summary>Smallest span of a current signal: 1 mA.</summary>
        public const int MinCurrentSpan = 1000;

        /// <summary>Smallest span of a voltage signal: 0.5 V.</summary>
        public const int MinVoltageSpan = 500;

        public AnalogSignalClass(int signalType, int unit, int lowerRange, int upperRange)
        {
            this.SignalType = signalType;
            this.Unit = unit;
            this.LowerRange = lowerRange;
            this.UpperRange = upperRange;
        }

        /// <summary>StHsi, StPt100, StPt1000, StStandard or StCustom.</summary>
        public int SignalType { get; }

        /// <summary>UqVoltage or UqCurrent.</summary>
        public int Unit { get; }

        /// <summary>Lower range value, fixed-point.</summary>
        public int LowerRange { get; }

        /// <summary>Upper range value, fixed-point.</summary>
        public int UpperRange { get; }

        /// <summary>True for Pt100 and Pt1000, which measure a temperature.</summary>
        public bool IsPt
        {
            get { return this.SignalType == StPt100 || this.SignalType == StPt1000; }
        }

        /// <summary>Refuses a current or voltage signal whose values or span leave the limits of its unit.</summary>
        public ResultClass Check()
        {
            if (this.IsPt)
            {
                return true;
            }
            bool current = this.Unit == UqCurrent;
            if (!current && this.Unit != UqVoltage)
            {
                return new ResultClass("The unit of an analog signal must be V or mA.");
            }
            int min = current ? MinCurrentValue : MinVoltageValue;
            int max = current ? MaxCurrentValue : MaxVoltageValue;
            if (this.LowerRange < min || this.LowerRange > max || this.UpperRange < min || this.UpperRange > max)
            {
                return new ResultClass(string.Format("The range values must lie between {0} and {1} {2}.", ToText(min), ToText(max), GetUnitText(this.Unit)));
            }
            int span = current ? MinCurrentSpan : MinVoltageSpan;
            if (Math.Abs(this.UpperRange - this.LowerRange) < span)
            {
                return new ResultClass(string.Format("The range must span at least {0} {1}.", ToText(span), GetUnitText(this.Unit)));
            }
            return true;
        }

        /// <summary>"V" or "mA".</summary>
        public static string GetUnitText(int unit)
        {
            return unit == UqCurrent ? "mA" : "V";
        }

        private static string ToText(int value)
        {
            return value.ToDouble(Decimals).Format();
        }

        /// <summary>"Pt100", "Pt1000", or the range such as "4 ... 20 mA" (with "HSI" in front for an HSI sensor).</summary>
        public override string ToString()
        {
            if (this.SignalType == StPt100)
            {
                return "Pt100";
            }
            if (this.SignalType == StPt1000)
            {
                return "Pt1000";
            }
            string range = ToText(this.LowerRange) + " ... " + ToText(this.UpperRange) + " " + GetUnitText(this.Unit);
            return this.SignalType == StHsi ? "HSI " + range : range;
        }

        public override bool Equals(object obj)
        {
            AnalogSignalClass other = obj as AnalogSignalClass;
            return other != null && other.SignalType == this.SignalType && other.Unit == this.Unit
                && other.LowerRange == this.LowerRange && other.UpperRange == this.UpperRange;
        }

        public override int GetHashCode()
        {
            return ((this.SignalType * 31 + this.Unit) * 31 + this.LowerRange) * 31 + this.UpperRange;
        }

        public static AnalogSignalClass Read(BufferReaderClass reader)
        {
            int signalType = reader.ReadByte();
            int unit = reader.ReadByte();
            int lowerRange = reader.ReadInt32();
            return new AnalogSignalClass(signalType, unit, lowerRange, reader.ReadInt32());
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.SignalType);
            writer.WriteByte((byte)this.Unit);
            writer.WriteInt32(this.LowerRange);
            writer.WriteInt32(this.UpperRange);
        }
    }
}
