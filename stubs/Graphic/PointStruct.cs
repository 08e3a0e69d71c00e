// Replacement for the maker's library MelriNo.Graphic: a point in float pixels.
namespace MelriNo.Graphic
{
    /// <summary>A mutable point in float pixels.</summary>
    public struct PointStruct
    {
        public PointStruct(float x, float y)
        {
            this.X = x;
            this.Y = y;
        }

        /// <summary>Horizontal position.</summary>
        public float X { get; set; }

        /// <summary>Vertical position.</summary>
        public float Y { get; set; }

        public override string ToString()
        {
            return "(" + this.X + "; " + this.Y + ")";
        }
    }
}
