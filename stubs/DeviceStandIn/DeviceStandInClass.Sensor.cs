// Stand-in for the measuring device (not the real device): its sensor configuration, kept in device memory, with
// sensors "connected" to some analog ports.
using System;
using System.IO;

using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.StandIn
{
    public partial class DeviceStandInClass
    {
        /// <summary>Connects the sensors, activates some ports and answers the sensor configuration's reads and writes.</summary>
        partial void RegisterSensor()
        {
            SensorConfigurationClass sensor = this.Memory.SensorConfiguration;
            ConnectSensors(sensor);
            this.reads[ContentTypeEnum.AnalogSmartPorts] = (sub, w) => sensor.WriteAnalogSmartPorts(w);
            this.writes[ContentTypeEnum.AnalogSmartPorts] = (sub, r) => sensor.ReadAnalogSmartPorts(r);
            this.reads[ContentTypeEnum.ExtendedAnalogSmartPorts] = (sub, w) => sensor.WriteExtendedAnalogSmartPorts(w);
            this.writes[ContentTypeEnum.ExtendedAnalogSmartPorts] = (sub, r) => this.TakeChecked(r, s => s.ReadExtendedAnalogSmartPorts);
            this.reads[ContentTypeEnum.AnalogPortsSmartSensorInfos] = (sub, w) => sensor.WriteSmartSensorInfos(w);
            this.reads[ContentTypeEnum.DigitalPorts] = (sub, w) => sensor.WriteDigitalPorts(w);
            this.writes[ContentTypeEnum.DigitalPorts] = (sub, r) => sensor.ReadDigitalPorts(r);
            this.reads[ContentTypeEnum.ExtendedDigitalPorts] = (sub, w) => sensor.WriteExtendedDigitalPorts(w);
            this.writes[ContentTypeEnum.ExtendedDigitalPorts] = (sub, r) => this.TakeChecked(r, s => s.ReadExtendedDigitalPorts);
            this.reads[ContentTypeEnum.AnalogSignalList] = (sub, w) => sensor.AnalogSignalList.Write(w);
            this.writes[ContentTypeEnum.AnalogSignalList] = (sub, r) => this.TakeChecked(r, s => s.AnalogSignalList.Read);
            this.reads[ContentTypeEnum.UnitList] = (sub, w) => sensor.UnitList.Write(w);
            this.writes[ContentTypeEnum.UnitList] = (sub, r) => this.TakeChecked(r, s => s.UnitList.Read);
            this.reads[ContentTypeEnum.AutoUnits] = (sub, w) => sensor.AutoUnits.Write(w);
            this.writes[ContentTypeEnum.AutoUnits] = (sub, r) => this.TakeChecked(r, s => s.AutoUnits.Read);
            this.reads[ContentTypeEnum.CompleteRawSensorConfiguration] = (sub, w) => sensor.WriteComplete(w);
            this.writes[ContentTypeEnum.CompleteRawSensorConfiguration] = (sub, r) => this.TakeChecked(r, s => s.ReadComplete);
        }

        /// <summary>
        /// An analog sensor with identification on port A, a three-channel smart sensor on port B and a plain
        /// 4..20 mA signal on port C; these three ports are active.
        /// </summary>
        private static void ConnectSensors(SensorConfigurationClass sensor)
        {
            HsiSensorInformationClass a = ConnectSensor(sensor.AnalogSmartPorts[0], HsiPortStateEnum.AnalogSignal, "Pressure sensor P400", 100001, 1234, new DateTime(2023, 5, 17));
            a.AddChannel("Pressure", new MeasuringRangeClass(0, 400, "bar", 1));
            HsiSensorInformationClass b = ConnectSensor(sensor.AnalogSmartPorts[1], HsiPortStateEnum.SmartSignal, "Smart sensor S3", 100002, 5678, new DateTime(2024, 2, 1));
            b.AddChannel("Pressure", new MeasuringRangeClass(0, 600, "bar", 1));
            b.AddChannel("Temperature", new MeasuringRangeClass(-25, 100, "°C", 1));
            b.AddChannel("Flow", new MeasuringRangeClass(0, 60, "l/min", 2));
            sensor.AnalogSmartPorts[1].SmartChannelsActive = 3;
            sensor.AnalogSmartPorts[2].Name = "Tank";
            for (int i = 0; i < 3; i++)
            {
                sensor.AnalogSmartPorts[i].Active = true;
            }
        }

        /// <summary>Sets a port to automatic recognition with a sensor of this identity; its channels are added after.</summary>
        private static HsiSensorInformationClass ConnectSensor(AnalogSmartPortConfigurationClass port, int state, string deviceId, uint material, uint serial, DateTime calibrated)
        {
            port.PortMode = 0;
            HsiSensorInformationClass sensor = port.HsiSensorInformation;
            sensor.PortState = state;
            sensor.DeviceId = deviceId;
            sensor.MaterialNumber = material;
            sensor.SerialNumber = serial;
            sensor.LastCalibrationDate = calibrated;
            return sensor;
        }

        /// <summary>Takes a write only if its whole content reads into a scratch configuration, so a bad write leaves memory as it was.</summary>
        private void TakeChecked(BufferReaderClass reader, Func<SensorConfigurationClass, Action<BufferReaderClass>> part)
        {
            byte[] content = reader.ReadData((int)reader.Remaining);
            MemoryStream check = new MemoryStream(content);
            part(new SensorConfigurationClass())(new BufferReaderClass(check));
            if (check.Position != content.Length)
            {
                throw new InvalidDataException("the content is longer than expected");
            }
            part(this.Memory.SensorConfiguration)(new BufferReaderClass(new MemoryStream(content)));
        }
    }
}
