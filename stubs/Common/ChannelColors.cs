// Replacement for the maker's library MelriNo.Common: the colours channels are drawn in.
using System.Drawing;

namespace MelriNo.Common
{
    /// <summary>A palette of well distinguishable colours; channel i gets colour i, repeating after the last.</summary>
    public static class ChannelColors
    {
        private static readonly Color[] Palette = new Color[]
        {
            Color.FromArgb(0, 90, 200), Color.FromArgb(220, 40, 30), Color.FromArgb(20, 150, 50), Color.FromArgb(230, 140, 0),
            Color.FromArgb(130, 50, 170), Color.FromArgb(0, 160, 170), Color.FromArgb(160, 100, 40), Color.FromArgb(220, 60, 160),
            Color.FromArgb(90, 90, 90), Color.FromArgb(130, 160, 0)
        };

        /// <summary>The colour of the channel with the index (negative indexes count as 0).</summary>
        public static Color GetColor(int index)
        {
            return ChannelColors.Palette[(index < 0 ? 0 : index) % ChannelColors.Palette.Length];
        }
    }
}
