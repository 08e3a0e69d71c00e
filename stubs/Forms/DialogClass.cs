// Replacement for the maker's library MelriNo.Forms: a dialog window with header, page box and footer.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Forms
{
    /// <summary>A WinForms window made of a header strip, a page box and a footer button bar.</summary>
    public class DialogClass
    {
        private readonly Timer timer = new Timer();
        private MessageResultEnum result = MessageResultEnum.Cancel;
        private bool closeConfirmed;
        private bool closed;
        private bool sizeSet;
        private bool locked;
        private bool growing;

        /// <summary>Creates the window and its parts.</summary>
        public DialogClass()
        {
            this.Form = new Form();
            this.Form.StartPosition = FormStartPosition.CenterScreen;
            this.Form.ShowInTaskbar = true;
            this.Header = new HeaderClass();
            this.Footer = new FooterClass(this);
            this.PageBox = new PageBoxClass();
            this.Form.Controls.Add(this.Header.Control);
            this.Form.Controls.Add(this.Footer.Control);
            this.Form.Controls.Add(this.PageBox.Control);
            this.PageBox.Control.BringToFront();
            this.Form.Load += this.FormLoad;
            this.PageBox.PageLayout += this.PageLayout;
            this.Form.Shown += (s, e) => this.Opened?.Invoke(this, EventArgs.Empty);
            this.Form.FormClosing += this.FormClosing;
            this.Form.FormClosed += this.FormClosed;
            this.timer.Tick += (s, e) => this.TimerTick?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>The header strip (caption and icon).</summary>
        public HeaderClass Header { get; }

        /// <summary>The footer button bar.</summary>
        public FooterClass Footer { get; }

        /// <summary>The pages.</summary>
        public PageBoxClass PageBox { get; }

        /// <summary>The underlying window.</summary>
        public Form Form { get; }

        /// <summary>Initial window size.</summary>
        public Size StartSize
        {
            set
            {
                this.Form.Size = value;
                this.sizeSet = true;
            }
        }

        /// <summary>Smallest window size.</summary>
        public Size MinimumSize
        {
            set { this.Form.MinimumSize = value; }
        }

        /// <summary>Interval of the dialog timer in milliseconds.</summary>
        public int TimerInterval
        {
            set { this.timer.Interval = Math.Max(1, value); }
        }

        /// <summary>Runs or stops the dialog timer.</summary>
        public bool TimerEnabled
        {
            set { this.timer.Enabled = value && !this.closed; }
        }

        /// <summary>While true every request to close the dialog is refused (except application exit).</summary>
        public bool DisableUnwantedClosing { get; set; }

        /// <summary>True once the window has been shown and not closed yet.</summary>
        public bool IsOpen
        {
            get { return this.Form.Visible && !this.closed; }
        }

        /// <summary>Raised at each tick of the dialog timer.</summary>
        public event DialogEventHandler TimerTick;

        /// <summary>Raised before the dialog closes; a handler may cancel.</summary>
        public event DialogCancelEventHandler Closing;

        /// <summary>Raised after the dialog closed.</summary>
        public event DialogEventHandler Closed;

        /// <summary>Raised when the window has been shown.</summary>
        internal event EventHandler Opened;

        /// <summary>Shows the dialog modally; returns the result of CloseModal or of the closing footer button.</summary>
        public MessageResultEnum ShowModal()
        {
            this.result = MessageResultEnum.Cancel;
            this.Form.ShowDialog();
            return this.result;
        }

        /// <summary>Shows the dialog modeless, or brings it to the front when already shown.</summary>
        public void Show()
        {
            if (this.Form.Visible)
            {
                if (this.Form.WindowState == FormWindowState.Minimized)
                {
                    this.Form.WindowState = FormWindowState.Normal;
                }
                this.Form.Activate();
                this.Form.BringToFront();
            }
            else
            {
                this.Form.Show();
            }
        }

        /// <summary>Ends the dialog with the given result.</summary>
        public void CloseModal(MessageResultEnum result)
        {
            if (this.TryClose())
            {
                this.result = result;
            }
        }

        /// <summary>Closes the dialog: raises Closing (cancelable), then Closed.</summary>
        public void Close()
        {
            this.TryClose();
        }

        /// <summary>Closes the dialog unless a Closing handler or DisableUnwantedClosing refuses; true when it closes.</summary>
        internal bool TryClose()
        {
            if (this.closed || this.closeConfirmed)
            {
                return true;
            }
            if (this.AllowClose() == false)
            {
                return false;
            }
            this.closeConfirmed = true;
            if (this.Form.Visible)
            {
                this.Form.Close();
            }
            else
            {
                this.FinishClose();
            }
            return true;
        }

        /// <summary>Blocks user input (while a device job runs).</summary>
        public void Lock()
        {
            if (this.locked == false)
            {
                this.locked = true;
                this.PageBox.Control.Enabled = false;
                this.Footer.Control.Enabled = false;
                this.Form.UseWaitCursor = true;
            }
        }

        /// <summary>Allows user input again; harmless when not locked.</summary>
        public void Unlock()
        {
            if (this.locked)
            {
                this.locked = false;
                this.PageBox.Control.Enabled = true;
                this.Footer.Control.Enabled = true;
                this.Form.UseWaitCursor = false;
            }
        }

        /// <summary>Result the footer gives to a dialog closed by one of its buttons.</summary>
        internal void CloseByButton(FooterButtonEnum button)
        {
            if (this.closed || this.closeConfirmed)
            {
                return;
            }
            MessageResultEnum buttonResult;
            switch (button)
            {
                case FooterButtonEnum.Cancel:
                case FooterButtonEnum.Close:
                    buttonResult = MessageResultEnum.Cancel;
                    break;
                case FooterButtonEnum.Yes:
                    buttonResult = MessageResultEnum.Yes;
                    break;
                case FooterButtonEnum.No:
                    buttonResult = MessageResultEnum.No;
                    break;
                default:
                    buttonResult = MessageResultEnum.Ok;
                    break;
            }
            this.CloseModal(buttonResult);
        }

        private bool AllowClose()
        {
            if (this.DisableUnwantedClosing)
            {
                return false;
            }
            DialogCancelEventArgs e = new DialogCancelEventArgs();
            this.Closing?.Invoke(this, e);
            return e.Cancel == false;
        }

        private void FormLoad(object sender, EventArgs e)
        {
            if (this.sizeSet == false)
            {
                Size content = this.PageBox.GetPreferredContentSize();
                Rectangle screen = Screen.FromControl(this.Form).WorkingArea;
                int width = Math.Max(content.Width, this.Footer.Control.PreferredSize.Width) + 40;
                int height = content.Height + this.Header.Control.Height + this.Footer.Control.PreferredSize.Height + 60;
                this.Form.Size = new Size(Math.Min(Math.Max(width, 300), screen.Width), Math.Min(Math.Max(height, 200), screen.Height));
            }
        }

        /// <summary>Grows a dialog without a StartSize when the shown page needs more room (wizard steps).</summary>
        private void PageLayout(object sender, EventArgs e)
        {
            if (this.sizeSet || this.Form.Visible == false || this.growing)
            {
                return;
            }
            Size needed = this.PageBox.GetPreferredCurrentSize() + new Size(24, 24);
            Size room = this.PageBox.Control.ClientSize;
            if (needed.Width > room.Width || needed.Height > room.Height)
            {
                Rectangle screen = Screen.FromControl(this.Form).WorkingArea;
                this.growing = true;
                this.Form.Size = new Size(
                    Math.Min(this.Form.Width + Math.Max(0, needed.Width - room.Width), screen.Width),
                    Math.Min(this.Form.Height + Math.Max(0, needed.Height - room.Height), screen.Height));
                this.growing = false;
            }
        }

        private void FormClosing(object sender, FormClosingEventArgs e)
        {
            if (this.closeConfirmed || e.CloseReason == CloseReason.ApplicationExitCall || e.CloseReason == CloseReason.WindowsShutDown)
            {
                return;
            }
            if (this.AllowClose() == false)
            {
                e.Cancel = true;
            }
            else
            {
                this.closeConfirmed = true;
            }
        }

        private void FormClosed(object sender, FormClosedEventArgs e)
        {
            this.FinishClose();
        }

        private void FinishClose()
        {
            if (this.closed == false)
            {
                this.closed = true;
                this.timer.Stop();
                // A closed dialog is never laid out again: the message boxes and prompts it owned would otherwise lay
                // it out from their finalizer, which under Mono fails (and ends the program) at exit.
                this.Form.SuspendLayout();
                this.Closed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>The header strip of a dialog: an icon and a caption line.</summary>
    public class HeaderClass
    {
        private readonly Label caption = new Label();
        private readonly PictureBox icon = new PictureBox();

        internal HeaderClass()
        {
            this.Control = new Panel { Dock = DockStyle.Top, Height = 44, BackColor = SystemColors.Window };
            this.icon.SetBounds(6, 6, 32, 32);
            this.icon.SizeMode = PictureBoxSizeMode.Zoom;
            this.caption.AutoSize = false;
            this.caption.SetBounds(44, 6, 400, 32);
            this.caption.Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
            this.caption.TextAlign = ContentAlignment.MiddleLeft;
            this.caption.Font = new Font(SystemFonts.DefaultFont.FontFamily, 12F, FontStyle.Bold);
            this.caption.Name = "HeaderCaption";
            this.Control.Controls.Add(this.icon);
            this.Control.Controls.Add(this.caption);
            this.Control.Resize += (s, e) => this.caption.Width = Math.Max(10, this.Control.Width - 50);
        }

        /// <summary>The caption line.</summary>
        public string Caption
        {
            set { this.caption.Text = value ?? ""; }
        }

        /// <summary>The icon left of the caption.</summary>
        public Image Icon
        {
            set { this.icon.Image = value; }
        }

        internal Panel Control { get; }
    }
}
