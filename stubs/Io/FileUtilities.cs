// Replacement for the maker's library MelriNo.Io: whole-file writes that report failures as results.
using System;
using System.IO;
using System.Text;

namespace MelriNo.Io
{
    /// <summary>Whole-file operations; errors come back as failed results instead of exceptions.</summary>
    public static class FileUtilities
    {
        /// <summary>Writes (or overwrites) the file with the text in UTF-8.</summary>
        public static ResultClass WriteAllText(PathClass file, string text)
        {
            if (PathClass.IsNullOrEmpty(file))
            {
                return new ResultClass("No file name given.");
            }
            try
            {
                File.WriteAllText(file.LocalPath, text ?? "", new UTF8Encoding(false));
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is ArgumentException || exception is NotSupportedException || exception is System.Security.SecurityException)
            {
                return new ResultClass("Could not write the file \"" + (string)file + "\": " + exception.Message);
            }
        }
    }
}
