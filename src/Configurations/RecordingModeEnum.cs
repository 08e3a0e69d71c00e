namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// Recording modes as the int values the pages store (combo order of the configuration page).
    /// </summary>
    public static class RecordingModeEnum
    {
        /// <summary>Curve without end, started and stopped by the user.</summary>
        public const int Manual = 0;

        /// <summary>Curve that ends after the maximum duration.</summary>
        public const int OneShot = 1;

        /// <summary>Curve between begin and end event, with trigger.</summary>
        public const int TimeRecording = 2;

        /// <summary>Event log (table of records).</summary>
        public const int FlowRecording = 3;
    }
}
