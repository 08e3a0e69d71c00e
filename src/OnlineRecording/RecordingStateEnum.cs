namespace MelriNo.Hmg4k.Device.OnlineRecording
{
    /// <summary>Where the device's online recording stands, as it reports it.</summary>
    public enum RecordingStateEnum : byte
    {
        /// <summary>Started; not recording yet (waiting for the begin event).</summary>
        Waiting,

        /// <summary>Recording (in the event modes: after the begin event).</summary>
        Running,

        /// <summary>A cycle of a repeated event recording ended; the PC saves it and restarts the device.</summary>
        StopRequested,

        /// <summary>Ended: stopped, duration reached, end event, or the last repetition.</summary>
        Done,

        /// <summary>The device could not go on recording.</summary>
        Error
    }
}
