using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Page that edits how and where recordings are saved on the PC. It writes into the
    /// RecordingConfigurationClass passed in, and only UpdateData changes that object.
    /// </summary>
    public class SaveFileSettingsPageClass
    {
        private DeviceDialogClass parent;
        private RecordingConfigurationClass recordingConfiguration;

        /// <summary>
        /// Yields null while no parent dialog is set, so callers must check for null before using
        /// it.
        /// </summary>
        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass result = null;
                if (parent != null)
                {
                    result = parent.Device;
                }
                return result;
            }
        }

        /// <summary>
        ///     Konstructor of <b>SaveFileSettingsPageClass</b>.
        /// </summary>
        /// <param name="parent"> The <see cref="DeviceDialogClass" /> of this page. </param>
        /// <param name="recordingConfiguration">
        ///     The <see cref="RecordingConfigurationClass" /> of this page for set file informations.
        /// </param>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 28.08.08<br />
        /// </remarks>
        public SaveFileSettingsPageClass(DeviceDialogClass parent, RecordingConfigurationClass recordingConfiguration)
        {
            this.parent = parent;
            this.recordingConfiguration = recordingConfiguration;
            // The page is built row by row. Each Insert call adds a control, and the following
            // SetWidthGroup, Span and Anchor calls apply to the control just inserted.
            Page = new PageClass("SaveFileSettingsPage", Texts.FileSettings, 3);
            Page.InsertCaptionLabel("SaveModeCaptionLabel", Texts.SaveRecording);
            Page.SetWidthGroup("Caption");
            Page.InsertComboListBox("SaveModeComboListBox", 0, 25, GetSaveModeComboListBoxItems());
            Page.Span(2);
            Page.Anchor();
            Page.NextRow();
            Page.InsertCaptionLabel("DirectoryCaptionLabel", Texts.Directory);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("DirectoryTextBox", "", 25);
            Page.Anchor();
            Page.InsertButton("DirectoryButton", "...");
            // The click handler attaches to the button inserted just before it, so this call has
            // to stay directly after InsertButton.
            Page.AddClickEvent(DirectoryButonClick);

            Page.InsertCaptionLabel("FileNameCaptionLabel", Texts.FileName);
            Page.SetWidthGroup("Caption");
            Page.InsertTextBox("FileNameTextBox", "", 25);
            Page.Span(2);
            Page.Anchor();
        }

        /// <summary>
        /// If the folder prompt is cancelled or returns an empty path, the text box keeps its
        /// previous value.
        /// </summary>
        private void DirectoryButonClick(PageClass sender, PageEventArgs e)
        {
            PathClass folderName = StandardWindows.PromptForFolder(Page.GetText("DirectoryTextBox"), "");
            if (!PathClass.IsNullOrEmpty(folderName))
            {
                Page.SetText("DirectoryTextBox", (string)folderName.Directory);
            }
        }

        /// <summary>
        ///     Return save mode combo box items.
        /// </summary>
        /// <returns>
        ///     List of save mode field items.
        /// </returns>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 20.11.08<br />
        /// </remarks>
        private IList<string> GetSaveModeComboListBoxItems()
        {
            // The order of the items is stored: item 0 and item 1 are the values kept in
            // PcSaveMode and in the settings file, so reordering them changes what saved settings
            // mean.
            List<string> result = new List<string>();
            result.Add(Texts.SaveMode0);
            result.Add(Texts.SaveMode1);
            return result;
        }

        public PageClass Page { get; private set; }

        public void Refresh()
        {
            // Fills the controls from the configuration. It needs PcFolderName and PcFileName to
            // be set, for example by ReadFromApplicationSettings.
            Page.SetSelectedIndex("SaveModeComboListBox", recordingConfiguration.PcSaveMode);
            Page.SetText("DirectoryTextBox", (string)recordingConfiguration.PcFolderName.Directory);
            Page.SetText("FileNameTextBox", recordingConfiguration.PcFileName.FileName);
        }

        /// <summary>
        ///     Reads page content and set its values into
        ///     the <see cref="RecordingConfigurationClass" />.
        /// </summary>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 28.08.08<br />
        /// </remarks>
        public void UpdateData()
        {
            // Copies the page into the configuration without validating it. ValidateData should be
            // called first.
            recordingConfiguration.PcSaveMode = Page.GetSelectedIndex("SaveModeComboListBox");
            string folder = Page.GetText("DirectoryTextBox");
            // Makes sure the folder ends with a separator, so "C:\Data" is stored as "C:\Data\".
            // An empty box is stored as "\".
            if (!folder.EndsWith("\\"))
                folder = folder + "\\";
            recordingConfiguration.PcFolderName = (PathClass)folder;
            recordingConfiguration.PcFileName = (PathClass)Page.GetText("FileNameTextBox");
        }

        /// <summary>
        ///     Checks page values depending on every page type.
        /// </summary>
        /// <returns>
        ///     Returns true or false depending of validation.
        /// </returns>
        /// <remarks>
        ///     Revision: 12.04.11<br />
        ///     Created: 28.08.08<br />
        /// </remarks>
        public bool ValidateData()
        {
            // Errors are cleared first so that only the result of this run remains. HasError then
            // reports on both fields together.
            Page.ClearAllErrors();
            var result = Validator.ValidateDirectory(Page.GetText("DirectoryTextBox"));
            Page.SetError("DirectoryTextBox", "", result.ErrorMessage);
            result = Validator.ValidateFileName(Page.GetText("FileNameTextBox"));
            Page.SetError("FileNameTextBox", "", result.ErrorMessage);
            return !Page.HasError();
        }

        #region read/write to XML
        /// <summary>
        /// Writes the <see cref="RecordingConfigurationClass"/> to ApplicationSettings
        /// </summary>
        /// <param name="sectionName">
        /// The name of the section writes to.
        /// </param>
        /// <param name="prefix">
        /// Prefix for input in file.
        /// </param>
        public void WriteToApplicationSettings(string sectionName, string prefix)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);

            // The keys are prefix plus a fixed name, so several pages can share one section by
            // using different prefixes. Reading and writing must use the same section and prefix.
            ApplicationSettings.Ini.WriteInt32(prefix + "SaveMode", recordingConfiguration.PcSaveMode);            
            ApplicationSettings.Ini.WriteString(prefix + "Directory", (string)recordingConfiguration.PcFolderName);
            ApplicationSettings.Ini.WriteString(prefix + "FileName", (string)recordingConfiguration.PcFileName);
        }

        /// <summary>
        /// Reads the <see cref="RecordingConfigurationClass"/> from ApplicationSettings
        /// </summary>
        /// <param name="sectionName">
        /// The name of the section reads from.
        /// </param>
        /// <param name="prefix">
        /// Prefix for input in file.
        /// </param>
        public void ReadFromApplicationSettings(string sectionName, string prefix)
        {
            ApplicationSettings.Ini.SelectSection(sectionName);

            // A missing entry gives save mode 0, the first combo item.
            recordingConfiguration.PcSaveMode = ApplicationSettings.Ini.ReadInt32(prefix + "SaveMode", 0);
            PathClass currentDirectory;
            // The current working directory is the default folder, and an empty path is used when
            // it cannot be found.
            ResultClass result = DirectoryUtilities.GetCurrentDirectory(out currentDirectory);
            if (!result) currentDirectory = (PathClass)"";
            recordingConfiguration.PcFolderName = (PathClass)ApplicationSettings.Ini.ReadString(prefix + "Directory", (string)currentDirectory);
            recordingConfiguration.PcFileName = (PathClass)ApplicationSettings.Ini.ReadString(prefix + "FileName", Texts.SfspDefaultFileName);
        }
        #endregion
    }
}
