using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.OnlineRecording;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Starts the next cycle of a repeated event recording after the PC saved the last one (the recording was
    /// emptied and given its new start already).
    /// </summary>
    public class RestartOnlineRecordingJobClass : OnlineRecordingStartJobClass
    {
        public RestartOnlineRecordingJobClass(Hmg4kDeviceClass device, OnlineRecordingClass onlineRecording) : base(device, onlineRecording)
        {
        }

        protected override void Execute()
        {
            this.Result = this.SendStart(Restart);
        }
    }
}
