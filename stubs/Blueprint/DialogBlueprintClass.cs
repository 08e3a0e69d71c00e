// Replacement for the maker's library MelriNo.Blueprint.Forms: a reusable description of a dialog's frame.
using System.Drawing;
using MelriNo.Forms;

namespace MelriNo.Blueprint.Forms
{
    /// <summary>Window text, header caption and sizes that can be applied to any dialog.</summary>
    public class DialogBlueprintClass
    {
        /// <summary>Window title.</summary>
        public string Text { get; set; } = "";

        /// <summary>Header caption.</summary>
        public string Caption { get; set; } = "";

        /// <summary>Start size; empty keeps the size the dialog computes.</summary>
        public Size StartSize { get; set; }

        /// <summary>Minimum size; empty sets none.</summary>
        public Size MinimumSize { get; set; }

        /// <summary>Gives the dialog this frame.</summary>
        public void ApplyTo(DialogClass dialog)
        {
            dialog.Form.Text = this.Text;
            dialog.Header.Caption = this.Caption;
            if (this.StartSize.IsEmpty == false)
            {
                dialog.StartSize = this.StartSize;
            }
            if (this.MinimumSize.IsEmpty == false)
            {
                dialog.MinimumSize = this.MinimumSize;
            }
        }
    }
}
