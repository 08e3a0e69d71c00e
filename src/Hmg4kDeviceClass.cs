using MelriNo.Io;
using MelriNo.Hmg4k.Connection;

namespace MelriNo.Hmg4k.Device
{
    /// <summary>Identity of the connected device.</summary>
    public class DeviceIdClass
    {
        /// <summary>Serial number.</summary>
        public uint Value { get; set; }

        /// <summary>Device family, shown in dialog captions.</summary>
        public string Family { get; set; } = "";

        /// <summary>Firmware version.</summary>
        public int Version { get; set; }

        /// <summary>Firmware release.</summary>
        public int Release { get; set; }
    }

    /// <summary>
    /// The model of one connected device, shared by all its dialogs. Each part that a job moves has one Read and
    /// one Write method; the other parts of this class stand in the files beside it.
    /// </summary>
    public partial class Hmg4kDeviceClass
    {
        public Hmg4kDeviceClass(ConnectionClass connection)
        {
            this.Connection = connection;
        }

        /// <summary>The link the jobs of this device use.</summary>
        public ConnectionClass Connection { get; }

        public DeviceIdClass DeviceId { get; } = new DeviceIdClass();

        /// <summary>Communication version: 2 is supported.</summary>
        public int ComVersion { get; set; }

        /// <summary>Firmware platform; selects the folder on the update server.</summary>
        public int PlatformId { get; set; }

        public void ReadIdentification(BufferReaderClass reader)
        {
            this.DeviceId.Value = reader.ReadUInt32();
            this.DeviceId.Family = reader.ReadString();
            this.DeviceId.Version = reader.ReadInt32();
            this.DeviceId.Release = reader.ReadInt32();
            this.ComVersion = reader.ReadInt32();
            this.PlatformId = reader.ReadInt32();
        }

        public void WriteIdentification(BufferWriterClass writer)
        {
            writer.WriteUInt32(this.DeviceId.Value);
            writer.WriteString(this.DeviceId.Family);
            writer.WriteInt32(this.DeviceId.Version);
            writer.WriteInt32(this.DeviceId.Release);
            writer.WriteInt32(this.ComVersion);
            writer.WriteInt32(this.PlatformId);
        }
    }
}
