using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>What the CAN port does; the values are the mode combo's indexes.</summary>
    public enum CanPortMode
    {
        Off = 0,
        Hcsi = 1,
        Listen = 2
    }

    /// <summary>
    /// The CAN port: its mode (off, HCSI sensors or listening to CAN messages) and, for listening, the bus settings.
    /// </summary>
    public class CanPortConfigurationClass
    {
        /// <summary>CanPortMode as int: 0 off, 1 HCSI, 2 CAN listen.</summary>
        public int PortMode { get; set; } = (int)CanPortMode.Off;

        /// <summary>0..8 = 1M, 800k, 500k, 250k, 125k, 100k, 50k, 20k, 10k bit/s.</summary>
        public int Baudrate { get; set; } = 3;

        /// <summary>0 = internal end resistor off, 1 = on.</summary>
        public int EndResistorMode { get; set; }

        /// <summary>0 = passive (listen only), 1 = active acknowledge.</summary>
        public int AcknowledgeMode { get; set; }

        public void Read(BufferReaderClass reader)
        {
            this.PortMode = reader.ReadSByte();
            this.Baudrate = reader.ReadSByte();
            this.EndResistorMode = reader.ReadSByte();
            this.AcknowledgeMode = reader.ReadSByte();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteSByte((sbyte)this.PortMode);
            writer.WriteSByte((sbyte)this.Baudrate);
            writer.WriteSByte((sbyte)this.EndResistorMode);
            writer.WriteSByte((sbyte)this.AcknowledgeMode);
        }
    }
}
