namespace MelriNo.Hmg4k.Device.OnlineRecording
{
    /// <summary>Step of the recording dialog: the start sequence, the running recording and its end.</summary>
    public enum OnlineRecordingEnum
    {
        Idle,
        TransmitRecordingConfiguration,
        PrepareOnlineRecording,
        ReceiveExtendedRecordingConfiguration,
        ReceiveExtendedMeasurementValues,
        StartOnlineRecording,
        Recording,
        StopRecording,
        Restart
    }
}
