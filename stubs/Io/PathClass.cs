// Replacement for the maker's library MelriNo.Io: a file or folder path kept as the text given.
using System;
using System.IO;

namespace MelriNo.Io
{
    /// <summary>A path kept exactly as given; both '\' and '/' count as separators.</summary>
    public class PathClass
    {
        private readonly string text;

        /// <summary>Stores the path text unchanged (a trailing separator marks a folder).</summary>
        public PathClass(string path)
        {
            this.text = path ?? "";
        }

        /// <summary>The text up to and including the last separator ("" if there is none).</summary>
        public PathClass Directory
        {
            get
            {
                return new PathClass(this.text.Substring(0, this.LastSeparator + 1));
            }
        }

        /// <summary>The text after the last separator.</summary>
        public string FileName
        {
            get
            {
                return this.text.Substring(this.LastSeparator + 1);
            }
        }

        /// <summary>The file name without its last extension.</summary>
        public string FileNameWithoutExtension
        {
            get
            {
                string name = this.FileName;
                int dot = name.LastIndexOf('.');
                return dot > 0 ? name.Substring(0, dot) : name;
            }
        }

        /// <summary>The path for the file system of this machine ('\' becomes '/' where '/' is the separator).</summary>
        public string LocalPath
        {
            get
            {
                return Path.DirectorySeparatorChar == '/' ? this.text.Replace('\\', '/') : this.text.Replace('/', '\\');
            }
        }

        private int LastSeparator
        {
            get
            {
                return this.text.LastIndexOfAny(new char[] { '\\', '/' });
            }
        }

        /// <summary>True for null or an empty path.</summary>
        public static bool IsNullOrEmpty(PathClass path)
        {
            return (path == null) || (path.text.Length == 0);
        }

        /// <summary>The folder of this path followed by the new file name.</summary>
        public PathClass ReplaceFileName(string fileName)
        {
            return new PathClass((string)this.Directory + fileName);
        }

        public static explicit operator PathClass(string path)
        {
            return new PathClass(path);
        }

        public static explicit operator string(PathClass path)
        {
            return path == null ? null : path.text;
        }

        /// <summary>The path text as given.</summary>
        public override string ToString()
        {
            return this.text;
        }
    }
}
