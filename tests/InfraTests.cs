// Rule tests of the maker's-library replacements that jobs rest on (validation, number texts, paths, settings).
using System;
using System.IO;
using MelriNo.Io;
using MelriNo.Settings;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    public class InfraTests
    {
        [Fact]
        public void InputLengthZeroMaximumMeansNoLimit()
        {
            // Connection settings: (portName, 1, 0) = at least one character, no upper limit.
            Assert.True(Validator.ValidateInputLength(new string('x', 1000), 1, 0));
            ResultClass empty = Validator.ValidateInputLength("", 1, 0);
            Assert.False(empty);
            Assert.NotEqual("", empty.ErrorMessage);
            Assert.False(Validator.ValidateInputLength("abcd", 0, 3));
        }

        [Fact]
        public void IntegerInputChecksDigitsAndRange()
        {
            Assert.True(Validator.ValidateIntegerInput("115200", 100, 1000000));
            Assert.False(Validator.ValidateIntegerInput("99", 100, 1000000));
            Assert.False(Validator.ValidateIntegerInput("12a", 100, 1000000));
            Assert.True(Validator.ValidateIntegerInput("4294967295", 0, uint.MaxValue));
            Assert.True(Validator.ValidateIntegerInput("-1", -1, 7));
            Assert.Equal(115200, "115200".ParseInt32());
            int port;
            Assert.False("COMx".Substring(3).TryParseInt32(out port));
        }

        [Fact]
        public void HexTextWithPrefixValidatesAndRoundTrips()
        {
            // The CAN page writes "0x" + Format(id, true) and parses the box again with ParseUInt32(true).
            uint id = 0x18F00400;
            string text = "0x" + id.Format(true);
            Assert.True(Validator.ValidateHexInput(text, 0, 536870911));
            Assert.Equal(id, text.ParseUInt32(true));
            Assert.Equal("001F", 0x1Fu.Format(4, true));
            Assert.Equal(0x1Fu, 0x1Fu.Format(4, true).ParseUInt32(true));
            Assert.False(Validator.ValidateHexInput("0x", 0, 255));
            Assert.False(Validator.ValidateHexInput("0x100", 0, 255));
        }

        [Fact]
        public void NumberAndDateTextsRoundTrip()
        {
            foreach (double value in new double[] { 0.001, 1e-06, 9.999999999e+09, -12.5 })
            {
                Assert.Equal(value, value.Format().ParseDouble());
                Assert.True(Validator.ValidateFloatInput(value.Format(), -20, 1e10));
            }
            Assert.Equal(4200, 4.2.ToInt32(3, false));
            Assert.Equal(4.2, 4200.ToDouble(3));
            DateTime time = new DateTime(2024, 12, 31, 23, 59, 58);
            Assert.Equal(time, time.Format().ParseDateTime());
            Assert.True(Validator.ValidateDateTimeInput(time.Format()));
            Assert.False(Validator.ValidateDateTimeInput("31.13.2024 10:00:00"));
            Assert.DoesNotContain("/", FormatExtensions.FormatDate(time));
        }

        [Fact]
        public void TimeSpanTextHasTheRequestedDecimals()
        {
            TimeSpan span = new TimeSpan(0, 26, 3, 4, 567);
            Assert.Equal("26:03:04.5670", span.FormatTimeSpan(TimeSpanFormatEnum.Datum, 4));
            Assert.Equal("26:03:04.5", span.FormatTimeSpan(TimeSpanFormatEnum.Datum, 1));
            Assert.Equal("26:03:04", span.FormatTimeSpan(TimeSpanFormatEnum.Datum, 0));
        }

        [Fact]
        public void FolderPathKeepsSeparatorAndFilesAreWritten()
        {
            PathClass folder = (PathClass)@"C:\Data\";
            Assert.Equal(@"C:\Data\", (string)folder.Directory);
            PathClass file = folder.ReplaceFileName("Rec-000012_311224-235958.herf4");
            Assert.Equal(@"C:\Data\Rec-000012_311224-235958.herf4", (string)file);
            Assert.Equal("Rec-000012_311224-235958", file.FileNameWithoutExtension);
            Assert.True(PathClass.IsNullOrEmpty((PathClass)""));

            string dir = Path.Combine(Path.GetTempPath(), "h2infra" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                PathClass log = (PathClass)(dir + @"\TraceLog.txt");
                Assert.True(FileUtilities.WriteAllText(log, "line\r\n"));
                Assert.Equal("line\r\n", File.ReadAllText(Path.Combine(dir, "TraceLog.txt")));
                PathClass[] files;
                Assert.True(DirectoryUtilities.GetFiles((PathClass)(dir + "/"), "Trace*.txt", out files));
                Assert.Single(files);
                ResultClass failed = FileUtilities.WriteAllText((PathClass)(dir + "/missing/x.txt"), "x");
                Assert.False(failed);
                Assert.Contains("x.txt", failed.ErrorMessage);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void SettingsPersistIntoTheNextSession()
        {
            string file = Path.Combine(Path.GetTempPath(), "h2infra" + Guid.NewGuid().ToString("N"), "Hmg4k.ini");
            try
            {
                IniFileClass ini = new IniFileClass(file);
                ini.SelectSection("OnlineRecordingSaveFilePage");
                ini.WriteInt32("SaveMode", 1);
                ini.WriteString("Directory", @"C:\Data=1\");
                IniFileClass next = new IniFileClass(file);
                next.SelectSection("onlinerecordingsavefilepage");
                Assert.Equal(1, next.ReadInt32("SaveMode", 0));
                Assert.Equal(@"C:\Data=1\", next.ReadString("Directory", ""));
                Assert.Equal(7, next.ReadInt32("Directory", 7));
                next.SelectSection("Other");
                Assert.Equal("d", next.ReadString("Directory", "d"));
            }
            finally
            {
                Directory.Delete(Path.GetDirectoryName(file), true);
            }
        }

        [Fact]
        public void BitFieldsRoundTrip()
        {
            uint id = 0x18F00400;
            ulong pgn = BitCoding.Get(id, 8, 18);
            Assert.Equal(0xF004UL, pgn);
            Assert.Equal(6UL, BitCoding.Get(id, 26, 3));
            Assert.Equal(id, (uint)BitCoding.Set(BitCoding.Set(BitCoding.Set(0UL, 0, 8, 0), 8, 18, pgn), 26, 3, 6));
            Assert.Equal(0x0A, BitCoding.Set(BitCoding.Set(0, 1, true), 3, true));
            Assert.False(BitCoding.Get(0x0A, 2));
        }
    }
}
