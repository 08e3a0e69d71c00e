// Replacement for the maker's library MelriNo.Graphic.Forms: draws a table model into a picture box with scroll bars.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace MelriNo.Graphic.Forms
{
    /// <summary>Draws a header row and the rows of a table model into a picture box; the scroll bars move rows and pixels.</summary>
    public class FormsTableDrawerClass
    {
        private const float Padding = 4f;

        private static readonly uint HeaderBackColor = (uint)Color.FromArgb(72, 80, 88).ToArgb();

        private static readonly uint HeaderTextColor = (uint)Color.White.ToArgb();

        private static readonly uint RowBackColor = (uint)Color.FromArgb(240, 240, 240).ToArgb();

        private static readonly uint AlternateRowBackColor = (uint)Color.White.ToArgb();

        private static readonly uint TextColor = (uint)Color.FromArgb(8, 16, 32).ToArgb();

        private static readonly uint DividerColor = (uint)Color.FromArgb(189, 186, 189).ToArgb();

        private readonly PictureBox pictureBox;

        private readonly VScrollBar verticalScrollBar;

        private readonly HScrollBar horizontalScrollBar;

        private readonly ITableModel table;

        /// <summary>Draws table into pictureBox whenever it paints, setting up the scroll bars first.</summary>
        public FormsTableDrawerClass(PictureBox pictureBox, VScrollBar verticalScrollBar, HScrollBar horizontalScrollBar, ITableModel table)
        {
            this.pictureBox = pictureBox;
            this.verticalScrollBar = verticalScrollBar;
            this.horizontalScrollBar = horizontalScrollBar;
            this.table = table;
            this.pictureBox.Paint += this.PictureBoxPaint;
            this.pictureBox.Resize += (sender, e) => this.Refresh();
            this.pictureBox.MouseWheel += this.PictureBoxMouseWheel;
            this.verticalScrollBar.ValueChanged += (sender, e) => this.pictureBox.Invalidate();
            this.horizontalScrollBar.ValueChanged += (sender, e) => this.pictureBox.Invalidate();
            this.Refresh();
        }

        /// <summary>Redraws; the paint adapts the scroll bars to the table as it is then.</summary>
        public void Refresh()
        {
            this.pictureBox.Invalidate();
        }

        /// <summary>Adapts the scroll bars to the table and the canvas (rows may have come or gone), then draws the visible part of the table.</summary>
        private void Draw(CanvasClass canvas)
        {
            float[] widths = this.GetColumnWidths(canvas);
            float rowHeight = canvas.GetTextHeight() + (2 * Padding);
            float tableWidth = widths.Sum();
            int visibleRows = Math.Max(1, (int)((canvas.Height - rowHeight) / rowHeight));
            FormsTableDrawerClass.SetScrollBar(this.verticalScrollBar, this.table.RowCount, visibleRows, 1);
            int boxWidth = Math.Max(1, (int)canvas.Width);
            FormsTableDrawerClass.SetScrollBar(this.horizontalScrollBar, (int)Math.Ceiling(tableWidth), boxWidth, Math.Max(1, boxWidth / 10));
            float left = -this.horizontalScrollBar.Value;
            AlignmentEnum alignment = canvas.TextAlignment;
            canvas.TextAlignment = AlignmentEnum.Left | AlignmentEnum.Middle;

            canvas.SetBoldFont();
            canvas.ForeGroundColor = HeaderBackColor;
            canvas.DrawFilledRectangle(left, 0, tableWidth, rowHeight);
            canvas.ForeGroundColor = HeaderTextColor;
            this.DrawRow(canvas, widths, left, 0, rowHeight, column => this.table.GetHeaderText(column));
            canvas.SetRegularFont();

            float top = rowHeight;
            for (int row = this.verticalScrollBar.Value; (row < this.table.RowCount) && (top < canvas.Height); row++)
            {
                canvas.ForeGroundColor = (row % 2 == 0) ? RowBackColor : AlternateRowBackColor;
                canvas.DrawFilledRectangle(left, top, tableWidth, rowHeight);
                canvas.ForeGroundColor = DividerColor;
                canvas.DrawLine(left, top + rowHeight - 1, left + tableWidth, top + rowHeight - 1);
                canvas.ForeGroundColor = TextColor;
                int current = row;
                this.DrawRow(canvas, widths, left, top, rowHeight, column => this.table.GetCellText(current, column));
                top += rowHeight;
            }

            canvas.ForeGroundColor = DividerColor;
            float x = left;
            for (int column = 0; column < widths.Length; column++)
            {
                x += widths[column];
                canvas.DrawLine(x - 1, 0, x - 1, top);
            }
            canvas.TextAlignment = alignment;
        }

        private void DrawRow(CanvasClass canvas, float[] widths, float left, float top, float height, Func<int, string> text)
        {
            for (int column = 0; column < widths.Length; column++)
            {
                canvas.DrawText(left + Padding, top, widths[column] - (2 * Padding), height, text(column));
                left += widths[column];
            }
        }

        private float[] GetColumnWidths(CanvasClass canvas)
        {
            float[] widths = new float[this.table.ColumnCount];
            for (int column = 0; column < widths.Length; column++)
            {
                canvas.SetBoldFont();
                float header = canvas.GetTextWidth(this.table.GetHeaderText(column));
                canvas.SetRegularFont();
                widths[column] = (float)Math.Ceiling(Math.Max(header, this.table.GetColumnWidth(column, canvas)) + (2 * Padding));
            }
            return widths;
        }

        private static void SetScrollBar(ScrollBar scrollBar, int total, int visible, int smallChange)
        {
            int maximumValue = Math.Max(0, total - visible);
            scrollBar.Minimum = 0;
            scrollBar.SmallChange = smallChange;
            scrollBar.LargeChange = Math.Max(1, visible);
            scrollBar.Maximum = maximumValue + scrollBar.LargeChange - 1;
            if (scrollBar.Value > maximumValue)
            {
                scrollBar.Value = maximumValue;
            }
            scrollBar.Enabled = maximumValue > 0;
        }

        private void PictureBoxPaint(object sender, PaintEventArgs e)
        {
            using (FormsCanvasClass canvas = new FormsCanvasClass(e.Graphics, this.pictureBox.Font, this.pictureBox.ClientSize))
            {
                this.Draw(canvas);
            }
        }

        private void PictureBoxMouseWheel(object sender, MouseEventArgs e)
        {
            int maximumValue = this.verticalScrollBar.Maximum - this.verticalScrollBar.LargeChange + 1;
            int value = this.verticalScrollBar.Value - (Math.Sign(e.Delta) * 3);
            this.verticalScrollBar.Value = Math.Min(Math.Max(value, 0), Math.Max(maximumValue, 0));
        }
    }
}
