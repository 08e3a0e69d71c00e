// Replacement for the maker's library MelriNo.Graphic.Forms: the drawing surface on GDI+.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Linq;

namespace MelriNo.Graphic.Forms
{
    /// <summary>A canvas drawing with GDI+ on a Graphics of the given size.</summary>
    public class FormsCanvasClass : CanvasClass, IDisposable
    {
        private readonly Graphics graphics;

        private readonly Font baseFont;

        private readonly SizeF size;

        private readonly StringFormat format;

        private Font font;

        private float fontSize;

        private bool bold;

        /// <summary>Draws on graphics, which covers size; text starts in font.</summary>
        public FormsCanvasClass(Graphics graphics, Font font, Size size)
        {
            this.graphics = graphics;
            this.baseFont = font ?? SystemFonts.DefaultFont;
            this.size = size;
            this.fontSize = this.baseFont.SizeInPoints;
            this.bold = this.baseFont.Bold;
            this.font = this.baseFont;
            this.format = (StringFormat)StringFormat.GenericTypographic.Clone();
            this.format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            this.graphics.TextRenderingHint = TextRenderingHint.AntiAlias;
            this.graphics.SmoothingMode = SmoothingMode.AntiAlias;
        }

        /// <summary>Width of the surface.</summary>
        public override float Width
        {
            get
            {
                return this.size.Width;
            }
        }

        /// <summary>Height of the surface.</summary>
        public override float Height
        {
            get
            {
                return this.size.Height;
            }
        }

        private Color Color
        {
            get
            {
                return Color.FromArgb(unchecked((int)this.ForeGroundColor));
            }
        }

        /// <summary>Draws a straight line one pixel wide.</summary>
        public override void DrawLine(float x1, float y1, float x2, float y2)
        {
            using (Pen pen = new Pen(this.Color))
            {
                this.graphics.DrawLine(pen, x1, y1, x2, y2);
            }
        }

        /// <summary>Draws the outline of a rectangle one pixel wide.</summary>
        public override void DrawRectangle(float x, float y, float width, float height)
        {
            using (Pen pen = new Pen(this.Color))
            {
                this.graphics.DrawRectangle(pen, x, y, width, height);
            }
        }

        /// <summary>Fills a rectangle.</summary>
        public override void DrawFilledRectangle(float x, float y, float width, float height)
        {
            using (SolidBrush brush = new SolidBrush(this.Color))
            {
                this.graphics.FillRectangle(brush, x, y, width, height);
            }
        }

        /// <summary>Fills the polygon through the points (at least three).</summary>
        public override void FillPolygon(PointStruct[] points)
        {
            if ((points == null) || (points.Length < 3))
            {
                return;
            }
            using (SolidBrush brush = new SolidBrush(this.Color))
            {
                this.graphics.FillPolygon(brush, points.Select(point => new PointF(point.X, point.Y)).ToArray());
            }
        }

        /// <summary>Width of the widest line of the text in the current font.</summary>
        public override float GetTextWidth(string text)
        {
            return string.IsNullOrEmpty(text) ? 0f : this.graphics.MeasureString(text, this.font, PointF.Empty, this.format).Width;
        }

        /// <summary>Height of all lines of the text in the current font.</summary>
        public override float GetTextHeight(string text)
        {
            int lines = string.IsNullOrEmpty(text) ? 1 : text.Split('\n').Length;
            return lines * this.GetTextHeight();
        }

        /// <summary>Line height of the current font.</summary>
        public override float GetTextHeight()
        {
            return this.font.GetHeight(this.graphics);
        }

        /// <summary>Sets the font size in points (ignored unless positive).</summary>
        public override void SetFontSize(float size)
        {
            if (size > 0)
            {
                this.fontSize = size;
                this.ChangeFont();
            }
        }

        /// <summary>Switches to the bold font.</summary>
        public override void SetBoldFont()
        {
            this.bold = true;
            this.ChangeFont();
        }

        /// <summary>Switches to the regular font.</summary>
        public override void SetRegularFont()
        {
            this.bold = false;
            this.ChangeFont();
        }

        /// <summary>Frees the fonts this canvas made (not the Graphics or the font given).</summary>
        public void Dispose()
        {
            if (this.font != this.baseFont)
            {
                this.font.Dispose();
            }
            this.font = this.baseFont;
            this.format.Dispose();
        }

        /// <summary>Draws each line of text from left, top downwards, clipped to clip if given.</summary>
        protected override void DrawTextAt(float left, float top, string text, RectangleStruct? clip)
        {
            GraphicsState state = this.graphics.Save();
            try
            {
                if (clip.HasValue)
                {
                    this.graphics.IntersectClip(new RectangleF(clip.Value.X, clip.Value.Y, clip.Value.Width, clip.Value.Height));
                }
                using (SolidBrush brush = new SolidBrush(this.Color))
                {
                    float lineHeight = this.GetTextHeight();
                    foreach (string line in text.Replace("\r", "").Split('\n'))
                    {
                        this.graphics.DrawString(line, this.font, brush, left, top, this.format);
                        top += lineHeight;
                    }
                }
            }
            finally
            {
                this.graphics.Restore(state);
            }
        }

        private void ChangeFont()
        {
            FontStyle style = this.bold ? (this.baseFont.Style | FontStyle.Bold) : (this.baseFont.Style & ~FontStyle.Bold);
            if ((style == this.font.Style) && (this.fontSize == this.font.SizeInPoints))
            {
                return;
            }
            Font old = this.font;
            this.font = new Font(this.baseFont.FontFamily, this.fontSize, style, GraphicsUnit.Point);
            if (old != this.baseFont)
            {
                old.Dispose();
            }
        }
    }
}
