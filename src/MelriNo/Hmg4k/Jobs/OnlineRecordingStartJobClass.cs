using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.OnlineRecording;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>What the start and the restart of an online recording share: the start command and its Result.</summary>
    public abstract class OnlineRecordingStartJobClass : JobClass
    {
        /// <summary>Sub-index of the start command: a new recording.</summary>
        public const byte Start = 0;

        /// <summary>Sub-index of the start command: the next cycle of a repeated event recording.</summary>
        public const byte Restart = 1;

        protected readonly OnlineRecordingClass onlineRecording;

        protected OnlineRecordingStartJobClass(Hmg4kDeviceClass device, OnlineRecordingClass onlineRecording) : base(device)
        {
            this.onlineRecording = onlineRecording;
        }

        /// <summary>True when the device records; else the device's reason.</summary>
        public ResultClass Result { get; protected set; } = new ResultClass("The device did not answer the start.");

        /// <summary>
        /// Sends the start command (sub-index Start or Restart) with the recording's start time; the device answers
        /// with its refusal ("" when it records) and the channel information of the channels it records.
        /// </summary>
        protected ResultClass SendStart(byte command)
        {
            this.Transmit(ContentTypeEnum.StartOnlineRecording, command, writer => writer.WriteDateTime(this.onlineRecording.MetaData.Common.StartTime));
            string refusal = null;
            this.Receive(ContentTypeEnum.StartOnlineRecording, command, reader =>
            {
                refusal = reader.ReadString();
                this.device.MeasurementValues.ReadChannelInformation(reader);
            });
            return refusal.Length > 0 ? new ResultClass(refusal) : (ResultClass)true;
        }
    }
}
