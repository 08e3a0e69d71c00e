/*
 * Runs a multi-step wizard page that checks a web server for device firmware, lets the user pick
 * an update and a target folder, and downloads the file there. The constructor wires the web
 * service events, builds one subpanel per UpdateSteps value and shows the Start panel. NextStep
 * and LastStep change currentStep, and RefreshDialog then shows the matching subpanel and sets
 * BackEnabled/NextEnabled. The Start step loads the control data into controlData, which later
 * steps read. The firmware picked by either list path is held in updateFirmware and used by
 * SaveUpdate and StartDownload. The host learns of state changes through PageRefreshed.
 */
using System;
using System.Globalization;
using System.Windows.Forms;

using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Graphic.Forms;
using MelriNo.Hmg4k.Implementation;
using MelriNo.Io;
using MelriNo.Update;
using MelriNo.Web;

namespace MelriNo.Hmg4k.Device.Forms
{
    public class DeviceUpdatePageClass
    {
        #region Update control

        private readonly Hmg4kDeviceClass device;
        /// <summary>
        /// Platform id used to build the firmware folder URL when the page was created without a
        /// device.
        /// </summary>
        private const int Hmg4kV01PlatformId = 48;

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceUpdatePageClass" /> class.
        /// </summary>
        /// <param name="device">The device.</param>
        public DeviceUpdatePageClass(Hmg4kDeviceClass device)
        {
            // A null device is allowed; it switches the page into all-updates-only mode through
            // WithLatestUpdates.
            this.device = device;

            // The same service instance fetches the control file in DoRequestOnServer and
            // downloads firmware in StartDownload, so both share its HasError and IsCanceled
            // state.
            updateService = new WebRequestClass();
            updateService.DownloadFinished += DownloadFinished;
            updateService.DownloadProgressChanged += DownloadProgressChanged;

            // The trailing backslash lets StartDownload and RefreshDialog append the firmware name
            // directly to location.
            location = (PathClass)$"{Environment.CurrentDirectory}\\";
            currentStep = UpdateSteps.Start;

            // The initial mode matches the default radio button CreatePage checks: latest when a
            // device exists, all updates otherwise.
            if (WithLatestUpdates)
            {
                updateCheck = UpdateCheck.CheckForLatestUpdate;
            }
            else
            {
                updateCheck = UpdateCheck.CheckForAllUpdates;
            }

            // Must exist before CreatePage, which calls controlData.GetUpdates() to fill the
            // update list.
            controlData = new DeviceUpdateControlDataClass();

            // CreatePage has to run first because RefreshDialog works on the Page it creates.
            CreatePage();
            RefreshDialog();
        }

        /// <summary>
        /// Occurs when [page refreshed].
        /// </summary>
        public event EventHandler PageRefreshed;

        /// <summary>
        /// Downloads the progress changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="DownloadProgressChangedEventArgs" /> instance containing the event data.</param>
        private void DownloadProgressChanged(object sender, System.Net.DownloadProgressChangedEventArgs e)
        {
            // ProgressPercentage runs from 0 to 100 and is scaled to a fraction, so 45 becomes
            // 0.45, the same scale as the 0.0 reset in RefreshDialog.
            var percentage = e.ProgressPercentage * 0.01;
            Page.SetProgress("DownloadProgressBar", percentage);
        }

        /// <summary>
        /// Downloads the finished.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs" /> instance containing the event data.</param>
        private void DownloadFinished(object sender, EventArgs e)
        {
            // The sender is the updateService instance subscribed in the constructor.
            var service = (WebRequestClass)sender;

            Page.SetEnabled("CancelDownloadButton", false);
            // Back is re-enabled, and PageRefreshed below tells the host to re-read it, before any
            // message box opens.
            BackEnabled = true;

            if (PageRefreshed != null)
            {
                PageRefreshed(this, null);
            }

            if (service.HasError)
            {
                Page.SetText("UpdateDownloadTitleLabel", Texts.UpdateDownloadCanceled);
                StandardWindows.ShowMessage(MessageIconEnum.Warning, Texts.UpdateDownloadCanceled, service.ErrorMessage,
                    MessageButtonsEnum.Ok);
            }
            else if (service.IsCanceled)
            {
                Page.SetText("UpdateDownloadTitleLabel", Texts.UpdateDownloadCanceled);
                StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.UpdateDownloadCanceled,
                    Texts.UpdateDownloadCanceled, MessageButtonsEnum.Ok);
            }
            else
            {
                // On success NextStep validates and moves Download to UpdateInfo, which refreshes
                // the whole dialog.
                NextStep(Page);
            }

