// Replacement for the maker's library MelriNo.Forms: a page of named controls laid out on a column grid.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using MelriNo.Graphic.Forms;

namespace MelriNo.Forms
{
    /// <summary>
    /// A page built imperatively: each Insert* fills the next cell of a column grid (wrapping when the row is full)
    /// and becomes the "last control" that the following modifiers (Span, Stretch, Anchor, SetWidthGroup, Add*Event)
    /// apply to. Controls and subpanels are addressed by name; setters on unknown names do nothing.
    /// Events: Click only on user action; IndexChanged on user action and on a programmatic change of the index;
    /// SelectionChanged only on user action; CheckedChanged on every change (radio buttons: only when checked);
    /// SetListItems and RemoveAllListItems raise nothing.
    /// </summary>
    public class PageClass
    {
        private static int charWidth;
        private readonly Dictionary<string, Control> controls = new Dictionary<string, Control>();
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        private readonly Dictionary<Control, string> captions = new Dictionary<Control, string>();
        private readonly Dictionary<Control, EventsClass> events = new Dictionary<Control, EventsClass>();
        private readonly Dictionary<string, List<Control>> widthGroups = new Dictionary<string, List<Control>>();
        private readonly Dictionary<Control, Color> normalColors = new Dictionary<Control, Color>();

        /// <summary>Lists replaced by SetListItems since their last selection: the next SetSelectedIndex treats them as cleared.</summary>
        private readonly HashSet<Control> replacedLists = new HashSet<Control>();

        /// <summary>Visibility asked for the members of covered subpanel stacks; a member not listed is wanted.</summary>
        private readonly Dictionary<Control, bool> wantedInStack = new Dictionary<Control, bool>();
        private readonly HashSet<Control> coverHolders = new HashSet<Control>();
        private readonly ToolTip errorTip = new ToolTip();
        private readonly ToolTip toolTip = new ToolTip();
        private readonly GridClass root;
        private GridClass current;
        private Control last;
        private GridClass lastGrid;
        private int lastColumn;
        private int lastRow;
        private readonly List<TableLayoutPanel> suspended = new List<TableLayoutPanel>();
        private string pendingCaption;
        private int busy;

        /// <summary>Page types.</summary>
        public enum PageTypeEnum
        {
            /// <summary>An overview (menu) page with one column.</summary>
            Base
        }

        /// <summary>Page with one column and no text.</summary>
        public PageClass(string name) : this(name, "", 1)
        {
        }

        /// <summary>Page with one column.</summary>
        public PageClass(string name, string text) : this(name, text, 1)
        {
        }

        /// <summary>Page of the given type (one column).</summary>
        public PageClass(string name, string text, PageTypeEnum type) : this(name, text, 1)
        {
        }

        /// <summary>Page with the given number of grid columns.</summary>
        public PageClass(string name, string text, int columns)
        {
            this.Name = name ?? "";
            this.Text = text ?? "";
            this.Container = new Panel { AutoScroll = true, Name = this.Name };
            this.root = new GridClass(columns);
            this.root.Table.SuspendLayout();
            this.suspended.Add(this.root.Table);
            this.root.Table.Dock = DockStyle.Top;
            this.root.Table.Padding = new Padding(8);
            this.Container.Controls.Add(this.root.Table);
            this.current = this.root;
        }

        /// <summary>Key of the page in its page box.</summary>
        public string Name { get; }

        /// <summary>Caption of the page.</summary>
        public string Text { get; private set; }

        /// <summary>The page box the page was added to.</summary>
        public PageBoxClass Box { get; internal set; }

        /// <summary>The scrollable panel holding the page.</summary>
        internal Panel Container { get; }

        private static int CharWidth
        {
            get
            {
                if (charWidth == 0)
                {
                    charWidth = Math.Max(5, TextRenderer.MeasureText("0123456789", Control.DefaultFont).Width / 10);
                }
                return charWidth;
            }
        }

        #region Insert
        /// <summary>Inserts a caption label of a field.</summary>
        public void InsertCaptionLabel(string name, string text)
        {
            Label label = NewLabel(text);
            label.Anchor = AnchorStyles.Left;
            this.Place(name, label);
            this.pendingCaption = text;
        }

        /// <summary>Inserts a plain text label.</summary>
        public void InsertLabel(string name, string text)
        {
            Label label = NewLabel(text);
            label.MaximumSize = new Size(CharWidth * 90, 0);
            this.Place(name, label);
        }

