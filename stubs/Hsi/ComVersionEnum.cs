// Replacement for the maker's library MelriNo.Hsi: versions of the HSI communication protocol.
namespace MelriNo.Hsi
{
    /// <summary>Communication protocol versions a device reports as its ComVersion.</summary>
    public enum ComVersionEnum
    {
        /// <summary>First protocol generation.</summary>
        Hsi1 = 1,

        /// <summary>HSI2 frames (the one this program speaks).</summary>
        Hsi2 = 2
    }
}