            Page.Refresh("UpdateDownloadTitleLabel");
        }

        #endregion

        #region Variables

        /// <summary>
        /// True only when the page was created for a concrete device; the latest-update panel and
        /// radio button exist only then.
        /// </summary>
        private bool WithLatestUpdates => device != null;
        private UpdateSteps currentStep;

        /// <summary>
        /// Each step's subpanel is named after its UpdateSteps value, which is how RefreshDialog
        /// finds it.
        /// </summary>
        public PageClass Page { get; private set; }

        private UpdateCheck updateCheck;
        private PathClass location;
        private FirmwareClass updateFirmware;

        /// <summary>
        /// The update control XML that is downloaded from the web server
        /// </summary>
        private DeviceUpdateControlDataClass controlData;

        private WebRequestClass updateService;

        private string GetFirmwareUrl()
        {
            if (device != null)
            {
                // For example, platform id 48 gives UpdateUrl followed by "48/", and
                // DoRequestOnServer then appends "ControlFile.xml".
                return $"{UpdateUrl}{device.PlatformId}/";
            }
            else
            {
                return $"{UpdateUrl}{Hmg4kV01PlatformId}/";
            }
        }

        /// <summary>
        /// Read by the host after PageRefreshed to enable its Back and Next buttons.
        /// </summary>
        public bool BackEnabled { get; private set; }
        public bool NextEnabled { get; private set; }

        #endregion

        /// <summary>
        /// Update Url
        /// </summary>
        public static string UpdateUrl = "https://update.example/Firmware/";

        #region Types

        /// <summary>
        /// Chosen by the Start-step radio buttons; it decides which list step follows Start and
        /// which one SaveUpdate goes back to.
        /// </summary>
        private enum UpdateCheck
        {

            CheckForLatestUpdate,
            CheckForAllUpdates
        }

        /// <summary>
        ///     Steps that can be used in the dialog
        /// </summary>
        [Flags]
        private enum UpdateSteps
        {
            /// <summary>
            /// Every value is zero or a single bit, so ToString("g") gives exactly the member name,
            /// such as "Download", which is also the subpanel name used in CreatePage and
            /// RefreshDialog.
            /// </summary>
            Start = 0,
            NoNewUpdateFound = 1,
            ShowLatestUpdate = 2,
            ShowAllUpdates = 4,
            SaveUpdate = 8,
            ErrorOnUpdateRequest = 16,
            Download = 32,
            UpdateInfo = 64
        }

        #endregion

        #region Navigation

