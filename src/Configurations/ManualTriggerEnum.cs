namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>Whether the user may trigger by hand, as the int the trigger page stores.</summary>
    public static class ManualTriggerEnum
    {
        /// <summary>No manual trigger.</summary>
        public const int Off = 0;

        /// <summary>Trigger button in the recording dialog.</summary>
        public const int On = 1;
    }
}
