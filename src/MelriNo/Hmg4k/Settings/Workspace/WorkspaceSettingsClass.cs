namespace MelriNo.Hmg4k.Settings.Workspace
{
    /// <summary>The workspace the dialogs belong to; its name leads their window titles.</summary>
    public static class WorkspaceSettingsClass
    {
        /// <summary>The workspace name from section "Workspace", key "Name" of the settings file (default "Workspace").</summary>
        public static string ReadName()
        {
            ApplicationSettings.Ini.SelectSection("Workspace");
            return ApplicationSettings.Ini.ReadString("Name", "Workspace");
        }
    }
}
