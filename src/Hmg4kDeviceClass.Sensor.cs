using System;
using System.IO;

using MelriNo.Io;
using MelriNo.Hmg4k.Device.Configurations;

namespace MelriNo.Hmg4k.Device
{
    public partial class Hmg4kDeviceClass
    {
        /// <summary>First text of a *.hesf4 file.</summary>
        private const string ConfigurationFileTag = "HESF4";

        private const int ConfigurationFileVersion = 1;

        private string configurationFileComment = "";

        /// <summary>The whole sensor configuration as the device sent it, or as a file held it; empty before.</summary>
        private byte[] rawCompleteConfiguration = new byte[0];

        /// <summary>The sensor configuration: ports, bus channels, units, analog signals, auto units.</summary>
        public SensorConfigurationClass SensorConfiguration { get; } = new SensorConfigurationClass();

        /// <summary>The comment a *.hesf4 file carries, at most 256 characters.</summary>
        public string ConfigurationFileComment
        {
            get { return this.configurationFileComment; }
            set { this.configurationFileComment = value ?? ""; }
        }

        /// <summary>True once a whole configuration was received or loaded.</summary>
        public bool HasRawCompleteConfiguration
        {
            get { return this.rawCompleteConfiguration.Length > 0; }
        }

        /// <summary>Takes the whole configuration as it comes, unparsed.</summary>
        public void ReadRawCompleteConfiguration(BufferReaderClass reader)
        {
            this.rawCompleteConfiguration = reader.ReadData((int)reader.Remaining);
        }

        public void WriteRawCompleteConfiguration(BufferWriterClass writer)
        {
            writer.WriteData(this.rawCompleteConfiguration, 0, this.rawCompleteConfiguration.Length);
        }

        /// <summary>Parses the whole configuration last received or loaded into SensorConfiguration.</summary>
        public void ApplyRawCompleteConfiguration()
        {
            this.SensorConfiguration.ReadComplete(new BufferReaderClass(new MemoryStream(this.rawCompleteConfiguration)));
        }

        /// <summary>Writes the whole configuration last received and the comment into a *.hesf4 file.</summary>
        public ResultClass SaveCompleteConfiguration(PathClass file)
        {
            if (!this.HasRawCompleteConfiguration)
            {
                return new ResultClass("There is no configuration to save: read it from the device first.");
            }
            try
            {
                using (FileStream stream = new FileStream(file.LocalPath, FileMode.Create, FileAccess.Write))
                {
                    BufferWriterClass writer = new BufferWriterClass(stream);
                    writer.WriteString(ConfigurationFileTag);
                    writer.WriteInt32(ConfigurationFileVersion);
                    writer.WriteString(this.ConfigurationFileComment);
                    writer.WriteInt32(this.rawCompleteConfiguration.Length);
                    this.WriteRawCompleteConfiguration(writer);
                }
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return new ResultClass("The configuration could not be saved to " + file + ": " + e.Message);
            }
        }

        /// <summary>
        /// Reads a *.hesf4 file: its comment and whole configuration, checked by parsing it, to be transmitted later.
        /// The device model itself stays as it is.
        /// </summary>
        public ResultClass LoadCompleteConfiguration(PathClass file)
        {
            try
            {
                using (FileStream stream = new FileStream(file.LocalPath, FileMode.Open, FileAccess.Read))
                {
                    BufferReaderClass reader = new BufferReaderClass(stream);
                    if (reader.ReadString() != ConfigurationFileTag || reader.ReadInt32() != ConfigurationFileVersion)
                    {
                        return new ResultClass(file + " is no sensor configuration file.");
                    }
                    string comment = reader.ReadString();
                    byte[] raw = reader.ReadData(reader.ReadInt32());
                    MemoryStream content = new MemoryStream(raw);
                    new SensorConfigurationClass().ReadComplete(new BufferReaderClass(content));
                    if (content.Position != raw.Length || reader.Remaining != 0)
                    {
                        return new ResultClass(file + " holds a damaged sensor configuration.");
                    }
                    this.ConfigurationFileComment = comment;
                    this.rawCompleteConfiguration = raw;
                }
                return true;
            }
            catch (EndOfStreamException)
            {
                return new ResultClass(file + " holds a damaged sensor configuration.");
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                return new ResultClass("The configuration could not be loaded from " + file + ": " + e.Message);
            }
        }
    }
}