        /// <summary>
        ///     Refreshes the dialog.
        /// </summary>
        private void RefreshDialog()
        {
            // Default values
            BackEnabled = true;
            // Each case below overrides these defaults for its own step.
            NextEnabled = true;

            // Hide all elements
            Page.SetVisibility(UpdateSteps.Start.ToString("g"), false);
            // Every panel is hidden first, so that only the current step's panel is visible after
            // the switch.
            Page.SetVisibility(UpdateSteps.NoNewUpdateFound.ToString("g"), false);
            Page.SetVisibility(UpdateSteps.ShowAllUpdates.ToString("g"), false);

            if (WithLatestUpdates)
            {
                // The ShowLatestUpdate panel is created only when a device exists, so it is hidden
                // only then.
                Page.SetVisibility(UpdateSteps.ShowLatestUpdate.ToString("g"), false);
            }

            Page.SetVisibility(UpdateSteps.SaveUpdate.ToString("g"), false);
            Page.SetVisibility(UpdateSteps.ErrorOnUpdateRequest.ToString("g"), false);
            Page.SetVisibility(UpdateSteps.Download.ToString("g"), false);
            Page.SetVisibility(UpdateSteps.UpdateInfo.ToString("g"), false);

            // Change values
            switch (currentStep)
            {
                case UpdateSteps.Start:
                    BackEnabled = false;
                    NextEnabled = true;
                    break;
                case UpdateSteps.ShowLatestUpdate:
                    BackEnabled = true;
                    NextEnabled = true;
                    // This step is reached only in latest-update mode, which requires a device, so
                    // device is non-null here. The firmware is picked from the device's version
                    // and release.
                    updateFirmware = controlData.GetRecentUpdate(device.DeviceId.Version, device.DeviceId.Release);
                    Page.SetText("UpdateDataTextBox", updateFirmware.FirmwareName);
                    break;
                case UpdateSteps.ShowAllUpdates:
                    BackEnabled = true;
                    NextEnabled = true;
                    Page.SetListItems("UpdateListBox", controlData.GetUpdates());
                    break;
                case UpdateSteps.NoNewUpdateFound:
                    BackEnabled = true;
                    NextEnabled = false;
                    break;
                case UpdateSteps.SaveUpdate:
                    BackEnabled = true;
                    NextEnabled = true;
                    // Shows the target folder with the selected firmware appended.
                    Page.SetText("UpdateSaveAsTextBox", (string)location + updateFirmware);
                    break;
                case UpdateSteps.ErrorOnUpdateRequest:
                    BackEnabled = true;
                    NextEnabled = false;
                    break;
                case UpdateSteps.Download:
                    BackEnabled = false;
                    NextEnabled = false;
                    Page.SetProgress("DownloadProgressBar", 0.0);
                    Page.SetEnabled("CancelDownloadButton", true);
                    // Entering the Download step starts the transfer at once. Back and Next stay
                    // disabled until StartDownload fails or DownloadFinished re-enables Back.
                    StartDownload(Page, null);
                    break;
                case UpdateSteps.UpdateInfo:
                    BackEnabled = true;
                    NextEnabled = false;
                    break;
            }

            // Show selected elements
            Page.SetVisibility(currentStep.ToString("g"), true);

            // Update dialog
            Page.Refresh(currentStep.ToString("g"));

            // Raised after every refresh so the host can pick up the new BackEnabled/NextEnabled
            // values.
            if (PageRefreshed != null)
            {
                PageRefreshed(this, null);
            }
        }

        private bool ValidateStep()
        {
            // Errors from an earlier attempt are cleared, so the result reflects only this step's
            // checks.
            Page.ClearAllErrors();

            switch (currentStep)
            {
                case UpdateSteps.ShowLatestUpdate:
                    if (updateFirmware == null)
                    {
                        // A missing recent firmware blocks the step, and NextStep then leaves
                        // currentStep unchanged.
                        Page.SetError("UpdateDataLabel", "", Texts.UpdateConnectionFailed);
                    }
                    break;
                case UpdateSteps.ShowAllUpdates:
                    // -1 means nothing is selected in the list.
                    if (Page.GetSelectedIndex("UpdateListBox") == -1)
                    {
                        Page.SetError("UpdateListBox", "", Texts.UpdateSelectFirmware);
                    }
                    break;
                case UpdateSteps.SaveUpdate:
                    if (!DirectoryUtilities.Exists(location))
                    {
                        Page.SetError("UpdateSaveAsTextBox", "", Texts.UpdateSelectDirectory);
                    }
                    break;
            }

            // Steps without a case always pass.
            return !Page.HasError();
        }

