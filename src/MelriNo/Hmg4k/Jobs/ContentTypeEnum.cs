/*
 * Names the content type byte that each HSI2 request carries; Exchange sends the value cast to a
 * byte and rejects any answer whose content type differs, so each value must match the device's.
 */
namespace MelriNo.Hmg4k.Jobs
{
    /// <summary>Content type index of an HSI2 frame: which part of the device's data a frame moves.</summary>
    public enum ContentTypeEnum : byte
    {
        Identification = 1,
        MeasurementChannelInformation = 2,
        MeasurementValues = 3,
        ReadoutFilter = 4,
        ResetMinMaxValues = 5,
        AnalogSmartPorts = 10,
        ExtendedAnalogSmartPorts = 11,
        AnalogPortsSmartSensorInfos = 12,
        DigitalPorts = 13,
        ExtendedDigitalPorts = 14,
        CanConfiguration = 20,
        ExtendedCanConfiguration = 21,
        HcsiSensorInformations = 22,
        VirtualChannels = 23,
        AnalogSignalList = 30,
        UnitList = 31,
        AutoUnits = 32,
        CompleteRawSensorConfiguration = 33,
        RecordingConfiguration = 40,
        PrepareOnlineRecording = 41,
        StartOnlineRecording = 42,
        OnlineRecordingData = 43,
        /// <summary>
        /// The online recording job transmits this with the command as its single content byte.
        /// </summary>
        RecordingCommand = 44
    }
}
