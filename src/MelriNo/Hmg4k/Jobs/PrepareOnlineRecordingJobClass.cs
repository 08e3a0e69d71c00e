using System;

using MelriNo.Hmg4k.Device;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Makes the device ready for an online recording: it ends a recording still running, empties its record
    /// memory and sets its clock to the PC's, on which the date/time events are judged.
    /// </summary>
    public class PrepareOnlineRecordingJobClass : JobClass
    {
        public PrepareOnlineRecordingJobClass(Hmg4kDeviceClass device) : base(device)
        {
        }

        protected override void Execute()
        {
            this.Transmit(ContentTypeEnum.PrepareOnlineRecording, writer => writer.WriteDateTime(DateTime.Now));
        }
    }
}
