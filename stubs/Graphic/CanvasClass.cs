// Replacement for the maker's library MelriNo.Graphic: a device-independent drawing surface.
namespace MelriNo.Graphic
{
    /// <summary>A drawing surface in float pixels; text is placed by TextAlignment, everything in ForeGroundColor.</summary>
    public abstract class CanvasClass
    {
        protected CanvasClass()
        {
            this.TextAlignment = AlignmentEnum.LeftTop;
            this.ForeGroundColor = 0xFF000000;
        }

        /// <summary>Width of the surface.</summary>
        public abstract float Width { get; }

        /// <summary>Height of the surface.</summary>
        public abstract float Height { get; }

        /// <summary>ARGB colour of lines, fills and text.</summary>
        public uint ForeGroundColor { get; set; }

        /// <summary>How DrawText places text at its point or in its box.</summary>
        public AlignmentEnum TextAlignment { get; set; }

        /// <summary>Draws text with its anchor (given by TextAlignment) at x, y.</summary>
        public void DrawText(float x, float y, string text)
        {
            text = text ?? "";
            float left = x - (this.HorizontalShare() * this.GetTextWidth(text));
            float top = y - (this.VerticalShare() * this.GetTextHeight(text));
            this.DrawTextAt(left, top, text, null);
        }

        /// <summary>Draws text aligned inside the box, clipped to it.</summary>
        public void DrawText(float x, float y, float width, float height, string text)
        {
            text = text ?? "";
            float left = x + (this.HorizontalShare() * (width - this.GetTextWidth(text)));
            float top = y + (this.VerticalShare() * (height - this.GetTextHeight(text)));
            this.DrawTextAt(left, top, text, new RectangleStruct(x, y, width, height));
        }

        /// <summary>Draws text aligned inside the rectangle, clipped to it.</summary>
        public void DrawText(RectangleStruct rectangle, string text)
        {
            this.DrawText(rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height, text);
        }

        /// <summary>Draws a straight line.</summary>
        public abstract void DrawLine(float x1, float y1, float x2, float y2);

        /// <summary>Draws the outline of a rectangle.</summary>
        public abstract void DrawRectangle(float x, float y, float width, float height);

        /// <summary>Fills a rectangle.</summary>
        public abstract void DrawFilledRectangle(float x, float y, float width, float height);

        /// <summary>Fills the polygon through the points.</summary>
        public abstract void FillPolygon(PointStruct[] points);

        /// <summary>Width of the text in the current font.</summary>
        public abstract float GetTextWidth(string text);

        /// <summary>Height of the text (all its lines) in the current font.</summary>
        public abstract float GetTextHeight(string text);

        /// <summary>Line height of the current font.</summary>
        public abstract float GetTextHeight();

        /// <summary>Sets the font size in points.</summary>
        public abstract void SetFontSize(float size);

        /// <summary>Switches to the bold font.</summary>
        public abstract void SetBoldFont();

        /// <summary>Switches to the regular font.</summary>
        public abstract void SetRegularFont();

        /// <summary>Draws text with its top-left corner at left, top, clipped to clip if given.</summary>
        protected abstract void DrawTextAt(float left, float top, string text, RectangleStruct? clip);

        private float HorizontalShare()
        {
            if ((this.TextAlignment & AlignmentEnum.Center) != 0)
            {
                return 0.5f;
            }
            return (this.TextAlignment & AlignmentEnum.Right) != 0 ? 1f : 0f;
        }

        private float VerticalShare()
        {
            if ((this.TextAlignment & AlignmentEnum.Middle) != 0)
            {
                return 0.5f;
            }
            return (this.TextAlignment & AlignmentEnum.Bottom) != 0 ? 1f : 0f;
        }
    }
}
