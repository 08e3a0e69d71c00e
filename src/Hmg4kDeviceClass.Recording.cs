/*
 * Gives the device one lazily created recording configuration that every caller shares, even when
 * several threads ask for it first at once.
 */
using System.Threading;
using MelriNo.Hmg4k.Device.Configurations;

namespace MelriNo.Hmg4k.Device
{
    public partial class Hmg4kDeviceClass
    {
        private RecordingConfigurationClass recordingConfiguration;

        /// <summary>The recording configuration (one stable instance, created on first use with valid defaults).</summary>
        public RecordingConfigurationClass RecordingConfiguration
        {
            get
            {
                if (this.recordingConfiguration == null)
                {
                    // Racing threads may each build one, but only the first instance stored is
                    // kept and returned; the others are dropped.
                    Interlocked.CompareExchange(ref this.recordingConfiguration, new RecordingConfigurationClass(this), null);
                }
                return this.recordingConfiguration;
            }
        }
    }
}