        /// <summary>Inserts a heading label.</summary>
        public void InsertHeadLabel(string name, string text)
        {
            Label label = NewLabel(text);
            label.Font = new Font(label.Font, FontStyle.Bold);
            this.Place(name, label);
        }

        /// <summary>Inserts an editable text box; width in characters.</summary>
        public TextBox InsertTextBox(string name, string text, int width)
        {
            return this.InsertTextBox(name, text, width, false);
        }

        /// <summary>Inserts a text box, read-only if asked; width in characters.</summary>
        public TextBox InsertTextBox(string name, string text, int width, bool readOnly)
        {
            TextBox box = new TextBox { Text = text ?? "", Width = width * CharWidth, ReadOnly = readOnly };
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts a read-only text box.</summary>
        public TextBox InsertReadOnlyTextBox(string name, string text, int width)
        {
            return this.InsertTextBox(name, text, width, true);
        }

        /// <summary>Inserts a multi-line text box; width in characters, height in lines.</summary>
        public TextBox InsertMultilineTextBox(string name, string text, int width, int lines)
        {
            return this.InsertMultiline(name, text, width, lines, false);
        }

        /// <summary>Inserts a read-only multi-line text box.</summary>
        public TextBox InsertReadOnlyMultilineTextBox(string name, string text, int width, int lines)
        {
            return this.InsertMultiline(name, text, width, lines, true);
        }

        /// <summary>Inserts a push button sized to its text.</summary>
        public Button InsertButton(string name, string text)
        {
            Button button = new Button { Text = text ?? "", AutoSize = true };
            this.Place(name, button);
            return button;
        }

        /// <summary>Inserts a button of the given width in characters; link = flat value-showing style.</summary>
        public Button InsertButton(string name, string text, int width, bool link)
        {
            Button button = new Button { Text = text ?? "", Width = width * CharWidth };
            if (link)
            {
                button.FlatStyle = FlatStyle.Flat;
                button.TextAlign = ContentAlignment.MiddleLeft;
                button.ForeColor = Color.MediumBlue;
            }
            this.Place(name, button);
            return button;
        }

        /// <summary>Inserts a check box.</summary>
        public CheckBox InsertCheckBox(string name, string text, bool isChecked)
        {
            CheckBox box = new CheckBox { Text = text ?? "", Checked = isChecked, AutoSize = true };
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts a radio button; those of one subpanel exclude each other.</summary>
        public RadioButton InsertRadioButton(string name, string text, bool isChecked)
        {
            RadioButton button = new RadioButton { Text = text ?? "", Checked = isChecked, AutoSize = true };
            this.Place(name, button);
            return button;
        }

        /// <summary>Inserts a drop-down list (not editable); selectedIndex -1 = none.</summary>
        public ComboBox InsertComboListBox<T>(string name, int selectedIndex, int width, IList<T> items)
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Width = width * CharWidth };
            FillItems(box.Items, items);
            box.SelectedIndex = selectedIndex >= -1 && selectedIndex < box.Items.Count ? selectedIndex : -1;
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts an editable combo box with suggested items.</summary>
        public ComboBox InsertComboBox(string name, string text, int width, IList<string> items)
        {
            ComboBox box = new ComboBox { DropDownStyle = ComboBoxStyle.DropDown, Width = width * CharWidth };
            FillItems(box.Items, items);
            box.Text = text ?? "";
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts a list box; width in characters, height in lines; scrollable adds a horizontal scroll bar.</summary>
        public ListBoxClass InsertListBox<T>(string name, int width, int height, IList<T> items, bool scrollable)
        {
            ListBoxClass box = new ListBoxClass { HorizontalScrollbar = scrollable };
            FillItems(box.Items, items);
            box.Size = new Size(width * CharWidth, height * box.ItemHeight + 4);
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts a progress bar driven by SetProgress; width in characters.</summary>
        public ProgressBar InsertProgressBar(string name, int width)
        {
            ProgressBar bar = new ProgressBar { Minimum = 0, Maximum = 1000, Width = width * CharWidth };
            this.Place(name, bar);
            return bar;
        }

        /// <summary>Inserts a picture box of the given pixel size.</summary>
        public PictureBox InsertPictureBox(string name, int width, int height)
        {
            return this.InsertPictureBox(name, width, height, false);
        }

        /// <summary>
        /// Inserts a picture box; focusable = takes the keyboard focus when clicked. The size is kept within what an
        /// X11 window can hold (16000 pixels).
        /// </summary>
        public PictureBox InsertPictureBox(string name, int width, int height, bool focusable)
        {
            PictureBox box = new SelectablePictureBox(focusable) { Size = new Size(Math.Min(width, 16000), Math.Min(height, 16000)) };
            this.Place(name, box);
            return box;
        }

        /// <summary>Inserts an empty panel of the given pixel size for own controls.</summary>
        public Panel InsertPanel(string name, int width, int height)
        {
            Panel panel = new Panel { Size = new Size(width, height) };
            this.Place(name, panel);
            return panel;
        }

        /// <summary>Inserts a table control (picture box with scroll bars).</summary>
        public TableControl InsertTableControl(string name)
        {
            TableControl table = new TableControl();
            this.Place(name, table);
            return table;
        }
        #endregion

        #region Get
        /// <summary>Text of a text box, combo box (selected item of a list), label, button or check box.</summary>
        public string GetText(string name)
        {
            Control control = this.Get(name);
            ComboBox box = control as ComboBox;
            if (box != null && box.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                return box.SelectedItem == null ? "" : box.SelectedItem.ToString();
            }
            return control.Text;
        }

        /// <summary>Check state of a check box or radio button.</summary>
        public bool GetChecked(string name)
        {
            Control control = this.Get(name);
            CheckBox box = control as CheckBox;
            return box != null ? box.Checked : ((RadioButton)control).Checked;
        }

        /// <summary>Selected index of a list; for an editable combo box the index of the item matching its text; -1 = none.</summary>
        public int GetSelectedIndex(string name)
        {
            Control control = this.Get(name);
            ComboBox box = control as ComboBox;
            if (box != null)
            {
                if (box.DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    return box.FindStringExact(box.Text);
                }
                return box.SelectedIndex;
            }
            return ((ListBox)control).SelectedIndex;
        }

        /// <summary>Selected item of a list, default when nothing is selected.</summary>
        public T GetSelectedItem<T>(string name)
        {
            Control control = this.Get(name);
            ComboBox box = control as ComboBox;
            object item = box != null ? box.SelectedItem : ((ListBox)control).SelectedItem;
            return item is T ? (T)item : default(T);
        }
        #endregion

        #region Set
        /// <summary>Sets the text of a control; a drop-down list selects the item with this text.</summary>
        public void SetText(string name, string text)
        {
            Control control = this.Find(name);
            if (control == null)
            {
                return;
            }
            text = text ?? "";
            ComboBox box = control as ComboBox;
            TextBox textBox = control as TextBox;
            if (box != null && box.DropDownStyle == ComboBoxStyle.DropDownList)
            {
                this.SetSelectedIndex(name, box.FindStringExact(text));
                return;
            }
            if (textBox != null && textBox.Multiline)
            {
                text = WindowsLines(text);
            }
            this.busy++;
            control.Text = text;
            this.busy--;
            if (this.suspended.Count == 0)
            {
                this.UpdateWidthGroups(control);
            }
        }

        /// <summary>Sets a check box or radio button without raising Click.</summary>
        public void SetChecked(string name, bool value)
        {
            Control control = this.Find(name);
            CheckBox box = control as CheckBox;
            RadioButton radio = control as RadioButton;
            bool old;
            if (box != null)
            {
                old = box.Checked;
                this.busy++;
                box.Checked = value;
                this.busy--;
            }
            else if (radio != null)
            {
                old = radio.Checked;
                this.busy++;
                radio.Checked = value;
                this.busy--;
            }
            else
            {
                return;
            }
            if (old != value && (radio == null || value))
            {
                this.Raise(control, e => e.CheckedChanged);
            }
        }

        /// <summary>Selects an index (-1 or out of range = none); raises IndexChanged when it changed.</summary>
        public void SetSelectedIndex(string name, int index)
        {
            Control control = this.Find(name);
            ComboBox box = control as ComboBox;
            ListBox list = control as ListBox;
            if (box == null && list == null)
            {
                return;
            }
            int count = box != null ? box.Items.Count : list.Items.Count;
            int old = this.replacedLists.Remove(control) ? -1 : box != null ? box.SelectedIndex : list.SelectedIndex;
            if (index < -1 || index >= count)
            {
                index = -1;
            }
            if (index == old)
            {
                if (box != null && box.SelectedIndex != index)
                {
                    this.busy++;
                    box.SelectedIndex = -1;
                    this.busy--;
                }
                return;
            }
            this.busy++;
            if (box != null)
            {
                box.SelectedIndex = index;
                if (index < 0)
                {
                    box.SelectedIndex = -1;
                }
            }
            else
            {
                list.SelectedIndex = index;
            }
            this.busy--;
            this.Raise(control, e => e.IndexChanged);
        }

        /// <summary>Selects the item equal to the given one (none if absent).</summary>
        public void SetSelectedItem<T>(string name, T item)
        {
            Control control = this.Find(name);
            ComboBox box = control as ComboBox;
            ListBox list = control as ListBox;
            if (box == null && list == null)
            {
                return;
            }
            System.Collections.IList items = box != null ? (System.Collections.IList)box.Items : list.Items;
            int index = -1;
            for (int i = 0; i < items.Count && index < 0; i++)
            {
                if (Equals(items[i], item))
                {
                    index = i;
                }
            }
            this.SetSelectedIndex(name, index);
        }

        /// <summary>
        /// Replaces the items of a list; no event is raised. A drop-down list keeps showing its entry when the new
        /// items hold it; for the next SetSelectedIndex the selection counts as cleared.
        /// </summary>
        public void SetListItems<T>(string name, IList<T> items)
        {
            Control control = this.Find(name);
            ComboBox box = control as ComboBox;
            ListBox list = control as ListBox;
            this.busy++;
            if (box != null)
            {
                string text = box.Text;
                box.Items.Clear();
                FillItems(box.Items, items);
                if (box.DropDownStyle != ComboBoxStyle.DropDownList)
                {
                    box.Text = text;
                }
                else
                {
                    box.SelectedIndex = text.Length > 0 ? box.FindStringExact(text) : -1;
                    this.replacedLists.Add(box);
                }
            }
            else if (list != null)
            {
                list.Items.Clear();
                FillItems(list.Items, items);
            }
            this.busy--;
        }

        /// <summary>Appends an item to a list.</summary>
        public void AddListItem<T>(string name, T item)
        {
            Control control = this.Find(name);
            ListBoxClass list = control as ListBoxClass;
            if (list != null)
            {
                list.AddItem(item);
            }
            else if (control is ListBox)
            {
                ((ListBox)control).Items.Add(item);
            }
            else if (control is ComboBox)
            {
                ((ComboBox)control).Items.Add(item);
            }
        }

        /// <summary>Removes all items of a list without raising events.</summary>
        public void RemoveAllListItems(string name)
        {
            Control control = this.Find(name);
            this.busy++;
            if (control is ListBox)
            {
                ((ListBox)control).Items.Clear();
            }
            else if (control is ComboBox)
            {
                ((ComboBox)control).Items.Clear();
            }
            this.busy--;
        }

        /// <summary>Enables or disables a control or subpanel.</summary>
        public void SetEnabled(string name, bool enabled)
        {
            Control control = this.Find(name);
            if (control != null)
            {
                control.Enabled = enabled;
            }
        }

        /// <summary>Shows or hides a control or subpanel.</summary>
        public void SetVisibility(string name, bool visible)
        {
            Control control = this.Find(name);
            if (control != null && control.Parent != null && this.coverHolders.Contains(control.Parent))
            {
                this.wantedInStack[control] = visible;
                this.ApplyCover(control.Parent);
            }
            else if (control != null)
            {
                control.Visible = visible;
            }
        }

        /// <summary>Of a stack of covered subpanels sharing one cell, only the first one wanted visible shows.</summary>
        private void ApplyCover(Control holder)
        {
            bool shown = false;
            foreach (Control member in holder.Controls)
            {
                bool wanted;
                if (this.wantedInStack.TryGetValue(member, out wanted) == false)
                {
                    wanted = true;
                }
                member.Visible = wanted && !shown;
                shown |= wanted;
            }
        }

        /// <summary>Sets the tool tip of a control; "" removes it.</summary>
        public void SetTooltip(string name, string text)
        {
            Control control = this.Find(name);
            if (control != null)
            {
                this.toolTip.SetToolTip(control, string.IsNullOrEmpty(text) ? null : text);
            }
        }

        /// <summary>Sets (or with an empty message clears) the error marker of a control; caption prefixes the text when given.</summary>
        public void SetError(string name, string caption, string message)
        {
            Control control = this.Find(name);
            if (control == null)
            {
                return;
            }
            if (string.IsNullOrEmpty(message))
            {
                this.errors.Remove(name);
                this.MarkError(control, null);
            }
            else
            {
                string label = string.IsNullOrEmpty(caption) ? this.CaptionOf(control) : caption;
                this.errors[name] = string.IsNullOrEmpty(label) ? message : label + ": " + message;
                this.MarkError(control, message);
            }
        }

        /// <summary>Sets a progress bar to a fraction 0..1.</summary>
        public void SetProgress(string name, double fraction)
        {
            ProgressBar bar = this.Find(name) as ProgressBar;
            if (bar != null)
            {
                bar.Value = (int)Math.Round(Math.Max(0.0, Math.Min(1.0, fraction)) * bar.Maximum);
            }
        }

        /// <summary>Removes every error marker of the page.</summary>
        public void ClearAllErrors()
        {
            foreach (string name in this.errors.Keys)
            {
                this.MarkError(this.controls[name], null);
            }
            this.errors.Clear();
        }

        /// <summary>True if a control of the page has an error marker.</summary>
        public bool HasError()
        {
            return this.errors.Count > 0;
        }

        /// <summary>Replaces the page caption.</summary>
        public void ReplaceText(string text)
        {
            this.Text = text ?? "";
            if (this.Box != null)
            {
                this.Box.UpdateList();
            }
        }

        /// <summary>Repaints a control or subpanel now.</summary>
        public void Refresh(string name)
        {
            Control control = this.Find(name);
            if (control != null)
            {
                control.Refresh();
            }
        }
        #endregion

        #region Events
        /// <summary>Raises the handler when the user clicks the last control.</summary>
        public void AddClickEvent(PageEventHandler handler)
        {
            this.EventsOf(this.last).Click += handler;
        }

        /// <summary>Raises the handler when the selected index of the last control changes (user or SetSelectedIndex).</summary>
        public void AddIndexChangedEvent(PageEventHandler handler)
        {
            this.EventsOf(this.last).IndexChanged += handler;
        }

        /// <summary>Raises the handler when the user changes the selection of the last control.</summary>
        public void AddSelectionChangedEvent(PageEventHandler handler)
        {
            this.EventsOf(this.last).SelectionChanged += handler;
        }

        /// <summary>Raises the handler when the last check box changes, or the last radio button gets checked.</summary>
        public void AddCheckedChangedEvent(PageEventHandler handler)
        {
            this.EventsOf(this.last).CheckedChanged += handler;
        }

        /// <summary>Raises the handler with a canvas whenever the last control paints.</summary>
        public void AddPaintEvent(PagePaintEventHandler handler)
        {
            Control control = this.last;
            control.Paint += (s, e) =>
            {
                using (FormsCanvasClass canvas = new FormsCanvasClass(e.Graphics, control.Font, control.ClientSize))
                {
                    handler(this, new PagePaintEventArgs(control.Name, canvas));
                }
            };
        }
        #endregion

        #region Layout
        /// <summary>Puts the last control into a width group; all members get the width of the widest.</summary>
        public void SetWidthGroup(string group)
        {
            List<Control> members;
            if (this.widthGroups.TryGetValue(group, out members) == false)
            {
                members = new List<Control>();
                this.widthGroups[group] = members;
            }
            if (this.last != null && members.Contains(this.last) == false)
            {
                members.Add(this.last);
                this.last.Tag = group;
            }
            if (this.suspended.Count == 0)
            {
                this.UpdateWidthGroup(members);
            }
        }

        /// <summary>Lets the last control span the given number of columns.</summary>
        public void Span(int columns)
        {
            if (this.last == null)
            {
                return;
            }
            int span = Math.Max(1, Math.Min(columns, this.lastGrid.Columns - this.lastColumn));
            this.lastGrid.Table.SetColumnSpan(this.last, span);
            if (this.lastGrid.Row == this.lastRow)
            {
                this.lastGrid.Column = Math.Max(this.lastGrid.Column, this.lastColumn + span);
            }
        }

        /// <summary>Lets the last control fill the rest of its row; the next control starts a new row.</summary>
        public void Stretch()
        {
            if (this.last != null)
            {
                this.Span(this.lastGrid.Columns - this.lastColumn);
            }
        }

        /// <summary>Lets the last control grow horizontally with the dialog.</summary>
        public void Anchor()
        {
            if (this.last != null)
            {
                this.Grow(this.lastGrid, this.last, this.lastColumn + this.lastGrid.Table.GetColumnSpan(this.last) - 1, this.lastRow, false);
            }
        }

        /// <summary>Lets the last control (and its row) grow vertically with the dialog.</summary>
        public void AnchorVertical()
        {
            if (this.last != null)
            {
                this.Grow(this.lastGrid, this.last, this.lastColumn, this.lastRow, true);
            }
        }

        /// <summary>Lets the last control fill its cell.</summary>
        public void Fit()
        {
            if (this.last != null)
            {
                this.last.Dock = DockStyle.Fill;
            }
        }

        /// <summary>Starts a new row (nothing if the row is still empty).</summary>
        public void NextRow()
        {
            this.current.NextRow();
            this.current.CoverHolder = null;
        }

        /// <summary>Starts a one-column subpanel in the next cell.</summary>
        public void BeginSubpanel(string name)
        {
            this.BeginSubpanel(name, 1, 1);
        }

        /// <summary>Starts a subpanel spanning span cells with its own grid of the given columns.</summary>
        public void BeginSubpanel(string name, int span, int columns)
        {
            this.Begin(name, span, columns, false);
        }

        /// <summary>Starts a one-column subpanel sharing its cell with the following subpanels.</summary>
        public void BeginCoveredSubpanel(string name)
        {
            this.BeginCoveredSubpanel(name, 1, 1);
        }

        /// <summary>Starts a subpanel that shares its cell with the next subpanel at this level (alternatives shown one at a time).</summary>
        public void BeginCoveredSubpanel(string name, int span, int columns)
        {
            this.Begin(name, span, columns, true);
        }

        /// <summary>Ends the current subpanel; ignored at page level.</summary>
        public void EndSubPanel()
        {
            if (this.current.Parent != null)
            {
                this.current = this.current.Parent;
            }
        }
        #endregion

        #region Internal
        /// <summary>Appends "caption: message" lines of all errors.</summary>
        internal void AppendErrors(StringBuilder text)
        {
            foreach (string name in this.controls.Keys)
            {
                string message;
                if (this.errors.TryGetValue(name, out message))
                {
                    text.AppendLine(message);
                }
            }
        }

        /// <summary>Lays the page out once it is complete: the grids stay suspended while the page is built.</summary>
        internal void ResumeLayout()
        {
            if (this.suspended.Count > 0)
            {
                foreach (List<Control> members in this.widthGroups.Values)
                {
                    this.UpdateWidthGroup(members);
                }
                for (int i = this.suspended.Count - 1; i >= 0; i--)
                {
                    this.suspended[i].ResumeLayout(false);
                }
                this.suspended.Clear();
                this.Container.PerformLayout();
            }
        }

        /// <summary>Preferred size of the page content.</summary>
        internal Size GetPreferredSize()
        {
            this.ResumeLayout();
            Size size = this.root.Table.GetPreferredSize(Size.Empty);
            return new Size(Math.Min(size.Width, 1200), Math.Min(size.Height, 800));
        }

        private static Label NewLabel(string text)
        {
            return new Label { Text = text ?? "", AutoSize = true, TextAlign = ContentAlignment.MiddleLeft, Margin = new Padding(3, 6, 3, 3) };
        }

        private static void FillItems<T>(System.Collections.IList target, IList<T> items)
        {
            if (items != null)
            {
                foreach (T item in items)
                {
                    target.Add(item);
                }
            }
        }

        /// <summary>The text with every line break as CR LF, as a multi-line text box shows them.</summary>
        private static string WindowsLines(string text)
        {
            return text.Replace("\r\n", "\n").Replace("\n", "\r\n");
        }

        private TextBox InsertMultiline(string name, string text, int width, int lines, bool readOnly)
        {
            TextBox box = new TextBox { Multiline = true, ReadOnly = readOnly, ScrollBars = ScrollBars.Vertical, WordWrap = true };
            box.Size = new Size(width * CharWidth, lines * box.Font.Height + 8);
            box.Text = WindowsLines(text ?? "");
            this.Place(name, box);
            return box;
        }

        private void Place(string name, Control control)
        {
            string caption = this.pendingCaption;
            this.pendingCaption = null;
            control.Name = name ?? "";
            this.current.CoverHolder = null;
            this.current.Add(control, 1);
            this.last = control;
            this.lastGrid = this.current;
            this.lastColumn = this.current.Column - 1;
            this.lastRow = this.current.Row;
            if (string.IsNullOrEmpty(caption) == false)
            {
                this.captions[control] = caption.TrimEnd(':', ' ');
            }
            this.Register(name, control);
        }

        private void Register(string name, Control control)
        {
            if (string.IsNullOrEmpty(name) == false)
            {
                this.controls[name] = control;
            }
        }

        private void Begin(string name, int span, int columns, bool covered)
        {
            GridClass parent = this.current;
            GridClass grid = new GridClass(Math.Max(1, columns)) { Parent = parent };
            if (this.suspended.Count > 0)
            {
                grid.Table.SuspendLayout();
                this.suspended.Add(grid.Table);
            }
            grid.Table.Name = name ?? "";
            if (parent.CoverHolder != null)
            {
                grid.Host = parent.CoverHolder;
                grid.HostColumn = parent.CoverColumn;
                grid.HostRow = parent.CoverRow;
                AddRow(parent.CoverHolder, grid.Table);
                this.ApplyCover(parent.CoverHolder);
            }
            else
            {
                Control host = grid.Table;
                if (covered)
                {
                    TableLayoutPanel holder = new TableLayoutPanel { ColumnCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = Padding.Empty };
                    if (this.suspended.Count > 0)
                    {
                        holder.SuspendLayout();
                        this.suspended.Add(holder);
                    }
                    holder.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                    this.coverHolders.Add(holder);
                    AddRow(holder, grid.Table);
                    host = holder;
                }
                parent.Add(host, Math.Max(1, Math.Min(span, parent.Columns)));
                grid.Host = host;
                grid.HostColumn = parent.Column - parent.Table.GetColumnSpan(host);
                grid.HostRow = parent.Row;
                if (covered)
                {
                    parent.CoverHolder = (TableLayoutPanel)host;
                    parent.CoverColumn = grid.HostColumn;
                    parent.CoverRow = grid.HostRow;
                }
            }
            if (covered == false)
            {
                parent.CoverHolder = null;
            }
            this.Register(name, grid.Table);
            this.current = grid;
        }

        private static void AddRow(TableLayoutPanel holder, Control control)
        {
            holder.RowCount = holder.Controls.Count + 1;
            holder.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            holder.Controls.Add(control, 0, holder.Controls.Count);
        }

        /// <summary>Makes a control grow with the dialog, and every enclosing subpanel with it.</summary>
        private void Grow(GridClass grid, Control control, int column, int row, bool vertical)
        {
            while (true)
            {
                if (vertical)
                {
                    control.Anchor |= AnchorStyles.Top | AnchorStyles.Bottom;
                    grid.EnsureRow(row);
                    grid.Table.RowStyles[row] = new RowStyle(SizeType.Percent, 100F);
                }
                else
                {
                    control.Anchor |= AnchorStyles.Left | AnchorStyles.Right;
                    // A control spanning a column that grows already grows with it; a second growing
                    // column would split the extra width and squeeze the first one.
                    int span = grid.Table.GetColumnSpan(control);
                    if (Enumerable.Range(column - span + 1, span).All(c => grid.Table.ColumnStyles[c].SizeType != SizeType.Percent))
                    {
                        grid.Table.ColumnStyles[column] = new ColumnStyle(SizeType.Percent, 100F);
                    }
                }
                if (grid.Parent == null)
                {
                    if (vertical)
                    {
                        grid.Table.Dock = DockStyle.Fill;
                    }
                    return;
                }
                Control host = grid.Host;
                if (host != grid.Table)
                {
                    grid.Table.Anchor |= vertical ? AnchorStyles.Top | AnchorStyles.Bottom : AnchorStyles.Left | AnchorStyles.Right;
                    ((TableLayoutPanel)host).ColumnStyles[0] = new ColumnStyle(SizeType.Percent, 100F);
                }
                control = host;
                column = vertical ? grid.HostColumn : grid.HostColumn + grid.Parent.Table.GetColumnSpan(host) - 1;
                row = grid.HostRow;
                grid = grid.Parent;
            }
        }

        private void UpdateWidthGroups(Control control)
        {
            string group = control.Tag as string;
            List<Control> members;
            if (group != null && this.widthGroups.TryGetValue(group, out members))
            {
                this.UpdateWidthGroup(members);
            }
        }

        private void UpdateWidthGroup(List<Control> members)
        {
            // Group widths only grow, so each member is touched only when the widest member grew.
            int width = 0;
            foreach (Control member in members)
            {
                width = Math.Max(width, member.AutoSize ? member.GetPreferredSize(Size.Empty).Width : member.Width);
            }
            foreach (Control member in members)
            {
                if (member.MinimumSize.Width != width)
                {
                    member.MinimumSize = new Size(width, 0);
                }
                if (member.AutoSize == false && member.Width != width)
                {
                    member.Width = width;
                }
            }
        }

        /// <summary>Shows an error as a red background with the message as tool tip; null restores the control.</summary>
        private void MarkError(Control control, string message)
        {
            Color normal;
            if (message == null)
            {
                if (this.normalColors.TryGetValue(control, out normal))
                {
                    control.BackColor = normal;
                    this.normalColors.Remove(control);
                }
                this.errorTip.SetToolTip(control, null);
                return;
            }
            if (this.normalColors.ContainsKey(control) == false)
            {
                this.normalColors[control] = control.BackColor;
            }
            control.BackColor = Color.FromArgb(255, 200, 200);
            this.errorTip.SetToolTip(control, message);
        }

        private string CaptionOf(Control control)
        {
            string caption;
            return this.captions.TryGetValue(control, out caption) ? caption : "";
        }

        private Control Find(string name)
        {
            Control control;
            return name != null && this.controls.TryGetValue(name, out control) ? control : null;
        }

        private Control Get(string name)
        {
            Control control = this.Find(name);
            if (control == null)
            {
                throw new KeyNotFoundException("Page '" + this.Name + "' has no control named '" + name + "'.");
            }
            return control;
        }

        private EventsClass EventsOf(Control control)
        {
            EventsClass set;
            if (this.events.TryGetValue(control, out set))
            {
                return set;
            }
            set = new EventsClass();
            this.events[control] = set;
            control.Click += (s, e) => this.Raise(control, x => x.Click);
            if (control is ComboBox)
            {
                ((ComboBox)control).SelectedIndexChanged += (s, e) => this.UserSelection(control);
            }
            else if (control is ListBox)
            {
                ((ListBox)control).SelectedIndexChanged += (s, e) => this.UserSelection(control);
            }
            else if (control is CheckBox)
            {
                ((CheckBox)control).CheckedChanged += (s, e) => this.UserChecked(control, true);
            }
            else if (control is RadioButton)
            {
                ((RadioButton)control).CheckedChanged += (s, e) => this.UserChecked(control, ((RadioButton)control).Checked);
            }
            return set;
        }

        private void UserSelection(Control control)
        {
            if (this.busy == 0)
            {
                this.replacedLists.Remove(control);
                this.Raise(control, x => x.IndexChanged);
                this.Raise(control, x => x.SelectionChanged);
            }
        }

        private void UserChecked(Control control, bool raise)
        {
            if (this.busy == 0 && raise)
            {
                this.Raise(control, x => x.CheckedChanged);
            }
        }

        private void Raise(Control control, Func<EventsClass, PageEventHandler> kind)
        {
            EventsClass set;
            if (this.events.TryGetValue(control, out set))
            {
                PageEventHandler handler = kind(set);
                if (handler != null)
                {
                    handler(this, new PageEventArgs(control.Name));
                }
            }
        }

        /// <summary>Handlers attached to one control.</summary>
        private class EventsClass
        {
            public PageEventHandler Click;
            public PageEventHandler IndexChanged;
            public PageEventHandler SelectionChanged;
            public PageEventHandler CheckedChanged;
        }

        /// <summary>One grid level: the page itself or a subpanel.</summary>
        private class GridClass
        {
            public GridClass(int columns)
            {
                this.Columns = columns;
                this.Table = new TableLayoutPanel { ColumnCount = columns, RowCount = 1, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, Margin = Padding.Empty };
                for (int i = 0; i < columns; i++)
                {
                    this.Table.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
                }
                this.Table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
            }

            public TableLayoutPanel Table { get; }

            public int Columns { get; }

            public int Row { get; private set; }

            public int Column { get; set; }

            public GridClass Parent { get; set; }

            /// <summary>The control holding this subpanel in the parent's cell (the table or a cover holder).</summary>
            public Control Host { get; set; }

            public int HostColumn { get; set; }

            public int HostRow { get; set; }

            /// <summary>Open stack of covered subpanels at this level.</summary>
            public TableLayoutPanel CoverHolder { get; set; }

            public int CoverColumn { get; set; }

            public int CoverRow { get; set; }

            public void Add(Control control, int span)
            {
                if (this.Column >= this.Columns || this.Column + span > this.Columns)
                {
                    this.NextRow();
                }
                this.EnsureRow(this.Row);
                this.Table.Controls.Add(control, this.Column, this.Row);
                if (span > 1)
                {
                    this.Table.SetColumnSpan(control, span);
                }
                this.Column += span;
            }

            public void NextRow()
            {
                if (this.Column > 0)
                {
                    this.Row++;
                    this.Column = 0;
                }
            }

            public void EnsureRow(int row)
            {
                while (this.Table.RowStyles.Count <= row)
                {
                    this.Table.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                }
                if (this.Table.RowCount <= row)
                {
                    this.Table.RowCount = row + 1;
                }
            }
        }
        #endregion
    }
}
