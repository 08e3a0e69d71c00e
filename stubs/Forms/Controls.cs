// Replacement for the maker's library MelriNo.Forms: the list box, table and picture box controls of pages.
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
    /// <summary>
    /// A list box of objects shown with ToString; appended items stay in view while the end is shown. It draws its
    /// items itself, so laying out a long list does not measure every item (Mono does that for a list it draws).
    /// </summary>
    public class ListBoxClass : ListBox
    {
        /// <summary>True while items are appended in one go; its first append decided whether the list follows.</summary>
        private bool appending;

        /// <summary>Creates an empty list box whose height is not rounded to whole lines.</summary>
        public ListBoxClass()
        {
            this.IntegralHeight = false;
            this.DrawMode = DrawMode.OwnerDrawFixed;
        }

        /// <summary>Draws an item as its text.</summary>
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index >= 0)
            {
                TextRenderer.DrawText(e.Graphics, this.GetItemText(this.Items[e.Index]), e.Font, e.Bounds, e.ForeColor,
                    TextFormatFlags.NoPrefix);
            }
            e.DrawFocusRectangle();
            base.OnDrawItem(e);
        }

        /// <summary>
        /// Appends an item. Items appended in one go to a list that showed its end, with nothing selected, are
        /// scrolled into view; a list filled from empty starts at its top.
        /// </summary>
        internal void AddItem(object item)
        {
            if (this.appending == false && this.IsHandleCreated)
            {
                int visible = System.Math.Max(1, this.ClientSize.Height / System.Math.Max(1, this.ItemHeight));
                bool follow = this.SelectedIndex < 0 && this.Items.Count > 0 && this.TopIndex + visible >= this.Items.Count;
                this.appending = true;
                // The run is laid out and painted once, where it ends.
                this.BeginUpdate();
                this.BeginInvoke(new System.Action(() =>
                {
                    this.appending = false;
                    if (this.IsDisposed)
                    {
                        return;
                    }
                    this.EndUpdate();
                    if (follow)
                    {
                        this.TopIndex = System.Math.Max(0, this.Items.Count - visible);
                    }
                }));
            }
            // The widest item since the list was last empty sets how far the list scrolls sideways.
            int width = TextRenderer.MeasureText(this.GetItemText(item), this.Font).Width;
            this.HorizontalExtent = this.Items.Count == 0 ? width : System.Math.Max(this.HorizontalExtent, width);
            this.Items.Add(item);
        }
    }

    /// <summary>A drawing area with a vertical and a horizontal scroll bar, for table drawers.</summary>
    public class TableControl : UserControl
    {
        /// <summary>Creates the drawing area with its scroll bars.</summary>
        public TableControl()
        {
            this.TablePictureBox = new PictureBox { Dock = DockStyle.Fill, BackColor = Color.White };
            this.VerticalScrollBar = new VScrollBar { Dock = DockStyle.Right };
            this.HorizontalScrollBar = new HScrollBar { Dock = DockStyle.Bottom };
            this.Controls.Add(this.TablePictureBox);
            this.Controls.Add(this.VerticalScrollBar);
            this.Controls.Add(this.HorizontalScrollBar);
            this.TablePictureBox.BringToFront();
            this.Size = new Size(400, 300);
            this.BorderStyle = BorderStyle.FixedSingle;
        }

        /// <summary>The drawing area.</summary>
        public PictureBox TablePictureBox { get; }

        /// <summary>The vertical scroll bar.</summary>
        public VScrollBar VerticalScrollBar { get; }

        /// <summary>The horizontal scroll bar.</summary>
        public HScrollBar HorizontalScrollBar { get; }
    }

    /// <summary>A picture box that can take the keyboard focus when clicked.</summary>
    internal class SelectablePictureBox : PictureBox
    {
        private readonly bool selectable;

        public SelectablePictureBox(bool selectable)
        {
            this.selectable = selectable;
            this.SetStyle(ControlStyles.Selectable, selectable);
            this.TabStop = selectable;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (this.selectable)
            {
                this.Focus();
            }
            base.OnMouseDown(e);
        }
    }
}
