// Replacement for the maker's library MelriNo.Graphic: text alignment flags.
using System;

namespace MelriNo.Graphic
{
    /// <summary>Where text sits relative to its anchor point or box; one horizontal and one vertical flag may be combined.</summary>
    [Flags]
    public enum AlignmentEnum
    {
        /// <summary>Anchor at the left edge (also the default when no horizontal flag is set).</summary>
        Left = 0x01,

        /// <summary>Anchor at the horizontal centre.</summary>
        Center = 0x02,

        /// <summary>Anchor at the right edge.</summary>
        Right = 0x04,

        /// <summary>Anchor at the top edge (also the default when no vertical flag is set).</summary>
        Top = 0x10,

        /// <summary>Anchor at the vertical middle.</summary>
        Middle = 0x20,

        /// <summary>Anchor at the bottom edge.</summary>
        Bottom = 0x40,

        /// <summary>Left and top.</summary>
        LeftTop = Left | Top,

        /// <summary>Same as LeftTop.</summary>
        UpperLeft = LeftTop
    }
}
