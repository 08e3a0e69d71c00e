// Replacement for the maker's library MelriNo.Forms: the container of a dialog's pages, one of them current.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace MelriNo.Forms
{
    /// <summary>Holds the pages of a dialog; shows the current one and optionally a list of all pages marking the current one.</summary>
    public class PageBoxClass
    {
        private readonly List<PageClass> pages = new List<PageClass>();
        private readonly Panel content = new Panel { Dock = DockStyle.Fill };
        private readonly ListBox list = new ListBox { Dock = DockStyle.Left, Width = 160, IntegralHeight = false, Name = "PageList" };
        private ListVisibilityEnum listVisibility = ListVisibilityEnum.None;
        private bool autoScroll = true;
        private bool listUpdating;

        /// <summary>When the list of pages is shown.</summary>
        public enum ListVisibilityEnum
        {
            /// <summary>Never shown.</summary>
            None,
            /// <summary>Never shown (same as None).</summary>
            Off = None,
            /// <summary>The owner moves between the pages with its own buttons: not shown.</summary>
            Auto,
            /// <summary>Shown.</summary>
            On
        }

        internal PageBoxClass()
        {
            this.Control = new Panel { Dock = DockStyle.Fill };
            this.Control.Controls.Add(this.content);
            this.Control.Controls.Add(this.list);
            this.content.BringToFront();
            this.list.SelectedIndexChanged += this.ListSelectedIndexChanged;
            this.UpdateList();
        }

        /// <summary>Raised when a page became the current one.</summary>
        public event PageBoxEventHandler PageSelected;

        /// <summary>The page shown.</summary>
        public PageClass CurrentPage { get; private set; }

        /// <summary>Page by position.</summary>
        public PageClass this[int index]
        {
            get { return this.pages[index]; }
        }

        /// <summary>Visibility of the page list.</summary>
        public ListVisibilityEnum ListVisibility
        {
            set
            {
                this.listVisibility = value;
                this.UpdateList();
            }
        }

        /// <summary>Whether a click in the page list selects the page (false: the owner's buttons move between pages).</summary>
        public bool ListSelectable { get; set; }

        /// <summary>Whether pages scroll when larger than the box.</summary>
        public bool AutoScroll
        {
            set
            {
                this.autoScroll = value;
                foreach (PageClass page in this.pages)
                {
                    page.Container.AutoScroll = value;
                }
            }
        }

        internal Panel Control { get; }

        /// <summary>Raised when the layout of a page changed (controls shown, hidden or resized).</summary>
        internal event EventHandler PageLayout;

        /// <summary>Appends a page; the first page becomes the current one.</summary>
        public void Add(PageClass page)
        {
            this.Attach(page, this.pages.Count);
            if (this.CurrentPage == null)
            {
                this.Show(page);
            }
        }

        /// <summary>Makes the named page current and raises PageSelected.</summary>
        public void Select(string pageName)
        {
            PageClass page = this.Find(pageName);
            if (page != null)
            {
                this.Show(page);
            }
        }

        /// <summary>Removes the named page.</summary>
        public void Remove(string pageName)
        {
            PageClass page = this.Find(pageName);
            if (page == null)
            {
                return;
            }
            this.Detach(page);
            this.UpdateList();
            if (this.CurrentPage == page)
            {
                this.CurrentPage = null;
                if (this.pages.Count > 0)
                {
                    this.Show(this.pages[0]);
                }
            }
        }

        /// <summary>Puts the page in place of the existing page of the same name.</summary>
        public void Replace(PageClass page)
        {
            PageClass old = this.Find(page.Name);
            if (old == null)
            {
                this.Add(page);
                return;
            }
            if (old == page)
            {
                return;
            }
            this.Attach(page, this.Detach(old));
            if (this.CurrentPage == old)
            {
                this.Show(page);
            }
        }

        /// <summary>True if a page of this name is in the box.</summary>
        public bool Exists(string pageName)
        {
            return this.Find(pageName) != null;
        }

        /// <summary>True if any page holds an error marker.</summary>
        public bool HasError()
        {
            return this.pages.Exists(p => p.HasError());
        }

        /// <summary>Shows the error texts (of the current page, else of all pages) in a message.</summary>
        public void ShowErrorMessages()
        {
            StringBuilder text = new StringBuilder();
            if (this.CurrentPage != null)
            {
                this.CurrentPage.AppendErrors(text);
            }
            if (text.Length == 0)
            {
                this.pages.ForEach(p => p.AppendErrors(text));
            }
            if (text.Length > 0)
            {
                StandardWindows.ShowMessage(MessageIconEnum.Warning, "", text.ToString().TrimEnd(), MessageButtonsEnum.Ok);
            }
        }

        /// <summary>Preferred size of the largest page.</summary>
        internal Size GetPreferredContentSize()
        {
            Size size = new Size(200, 100);
            foreach (PageClass page in this.pages)
            {
                Size preferred = page.GetPreferredSize();
                size = new Size(Math.Max(size.Width, preferred.Width), Math.Max(size.Height, preferred.Height));
            }
            if (this.list.Visible)
            {
                size.Width += this.list.Width;
            }
            return size;
        }

        /// <summary>Preferred size of the current page and the list beside it.</summary>
        internal Size GetPreferredCurrentSize()
        {
            Size size = this.CurrentPage == null ? Size.Empty : this.CurrentPage.GetPreferredSize();
            if (this.list.Visible)
            {
                size.Width += this.list.Width;
            }
            return size;
        }

        private PageClass Find(string pageName)
        {
            return this.pages.Find(p => p.Name == pageName);
        }

        private void Attach(PageClass page, int index)
        {
            if (page.Box != null && page.Box != this)
            {
                page.Box.Remove(page.Name);
            }
            page.Box = this;
            page.ResumeLayout();
            page.Container.Visible = false;
            page.Container.Dock = DockStyle.Fill;
            page.Container.AutoScroll = this.autoScroll;
            page.Container.Layout += (s, e) => this.PageLayout?.Invoke(this, EventArgs.Empty);
            this.pages.Insert(index, page);
            this.content.Controls.Add(page.Container);
            this.UpdateList();
        }

        /// <summary>Takes the page out of the box; returns the position it had.</summary>
        private int Detach(PageClass page)
        {
            int index = this.pages.IndexOf(page);
            this.pages.RemoveAt(index);
            this.content.Controls.Remove(page.Container);
            page.Box = null;
            return index;
        }

        /// <summary>Marks the current page in the page list without taking it for a user's click.</summary>
        private void SelectInList()
        {
            this.listUpdating = true;
            this.list.SelectedIndex = this.CurrentPage == null ? -1 : this.pages.IndexOf(this.CurrentPage);
            this.listUpdating = false;
        }

        private void Show(PageClass page)
        {
            foreach (PageClass other in this.pages)
            {
                other.Container.Visible = other == page;
            }
            this.CurrentPage = page;
            this.SelectInList();
            this.PageSelected?.Invoke(this, new PageBoxEventArgs(page));
        }

        /// <summary>Refreshes the page list texts and its visibility.</summary>
        internal void UpdateList()
        {
            this.listUpdating = true;
            this.list.Items.Clear();
            foreach (PageClass page in this.pages)
            {
                this.list.Items.Add(page.Text);
            }
            this.SelectInList();
            this.list.Visible = this.listVisibility == ListVisibilityEnum.On;
        }

        /// <summary>
        /// A click in the page list selects that page when the list is selectable; otherwise the list only shows
        /// where the user is, and the click is turned back to the current page.
        /// </summary>
        private void ListSelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.listUpdating || this.list.SelectedIndex < 0 || this.pages[this.list.SelectedIndex] == this.CurrentPage)
            {
                return;
            }
            if (this.ListSelectable)
            {
                this.Show(this.pages[this.list.SelectedIndex]);
            }
            else if (this.CurrentPage != null)
            {
                this.SelectInList();
            }
        }
    }
}
