// Replacement for the maker's library MelriNo.Forms: message boxes and file and folder prompts.
using System;
using System.IO;
using System.Windows.Forms;
using MelriNo.Io;

namespace MelriNo.Forms
{
    /// <summary>The common windows: messages and prompts for files and folders.</summary>
    public static class StandardWindows
    {
        /// <summary>
        /// Unattended runs (tests) set this to answer in place of the user. It gets the window kind
        /// ("Message", "Save", "Folder", "Open") and the window's text; for a message it returns the name of the
        /// MessageResultEnum to give, for a prompt the chosen path ("" or null = cancelled).
        /// </summary>
        public static Func<string, string, string> AutoAnswer;

        /// <summary>Shows an information message with an OK button.</summary>
        public static MessageResultEnum ShowMessage(string text)
        {
            return ShowMessage(MessageIconEnum.Information, "", text, MessageButtonsEnum.Ok);
        }

        /// <summary>Shows a message; returns the button the user chose.</summary>
        public static MessageResultEnum ShowMessage(MessageIconEnum icon, string caption, string text, MessageButtonsEnum buttons)
        {
            if (AutoAnswer != null)
            {
                return (MessageResultEnum)Enum.Parse(typeof(MessageResultEnum), AutoAnswer("Message", caption + "\n" + text), true);
            }
            MessageBoxButtons boxButtons = buttons == MessageButtonsEnum.YesNo ? MessageBoxButtons.YesNo
                : buttons == MessageButtonsEnum.OkCancel ? MessageBoxButtons.OKCancel : MessageBoxButtons.OK;
            MessageBoxIcon boxIcon = icon == MessageIconEnum.Question ? MessageBoxIcon.Question
                : icon == MessageIconEnum.Warning ? MessageBoxIcon.Warning
                : icon == MessageIconEnum.Error ? MessageBoxIcon.Error : MessageBoxIcon.Information;
            switch (MessageBox.Show(text ?? "", caption ?? "", boxButtons, boxIcon))
            {
                case DialogResult.Yes:
                    return MessageResultEnum.Yes;
                case DialogResult.No:
                    return MessageResultEnum.No;
                case DialogResult.OK:
                    return MessageResultEnum.Ok;
                default:
                    return MessageResultEnum.Cancel;
            }
        }

        /// <summary>Shows the error message of a failed result; a success shows nothing.</summary>
        public static void ShowResultMessage(ResultClass result)
        {
            if (result == null)
            {
                ShowMessage(MessageIconEnum.Error, "", "The operation failed.", MessageButtonsEnum.Ok);
            }
            else if (result == false)
            {
                ShowMessage(MessageIconEnum.Error, "", result.ErrorMessage, MessageButtonsEnum.Ok);
            }
        }

        /// <summary>Asks for a file to save to; null when cancelled.</summary>
        public static PathClass PromptForSave(PathClass initialFile, string defaultExtension, string filter)
        {
            string initial = PathClass.IsNullOrEmpty(initialFile) ? "" : initialFile.LocalPath;
            if (AutoAnswer != null)
            {
                return ToPath(AutoAnswer("Save", initial));
            }
            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.DefaultExt = defaultExtension;
                dialog.AddExtension = true;
                dialog.Filter = filter;
                dialog.OverwritePrompt = true;
                dialog.FileName = Path.GetFileName(initial);
                string folder = Path.GetDirectoryName(Path.GetFullPath(initial.Length > 0 ? initial : "."));
                if (Directory.Exists(folder))
                {
                    dialog.InitialDirectory = folder;
                }
                return dialog.ShowDialog() == DialogResult.OK ? ToPath(dialog.FileName) : null;
            }
        }

        /// <summary>Asks for a folder; null when cancelled. The path ends with a separator.</summary>
        public static PathClass PromptForFolder(string initialFolder, string description)
        {
            if (AutoAnswer != null)
            {
                return ToFolder(AutoAnswer("Folder", description + "\n" + initialFolder));
            }
            using (FolderBrowserDialog dialog = new FolderBrowserDialog())
            {
                dialog.Description = description ?? "";
                string local = new PathClass(initialFolder).LocalPath;
                if (local.Length > 0 && Directory.Exists(local))
                {
                    dialog.SelectedPath = Path.GetFullPath(local);
                }
                return dialog.ShowDialog() == DialogResult.OK ? ToFolder(dialog.SelectedPath) : null;
            }
        }

        /// <summary>Asks for one existing file to open; null when cancelled.</summary>
        public static PathClass PromptForSingleOpen(string defaultExtension, string filter)
        {
            if (AutoAnswer != null)
            {
                return ToPath(AutoAnswer("Open", filter));
            }
            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.DefaultExt = defaultExtension;
                dialog.Filter = filter;
                dialog.Multiselect = false;
                dialog.CheckFileExists = true;
                return dialog.ShowDialog() == DialogResult.OK ? ToPath(dialog.FileName) : null;
            }
        }

        private static PathClass ToPath(string path)
        {
            return string.IsNullOrEmpty(path) ? null : new PathClass(path);
        }

        private static PathClass ToFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }
            char last = path[path.Length - 1];
            return new PathClass(last == '/' || last == '\\' ? path : path + Path.DirectorySeparatorChar);
        }
    }
}
