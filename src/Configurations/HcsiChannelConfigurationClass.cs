using System;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>What an HCSI sensor on the CAN port reports about itself for one channel.</summary>
    public class HcsiSensorInformationClass
    {
        /// <summary>False while no sensor answers on this channel.</summary>
        public bool Exists { get; set; }

        /// <summary>The sensor's channel this HCSI channel reads, 0-based.</summary>
        public int ChannelNumber { get; set; }

        /// <summary>Sensor type number.</summary>
        public uint DeviceId { get; set; }

        public uint MaterialNumber { get; set; }

        /// <summary>Letters printed before the serial number.</summary>
        public string SerialAddition { get; set; } = "";

        /// <summary>Sensor identity; its low 20 bits are the serial number.</summary>
        public uint Id { get; set; }

        public DateTime LastCalibrationDate { get; set; } = new DateTime(2000, 1, 1);

        public MeasuringRangeClass MeasuringRange { get; } = new MeasuringRangeClass();

        public void Read(BufferReaderClass reader)
        {
            this.Exists = reader.ReadBoolean();
            this.ChannelNumber = reader.ReadByte();
            this.DeviceId = reader.ReadUInt32();
            this.MaterialNumber = reader.ReadUInt32();
            this.SerialAddition = reader.ReadString();
            this.Id = reader.ReadUInt32();
            this.LastCalibrationDate = reader.ReadDateTime();
            this.MeasuringRange.Read(reader);
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Exists);
            writer.WriteByte((byte)this.ChannelNumber);
            writer.WriteUInt32(this.DeviceId);
            writer.WriteUInt32(this.MaterialNumber);
            writer.WriteString(this.SerialAddition);
            writer.WriteUInt32(this.Id);
            writer.WriteDateTime(this.LastCalibrationDate);
            this.MeasuringRange.Write(writer);
        }
    }

    /// <summary>One HCSI channel of the CAN port in HCSI mode: a value of an HCSI sensor, named by the user.</summary>
    public class HcsiChannelConfigurationClass
    {
        public bool Active { get; set; }

        /// <summary>0..31 characters.</summary>
        public string Name { get; set; } = "";

        /// <summary>The sensor found on this channel; the device reports it on request.</summary>
        public HcsiSensorInformationClass HcsiSensorInformation { get; } = new HcsiSensorInformationClass();

        /// <summary>"Name | sensor | measuring range", or "no sensor", the button text of the channel.</summary>
        public override string ToString()
        {
            HcsiSensorInformationClass sensor = this.HcsiSensorInformation;
            string text = sensor.Exists ? sensor.DeviceId.Format() + " | " + sensor.MeasuringRange : "no sensor";
            return this.Name == "" ? text : this.Name + " | " + text;
        }

        /// <summary>Reads the user's settings: Active and Name.</summary>
        public void Read(BufferReaderClass reader)
        {
            this.Active = reader.ReadBoolean();
            this.Name = reader.ReadString();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
            writer.WriteString(this.Name);
        }
    }
}
