namespace MelriNo.Hmg4k.Measurement.Recording.Devices
{
    /// <summary>A command the PC sends to the recording device while it records.</summary>
    public enum RecordingCommandEnum : byte
    {
        None,

        /// <summary>End the recording.</summary>
        Stop,

        /// <summary>Manual trigger: start the capture (event curve) or write a log entry (event log).</summary>
        Trigger
    }
}
