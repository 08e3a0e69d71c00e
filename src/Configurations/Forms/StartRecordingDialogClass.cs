/*
 * Hosts the dialog in which a device's recording configuration is edited across several pages,
 * transmitted to the device, and then used to run an online recording whose results are saved to a
 * numbered file. Configuration and sensor jobs go through QueueSchedule, which schedules one job
 * at once and keeps the rest in jobQueue until OnTransmitterReady takes them. Pressing Start sets
 * onlineRecordingState, and from then on OnTransmissionSuccess moves that state forward after each
 * finished job while OnTransmitterReady picks the next job from it: prepare, receive extended
 * configuration, receive extended measurement values, start, then repeated recording jobs. A stop
 * request from the device leads to a restart, and an end, error, cancel or transmission error
 * returns the state to Idle. The footer buttons, the live graphic or table page and the ability to
 * close the dialog all follow onlineRecordingState.
 */
using System;
using System.Collections.Generic;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Device.OnlineRecording;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Hmg4k.Modules;
using MelriNo.Hmg4k.Device;
using MelriNo.Device.Configuration.Recording;
using MelriNo.Hmg4k.Measurement.Recording.Devices;
using MelriNo.Blueprint.Forms;
using MelriNo.Hsi.Device;
using MelriNo.Recording;
using MelriNo.Recording.Device;
using MelriNo.Io;
using MelriNo.Document;
using MelriNo.Hmg4k.Settings.Workspace;
using MelriNo.Settings;
using MelriNo.Recording.Reference;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
	public class StartRecordingDialogClass : DeviceDialogClass
	{
		/// <summary>
		/// Editing pages created once in the constructor and kept for the dialog's lifetime;
		/// OnRefresh and BackButtonClick navigate between them by comparing the current page to
		/// each page's Page.
		/// </summary>
		private RecordingConfigurationPageClass recordingConfigurationPage;
		private RecordingEventSetPageClass eventSetPage;
		private RecordingEventPageClass eventPage;
		private RecordingTriggerPageClass triggerPage;
		private SaveFileSettingsPageClass saveFileSettingsPage;
		/// <summary>
		/// Live page for recordings that are not FlowRecording; it is added when the start succeeds
		/// and removed when the recording ends or fails.
		/// </summary>
		private OnlineRecordingPageClass onlineRecordingPage;
		/// <summary>
		/// Receives the saved recording as a new document, but only when the save mode is
		/// Immediately and the saved file loads back without error.
		/// </summary>
		private DocumentManagerClass documentManager;
		/// <summary>
		/// Drives OnTransmitterReady's choice of job and OnTransmissionSuccess's reading of a
		/// finished job; only in Idle does OnRefresh handle page requests, and only in Idle are
		/// Close and Back enabled.
		/// </summary>
		private OnlineRecordingEnum onlineRecordingState;
		/// <summary>
		/// Live table page used instead of onlineRecordingPage when the recording mode is
		/// FlowRecording.
		/// </summary>
		private OnlineRecordingTablePageClass onlineRecordingTablePage;
		/// <summary>
		/// Map the dialog's own footer buttons onto the footer's generic custom slots; handlers and
		/// RefreshFooter refer to them only through these names.
		/// </summary>
		private const FooterButtonEnum StartStopRecordingButton = FooterButtonEnum.CustomButton1;
		private const FooterButtonEnum TriggerButton = FooterButtonEnum.CustomButton2;
		private const FooterButtonEnum MeasurementValuesButton = FooterButtonEnum.CustomButton3;
		private const FooterButtonEnum RemarkButton = FooterButtonEnum.CustomButton4;
		private MeasurementSettingsClass measurementSettings;
		/// <summary>
		/// Applies a reference to the new recording when its settings ask for automatic application
		/// and the mode is not FlowRecording.
		/// </summary>
		private ReferenceRecordingManagerClass referenceRecordingManager;
		/// <summary>
		/// True while no job sent through QueueSchedule is pending; QueueSchedule clears it, and
		/// only OnTransmitterReady's fallback branch sets it again, once jobQueue is empty.
		/// </summary>
		private bool transmitterIsReady = true;
		/// <summary>
		/// Starts at MinValue, so the first sensor-list refresh in OnRefresh is queued at once;
		/// after that one refresh is queued at most every two seconds.
		/// </summary>
		private DateTime lastActiveSensorListRefresh = DateTime.MinValue;
		private TimeSpan activeSensorListRefreshInterval = new TimeSpan(0, 0, 2);
		/// <summary>
		/// First-in first-out queue of jobs that arrived while another job was pending;
		/// OnTransmitterReady takes one entry from the front per call.
		/// </summary>
		private List<QueueJobStruct> jobQueue = new List<QueueJobStruct>();
		/// <summary>
		/// Shared by the live page, the start, restart and recording jobs and the save logic; it is
		/// created when the configuration transmitted for a start succeeds, and reinitialised
		/// rather than replaced on a restart.
		/// </summary>
		private OnlineRecordingClass onlineRecording;
		/// <summary>
		/// Tells OnTransmissionSuccess whether a configuration transmission came from Back, which
		/// then navigates one level up, or from a page's own transmit request, which stays on the
		/// page and only refreshes its buttons.
		/// </summary>
		private bool backButtonClicked;
		/// <summary>
		/// Latest recording job scheduled by OnTransmitterReady; the Stop and Trigger buttons
		/// change its Command, so that job carries the command to the device.
		/// </summary>
		private OnlineRecordingJobClass onlineRecordingJob;
		/////////////////////////////////////////////////////////////////////////////////
		// QueueSchedule
		/////////////////////////////////////////////////////////////////////////////////
		protected void QueueSchedule(JobClass job, ProgressSequenceEnum progressSequence)
		{
			// If Job is feasible and Transmitter does not work
			if (transmitterIsReady)
			{
				// Mark Transmitter as working
				transmitterIsReady = false;

				// Schedule Job
				Schedule(job, progressSequence);
			}
			else
			{
				// Another job is pending, so this one waits; jobs run in the order they were
				// queued, and each is sent only when OnTransmitterReady reaches its fallback
				// branch.
				jobQueue.Add(new QueueJobStruct(job, progressSequence));
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// StartRecordingDialogClass
		/////////////////////////////////////////////////////////////////////////////////
		public StartRecordingDialogClass(string parentText,
			string name, Hmg4kDeviceClass device, DocumentManagerClass documentManager, MeasurementSettingsClass measurementSettings,
			ReferenceRecordingManagerClass referenceRecordingManager)
			: base(name, device, true)
		{
			// Kept for later use: the document manager when a recording is saved, the reference
			// manager when a recording starts.
			this.documentManager = documentManager;
			this.measurementSettings = measurementSettings;
			this.referenceRecordingManager = referenceRecordingManager;

			// The dialog opens with no recording running, so RefreshFooter enables Close and the
			// Start button depends only on the page and the configuration's validity.
			onlineRecordingState = OnlineRecordingEnum.Idle;

			BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.Off;
			BaseDialog.Header.Caption = device.DeviceId.Family + " - " + Texts.Recordings;
			BaseDialog.Header.Icon = Icons.Recordings_32;
			BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.On;

			// The tick redraws the live page while recording; the interval is changed when a
			// recording starts or ends.
			BaseDialog.TimerTick += DrawOnlineRecordingTimerTick;

			BaseDialog.Form.Text = parentText + " - " + device.DeviceId.Family + " - " + Texts.Recordings;

			recordingConfigurationPage = new RecordingConfigurationPageClass(this, parentText, measurementSettings);
			BaseDialog.PageBox.Add(recordingConfigurationPage.Page);
			eventSetPage = new RecordingEventSetPageClass(this);
			BaseDialog.PageBox.Add(eventSetPage.Page);
			eventPage = new RecordingEventPageClass(this);
			BaseDialog.PageBox.Add(eventPage.Page);
			triggerPage = new RecordingTriggerPageClass(this);
			BaseDialog.PageBox.Add(triggerPage.Page);
			saveFileSettingsPage = new SaveFileSettingsPageClass(this, device.RecordingConfiguration);
			BaseDialog.PageBox.Add(saveFileSettingsPage.Page);

			// Must run after saveFileSettingsPage exists, because reading the settings is handed
			// to that page.
			ReadFromApplicationSettings("StartRecordingDialog", "");

			recordingConfigurationPage.Refresh();
			BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);

			// Two handlers are attached to Closing: this one may cancel the close, and
			// BaseDialogClosing, added below, stores the save-file settings.
			BaseDialog.Closing += DialogClosing;

			BaseDialog.PageBox.PageSelected += RefreshHeader;

			// Buttons are added in this order, so the footer shows Back, Start, Remark, Trigger
			// and Close.
			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Back);
			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.StartRecording, StartStopRecordingButton);
			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Remark, RemarkButton);
			BaseDialog.Footer.InsertApplicationSpecificButton(Texts.RecordingTrigger, TriggerButton);
			BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);

			// Every handler receives every click and acts only when e.Button is its own button;
			// BackButtonClick also refreshes the footer after any click.
			BaseDialog.Footer.ButtonClick += BackButtonClick;
			BaseDialog.Footer.ButtonClick += CommentButtonClick;
			BaseDialog.Footer.ButtonClick += StartStopRecordingButtonClick;
			BaseDialog.Footer.ButtonClick += TriggerRecordingButtonClick;
			BaseDialog.Footer.ButtonClick += CloseButtonClick;

			BaseDialog.StartSize = new System.Drawing.Size(800, 610);

			BaseDialog.Closing += BaseDialogClosing;

			RefreshFooter();

			transmitterIsReady = true;
		}
		/// <summary>
		/// Stores the save-file page's settings under the same names that the constructor read them
		/// from, so they are restored the next time the dialog opens.
		/// </summary>
		private void BaseDialogClosing(DialogClass sender, DialogCancelEventArgs e)
		{
			WriteToApplicationSettings("StartRecordingDialog", "");
		}
		/////////////////////////////////////////////////////////////////////////////////
		// StartStopRecordingButtonClick
		/////////////////////////////////////////////////////////////////////////////////
		private void StartStopRecordingButtonClick(FooterClass sender, FooterEventArgs e)
		{
			// If StartStopRecording Button was clicked
			if (e.Button == StartStopRecordingButton)
			{
				// If current Page is RecordingConfiguration
				if (BaseDialog.PageBox.CurrentPage == recordingConfigurationPage.Page)
				{
					// If information are valid
					if (recordingConfigurationPage.ValidateData())
					{
						// Write information into device.RecordingConfiguration
						recordingConfigurationPage.UpdateData();

						// Queue Schedule jobs                        
						onlineRecordingState = OnlineRecordingEnum.TransmitRecordingConfiguration;
						// The state is set before the job is queued so that OnTransmissionSuccess
						// treats this transmission as the first step of a start and not as a plain
						// page save; closing stays disabled until the state goes back to Idle.
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);

						// Prevent dialog closing
						BaseDialog.DisableUnwantedClosing = true;
					}
				}

				// If current Page is RecordingEvent-, RecordingTrigger- or OnlineRecordingPage
				else
				{
					// Stop Recording
					StopRecording();
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// StopRecording
		/////////////////////////////////////////////////////////////////////////////////
		public void StopRecording()
		{
			// If OnlineRecording is started
			if (onlineRecordingState == OnlineRecordingEnum.Recording)
			{
				// Mark State as StopRecording
				onlineRecordingState = OnlineRecordingEnum.StopRecording;

				// Set Job
				onlineRecordingJob.Command = RecordingCommandEnum.Stop;
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// TriggerRecordingButtonClick
		/////////////////////////////////////////////////////////////////////////////////
		private void TriggerRecordingButtonClick(FooterClass sender, FooterEventArgs e)
		{
			// If IncreaseRecordCount Button was clicked
			if (e.Button == TriggerButton)
			{
				// If OnlineRecording is started
				if (onlineRecordingState == OnlineRecordingEnum.Recording)
				{
					// Set Job
					onlineRecordingJob.Command = RecordingCommandEnum.Trigger;
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// CommentButtonClick
		/////////////////////////////////////////////////////////////////////////////////
		private void CommentButtonClick(FooterClass sender, FooterEventArgs e)
		{
			// If Remark Button was clicked
			if (e.Button == RemarkButton)
			{
				// If OnlineRecording is started
				if (onlineRecordingState == OnlineRecordingEnum.Recording)
				{
					// Attaches the remark using RecordCount - 1 and the current record number; for
					// example, with 5 records received the first argument is 4. RefreshFooter
					// enables this button only once RecordCount is above zero, so the value is not
					// negative.
					onlineRecording.ViewManager.SelectedView.Recording.Remarks.Add(onlineRecording.MetaData.Common.RecordCount - 1, (int)onlineRecording.CurrentRecordNumber);
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// RefreshHeader
		/////////////////////////////////////////////////////////////////////////////////
		private void RefreshHeader(PageBoxClass sender, PageBoxEventArgs e)
		{
			// Each time a page is selected the header shows that page's text, replacing the family
			// and Recordings caption set in the constructor.
			BaseDialog.Header.Caption = e.Page.Text;
		}
		/////////////////////////////////////////////////////////////////////////////////
		// RefreshFooter
		/////////////////////////////////////////////////////////////////////////////////
		private void RefreshFooter()
		{
			// Closing the dialog is allowed only when no recording is being prepared, running or
			// stopping.
			BaseDialog.Footer.SetEnabled(FooterButtonEnum.Close, onlineRecordingState == OnlineRecordingEnum.Idle);

			// Back Button
			BaseDialog.Footer.SetEnabled(FooterButtonEnum.Back,
				(BaseDialog.PageBox.CurrentPage != recordingConfigurationPage.Page) &&
				(onlineRecordingState == OnlineRecordingEnum.Idle));

			// StartStopRecording Button
			Boolean startStopRecording = (BaseDialog.PageBox.CurrentPage == recordingConfigurationPage.Page);
			// Start needs the configuration page and a valid configuration, while Stop is offered
			// on any page once recording; for example, on the event-set page while Idle the button
			// is off, and on the live page while Recording it is on.
			startStopRecording &= device.RecordingConfiguration.IsValid();
			startStopRecording |= (onlineRecordingState == OnlineRecordingEnum.Recording);
			BaseDialog.Footer.SetEnabled(FooterButtonEnum.Close, onlineRecordingState == OnlineRecordingEnum.Idle);
			BaseDialog.Footer.SetEnabled(StartStopRecordingButton, startStopRecording);

			// Increase Recordcount Button
			Boolean increaseRecordcount = false;
			// Manual triggering needs Recording and ManualTrigger On; in TimeRecording it also
			// needs the recording object to be Running, in FlowRecording it is always allowed, and
			// any other mode leaves the button off.
			if (onlineRecordingState == OnlineRecordingEnum.Recording)
			{
				if (device.RecordingConfiguration.EventSet.Trigger.ManualTrigger == ManualTriggerEnum.On)
				{
					if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.TimeRecording)
					{
						increaseRecordcount = (onlineRecording.State == RecordingStateEnum.Running);
					}
					else if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
					{
						increaseRecordcount = true;
					}
				}
			}

			Boolean commentEnabled = false;
			if (onlineRecordingState == OnlineRecordingEnum.Recording)
			{
				// No more than 32 remarks can be added during one recording, and only once a
				// record has arrived that the remark can be attached to.
				commentEnabled = onlineRecording.Remarks.Count < 32 && onlineRecording.MetaData.Common.RecordCount > 0;
			}

			BaseDialog.Footer.SetEnabled(TriggerButton, increaseRecordcount);
			BaseDialog.Footer.SetEnabled(MeasurementValuesButton, onlineRecordingState == OnlineRecordingEnum.Recording);
			BaseDialog.Footer.SetEnabled(RemarkButton, commentEnabled);

			// The same button starts and stops, so its text follows the state: Stop while
			// Recording, otherwise Start.
			if (onlineRecordingState == OnlineRecordingEnum.Recording)
			{
				BaseDialog.Footer.SetText(StartStopRecordingButton, Texts.StopRecording);
			}
			else
			{
				BaseDialog.Footer.SetText(StartStopRecordingButton, Texts.StartRecording);
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// DrawOnlineRecordingTimerTick
		/////////////////////////////////////////////////////////////////////////////////
		private void DrawOnlineRecordingTimerTick(DialogClass sender, EventArgs e)
		{
			// The timer is paused while the page redraws and the footer refreshes, and resumed
			// afterwards.
			sender.TimerEnabled = false;

			// Only a running recording has a live page; FlowRecording uses the table page and
			// other modes the graphic page, matching the page that OnTransmissionSuccess added at
			// start.
			if (onlineRecordingState == OnlineRecordingEnum.Recording)
			{
				if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
				{
					onlineRecordingTablePage.Refresh();
				}
				else
				{
					onlineRecordingPage.Refresh();
				}
				RefreshFooter();
			}

			sender.TimerEnabled = true;
		}
		/////////////////////////////////////////////////////////////////////////////////
		// OnRefresh
		/////////////////////////////////////////////////////////////////////////////////
		protected override void OnRefresh()
		{
			// Pages mark what the user asked for, such as opening a sub-page or transmitting, and
			// this method answers those requests while Idle. It refreshes and selects the target
			// page and then resets the request so that it is handled only once.
			PageClass currentPage = BaseDialog.PageBox.CurrentPage;

			// If OnlineRecording is not running
			if (onlineRecordingState == OnlineRecordingEnum.Idle)
			{
				// If current Page is RecordingConfiguration
				if (currentPage == recordingConfigurationPage.Page)
				{
					// If Event Set is requested
					if (recordingConfigurationPage.RequestEventSetPage)
					{
						eventSetPage.Refresh(device.RecordingConfiguration.EventSet);
						BaseDialog.PageBox.Select(eventSetPage.Page.Name);
						recordingConfigurationPage.RequestEventSetPage = false;
					}

					// If FileSettings are requested
					else if (recordingConfigurationPage.RequestFileSettingsPage)
					{
						saveFileSettingsPage.Refresh();
						BaseDialog.PageBox.Select(saveFileSettingsPage.Page.Name);
						recordingConfigurationPage.ResetRequestFileSettingsPage();
					}

					// Refresh ErrorState
					else
					{
						recordingConfigurationPage.RefreshErrorState();
					}
				}

				// If current Page is RecordingEventSetPage
				else if (currentPage == eventSetPage.Page)
				{
					// If List was double clicked
					if (eventSetPage.RequestedEvent != null)
					{
						// Opened from the event-set page, the event page gets true; opened from
						// the trigger page at the line below, it gets false.
						eventPage.Refresh(eventSetPage.RequestedEvent, true);
						BaseDialog.PageBox.Select(eventPage.Page.Name);
						eventSetPage.ResetRequestedEvent();
					}
					else if (eventSetPage.RequestedTrigger != null)
					{
						triggerPage.Refresh(eventSetPage.RequestedTrigger);
						BaseDialog.PageBox.Select(triggerPage.Page.Name);
						eventSetPage.ResetRequestedTrigger();
					}

					// If Transmit is requested
					else if (eventSetPage.TransmitRequest)
					{
						eventSetPage.ResetTransmitRequest();
						// A page's own transmit request keeps the user on that page, so the flag
						// is cleared and OnTransmissionSuccess only refreshes the page's buttons.
						backButtonClicked = false;
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
					}
				}

				// If current Page is RecordingTriggerPage
				else if (currentPage == triggerPage.Page)
				{
					// If List was double clicked
					if (triggerPage.RequestedEvent != null)
					{
						eventPage.Refresh(triggerPage.RequestedEvent, false);
						BaseDialog.PageBox.Select(eventPage.Page.Name);
						triggerPage.ResetRequestedEvent();
					}

					// If Transmit is requested
					else if (triggerPage.TransmitRequest)
					{
						triggerPage.ResetTransmitRequest();
						backButtonClicked = false;
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
					}
				}

				// Refresh
				if (BaseDialog.Form.ContainsFocus)
				{
					if (currentPage == recordingConfigurationPage.Page || currentPage == eventPage.Page
						|| currentPage == eventSetPage.Page || currentPage == triggerPage.Page)
					{
						if ((DateTime.Now - lastActiveSensorListRefresh) > activeSensorListRefreshInterval)
						{
							lastActiveSensorListRefresh = DateTime.Now;
							QueueSchedule(new ReceiveCompleteSensorConfigurationJobClass(device), ProgressSequenceEnum.Normal);
						}
					}
					RefreshFooter();
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// DialogClosing
		/////////////////////////////////////////////////////////////////////////////////
		private void DialogClosing(DialogClass sender, DialogCancelEventArgs e)
		{
			// If RecordingDialog should not close (Because a child dialog is open)
			if (!DialogManager.CloseByNamePath(Name + "."))
			{
				// Setting Cancel keeps the dialog open.
				e.Cancel = true;
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// OnTransmissionSuccess
		/////////////////////////////////////////////////////////////////////////////////
		protected override void OnTransmissionSuccess()
		{
			// The same job types serve both recording start-up and ordinary page saves, so the
			// current onlineRecordingState decides whether a finished job advances the start
			// sequence or refreshes the editing pages.
			PageClass currentPage = BaseDialog.PageBox.CurrentPage;

			// If RecordingConfiguration transmission was successfull
			if (CurrentJob is ReceiveExtendedRecordingConfigurationJobClass)
			{
				// If Data comparison was successfull
				if (onlineRecordingState == OnlineRecordingEnum.ReceiveExtendedRecordingConfiguration)
				{
					// Mark next state as ReceiveExtendedMeasurementValues
					onlineRecordingState = OnlineRecordingEnum.ReceiveExtendedMeasurementValues;
				}
				else
				{
					// Outside the start sequence, received configuration data is shown by
					// reloading and selecting the configuration page.
					recordingConfigurationPage.Refresh();
					BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
				}
			}

			// If RecordingConfiguration transmission was successfull
			else if (CurrentJob is TransmitRecordingConfigurationJobClass)
			{
				// If Data comparison was successfull
				if (onlineRecordingState == OnlineRecordingEnum.TransmitRecordingConfiguration)
				{
					// Mark OnlineRecording as started
					onlineRecordingState = OnlineRecordingEnum.PrepareOnlineRecording;

					// Device.OnlineRecording.OnlineRecordingClass class to perform measurements
					onlineRecording = new OnlineRecordingClass();
				}
				else
				{
					// A page save has been accepted by the device: after Back from the event-set
					// page the user returns to the configuration page, and after Back from the
					// trigger page to the event-set page; otherwise the current page's buttons are
					// refreshed.
					if (currentPage == eventSetPage.Page)
					{
						if (backButtonClicked)
						{
							recordingConfigurationPage.RefreshEventSetButtons();
							BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
						}
						else
						{
							eventSetPage.RefreshButtons();
						}
						backButtonClicked = false;
					}
					else if (currentPage == triggerPage.Page)
					{
						if (backButtonClicked)
						{
							eventSetPage.RefreshButtons();
							BaseDialog.PageBox.Select(eventSetPage.Page.Name);
						}
						else
						{
							triggerPage.RefreshTriggerEventButtons();
						}
					}
				}
			}

			// If CompleteSensorConfiguration transmission was successfull
			else if (CurrentJob is ReceiveCompleteSensorConfigurationJobClass)
			{
				// If current Page is RecordingConfiguration
				if (currentPage == recordingConfigurationPage.Page)
				{
					// Fresh sensor data only affects the buttons of the configuration or event-set
					// page; on the other pages nothing is redrawn here.
					recordingConfigurationPage.RefreshSensorConfigurationButton();
				}

				// If current Page is RecordingEventSetPage
				else if (currentPage == eventSetPage.Page)
				{
					eventSetPage.RefreshButtons();
				}
			}

			// If ReceiveExtendedMeasurementValues was successfull
			else if (CurrentJob is ReceiveExtendedMeasurementValuesJobClass)
			{
				// Mark OnlineRecording as started
				onlineRecordingState = OnlineRecordingEnum.StartOnlineRecording;
			}

			else if (CurrentJob is StartOnlineRecordingJobClass)
			{
				// Result converts to true on success. Otherwise its error message is shown to the
				// user, and the state goes back to Idle.
				if (((StartOnlineRecordingJobClass)CurrentJob).Result)
				{
					device.OnlineRecordingActive = true;
					onlineRecordingState = OnlineRecordingEnum.Recording;

					// Min/max values exist only for FlowRecording with LogDataMode MinMaxValue,
					// and the flag is set before the live page is created.
					Boolean hasMinMaxValues = (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording) &&
						(device.RecordingConfiguration.LogDataMode == LogDataModeEnum.MinMaxValue);
					Device.MeasurementValues.HasMinMaxValues = hasMinMaxValues;


					// Modes other than FlowRecording get the graphic page, an optional automatic
					// reference and a short timer interval; FlowRecording gets the table page and
					// keeps the current interval.
					if (device.RecordingConfiguration.RecordingMode != RecordingModeEnum.FlowRecording)
					{
						if (referenceRecordingManager.Settings.ApplyReferenceRecordingAutomatic == true)
						{
							referenceRecordingManager.ApplyReference(onlineRecording);
						}

						// Add new Page
						onlineRecordingPage = new OnlineRecordingPageClass(this, onlineRecording);
						onlineRecordingPage.RecordingInfortionDrawerInitialized = false;
						BaseDialog.PageBox.Add(onlineRecordingPage.Page);

						// Select new Page
						BaseDialog.PageBox.Select(onlineRecordingPage.Page.Name);

						// Start MeasurementValues Timer
						BaseDialog.TimerInterval = 1;
					}
					else
					{
						// Create new Page
						onlineRecordingTablePage = new OnlineRecordingTablePageClass(this, onlineRecording);
						onlineRecordingTablePage.RecordingInfortionDrawerInitialized = false;
						BaseDialog.PageBox.Add(onlineRecordingTablePage.Page);

						//Select new Page
						BaseDialog.PageBox.Select(onlineRecordingTablePage.Page.Name);
					}
				}
				else
				{
					// A failed start leaves no live page, so only the state and the closing lock
					// are reset before the result's message is shown.
					onlineRecordingState = OnlineRecordingEnum.Idle;
					BaseDialog.DisableUnwantedClosing = false;
					StandardWindows.ShowResultMessage(((StartOnlineRecordingJobClass)CurrentJob).Result);
				}
			}

			// If RestartOnlineRecording was successfull
			else if (CurrentJob is RestartOnlineRecordingJobClass)
			{
				// A restart that fails ends the recording the same way a failed start does; no
				// page is removed here.
				if (((RestartOnlineRecordingJobClass)CurrentJob).Result)
				{
					device.OnlineRecordingActive = true;
					onlineRecordingState = OnlineRecordingEnum.Recording;
				}
				else
				{
					onlineRecordingState = OnlineRecordingEnum.Idle;
					BaseDialog.DisableUnwantedClosing = false;
					StandardWindows.ShowResultMessage(((RestartOnlineRecordingJobClass)CurrentJob).Result);
				}
			}
			// If OnlineRecordingJobClass was performed successfully
			else if (CurrentJob is OnlineRecordingJobClass)
			{
				// If OnlineRecording is successfull
				if (onlineRecording.State == RecordingStateEnum.Done ||
					onlineRecording.State == RecordingStateEnum.StopRequested)
				{
					// If Sensor have a channel value error
					if (onlineRecording.HasChannelValueError() == true)
					{
						// Only a notice: saving goes ahead after a channel value error.
						StandardWindows.ShowMessage(MessageIconEnum.Information, Texts.Hint, Texts.RecSensorError, MessageButtonsEnum.Ok);
					}

					// A null path, which means the folder could not be listed or no number was
					// free, skips saving, but the end or restart handling below still runs.
					PathClass filePath = GetFreeFileName(device.RecordingConfiguration.PcFolderName, device.RecordingConfiguration.PcFileName);
					if (!PathClass.IsNullOrEmpty(filePath))
					{
						// A normal end calls Finish with false; the error path further down calls
						// it with true before saving partial data.
						onlineRecording.Finish(false);

						// ... and save it
						ResultClass result = onlineRecording.SaveToFile(filePath);

						// If File could be saved successfully
						if (result)
						{
							// If user selected "Immediately open the files on the PC" option, notify parent WorkPage
							if (device.RecordingConfiguration.PcSaveMode == SaveModeEnum.Immediately)
							{
								// A separate document is loaded back from the saved file and
								// passed to the document manager; if loading fails, only a message
								// is shown and the saved file stays on disk.
								RecordingClass recordingDocument = new RecordingClass();
								recordingDocument.FilePath = filePath;
								result = recordingDocument.LoadFromFile();
								if (result)
								{
									documentManager.AddDocument(recordingDocument);
								}
								else
								{
									StandardWindows.ShowResultMessage(result);
								}
							}
						}
						// Show error message if file couldn't be saved
						else
						{
							StandardWindows.ShowResultMessage(result);
						}
					}

					// If RecordingState/SensorState is Done
					if (onlineRecording.State == RecordingStateEnum.Done)
					{
						// The recording is over: the state returns to Idle, the timer goes back to
						// 100, the configuration page is shown again and the live page for the
						// current mode is removed.
						device.OnlineRecordingActive = false;
						onlineRecordingState = OnlineRecordingEnum.Idle;

						BaseDialog.TimerInterval = 100;
						BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
						if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
						{
							BaseDialog.PageBox.Remove(onlineRecordingTablePage.Page.Name);
						}
						else
						{
							BaseDialog.PageBox.Remove(onlineRecordingPage.Page.Name);
						}
						BaseDialog.DisableUnwantedClosing = false;
					}
					// If RecordingState/SensorState is StopRequested
					else
					{
						// A stop requested by the device restarts recording into the same object:
						// the Restart state makes OnTransmitterReady schedule a restart job, and
						// the existing live page is pointed at the reinitialised view instead of
						// being rebuilt. The closing lock stays on.
						onlineRecordingState = OnlineRecordingEnum.Restart;
						onlineRecording.ReInit();
						onlineRecording.StartOnlineRecording();

						// Refresh measurement data table
						if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
						{
							onlineRecordingTablePage.RecordingInfortionDrawerInitialized = false;
							onlineRecordingTablePage.TableView.SetRecordingView(onlineRecording.ViewManager.SelectedView, true);
						}
						// Restart Online Recording
						else
						{

							onlineRecordingPage.GraphicView.SetRecordingView(onlineRecording.ViewManager.SelectedView);
							onlineRecordingPage.RecordingInfortionDrawerInitialized = false;

						}
					}
				}
				else if (onlineRecording.State == RecordingStateEnum.Error)
				{
					device.OnlineRecordingActive = false;

					BaseDialog.DisableUnwantedClosing = false;

					// Partial data is offered for saving only when at least one record has
					// arrived; otherwise the user is told that there are no datasets.
					if (onlineRecording.MetaData.Common.RecordCount > 0)
					{
						MessageResultEnum result = StandardWindows.ShowMessage(MessageIconEnum.Question, "", Texts.ErrorOnlineRecording, MessageButtonsEnum.YesNo);
						if (result == MessageResultEnum.Yes)
						{
							PathClass filePath = GetFreeFileName(device.RecordingConfiguration.PcFolderName, device.RecordingConfiguration.PcFileName);
							if (!PathClass.IsNullOrEmpty(filePath))
							{
								onlineRecording.Finish(true);

								// ... and save it
								ResultClass thisResult = onlineRecording.SaveToFile(filePath);
								// Show error message if file couldn't be saved
								if (!thisResult)
								{
									StandardWindows.ShowResultMessage(thisResult);
								}
							}
						}
					}
					else
					{
						StandardWindows.ShowResultMessage(new ResultClass(Texts.ErrorOnlineRecordingNoDatasets));
					}

					// After an error the state returns to Idle and the live page for the current
					// mode is removed, whether or not anything was saved.
					onlineRecordingState = OnlineRecordingEnum.Idle;

					BaseDialog.TimerInterval = 100;
					BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
					if (device.RecordingConfiguration.RecordingMode == RecordingModeEnum.FlowRecording)
					{
						BaseDialog.PageBox.Remove(onlineRecordingTablePage.Page.Name);
					}
					else
					{
						BaseDialog.PageBox.Remove(onlineRecordingPage.Page.Name);
					}
				}
			}
			// If PrepareOnlineRecordingJobClass was successful
			else if (CurrentJob is PrepareOnlineRecordingJobClass)
			{
				// Preparation done; the next OnTransmitterReady asks for the extended recording
				// configuration.
				onlineRecordingState = OnlineRecordingEnum.ReceiveExtendedRecordingConfiguration;
			}

			// The footer is refreshed after every successful job, so button states follow any
			// state change made above.
			RefreshFooter();
		}
		/////////////////////////////////////////////////////////////////////////////////
		/// GetFreeFileName
		/////////////////////////////////////////////////////////////////////////////////
		private PathClass GetFreeFileName(PathClass folderName, PathClass fileName)
		{
			PathClass[] files;
			DateTime now = DateTime.Now;
			// The time stamp has two-digit day, month and year, a dash, and then hour in 24-hour
			// form, minute and second; it is added to the chosen name after an underscore.
			String nowString = now.ToString("ddMMyy-HHmmss");
			// Lists the existing recordings whose names begin with the base name and a dash and
			// contain an underscore, so their numbers can be skipped.
			String searchString = (String)fileName + "-*_*.herf4";
			ResultClass result = DirectoryUtilities.GetFiles(folderName, searchString, out files);
			if (result)
			{
				List<String> filePartList = new List<String>();
				foreach (PathClass filePath in files)
				{
					// Keeps only "<name>-<6 digits>" from each existing file, which is the name
					// length plus 7 characters. For example "Rec-000012_010124-101500" becomes
					// "Rec-000012", so the date suffix does not affect the comparison. A shorter
					// name, such as "Rec-1_x", is kept whole and matches no number.
					filePartList.Add(filePath.FileNameWithoutExtension.Substring(0, Math.Min(filePath.FileNameWithoutExtension.Length, fileName.FileName.Length + 7)));
				}

				// Takes the lowest six-digit number not already used. For example, with files
				// numbered 000000 and 000001 in the folder and base name Rec, the counter reaches
				// 2 and the result is Rec-000002, an underscore, the time stamp and the .herf4
				// extension.
				for (int counter = 0; counter < 1000000; counter++)
				{
					// The {0:d6} format pads the counter to six digits, so counter 7 gives
					// "-000007"; the counter never exceeds 999999, so the number is always six
					// digits long.
					String filenameStart = (String)fileName + String.Format("-{0:d6}", counter, nowString);
					if (filePartList.Contains(filenameStart) == false)
					{
						filenameStart = (String)fileName + String.Format("-{0:d6}", counter, nowString) + "_" + nowString + ".herf4";
						// The new name replaces the file-name part of folderName to give the full
						// path.
						return folderName.ReplaceFileName(filenameStart);
					}
				}
			}
			else
			{
				StandardWindows.ShowResultMessage(result);
			}
			// Null is returned when the folder cannot be listed (the user has been told why) or
			// no number is free. Callers check for this and then skip saving the recording.
			return null;
		}
		/////////////////////////////////////////////////////////////////////////////////
		// OnTransmissionError
		/////////////////////////////////////////////////////////////////////////////////
		protected override void OnTransmissionError()
		{
			// Any failed job ends whatever was in progress: the dialog is unlocked, the recording
			// is marked inactive, the state goes back to Idle and closing is allowed again.
			BaseDialog.Unlock();

			device.OnlineRecordingActive = false;

			onlineRecordingState = OnlineRecordingEnum.Idle;

			BaseDialog.DisableUnwantedClosing = false;

			BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
			// Each live page is removed only if it was ever created, because a failure can happen
			// before the start sequence adds one.
			if (onlineRecordingPage != null)
			{
				BaseDialog.PageBox.Remove(onlineRecordingPage.Page.Name);
			}
			if (onlineRecordingTablePage != null)
			{
				BaseDialog.PageBox.Remove(onlineRecordingTablePage.Page.Name);
			}

			Reset();
			RefreshFooter();
		}
		/////////////////////////////////////////////////////////////////////////////////
		// Reset
		/////////////////////////////////////////////////////////////////////////////////
		private void Reset()
		{
		}
		/////////////////////////////////////////////////////////////////////////////////
		// OnTransmissionCancel
		/////////////////////////////////////////////////////////////////////////////////
		protected override void OnTransmissionCancel()
		{
			RefreshFooter();

			// A cancelled job also ends any start or recording in progress by returning the state
			// to Idle and allowing the dialog to close.
			onlineRecordingState = OnlineRecordingEnum.Idle;

			BaseDialog.DisableUnwantedClosing = false;
		}
		/////////////////////////////////////////////////////////////////////////////////
		// BackButtonClick
		/////////////////////////////////////////////////////////////////////////////////
		private void BackButtonClick(FooterClass sender, FooterEventArgs e)
		{
			// If Back button was clicked
			if (e.Button == FooterButtonEnum.Back)
			{
				// Back first validates the current page and writes its data. The event-set and
				// trigger pages then transmit, and the move back waits for OnTransmissionSuccess.
				// The event and save-file pages move back at once without transmitting. Invalid
				// data shows the page's errors and keeps the user where they are.
				PageClass currentPage = BaseDialog.PageBox.CurrentPage;
				if (currentPage == recordingConfigurationPage.Page)
				{
					// If Information are valid
					if (recordingConfigurationPage.ValidateData())
					{
						recordingConfigurationPage.RefreshEventSetButtons();

						// Write information into device.RecordingConfiguration
						recordingConfigurationPage.UpdateData();

						// backButtonClicked is not set here, so when this transmission succeeds
						// OnTransmissionSuccess does not change the page.
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
					}
					else
					{
						recordingConfigurationPage.Page.Box.ShowErrorMessages();
					}
				}
				else if (currentPage == eventSetPage.Page)
				{
					// If Information are valid
					if (eventSetPage.ValidateData())
					{
						// Write information into device.RecordingConfiguration
						eventSetPage.UpdateData();

						backButtonClicked = true;
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
					}
					else
					{
						eventSetPage.Page.Box.ShowErrorMessages();
					}
				}
				else if (currentPage == eventPage.Page)
				{
					// If Information are valid
					if (eventPage.ValidateData())
					{
						// Write information into device.RecordingConfiguration
						eventPage.UpdateData();

						// The event page is shared: begin and end events belong to the event-set
						// page and every other event to the trigger page, so Back returns to
						// whichever page owns the edited event.
						if ((eventPage.RecordingEvent == device.RecordingConfiguration.EventSet.BeginEvent) ||
							(eventPage.RecordingEvent == device.RecordingConfiguration.EventSet.EndEvent))
						{
							eventSetPage.RefreshButtons();
							BaseDialog.PageBox.Select(eventSetPage.Page.Name);
						}
						else
						{
							triggerPage.RefreshTriggerEventButtons();
							BaseDialog.PageBox.Select(triggerPage.Page.Name);
						}
					}
					else
					{
						eventPage.Page.Box.ShowErrorMessages();
					}
				}
				else if (currentPage == saveFileSettingsPage.Page)
				{
					if (saveFileSettingsPage.ValidateData())
					{
						saveFileSettingsPage.UpdateData();

						recordingConfigurationPage.RefreshSaveFileButtons();
						BaseDialog.PageBox.Select(recordingConfigurationPage.Page.Name);
					}
					else
					{
						saveFileSettingsPage.Page.Box.ShowErrorMessages();
					}
				}
				else if (currentPage == triggerPage.Page)
				{
					// If Information are valid
					if (triggerPage.ValidateData())
					{
						// Write information into device.RecordingConfiguration
						triggerPage.UpdateData();

						backButtonClicked = true;
						QueueSchedule(new TransmitRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
					}
					else
					{
						triggerPage.Page.Box.ShowErrorMessages();
					}
				}
			}

			// Runs for every footer click, not only Back, because each click handler is attached
			// to the same event.
			RefreshFooter();
		}
		/////////////////////////////////////////////////////////////////////////////////
		// CloseButtonClick
		/////////////////////////////////////////////////////////////////////////////////
		private void CloseButtonClick(FooterClass sender, FooterEventArgs e)
		{
			// If Close button was clicked
			if (e.Button == FooterButtonEnum.Close)
			{
				// Cancel dialog
				Close();
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// WriteToApplicationSettings
		/////////////////////////////////////////////////////////////////////////////////
		public void WriteToApplicationSettings(String sectionName, String prefix)
		{
			// Only the save-file page has stored settings here; they are written under its own
			// fixed section with the caller's prefix.
			saveFileSettingsPage.WriteToApplicationSettings("OnlineRecordingSaveFilePage", prefix);
		}
		/////////////////////////////////////////////////////////////////////////////////
		// ReadFromApplicationSettings
		/////////////////////////////////////////////////////////////////////////////////
		public void ReadFromApplicationSettings(String sectionName, String prefix)
		{
			// Mirrors WriteToApplicationSettings, reading the save-file page's settings from the
			// same section and prefix.
			saveFileSettingsPage.ReadFromApplicationSettings("OnlineRecordingSaveFilePage", prefix);
		}
		/////////////////////////////////////////////////////////////////////////////////
		// OnTransmitterReady
		/////////////////////////////////////////////////////////////////////////////////
		protected override void OnTransmitterReady()
		{
			// If StartOnlineRecording is not finished
			if (onlineRecordingState == OnlineRecordingEnum.PrepareOnlineRecording)
			{
				Schedule(new PrepareOnlineRecordingJobClass(device), ProgressSequenceEnum.Normal);
			}
			// If StartOnlineRecording is not finished
			else if (onlineRecordingState == OnlineRecordingEnum.ReceiveExtendedRecordingConfiguration)
			{
				Schedule(new ReceiveExtendedRecordingConfigurationJobClass(device), ProgressSequenceEnum.Normal);
			}
			// If StartOnlineRecording is not finished
			else if (onlineRecordingState == OnlineRecordingEnum.ReceiveExtendedMeasurementValues)
			{
				Schedule(new ReceiveExtendedMeasurementValuesJobClass(device), ProgressSequenceEnum.Normal);
			}
			else if (onlineRecordingState == OnlineRecordingEnum.StartOnlineRecording)
			{
				Schedule(new StartOnlineRecordingJobClass(device, onlineRecording), ProgressSequenceEnum.Normal);
			}
			// If StartRecording is finished and StopRecording button was not yet pressed
			else if (onlineRecordingState == OnlineRecordingEnum.Recording || onlineRecordingState == OnlineRecordingEnum.StopRecording)
			{
				// Recording and StopRecording both keep polling with a new job whose command is
				// None; Stop and Trigger later change the stored job's Command. The recording
				// continues until a job's result moves the state on in OnTransmissionSuccess.
				onlineRecordingJob = new OnlineRecordingJobClass(device, onlineRecording, RecordingCommandEnum.None);
				Schedule(onlineRecordingJob, ProgressSequenceEnum.LogReceiving);
			}
			// If Restart not yet finished and StopRecording button was not yet pressed
			else if (onlineRecordingState == OnlineRecordingEnum.Restart)
			{
				Schedule(new RestartOnlineRecordingJobClass(device, onlineRecording), ProgressSequenceEnum.Normal);
			}
			else
			{
				// If job queue contains a job
				if (jobQueue.Count > 0)
				{
					// Schedule job
					Schedule(jobQueue[0].Job, jobQueue[0].ProgressSequence);

					// Delete job from queue
					jobQueue.RemoveAt(0);
				}
				// If there is no job in the queue
				else
				{
					// Mark Transmitter as not working
					transmitterIsReady = true;
				}
			}
		}
		/////////////////////////////////////////////////////////////////////////////////
		// QueueJobStruct
		/////////////////////////////////////////////////////////////////////////////////
		private struct QueueJobStruct
		{
			public JobClass Job;
			public ProgressSequenceEnum ProgressSequence;

			public QueueJobStruct(JobClass job, ProgressSequenceEnum progressSequence)
			{
				Job = job;
				ProgressSequence = progressSequence;
			}
		}
	}
}
