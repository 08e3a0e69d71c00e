/*
 * Serializes the recording configuration into memory first, so the same bytes are both transmitted
 * and compared with the device's echo. The job ends normally only when the read-back bytes match
 * exactly.
 */
using System.IO;
using System.Linq;
using MelriNo.Io;
using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Writes the device part of device.RecordingConfiguration to the device, reads it back and compares: a
    /// difference fails the job.
    /// </summary>
    public class TransmitRecordingConfigurationJobClass : JobClass
    {
        public TransmitRecordingConfigurationJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            MemoryStream sent = new MemoryStream();
            this.device.RecordingConfiguration.Write(new BufferWriterClass(sent));
            byte[] content = sent.ToArray();
            this.Transmit(ContentTypeEnum.RecordingConfiguration, writer => writer.WriteData(content, 0, content.Length));
            byte[] readBack = null;
            // The read-back takes every byte left in the answer, so a single extra or missing byte
            // makes the comparison fail.
            this.Receive(ContentTypeEnum.RecordingConfiguration, reader => readBack = reader.ReadData((int)reader.Remaining));
            if (!content.SequenceEqual(readBack))
            {
                throw new InvalidDataException("The device did not take the recording configuration.");
            }
        }
    }
}
