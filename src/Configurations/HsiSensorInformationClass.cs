using System;
using System.Collections.Generic;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// What the sensor recognition of an analog port reports: the sensor's identity, state, calibration and, per
    /// sensor channel, its name and measuring range.
    /// </summary>
    public class HsiSensorInformationClass
    {
        private readonly List<string> channelNames = new List<string>();

        private readonly List<MeasuringRangeClass> channelRanges = new List<MeasuringRangeClass>();

        /// <summary>HsiPortStateEnum: none, analog signal or smart signal.</summary>
        public int PortState { get; set; } = HsiPortStateEnum.None;

        /// <summary>Type designation of the sensor.</summary>
        public string DeviceId { get; set; } = "";

        public uint MaterialNumber { get; set; }

        public uint SerialNumber { get; set; }

        /// <summary>Sensor state: 0 is fine, any other number is the sensor's error code.</summary>
        public int State { get; set; }

        public DateTime LastCalibrationDate { get; set; } = new DateTime(2000, 1, 1);

        /// <summary>Number of sensor channels.</summary>
        public int ChannelCount
        {
            get { return this.channelNames.Count; }
        }

        /// <summary>Adds a sensor channel.</summary>
        public void AddChannel(string name, MeasuringRangeClass range)
        {
            this.channelNames.Add(name ?? "");
            this.channelRanges.Add(range);
        }

        /// <summary>The sensor's type designation, or "" without a sensor.</summary>
        public string GetCompleteDeviceId()
        {
            return this.PortState == HsiPortStateEnum.None ? "" : this.DeviceId;
        }

        public string GetMaterialNumber()
        {
            return this.MaterialNumber.Format();
        }

        public string GetSerialNumber()
        {
            return this.SerialNumber.Format();
        }

        /// <summary>"OK", or the error code.</summary>
        public string GetState()
        {
            return this.State == 0 ? "OK" : "Error " + this.State.Format();
        }

        public string GetLastCalibrationDate()
        {
            return this.LastCalibrationDate.FormatDate();
        }

        public string GetChannelName(int channel)
        {
            return this.channelNames[channel];
        }

        public MeasuringRangeClass GetChannelRange(int channel)
        {
            return this.channelRanges[channel];
        }

        /// <summary>The measuring range of a sensor channel as text, "" if the sensor has no such channel.</summary>
        public string GetMeasuringRangeString(int channel)
        {
            return channel < this.ChannelCount ? this.channelRanges[channel].ToString() : "";
        }

        public void Read(BufferReaderClass reader)
        {
            this.channelNames.Clear();
            this.channelRanges.Clear();
            this.PortState = reader.ReadByte();
            this.DeviceId = reader.ReadString();
            this.MaterialNumber = reader.ReadUInt32();
            this.SerialNumber = reader.ReadUInt32();
            this.State = reader.ReadInt32();
            this.LastCalibrationDate = reader.ReadDateTime();
            int count = reader.ReadByte();
            for (int i = 0; i < count; i++)
            {
                string name = reader.ReadString();
                MeasuringRangeClass range = new MeasuringRangeClass();
                range.Read(reader);
                this.AddChannel(name, range);
            }
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteByte((byte)this.PortState);
            writer.WriteString(this.DeviceId);
            writer.WriteUInt32(this.MaterialNumber);
            writer.WriteUInt32(this.SerialNumber);
            writer.WriteInt32(this.State);
            writer.WriteDateTime(this.LastCalibrationDate);
            writer.WriteByte((byte)this.ChannelCount);
            for (int i = 0; i < this.ChannelCount; i++)
            {
                writer.WriteString(this.channelNames[i]);
                this.channelRanges[i].Write(writer);
            }
        }
    }
}
