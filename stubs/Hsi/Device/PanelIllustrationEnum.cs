// Replacement for the maker's library MelriNo.Hsi.Device: how measured values are laid out.
namespace MelriNo.Hsi.Device
{
    /// <summary>Layout of the measured values; the order is the display settings combo's item order.</summary>
    public enum PanelIllustrationEnum
    {
        /// <summary>One table row per channel.</summary>
        Table = 0,

        /// <summary>Panels of medium size.</summary>
        Size_M,

        /// <summary>Large panels.</summary>
        Size_L,

        /// <summary>Extra large panels.</summary>
        Size_XL,

        /// <summary>Largest panels.</summary>
        Size_XXL,

        /// <summary>Same as Table.</summary>
        Line = Table
    }
}
