// Replacement for the maker's library MelriNo (root): the program's settings file.
using System;
using System.IO;
using MelriNo.Settings;

namespace MelriNo
{
    /// <summary>The settings that persist between sessions, in Hmg4k/Hmg4k.ini under the user's application data folder.</summary>
    public static class ApplicationSettings
    {
        private static readonly object Sync = new object();

        private static IniFileClass ini;

        private static string filePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Hmg4k"), "Hmg4k.ini");

        /// <summary>The settings file; setting it makes Ini read the new file.</summary>
        public static string FilePath
        {
            get
            {
                return ApplicationSettings.filePath;
            }

            set
            {
                lock (ApplicationSettings.Sync)
                {
                    ApplicationSettings.filePath = value;
                    ApplicationSettings.ini = null;
                }
            }
        }

        /// <summary>The settings file's sections and keys.</summary>
        public static IniFileClass Ini
        {
            get
            {
                lock (ApplicationSettings.Sync)
                {
                    if (ApplicationSettings.ini == null)
                    {
                        ApplicationSettings.ini = new IniFileClass(ApplicationSettings.filePath);
                    }
                    return ApplicationSettings.ini;
                }
            }
        }
    }
}
