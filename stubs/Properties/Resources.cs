// Replacement for the maker's library MelriNo.Properties: the library's own message texts.
namespace MelriNo.Properties
{
    /// <summary>Message texts of the library (format masks where they take arguments).</summary>
    public static class Resources
    {
        /// <summary>Empty input where one character is required.</summary>
        public const string InputRequired = "Please enter a value.";

        /// <summary>{0} = minimum length.</summary>
        public const string InputTooShort = "Please enter at least {0} characters.";

        /// <summary>{0} = maximum length, {1} = given length.</summary>
        public const string InputTooLong = "Please enter at most {0} characters ({1} given).";

        /// <summary>{0} = minimum, {1} = maximum.</summary>
        public const string IntegerExpected = "Please enter a whole number from {0} to {1}.";

        /// <summary>{0} = minimum, {1} = maximum.</summary>
        public const string HexExpected = "Please enter a hexadecimal number from 0x{0:X} to 0x{1:X}.";

        /// <summary>{0} = minimum, {1} = maximum.</summary>
        public const string FloatExpected = "Please enter a number from {0} to {1}.";

        /// <summary>{0} = pattern, {1} = example.</summary>
        public const string DateTimeExpected = "Please enter a date and time as {0}, e.g. {1}.";

        /// <summary>Empty folder.</summary>
        public const string FolderRequired = "Please enter a folder.";

        /// <summary>Folder with characters a path may not hold.</summary>
        public const string FolderInvalid = "The folder name contains characters that are not allowed.";

        /// <summary>{0} = folder.</summary>
        public const string FolderMissing = "The folder \"{0}\" does not exist.";

        /// <summary>Empty file name.</summary>
        public const string FileNameRequired = "Please enter a file name.";

        /// <summary>File name with characters a file name may not hold.</summary>
        public const string FileNameInvalid = "The file name must not contain any of these characters: \\ / : * ? \" < > |";

        /// <summary>{0} = the name "." or "..".</summary>
        public const string FileNameReserved = "\"{0}\" is not a file name.";
    }
}
