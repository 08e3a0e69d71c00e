// Replacement for the maker's library MelriNo.Device.Configuration.Recording: what the PC does with a saved recording.
namespace MelriNo.Device.Configuration.Recording
{
    /// <summary>What the PC does with a finished recording, as the int the file settings page stores (0: only save).</summary>
    public static class SaveModeEnum
    {
        /// <summary>Save the file and open it at once.</summary>
        public const int Immediately = 1;
    }
}