        /// <summary>
        ///     Go to next step.
        /// </summary>
        public void NextStep(PageClass sender)
        {
            // When validation fails nothing changes and RefreshDialog is not called, so the error
            // markers set by ValidateStep stay visible.
            if (ValidateStep())
            {
                switch (currentStep)
                {
                    //Start
                    case UpdateSteps.Start:
                        // A failed request or unparsable control data leads to the error step
                        // instead of any list.
                        if (!DoRequestOnServer())
                        {
                            currentStep = UpdateSteps.ErrorOnUpdateRequest;
                        }
                        else
                        {
                            var hasLatestUpdate = false;
                            if (WithLatestUpdates)
                            {
                                // In latest mode with a device but no newer firmware, the result
                                // is NoNewUpdateFound; it does not fall back to the all-updates
                                // list.
                                hasLatestUpdate = updateCheck == UpdateCheck.CheckForLatestUpdate && controlData.HasRecentUpdates(device.DeviceId.Version, device.DeviceId.Release);
                            }

                            if (hasLatestUpdate)
                            {
                                currentStep = UpdateSteps.ShowLatestUpdate;
                            }
                            else if (updateCheck == UpdateCheck.CheckForAllUpdates && controlData.HasFirmwareFile)
                            {
                                currentStep = UpdateSteps.ShowAllUpdates;
                            }
                            else
                            {
                                currentStep = UpdateSteps.NoNewUpdateFound;
                            }
                        }
                        break;

                    // ShowLatestUpdate
                    case UpdateSteps.ShowLatestUpdate:
                        if (updateFirmware != null)
                        {
                            currentStep = UpdateSteps.SaveUpdate;
                        }
                        break;
                    // ShowAllUpdates
                    case UpdateSteps.ShowAllUpdates:
                        // The firmware for this path comes from UpdateSelected when the user
                        // changes the list selection.
                        currentStep = UpdateSteps.SaveUpdate;
                        break;
                    // NoNewUpdateFound
                    case UpdateSteps.NoNewUpdateFound:
                        break;
                    //SaveUpdate
                    case UpdateSteps.SaveUpdate:
                        if (!DirectoryUtilities.Exists(location))
                        {
                            Page.SetError("UpdateSaveAsTextBox", "", Texts.UpdateSelectDirectory);
                        }
                        // The step moves on after the directory check, and RefreshDialog then
                        // starts the download on entering Download.
                        currentStep = UpdateSteps.Download;
                        break;
                    //Download
                    case UpdateSteps.Download:
                        currentStep = UpdateSteps.UpdateInfo;
                        break;

                    // ErrorOnUpdateRequest
                    // NothingFound, ShowLatestUpdate
                    // NothingFound, ShowAllUpdates
                    // ShowLatestUpdate, ShowAllUpdates
                    // NothingFound, ShowLatestUpdate, ShowAllUpdates
                    default:
                        // Unmatched steps keep currentStep, but the dialog is still refreshed.
                        break;
                }
                RefreshDialog();
            }
        }

        /// <summary>
        ///     Go to last step.
        /// </summary>
        public void LastStep(PageClass sender)
        {
            // Going back does no validation. Start has no case, so it stays on Start.
            switch (currentStep)
            {
                //ShowUpdates
                case UpdateSteps.ShowLatestUpdate:
                    currentStep = UpdateSteps.Start;
                    break;
                case UpdateSteps.ShowAllUpdates:
                    currentStep = UpdateSteps.Start;
                    break;
                //SaveUpdate
                case UpdateSteps.SaveUpdate:
                    // Returns to the list this run came from, as set by the radio buttons.
                    if (updateCheck == UpdateCheck.CheckForAllUpdates)
                    {
                        currentStep = UpdateSteps.ShowAllUpdates;
                    }
                    else
                    {
                        currentStep = UpdateSteps.ShowLatestUpdate;
                    }
                    break;
                //NoNewUpdateFound, ErrorOnUpdateRequest
                case UpdateSteps.NoNewUpdateFound:
                case UpdateSteps.ErrorOnUpdateRequest:
                    currentStep = UpdateSteps.Start;
                    break;
                //Download
                case UpdateSteps.Download:
                    currentStep = UpdateSteps.SaveUpdate;
                    break;
                //UpdateInfo
                case UpdateSteps.UpdateInfo:
                    // From the final info page, Back jumps past Download straight to the folder
                    // step.
                    currentStep = UpdateSteps.SaveUpdate;
                    break;
            }
            RefreshDialog();
        }

        /// <summary>
        /// Downloads and parses the control file for the current platform. It returns true only
        /// when both the request and controlData.Initialize report no error.
        /// </summary>
        private bool DoRequestOnServer()
        {
            var result = false;

            var url = $"{GetFirmwareUrl()}ControlFile.xml";
            updateService.DoRequest(url);

            if (!updateService.HasError)
            {
                // controlData is filled from the response here, and the following steps read
                // updates, recent firmware and changelog from it.
                controlData.Initialize(updateService.ResponseStream);
                if (!controlData.HasError)
                {
                    result = true;
                }
            }
            return result;
        }

        #endregion

