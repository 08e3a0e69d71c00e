// Replacement for the maker's library MelriNo (root): validation of user input with readable messages.
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using MelriNo.Properties;

namespace MelriNo
{
    /// <summary>Checks user input; each method returns a fresh result, failed with an English message.</summary>
    public static class Validator
    {
        private static readonly Regex WholeNumber = new Regex(@"^[+-]?[0-9]+$");

        private static readonly Regex HexNumber = new Regex(@"^(0[xX])?[0-9a-fA-F]+$");

        /// <summary>Length from minLength to maxLength characters; maxLength 0 means no upper limit.</summary>
        public static ResultClass ValidateInputLength(string text, int minLength, int maxLength)
        {
            int length = (text ?? "").Length;
            if (length < minLength)
            {
                return new ResultClass(minLength == 1 ? Resources.InputRequired : string.Format(CultureInfo.InvariantCulture, Resources.InputTooShort, minLength));
            }
            if ((maxLength > 0) && (length > maxLength))
            {
                return new ResultClass(string.Format(CultureInfo.InvariantCulture, Resources.InputTooLong, maxLength, length));
            }
            return true;
        }

        /// <summary>A whole number (optional sign) from min to max.</summary>
        public static ResultClass ValidateIntegerInput(string text, decimal min, decimal max)
        {
            string message = string.Format(CultureInfo.InvariantCulture, Resources.IntegerExpected, min, max);
            string trimmed = (text ?? "").Trim();
            decimal value;
            if (!Validator.WholeNumber.IsMatch(trimmed) || !decimal.TryParse(trimmed, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
            {
                return new ResultClass(message);
            }
            return ((value < min) || (value > max)) ? new ResultClass(message) : (ResultClass)true;
        }

        /// <summary>A hexadecimal number (optional 0x prefix) from min to max.</summary>
        public static ResultClass ValidateHexInput(string text, long min, long max)
        {
            string message = string.Format(CultureInfo.InvariantCulture, Resources.HexExpected, min, max);
            string trimmed = (text ?? "").Trim();
            ulong value;
            if (!Validator.HexNumber.IsMatch(trimmed) || !ulong.TryParse(ParseExtensions.StripHexPrefix(trimmed), NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out value))
            {
                return new ResultClass(message);
            }
            return ((value > long.MaxValue) || ((long)value < min) || ((long)value > max)) ? new ResultClass(message) : (ResultClass)true;
        }

        /// <summary>A number in the current culture (as ParseDouble reads it) from min to max.</summary>
        public static ResultClass ValidateFloatInput(string text, double min, double max)
        {
            string message = string.Format(Resources.FloatExpected, min.Format(), max.Format());
            double value;
            if (!double.TryParse((text ?? "").Trim(), NumberStyles.Float, CultureInfo.CurrentCulture, out value) || double.IsNaN(value) || double.IsInfinity(value))
            {
                return new ResultClass(message);
            }
            return ((value < min) || (value > max)) ? new ResultClass(message) : (ResultClass)true;
        }

        /// <summary>A date and time as ParseDateTime reads it.</summary>
        public static ResultClass ValidateDateTimeInput(string text)
        {
            try
            {
                (text ?? "").ParseDateTime();
                return true;
            }
            catch (FormatException)
            {
                return new ResultClass(string.Format(Resources.DateTimeExpected, FormatExtensions.DateTimePattern.ToLowerInvariant(), DateTime.Now.Format()));
            }
        }

        /// <summary>An existing folder given by a valid path.</summary>
        public static ResultClass ValidateDirectory(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ResultClass(Resources.FolderRequired);
            }
            if (text.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return new ResultClass(Resources.FolderInvalid);
            }
            if (!MelriNo.Io.DirectoryUtilities.Exists(new MelriNo.Io.PathClass(text)))
            {
                return new ResultClass(string.Format(Resources.FolderMissing, text));
            }
            return true;
        }

        /// <summary>A plain file name: not empty, no folder part, no characters a file name may not hold.</summary>
        public static ResultClass ValidateFileName(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return new ResultClass(Resources.FileNameRequired);
            }
            if ((text.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0) || (text.IndexOfAny(new char[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }) >= 0))
            {
                return new ResultClass(Resources.FileNameInvalid);
            }
            if ((text.Trim() == ".") || (text.Trim() == ".."))
            {
                return new ResultClass(string.Format(Resources.FileNameReserved, text));
            }
            return true;
        }
    }
}
