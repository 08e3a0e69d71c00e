using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.OnlineRecording;

namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>
    /// Starts the device's online recording and sets the recording up with the channels the device records
    /// (device.MeasurementValues takes their channel information) and the recording configuration.
    /// </summary>
    public class StartOnlineRecordingJobClass : OnlineRecordingStartJobClass
    {
        public StartOnlineRecordingJobClass(Hmg4kDeviceClass device, OnlineRecordingClass onlineRecording) : base(device, onlineRecording)
        {
        }

        protected override void Execute()
        {
            lock (this.onlineRecording.MyRecordingLocker)
            {
                this.onlineRecording.StartOnlineRecording();
            }
            this.Result = this.SendStart(Start);
            if (this.Result)
            {
                lock (this.onlineRecording.MyRecordingLocker)
                {
                    this.onlineRecording.Setup(this.device.MeasurementValues.Channels, this.device.RecordingConfiguration);
                }
            }
        }
    }
}
