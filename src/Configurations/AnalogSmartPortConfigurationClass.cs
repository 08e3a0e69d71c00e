using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// Configuration of one analog port (A to H): automatic sensor recognition or a manually chosen analog signal
    /// with its measuring range, the port's name and, for a smart sensor, which of its channels are measured.
    /// </summary>
    public class AnalogSmartPortConfigurationClass
    {
        /// <summary>Longest port name.</summary>
        public const int MaxNameLength = 31;

        /// <summary>Temperature units of a Pt100 or Pt1000 signal, by PtUnit.</summary>
        public static string[] PtUnits
        {
            get { return new string[] { Forms.Texts.PtUnit0, Forms.Texts.PtUnit1, Forms.Texts.PtUnit2 }; }
        }

        public AnalogSmartPortConfigurationClass(int portNumber)
        {
            this.PortNumber = portNumber;
        }

        /// <summary>0 for port A to 7 for port H.</summary>
        public int PortNumber { get; }

        /// <summary>The port's letter, 'A' to 'H'.</summary>
        public string Letter
        {
            get { return ((char)('A' + this.PortNumber)).ToString(); }
        }

        public bool Active { get; set; }

        /// <summary>0 = automatic sensor recognition, 1 = manual configuration.</summary>
        public int PortMode { get; set; } = 1;

        private string name = "";

        /// <summary>The port's name, at most 31 characters.</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value ?? ""; }
        }

        /// <summary>The signal chosen in manual mode.</summary>
        public AnalogSignalClass AnalogSignal { get; set; } =
            new AnalogSignalClass(AnalogSignalClass.StStandard, AnalogSignalClass.UqCurrent, 4000, 20000);

        /// <summary>Temperature unit of a Pt signal: index into PtUnits.</summary>
        public int PtUnit { get; set; }

        /// <summary>The measuring range in manual mode.</summary>
        public MeasuringRangeClass MeasuringRange { get; } = new MeasuringRangeClass(0, 100, "bar", 2);

        /// <summary>What the sensor recognition reports for this port.</summary>
        public HsiSensorInformationClass HsiSensorInformation { get; } = new HsiSensorInformationClass();

        /// <summary>Bit c set: channel c of a smart sensor is measured.</summary>
        public uint SmartChannelsActive { get; set; } = 1;

        /// <summary>True if PtUnit is an index into PtUnits.</summary>
        private bool HasPtUnit
        {
            get { return this.PtUnit >= 0 && this.PtUnit < PtUnits.Length; }
        }

        /// <summary>True if the port measures a recognised sensor's own channels.</summary>
        private bool UsesSensor
        {
            get { return this.PortMode == 0 && this.HsiSensorInformation.PortState != HsiPortStateEnum.None && this.HsiSensorInformation.ChannelCount > 0; }
        }

        /// <summary>Refuses a too long name, an unknown mode and, in manual mode, a bad signal, Pt unit or range.</summary>
        public ResultClass Check()
        {
            if (this.Name.Length > MaxNameLength)
            {
                return new ResultClass(string.Format("The name has at most {0} characters.", MaxNameLength));
            }
            if (this.PortMode != 0 && this.PortMode != 1)
            {
                return new ResultClass("Choose automatic sensor recognition or manual configuration.");
            }
            if (this.PortMode == 0)
            {
                return true;
            }
            if (this.AnalogSignal == null)
            {
                return new ResultClass("Choose an analog signal.");
            }
            if (this.AnalogSignal.IsPt)
            {
                return this.HasPtUnit ? (ResultClass)true : new ResultClass("Choose a temperature unit.");
            }
            ResultClass result = this.AnalogSignal.Check();
            return result ? this.MeasuringRange.Check() : result;
        }

        /// <summary>The channels the port measures while active: one, or one per chosen smart-sensor channel.</summary>
        public IList<HmgChannelClass> GetChannels()
        {
            List<HmgChannelClass> channels = new List<HmgChannelClass>();
            HsiSensorInformationClass sensor = this.HsiSensorInformation;
            if (this.UsesSensor && sensor.PortState == HsiPortStateEnum.SmartSignal)
            {
                for (int c = 0; c < sensor.ChannelCount && c < 32; c++)
                {
                    if (BitCoding.Get(this.SmartChannelsActive, c))
                    {
                        string channelName = this.Name == "" ? sensor.GetChannelName(c) : this.Name + " " + sensor.GetChannelName(c);
                        channels.Add(new HmgChannelClass(HmgChannelClass.AnalogGroup, this.PortNumber * 16 + c, this.Letter + (c + 1).Format(), channelName, sensor.GetChannelRange(c)));
                    }
                }
                return channels;
            }
            MeasuringRangeClass range = this.MeasuringRange;
            if (this.UsesSensor)
            {
                range = sensor.GetChannelRange(0);
            }
            else if (this.PortMode == 1 && this.AnalogSignal != null && this.AnalogSignal.IsPt)
            {
                range = new MeasuringRangeClass(-200, 850, PtUnits[this.HasPtUnit ? this.PtUnit : 0], 1);
            }
            channels.Add(new HmgChannelClass(HmgChannelClass.AnalogGroup, this.PortNumber * 16, this.Letter, this.Name, range));
            return channels;
        }

        /// <summary>Summary for the port's button: name, then the sensor or the signal and range.</summary>
        public override string ToString()
        {
            string text;
            if (this.PortMode == 0)
            {
                text = this.HsiSensorInformation.PortState == HsiPortStateEnum.None
                    ? Forms.Texts.AutomaticSensorRecognition
                    : Forms.Texts.SensorRecognition + ": " + this.HsiSensorInformation.GetCompleteDeviceId();
            }
            else if (this.AnalogSignal == null)
            {
                text = this.MeasuringRange.ToString();
            }
            else if (this.AnalogSignal.IsPt)
            {
                text = this.AnalogSignal + (this.HasPtUnit ? " [" + PtUnits[this.PtUnit] + "]" : "");
            }
            else
            {
                text = this.AnalogSignal + ": " + this.MeasuringRange;
            }
            return this.Name == "" ? text : this.Name + " - " + text;
        }

        /// <summary>Reads the basic data: the active flag and the chosen smart-sensor channels.</summary>
        public void ReadBasic(BufferReaderClass reader)
        {
            this.Active = reader.ReadBoolean();
            this.SmartChannelsActive = reader.ReadUInt32();
        }

        public void WriteBasic(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
            writer.WriteUInt32(this.SmartChannelsActive);
        }

        /// <summary>Reads the whole port configuration.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.ReadBasic(reader);
            this.PortMode = reader.ReadInt32();
            this.Name = reader.ReadString();
            this.PtUnit = reader.ReadInt32();
            this.AnalogSignal = reader.ReadBoolean() ? AnalogSignalClass.Read(reader) : null;
            this.MeasuringRange.Read(reader);
        }

        public void Write(BufferWriterClass writer)
        {
            this.WriteBasic(writer);
            writer.WriteInt32(this.PortMode);
            writer.WriteString(this.Name);
            writer.WriteInt32(this.PtUnit);
            writer.WriteBoolean(this.AnalogSignal != null);
            if (this.AnalogSignal != null)
            {
                this.AnalogSignal.Write(writer);
            }
            this.MeasuringRange.Write(writer);
        }
    }
}
