// Replacement for the maker's library MelriNo.Io: folder queries that report failures as results.
using System;
using System.IO;
using System.Linq;

namespace MelriNo.Io
{
    /// <summary>Folder operations; errors come back as failed results instead of exceptions.</summary>
    public static class DirectoryUtilities
    {
        /// <summary>True if the folder exists; false for null or an empty path.</summary>
        public static bool Exists(PathClass folder)
        {
            return !PathClass.IsNullOrEmpty(folder) && Directory.Exists(folder.LocalPath);
        }

        /// <summary>The full paths of the files in the folder matching the pattern (* and ?), sorted by name.</summary>
        public static ResultClass GetFiles(PathClass folder, string searchPattern, out PathClass[] files)
        {
            files = new PathClass[0];
            if (!DirectoryUtilities.Exists(folder))
            {
                return new ResultClass("The folder \"" + (string)folder + "\" does not exist.");
            }
            try
            {
                files = Directory.GetFiles(folder.LocalPath, searchPattern).OrderBy(name => name, StringComparer.Ordinal).Select(name => new PathClass(name)).ToArray();
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is ArgumentException)
            {
                return new ResultClass("Could not list the folder \"" + (string)folder + "\": " + exception.Message);
            }
        }

        /// <summary>The current working folder, ending with a separator.</summary>
        public static ResultClass GetCurrentDirectory(out PathClass folder)
        {
            folder = null;
            try
            {
                string path = Directory.GetCurrentDirectory();
                folder = new PathClass(path.EndsWith(Path.DirectorySeparatorChar.ToString()) ? path : path + Path.DirectorySeparatorChar);
                return true;
            }
            catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException || exception is NotSupportedException)
            {
                return new ResultClass("Could not determine the current folder: " + exception.Message);
            }
        }
    }
}
