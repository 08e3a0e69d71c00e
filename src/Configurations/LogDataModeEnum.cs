namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>What an event log records per channel, as the int the page stores.</summary>
    public static class LogDataModeEnum
    {
        /// <summary>The current values.</summary>
        public const int CurrentValues = 0;

        /// <summary>The minimum and maximum values since the last entry.</summary>
        public const int MinMaxValue = 1;
    }
}
