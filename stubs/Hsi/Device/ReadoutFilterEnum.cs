// Replacement for the maker's library MelriNo.Hsi.Device: the device's display (readout) filter.
namespace MelriNo.Hsi.Device
{
    /// <summary>How strongly the device smooths displayed values; the order is the combo's item order.</summary>
    public enum ReadoutFilterEnum
    {
        /// <summary>Little smoothing.</summary>
        Fast = 0,

        /// <summary>Medium smoothing.</summary>
        Medium = 1,

        /// <summary>Strong smoothing.</summary>
        Slow = 2,

        /// <summary>Strongest smoothing.</summary>
        Lazy = 3,

        /// <summary>No smoothing.</summary>
        Off = 4
    }
}
