using System;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// Measuring range of a channel: lower and upper value, the decimals they are shown with and the unit.
    /// </summary>
    public class MeasuringRangeClass
    {
        /// <summary>Largest magnitude a range value may have.</summary>
        public const double Limit = 9.999999999E9;

        /// <summary>Most decimals a range may be shown with.</summary>
        public const int MaxDecimals = 8;

        private string unit = "";

        public MeasuringRangeClass()
        {
        }

        public MeasuringRangeClass(double lowerValue, double upperValue, string unit, int decimals)
        {
            this.LowerValue = lowerValue;
            this.UpperValue = upperValue;
            this.Unit = unit;
            this.Decimals = decimals;
        }

        /// <summary>Decimals the values are shown with, 0 to 8.</summary>
        public int Decimals { get; set; } = 2;

        public double LowerValue { get; set; }

        public double UpperValue { get; set; } = 100;

        /// <summary>The unit text; "" means no unit.</summary>
        public string Unit
        {
            get { return this.unit; }
            set { this.unit = value ?? ""; }
        }

        /// <summary>Refuses decimals outside 0..8, values beyond ±9.999999999E9 and a lower value not below the upper one.</summary>
        public ResultClass Check()
        {
            if (this.Decimals < 0 || this.Decimals > MaxDecimals)
            {
                return new ResultClass(string.Format("The number of decimals must lie between 0 and {0}.", MaxDecimals));
            }
            if (!(Math.Abs(this.LowerValue) <= Limit && Math.Abs(this.UpperValue) <= Limit))
            {
                return new ResultClass(string.Format("The range values must lie between {0} and {1}.", (-Limit).Format(), Limit.Format()));
            }
            if (!(this.LowerValue < this.UpperValue))
            {
                return new ResultClass("The lower range value must be below the upper range value.");
            }
            return true;
        }

        /// <summary>Takes the values of another range.</summary>
        public void CopyFrom(MeasuringRangeClass range)
        {
            this.Decimals = range.Decimals;
            this.LowerValue = range.LowerValue;
            this.UpperValue = range.UpperValue;
            this.Unit = range.Unit;
        }

        /// <summary>"lower ... upper unit", with the range's decimals.</summary>
        public override string ToString()
        {
            int decimals = Math.Min(Math.Max(this.Decimals, 0), MaxDecimals);
            string text = this.LowerValue.Format(decimals) + " ... " + this.UpperValue.Format(decimals);
            return this.Unit == "" ? text : text + " " + this.Unit;
        }

        public void Read(BufferReaderClass reader)
        {
            this.Decimals = reader.ReadInt32();
            this.LowerValue = reader.ReadDouble();
            this.UpperValue = reader.ReadDouble();
            this.Unit = reader.ReadString();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteInt32(this.Decimals);
            writer.WriteDouble(this.LowerValue);
            writer.WriteDouble(this.UpperValue);
            writer.WriteString(this.Unit);
        }
    }
}
