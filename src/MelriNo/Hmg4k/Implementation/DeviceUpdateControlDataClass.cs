using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

using MelriNo.Update;

namespace MelriNo.Hmg4k.Implementation
{
    /// <summary>
    /// The content of the update server's ControlFile.xml: the firmware files offered and the change logs.
    /// Layout: &lt;ControlFile&gt;&lt;Firmwares&gt;&lt;Firmware File=".." Version="2" Release="17"/&gt;..&lt;/Firmwares&gt;
    /// &lt;ChangeLogs&gt;&lt;ChangeLog Language="en"&gt;text&lt;/ChangeLog&gt;..&lt;/ChangeLogs&gt;&lt;/ControlFile&gt;.
    /// </summary>
    public class DeviceUpdateControlDataClass
    {
        private readonly List<FirmwareClass> firmwares = new List<FirmwareClass>();
        private readonly List<ChangeLogClass> changeLogs = new List<ChangeLogClass>();

        /// <summary>True if the last Initialize could not read the control file.</summary>
        public bool HasError { get; private set; }

        /// <summary>True if the control file offers at least one firmware file.</summary>
        public bool HasFirmwareFile
        {
            get { return this.firmwares.Count > 0; }
        }

        /// <summary>
        /// Reads the control file, replacing everything read before; a missing stream, malformed XML or an
        /// incomplete firmware entry sets HasError.
        /// </summary>
        public void Initialize(Stream xml)
        {
            this.firmwares.Clear();
            this.changeLogs.Clear();
            this.HasError = true;
            if (xml == null)
            {
                return;
            }
            try
            {
                XElement root = XDocument.Load(xml).Root;
                if (root.Name.LocalName != "ControlFile")
                {
                    return;
                }
                foreach (XElement firmware in root.Elements("Firmwares").Elements("Firmware"))
                {
                    string file = (string)firmware.Attribute("File");
                    if (string.IsNullOrEmpty(file))
                    {
                        throw new FormatException("A firmware entry has no file name.");
                    }
                    this.firmwares.Add(new FirmwareClass(file, (int)firmware.Attribute("Version"), (int)firmware.Attribute("Release")));
                }
                foreach (XElement changeLog in root.Elements("ChangeLogs").Elements("ChangeLog"))
                {
                    this.changeLogs.Add(new ChangeLogClass((string)changeLog.Attribute("Language"), changeLog.Value.Trim()));
                }
                this.firmwares.Sort((a, b) => a.Version != b.Version ? b.Version.CompareTo(a.Version) : b.Release.CompareTo(a.Release));
                this.HasError = false;
            }
            catch (Exception exception) when (exception is XmlException || exception is FormatException || exception is ArgumentNullException)
            {
                this.firmwares.Clear();
                this.changeLogs.Clear();
            }
        }

        /// <summary>All firmware files offered, newest first (empty before Initialize).</summary>
        public IList<FirmwareClass> GetUpdates()
        {
            return this.firmwares.AsReadOnly();
        }

        /// <summary>True if a firmware newer than the given version and release is offered.</summary>
        public bool HasRecentUpdates(int version, int release)
        {
            return this.GetRecentUpdate(version, release) != null;
        }

        /// <summary>The newest firmware newer than the given version and release, or null.</summary>
        public FirmwareClass GetRecentUpdate(int version, int release)
        {
            return this.firmwares.FirstOrDefault(firmware => firmware.IsNewerThan(version, release));
        }

        /// <summary>The change log in the language (two-letter ISO code), else in English, else the first; never null.</summary>
        public ChangeLogClass GetChangeLog(string language)
        {
            return this.changeLogs.FirstOrDefault(log => string.Equals(log.Language, language, StringComparison.OrdinalIgnoreCase))
                ?? this.changeLogs.FirstOrDefault(log => log.Language == "en")
                ?? this.changeLogs.FirstOrDefault()
                ?? new ChangeLogClass(language, "");
        }
    }
}
