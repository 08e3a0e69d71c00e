// Replacement for the maker's library MelriNo.Graphic: a rectangle in float pixels.
namespace MelriNo.Graphic
{
    /// <summary>A rectangle in float pixels (left, top, width, height).</summary>
    public struct RectangleStruct
    {
        public RectangleStruct(float x, float y, float width, float height)
        {
            this.X = x;
            this.Y = y;
            this.Width = width;
            this.Height = height;
        }

        /// <summary>Left edge.</summary>
        public float X { get; set; }

        /// <summary>Top edge.</summary>
        public float Y { get; set; }

        /// <summary>Width.</summary>
        public float Width { get; set; }

        /// <summary>Height.</summary>
        public float Height { get; set; }
    }
}