        #region Create Controls
        private void CreatePage()
        {
            // The total used in each panel's step heading. NoNewUpdateFound, ErrorOnUpdateRequest
            // and SaveUpdate all format step 3.
            var maxUpdateSteps = 5;
            // Create dialog
            Page = new PageClass("HmgUpdatePage", Texts.UpdatePageTitle);

            Page.BeginCoveredSubpanel(UpdateSteps.NoNewUpdateFound.ToString("g"));
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 3, maxUpdateSteps));
            Page.InsertLabel("", Texts.UpdateNoNewUpdateFound);
            Page.EndSubPanel();

            if (WithLatestUpdates)
            {
                // Covered subpanels are the step panels that RefreshDialog shows and hides by
                // name.
                Page.BeginCoveredSubpanel(UpdateSteps.ShowLatestUpdate.ToString("g"), 1, 3);
                Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 2, maxUpdateSteps));
                Page.Span(3);
                Page.NextRow();
                Page.InsertLabel("", Texts.UpdateShowLatestUpdateTitle);
                Page.Span(3);
                Page.NextRow();

                Page.InsertLabel("", Texts.UpdatePageTitle);
                Page.InsertReadOnlyTextBox("UpdateDataTextBox", "", 30);
                Page.InsertButton("", Texts.UpdateShowChangeLog);
                Page.AddClickEvent(ShowChangeLog);
                Page.EndSubPanel();
            }

            Page.BeginCoveredSubpanel(UpdateSteps.ShowAllUpdates.ToString("g"), 1, 3);
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 2, maxUpdateSteps));
            Page.Span(3);
            Page.NextRow();
            Page.InsertLabel("", Texts.UpdateShowAllUpdatesTitle);
            Page.Span(3);
            Page.NextRow();
            Page.InsertLabel("", Texts.UpdatePageTitle);
            var selectIndex = -1;
            // The list preselects its first entry when there are any updates, and nothing (-1)
            // when there are none.
            if (controlData.GetUpdates().Count > 0)
            {
                selectIndex = 0;
            }

            Page.InsertComboListBox("UpdateListBox", selectIndex, 30, controlData.GetUpdates());
            Page.AddSelectionChangedEvent(UpdateSelected);

            Page.InsertButton("", Texts.UpdateShowChangeLog);
            Page.AddClickEvent(ShowChangeLog);
            Page.EndSubPanel();

            Page.BeginCoveredSubpanel(UpdateSteps.ErrorOnUpdateRequest.ToString("g"));
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 3, maxUpdateSteps));
            Page.InsertLabel("", Texts.UpdateErrorOnUpdateRequest);
            Page.EndSubPanel();

            Page.BeginCoveredSubpanel(UpdateSteps.SaveUpdate.ToString("g"), 1, 3);
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 3, maxUpdateSteps));
            Page.Span(3);
            Page.NextRow();
            Page.InsertLabel("", Texts.UpdateSaveTitle);
            Page.Span(3);
            Page.NextRow();
            Page.InsertLabel("", Texts.UpdateLocation);
            Page.InsertReadOnlyTextBox("UpdateSaveAsTextBox", "", 30);
            Page.InsertButton("SaveAsLink", "...");
            Page.AddClickEvent(SelectSave);
            Page.NextRow();
            Page.EndSubPanel();

            Page.BeginCoveredSubpanel(UpdateSteps.Download.ToString("g"), 1, 3);
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 4, maxUpdateSteps));
            Page.Span(3);
            Page.NextRow();
            // The title label sits in its own subpanel so DownloadFinished and StartDownload can
            // change and refresh its text alone.
            Page.BeginSubpanel("UpdateDownloadTitleSubPanel", 3, 1);
            Page.InsertLabel("UpdateDownloadTitleLabel", Texts.UpdateDownloadTitle);
            Page.EndSubPanel();
            Page.InsertLabel("", Texts.UpdateProgress);
            Page.InsertProgressBar("DownloadProgressBar", 40);
            Page.InsertButton("CancelDownloadButton", Texts.UpdateCancelDownload);
            Page.AddClickEvent(CancelDownload);
            Page.EndSubPanel();

            Page.BeginCoveredSubpanel(UpdateSteps.UpdateInfo.ToString("g"));
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 5, maxUpdateSteps));
            Page.NextRow();
            Page.InsertLabel(string.Empty, Texts.UpdateDownloadCompleted);
            Page.NextRow();
            Page.InsertLabel(string.Empty, Texts.UpdateDownloadCompletedInfo);
            Page.EndSubPanel();

            // The Start panel is a plain subpanel, unlike the covered step panels above, but
            // RefreshDialog still toggles it by name.
            Page.BeginSubpanel(UpdateSteps.Start.ToString("g"));
            Page.InsertHeadLabel(string.Empty, string.Format(Texts.DuUpdateStepMask, 1, maxUpdateSteps));

            if (WithLatestUpdates)
            {
                // The latest-version choice exists only with a device. Without one, the
                // any-version radio button is the only one and starts checked.
                Page.InsertRadioButton("CheckNewVersionRadioButton", Texts.UpdateCheckNewVersion, true);
                Page.AddCheckedChangedEvent(UpdateCheckChanged);
            }
            Page.InsertRadioButton("CheckAnyVersionRadioButton", Texts.UpdateCheckAnyVersion, !WithLatestUpdates);
            Page.AddCheckedChangedEvent(UpdateCheckChanged);
            Page.EndSubPanel();
        }
        #endregion

        #region Event handlers

        private void StartDownload(PageClass sender, PageEventArgs e)
        {
            // The firmware file is expected in the same platform folder on the server as the
            // control file.
            var url = $"{GetFirmwareUrl()}{updateFirmware.FirmwareName}";
            // The name must be non-empty, contain no characters invalid in a file name (such as
            // path separators) and not be "." or "..". This keeps the target path a file directly
            // inside location.
            if (!IsPlainFileName(updateFirmware.FirmwareName) ||
                !updateService.DownloadFile(url, (PathClass)$"{location}{updateFirmware.FirmwareName}", true))
            {
                // The failure path undoes what RefreshDialog set up for Download: Back comes back,
                // the cancel button is disabled and the host is notified.
                BackEnabled = true;
                Page.SetEnabled("CancelDownloadButton", false);
                Page.SetText("UpdateDownloadTitleLabel", Texts.UpdateDownloadCanceled);
                if (PageRefreshed != null)
                {
                    PageRefreshed(this, null);
                }

                StandardWindows.ShowMessage(Texts.UpdateStartingDownloadFailed);
            }
            else
            {
                // When the download starts, its completion is handled in DownloadFinished.
                Page.SetText("UpdateDownloadTitleLabel", Texts.UpdateDownloadTitle);
            }
        }

        private static bool IsPlainFileName(string fileName)
        {
            return !string.IsNullOrEmpty(fileName)
                && fileName.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) < 0
                && fileName != "."
                && fileName != "..";
        }

        private void CancelDownload(PageClass sender, PageEventArgs e)
        {
            // DownloadFinished reports the outcome through its IsCanceled branch.
            updateService.CancelRequest();
        }

        /// <summary>
        ///     Gets triggered when the selected update was changed.
        /// </summary>
        private void UpdateSelected(PageClass sender, PageEventArgs e)
        {
            // Any new selection re-enables Next.
            NextEnabled = true;

            // e.Name is the list's control name ("UpdateListBox"), whose selected item becomes the
            // firmware for SaveUpdate and StartDownload.
            updateFirmware = sender.GetSelectedItem<Update.FirmwareClass>(e.Name);
        }

        /// <summary>
        ///     Gets triggered when update check was changed.
        /// </summary>
        private void UpdateCheckChanged(PageClass sender, PageEventArgs e)
        {
            // Any radio button other than the new-version one selects all-updates mode.
            if (e.Name == "CheckNewVersionRadioButton")
            {
                updateCheck = UpdateCheck.CheckForLatestUpdate;
            }
            else
            {
                updateCheck = UpdateCheck.CheckForAllUpdates;
            }
        }


        /// <summary>
        ///     Select save.
        /// </summary>
        private void SelectSave(PageClass sender, PageEventArgs e)
        {
            var locationTemporary = StandardWindows.PromptForFolder((string)location, Texts.UpdateSelectDirectory);
            // A folder that does not exist, or a cancelled prompt, leaves both location and the
            // text box unchanged.
            if (DirectoryUtilities.Exists(locationTemporary))
            {
                sender.SetText("UpdateSaveAsTextBox", (string)locationTemporary + updateFirmware);
                location = locationTemporary;
            }
        }

        /// <summary>
        ///     Shows the change log.
        /// </summary>
        private void ShowChangeLog(PageClass sender, PageEventArgs e)
        {
            // Picks the changelog by two-letter UI language, for example "de" for a German UI.
            var changeLog = controlData.GetChangeLog(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName);
            StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.UpdateChangeLogCaption, changeLog.Content, MessageButtonsEnum.Ok);
        }
        #endregion

    }
}
