// Replacement for the maker's library MelriNo.Forms: the button bar at the bottom of a dialog.
using System.Collections.Generic;
using System.Windows.Forms;

namespace MelriNo.Forms
{
    /// <summary>The footer of a dialog: a row of buttons identified by FooterButtonEnum.</summary>
    public class FooterClass
    {
        private readonly DialogClass dialog;
        private readonly Dictionary<FooterButtonEnum, Button> buttons = new Dictionary<FooterButtonEnum, Button>();

        internal FooterClass(DialogClass dialog)
        {
            this.dialog = dialog;
            this.Control = new FlowLayoutPanel
            {
                Dock = DockStyle.Bottom,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                FlowDirection = FlowDirection.LeftToRight,
                WrapContents = true,
                Padding = new Padding(6)
            };
        }

        /// <summary>Raised for every button click; handlers filter on e.Button.</summary>
        public event FooterEventHandler ButtonClick;

        internal FlowLayoutPanel Control { get; }

        /// <summary>Adds a predefined button with its standard text.</summary>
        public void InsertStandardButton(FooterButtonEnum button)
        {
            this.Insert(button, StandardText(button));
        }

        /// <summary>Adds a button with an own text under the given id.</summary>
        public void InsertApplicationSpecificButton(string text, FooterButtonEnum id)
        {
            this.Insert(id, text);
        }

        /// <summary>Adds the buttons of a message button set.</summary>
        public void InsertMessageButtons(MessageButtonsEnum buttons)
        {
            switch (buttons)
            {
                case MessageButtonsEnum.YesNo:
                    this.InsertStandardButton(FooterButtonEnum.Yes);
                    this.InsertStandardButton(FooterButtonEnum.No);
                    break;
                case MessageButtonsEnum.OkCancel:
                    this.InsertStandardButton(FooterButtonEnum.Ok);
                    this.InsertStandardButton(FooterButtonEnum.Cancel);
                    break;
                default:
                    this.InsertStandardButton(FooterButtonEnum.Ok);
                    break;
            }
        }

        /// <summary>Enables or disables a button; a button not in the footer is ignored.</summary>
        public void SetEnabled(FooterButtonEnum button, bool enabled)
        {
            Button control;
            if (this.buttons.TryGetValue(button, out control) && control.Enabled != enabled)
            {
                control.Enabled = enabled;
            }
        }

        /// <summary>Changes the text of a button; a button not in the footer is ignored.</summary>
        public void SetText(FooterButtonEnum button, string text)
        {
            Button control;
            if (this.buttons.TryGetValue(button, out control))
            {
                control.Text = text;
            }
        }

        private void Insert(FooterButtonEnum id, string text)
        {
            Button control;
            if (this.buttons.TryGetValue(id, out control) == false)
            {
                control = new Button { Name = id.ToString(), AutoSize = true, MinimumSize = new System.Drawing.Size(80, 0) };
                control.Click += (s, e) => this.OnClick(id);
                this.buttons[id] = control;
                this.Control.Controls.Add(control);
            }
            control.Text = text;
        }

        private void OnClick(FooterButtonEnum id)
        {
            bool close = id == FooterButtonEnum.Ok || id == FooterButtonEnum.Cancel || id == FooterButtonEnum.Yes
                || id == FooterButtonEnum.No || id == FooterButtonEnum.Close;
            FooterEventArgs e = new FooterEventArgs(id, this.dialog, close);
            this.ButtonClick?.Invoke(this, e);
            if (e.CloseDialog)
            {
                this.dialog.CloseByButton(id);
            }
        }

        private static string StandardText(FooterButtonEnum button)
        {
            switch (button)
            {
                case FooterButtonEnum.Ok: return "OK";
                case FooterButtonEnum.Backward: return "< Back";
                case FooterButtonEnum.WatchStart: return "Start";
                case FooterButtonEnum.WatchStop: return "Stop";
                case FooterButtonEnum.WatchDelete: return "Delete";
                default: return button.ToString();
            }
        }
    }
}
