// Stand-in for the measuring device (not the real device): its CAN port, CAN and HCSI channels and virtual channels.
using System;

using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.StandIn
{
    public partial class DeviceStandInClass
    {
        partial void RegisterCan()
        {
            SensorConfigurationClass configuration = this.Memory.SensorConfiguration;
            this.reads[ContentTypeEnum.ExtendedCanConfiguration] = (sub, w) => configuration.WriteExtendedCanConfiguration(w);
            this.writes[ContentTypeEnum.ExtendedCanConfiguration] = (sub, r) =>
            {
                configuration.ReadExtendedCanConfiguration(r);
                this.UpdateHcsiSensors();
            };
            this.reads[ContentTypeEnum.CanConfiguration] = (sub, w) => configuration.WriteCanConfiguration(w);
            this.writes[ContentTypeEnum.CanConfiguration] = (sub, r) =>
            {
                configuration.ReadCanConfiguration(r);
                this.UpdateHcsiSensors();
            };
            this.reads[ContentTypeEnum.HcsiSensorInformations] = (sub, w) =>
            {
                this.UpdateHcsiSensors();
                configuration.WriteHcsiSensorInformations(w);
            };
            this.reads[ContentTypeEnum.VirtualChannels] = (sub, w) => configuration.WriteVirtualChannels(w);
            this.writes[ContentTypeEnum.VirtualChannels] = (sub, r) => configuration.ReadVirtualChannels(r);
        }

        /// <summary>
        /// In HCSI mode one two-channel sensor (pressure and temperature) answers on HCSI channels 1 and 2 and a flow
        /// sensor on channel 3; otherwise no sensor answers.
        /// </summary>
        private void UpdateHcsiSensors()
        {
            HcsiChannelConfigurationClass[] channels = this.Memory.SensorConfiguration.HcsiChannels;
            bool hcsi = this.Memory.SensorConfiguration.CanPort.PortMode == (int)CanPortMode.Hcsi;
            Array.ForEach(channels, c => c.HcsiSensorInformation.Exists = false);
            if (hcsi)
            {
                SetHcsiSensor(channels[0].HcsiSensorInformation, 0, 3403, 921501, 0x1A2B3, new MeasuringRangeClass(0, 600, "bar", 1));
                SetHcsiSensor(channels[1].HcsiSensorInformation, 1, 3403, 921501, 0x1A2B3, new MeasuringRangeClass(-25, 100, "°C", 1));
                SetHcsiSensor(channels[2].HcsiSensorInformation, 0, 3121, 923410, 0x0C0DE, new MeasuringRangeClass(1.2, 20, "l/min", 2));
            }
        }

        private static void SetHcsiSensor(HcsiSensorInformationClass sensor, int channel, uint deviceId, uint material, uint id, MeasuringRangeClass range)
        {
            sensor.Exists = true;
            sensor.ChannelNumber = channel;
            sensor.DeviceId = deviceId;
            sensor.MaterialNumber = material;
            sensor.SerialAddition = "S";
            sensor.Id = id;
            sensor.LastCalibrationDate = new DateTime(2023, 5, 17);
            sensor.MeasuringRange.CopyFrom(range);
        }
    }
}
