// Replacement for the maker's library MelriNo.Forms: named dialogs and the registry of the open ones.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelriNo.Forms
{
    /// <summary>A dialog with a dotted name, registered with DialogManager while it is open.</summary>
    public class ManagedDialogClass
    {
        /// <summary>Creates the dialog; name is its key in DialogManager ("Parent.Child").</summary>
        public ManagedDialogClass(string name)
        {
            this.Name = name ?? "";
            this.BaseDialog = new DialogClass();
            this.BaseDialog.Opened += (s, e) => DialogManager.Register(this);
            this.BaseDialog.Closed += (s, e) => DialogManager.Unregister(this);
        }

        /// <summary>Key in DialogManager.</summary>
        public string Name { get; }

        /// <summary>The window.</summary>
        public DialogClass BaseDialog { get; }

        /// <summary>Shows the dialog modeless (or brings it to the front).</summary>
        public void Show()
        {
            DialogManager.Register(this);
            this.BaseDialog.Show();
        }

        /// <summary>Closes the dialog (Closing handlers may refuse).</summary>
        public void Close()
        {
            this.BaseDialog.Close();
        }
    }

    /// <summary>Registry of the open managed dialogs by name.</summary>
    public static class DialogManager
    {
        private static readonly List<ManagedDialogClass> dialogs = new List<ManagedDialogClass>();

        /// <summary>Brings the open dialog of this name to the front; false if none is open.</summary>
        public static bool Show(string name)
        {
            ManagedDialogClass dialog = dialogs.FirstOrDefault(d => d.Name == name);
            if (dialog == null)
            {
                return false;
            }
            dialog.BaseDialog.Show();
            return true;
        }

        /// <summary>True if a dialog of this name is open.</summary>
        public static bool IsOpen(string name)
        {
            return dialogs.Any(d => d.Name == name);
        }

        /// <summary>Closes every open dialog whose name starts with the prefix; false if one refused.</summary>
        public static bool CloseByNamePath(string namePrefix)
        {
            bool result = true;
            foreach (ManagedDialogClass dialog in dialogs.Where(d => d.Name.StartsWith(namePrefix, StringComparison.Ordinal)).ToList())
            {
                result &= dialog.BaseDialog.TryClose();
            }
            return result;
        }

        internal static void Register(ManagedDialogClass dialog)
        {
            if (dialogs.Contains(dialog) == false)
            {
                dialogs.Add(dialog);
            }
        }

        internal static void Unregister(ManagedDialogClass dialog)
        {
            dialogs.Remove(dialog);
        }
    }
}
