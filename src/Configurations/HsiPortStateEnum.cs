namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// What the sensor recognition found on an analog port. Integer constants, because the pages compare the
    /// port state with them and with plain numbers alike.
    /// </summary>
    public static class HsiPortStateEnum
    {
        /// <summary>No sensor recognised.</summary>
        public const int None = 0;

        /// <summary>An analog sensor with identification.</summary>
        public const int AnalogSignal = 1;

        /// <summary>A smart (digital) sensor with several channels.</summary>
        public const int SmartSignal = 2;
    }
}
