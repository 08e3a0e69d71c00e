using System;
using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// Configuration of one digital port (I or J). PortMode: 0 digital state, 1 frequency, 2 pulse counter, 3 time,
    /// 4 PWM, 5 extended measuring (ExtendedMode 0 frequency, 1 pulse count, 2 time, 3 PWM, scaled and offset).
    /// </summary>
    public class DigitalPortConfigurationClass
    {
        /// <summary>Longest port name.</summary>
        public const int MaxNameLength = 31;

        /// <summary>Units of the frequency mode, by FrequencyUnit.</summary>
        public static readonly string[] FrequencyUnits = { "Hz", "U/min", "l/min", "USG/min" };

        /// <summary>Units of the time mode, by TimeUnit.</summary>
        public static readonly string[] TimeUnits = { "s", "min", "h" };

        /// <summary>Unit of the pulse counter mode, as the port page lists it.</summary>
        public static string PulsesUnit
        {
            get { return Forms.Texts.Pulses; }
        }

        private static string[] ModeNames
        {
            get
            {
                return new string[]
                {
                    Forms.Texts.PortModeDigitalState, Forms.Texts.PortModeFrequence, Forms.Texts.PortModePulsCounter,
                    Forms.Texts.PortModeTime, Forms.Texts.PortModePwm, Forms.Texts.PortModeExtendedMeasuring
                };
            }
        }

        private string name = "";

        public DigitalPortConfigurationClass(int portNumber)
        {
            this.PortNumber = portNumber;
        }

        /// <summary>0 for port I, 1 for port J.</summary>
        public int PortNumber { get; }

        /// <summary>The port's letter, 'I' or 'J'.</summary>
        public string Letter
        {
            get { return ((char)('I' + this.PortNumber)).ToString(); }
        }

        public bool Active { get; set; }

        /// <summary>0 to 5, see the class summary.</summary>
        public int PortMode { get; set; } = 1;

        /// <summary>The port's name, at most 31 characters.</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value ?? ""; }
        }

        public MeasuringRangeClass MeasuringRange { get; } = new MeasuringRangeClass(0, 1000, "Hz", 0);

        /// <summary>Mode 5: 0 frequency, 1 pulse count, 2 time, 3 PWM.</summary>
        public int ExtendedMode { get; set; }

        /// <summary>Mode 3: 0 cyclical time, 1 cyclical on, 2 cyclical off, 3 summary on, 4 summary off.</summary>
        public int TimeMode { get; set; }

        /// <summary>Mode 5 with extended mode 2: as TimeMode.</summary>
        public int ExtendedTimeMode { get; set; }

        /// <summary>Mode 5 with extended mode 0 or 3: timeout in seconds, 1 to 100.</summary>
        public int ExtendedTimeout { get; set; } = 1;

        /// <summary>Mode 5: offset added to the scaled value.</summary>
        public double Offset { get; set; }

        /// <summary>Mode 5: factor the measured value is scaled with.</summary>
        public double ScaleFactor { get; set; } = 1;

        /// <summary>Mode 1 with l/min or USG/min: pulses per litre or per US gallon.</summary>
        public double KFactor { get; set; } = 1;

        /// <summary>Index into FrequencyUnits; -1 if the unit is none of them.</summary>
        public int FrequencyUnit { get; set; }

        /// <summary>Index into TimeUnits; -1 if the unit is none of them.</summary>
        public int TimeUnit { get; set; }

        /// <summary>True in frequency mode with a volume flow unit, which needs a K-factor.</summary>
        public bool UsesKFactor
        {
            get { return this.PortMode == 1 && (this.MeasuringRange.Unit == "l/min" || this.MeasuringRange.Unit == "USG/min"); }
        }

        /// <summary>Sets the range's unit to the one a mode gives; extended measuring keeps its free unit.</summary>
        public void UpdateUnit(int mode)
        {
            switch (mode)
            {
                case 0:
                    this.MeasuringRange.Unit = "";
                    break;
                case 1:
                    this.MeasuringRange.Unit = FrequencyUnits[this.FrequencyUnit >= 0 && this.FrequencyUnit < FrequencyUnits.Length ? this.FrequencyUnit : 0];
                    break;
                case 2:
                    this.MeasuringRange.Unit = PulsesUnit;
                    break;
                case 3:
                    this.MeasuringRange.Unit = TimeUnits[this.TimeUnit >= 0 && this.TimeUnit < TimeUnits.Length ? this.TimeUnit : 0];
                    break;
                case 4:
                    this.MeasuringRange.Unit = "%";
                    break;
            }
        }

        /// <summary>Refuses a too long name, an unknown mode and the range, K-factor, time or extended settings the mode uses when they are out of bounds.</summary>
        public ResultClass Check()
        {
            if (this.Name.Length > MaxNameLength)
            {
                return new ResultClass(string.Format("The name has at most {0} characters.", MaxNameLength));
            }
            if (this.PortMode < 0 || this.PortMode >= ModeNames.Length)
            {
                return new ResultClass("Choose a port mode.");
            }
            if (this.PortMode == 0)
            {
                return true;
            }
            ResultClass result = this.MeasuringRange.Check();
            if (!result)
            {
                return result;
            }
            if (this.UsesKFactor && !(this.KFactor >= 1e-6 && this.KFactor <= MeasuringRangeClass.Limit))
            {
                return new ResultClass("The K-factor must lie between 0.000001 and 9999999999.");
            }
            if (this.PortMode == 3 && (this.TimeMode < 0 || this.TimeMode > 4))
            {
                return new ResultClass("Choose a time mode.");
            }
            if (this.PortMode == 5)
            {
                if (this.ExtendedMode < 0 || this.ExtendedMode > 3)
                {
                    return new ResultClass("Choose an extended mode.");
                }
                if (!(Math.Abs(this.ScaleFactor) <= MeasuringRangeClass.Limit && Math.Abs(this.Offset) <= MeasuringRangeClass.Limit))
                {
                    return new ResultClass("Scale factor and offset must lie between -9999999999 and 9999999999.");
                }
                if ((this.ExtendedMode == 0 || this.ExtendedMode == 3) && (this.ExtendedTimeout < 1 || this.ExtendedTimeout > 100))
                {
                    return new ResultClass("The timeout must lie between 1 and 100 s.");
                }
                if (this.ExtendedMode == 2 && (this.ExtendedTimeMode < 0 || this.ExtendedTimeMode > 4))
                {
                    return new ResultClass("Choose a time mode.");
                }
            }
            return true;
        }

        /// <summary>The channel the port measures while active.</summary>
        public IList<HmgChannelClass> GetChannels()
        {
            MeasuringRangeClass range = this.PortMode == 0 ? new MeasuringRangeClass(0, 1, "", 0) : this.MeasuringRange;
            return new List<HmgChannelClass> { new HmgChannelClass(HmgChannelClass.DigitalGroup, this.PortNumber, this.Letter, this.Name, range) };
        }

        /// <summary>Summary for the port's button: name, mode and range.</summary>
        public override string ToString()
        {
            string text = this.PortMode >= 0 && this.PortMode < ModeNames.Length ? ModeNames[this.PortMode] : "";
            if (this.PortMode > 0)
            {
                text += ": " + this.MeasuringRange;
            }
            return this.Name == "" ? text : this.Name + " - " + text;
        }

        /// <summary>Reads the basic data: the active flag.</summary>
        public void ReadBasic(BufferReaderClass reader)
        {
            this.Active = reader.ReadBoolean();
        }

        public void WriteBasic(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
        }

        /// <summary>Reads the whole port configuration.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.ReadBasic(reader);
            this.PortMode = reader.ReadInt32();
            this.Name = reader.ReadString();
            this.MeasuringRange.Read(reader);
            this.ExtendedMode = reader.ReadInt32();
            this.TimeMode = reader.ReadInt32();
            this.ExtendedTimeMode = reader.ReadInt32();
            this.ExtendedTimeout = reader.ReadInt32();
            this.Offset = reader.ReadDouble();
            this.ScaleFactor = reader.ReadDouble();
            this.KFactor = reader.ReadDouble();
            this.FrequencyUnit = reader.ReadInt32();
            this.TimeUnit = reader.ReadInt32();
        }

        public void Write(BufferWriterClass writer)
        {
            this.WriteBasic(writer);
            writer.WriteInt32(this.PortMode);
            writer.WriteString(this.Name);
            this.MeasuringRange.Write(writer);
            writer.WriteInt32(this.ExtendedMode);
            writer.WriteInt32(this.TimeMode);
            writer.WriteInt32(this.ExtendedTimeMode);
            writer.WriteInt32(this.ExtendedTimeout);
            writer.WriteDouble(this.Offset);
            writer.WriteDouble(this.ScaleFactor);
            writer.WriteDouble(this.KFactor);
            writer.WriteInt32(this.FrequencyUnit);
            writer.WriteInt32(this.TimeUnit);
        }
    }
}
