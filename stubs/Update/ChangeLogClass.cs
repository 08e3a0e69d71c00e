// Replacement for the maker's library MelriNo.Update: the change log of the firmware in one language.
namespace MelriNo.Update
{
    /// <summary>
    /// The change log text of the firmware for one language.
    /// </summary>
    public class ChangeLogClass
    {
        /// <summary>Creates the change log.</summary>
        public ChangeLogClass(string language, string content)
        {
            this.Language = language ?? "";
            this.Content = content ?? "";
        }

        /// <summary>Two-letter ISO language code.</summary>
        public string Language { get; }

        /// <summary>The text shown to the user.</summary>
        public string Content { get; }
    }
}
