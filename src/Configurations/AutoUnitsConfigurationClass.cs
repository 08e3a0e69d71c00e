using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// The units the device converts recognised sensors to. RangeIndex[0] pressure (from sensor, bar, psi, MPa),
    /// [1] temperature (from sensor, °C, °F, Kelvin), [2] flow (from sensor, l/min, USG/min); 0 keeps the
    /// sensor's own unit.
    /// </summary>
    public class AutoUnitsConfigurationClass
    {
        public int[] RangeIndex { get; } = new int[3];

        public void Read(BufferReaderClass reader)
        {
            for (int i = 0; i < this.RangeIndex.Length; i++)
            {
                this.RangeIndex[i] = reader.ReadInt32();
            }
        }

        public void Write(BufferWriterClass writer)
        {
            foreach (int index in this.RangeIndex)
            {
                writer.WriteInt32(index);
            }
        }
    }
}
