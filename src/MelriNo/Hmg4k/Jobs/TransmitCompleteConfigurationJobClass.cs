using System;

using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Writes the whole sensor configuration loaded from a file; the model then takes it over.</summary>
    public class TransmitCompleteConfigurationJobClass : JobClass
    {
        public TransmitCompleteConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            if (!this.device.HasRawCompleteConfiguration)
            {
                throw new InvalidOperationException("No configuration has been loaded.");
            }
            this.Transmit(ContentTypeEnum.CompleteRawSensorConfiguration, this.device.WriteRawCompleteConfiguration);
            this.device.ApplyRawCompleteConfiguration();
        }
    }
}
