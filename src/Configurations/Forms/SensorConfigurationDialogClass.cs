/*
 * Runs a multi-page dialog for configuring a device's measurement channels, where every read from
 * or write to the device runs as a job. Overview buttons queue receive jobs, and
 * OnTransmissionSuccess fills and shows the matching page once its job has finished. The Backward
 * button validates the current page, copies its edits into the device model with UpdateData and
 * queues the matching transmit job. OnRefresh runs a per-page handler that polls flags the pages
 * set (a chosen channel, a measuring range, a transmit or list request), then opens the requested
 * sub-page or queues a job, and resets the flag. Every job in this class goes through
 * QueueSchedule, which hands it to Schedule only while transmitterIsReady is set and otherwise
 * holds it in a first-in, first-out list that OnTransmitterReady drains. OnTransmissionError
 * returns to the overview and drops pending requests.
 */
using System;
using System.Collections.Generic;
using MelriNo;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hsi.Device;
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
  /// <summary>
  /// Pages are built once in the constructor, except the unit list, analog signal list and HSI
  /// sensor info pages, which are created when needed and dropped again.
  /// </summary>
  public class SensorConfigurationDialogClass : DeviceDialogClass
  {
    /// <summary>
    /// Base page with one button per configuration area; Close is enabled only while it is shown,
    /// and failed jobs and several Backward paths return here.
    /// </summary>
    private PageClass overviewPage;
    private MeasuredValuesDisplaySettingsPageClass measuredValuesDisplaySettingsPage;
    private AnalogSmartPortsPageClass analogSmartPortsPage;
    private AnalogSmartPortPageClass analogSmartPortPage;
    /// <summary>
    /// Set only while the HSI sensor info page is in the PageBox and null at all other times.
    /// BackButtonClick and OnTransmissionSuccess use this to tell where a
    /// TransmitAnalogSmartPortsJobClass came from.
    /// </summary>
    private HsiSensoriInfoPageClass hsiSensorInfoPage;
    private DigitalPortsPageClass digitalPortsPage;
    private DigitalPortPageClass digitalPortPage;
    private CanConfigurationPageClass canConfigurationPage;
    private CanChannelPageClass canChannelPage;
    private HcsiChannelPageClass hcsiChannelPage;
    private VirtualChannelsPageClass virtualChannelsPage;
    private VirtualChannelPageClass virtualChannelPage;
    private MeasuringRangePageClass measuringRangePage;
    private SensorAdditionalsPageClass sensorAdditionalsPage;
    /// <summary>
    /// Rebuilt by CreateAndAddUnitListPage after each unit list receive or transmit. It is null
    /// before that and after back navigation or an error, so every use checks for null first.
    /// </summary>
    private UnitListPageClass unitListPage;
    /// <summary>
    /// Same life cycle as unitListPage, handled by CreateAndAddAnalogSignalListPage.
    /// </summary>
    private AnalogSignalListPageClass analogSignalListPage;
    /// <summary>
    /// Holds the modal add dialogs opened from HandleRefreshForUnitListPage and
    /// HandleRefreshForAnalogSignalListPage.
    /// </summary>
    private AddUnitDialogClass addUnitDialog;
    private AddAnalogSignalDialogClass addAnalogSignalDialog;
    private AutoUnitsPageClass autoUnitsPage;

    /// <summary>
    /// Count of OnRefresh calls that must accumulate before the analog smart port pages queue a
    /// sensor info receive.
    /// </summary>
    private const int MaxHsiSensorRefreshCount = 5;

    /// <summary>
    /// Count of qualifying refreshes on the CAN configuration and HCSI channel pages before an HCSI
    /// sensor info receive is queued.
    /// </summary>
    private const int MaxHcsiSensorRefreshCount = 5;

    /// <summary>
    /// Prefix of both the header caption and the form text.
    /// </summary>
    private string parentText;

    /// <summary>
    /// Incremented on every OnRefresh call, whatever page is shown, but acted upon only on the two
    /// analog smart port pages. After a longer stay elsewhere, the first refresh on those pages
    /// already meets the limit and triggers a receive at once.
    /// </summary>
    private int refreshHsiSensorInformationsCounter = 0;

    /// <summary>
    /// Shared by the CAN configuration page (only while its RefreshHcsi flag is set) and the HCSI
    /// channel page, and incremented only there.
    /// </summary>
    private int refreshHcsiSensorInformationsCounter = 0;

    /// <summary>
    /// False from the moment QueueSchedule hands a job to Schedule until OnTransmitterReady finds
    /// the queue empty.
    /// </summary>
    private bool transmitterIsReady = true;

    /// <summary>
    /// Jobs waiting for the transmitter. OnTransmitterReady schedules them oldest first.
    /// </summary>
    private List<SensorConfigurationDialogClass.QueueJobStruct> jobQueue = new List<SensorConfigurationDialogClass.QueueJobStruct>();

    /// <summary>
    /// Adds the fixed pages in PageBox order, selects the overview and wires the events. The
    /// display settings page gets the online recording state as it is read here.
    /// </summary>
    public SensorConfigurationDialogClass(
      string parentText,
      string name,
      Hmg4kDeviceClass device,
      MeasurementSettingsClass measurementSettings) : base(name, device, true)
    {
      this.parentText = parentText;
      this.BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.None;
      this.BaseDialog.Header.Caption = parentText + " - " + device.DeviceId.Family + " - " + Texts.MeasurementChannelConfiguration;
      this.BaseDialog.PageBox.ListVisibility = PageBoxClass.ListVisibilityEnum.Auto;
      this.BaseDialog.Form.Text = parentText + " - " + device.DeviceId.Family + " - " + Texts.MeasurementChannelConfiguration;
      this.BaseDialog.Header.Icon = MelriNo.Hmg4k.Icons.Settings_32;
      // The overview page must exist before it is added first and before the Select call below can
      // name it.
      this.CreateOverviewPage();
      this.BaseDialog.PageBox.Add(this.overviewPage);
      this.measuredValuesDisplaySettingsPage = new MeasuredValuesDisplaySettingsPageClass(device.OnlineRecordingActive, device, measurementSettings);
      this.BaseDialog.PageBox.Add(this.measuredValuesDisplaySettingsPage.Page);
      this.analogSmartPortsPage = new AnalogSmartPortsPageClass(this);
      this.BaseDialog.PageBox.Add(this.analogSmartPortsPage.Page);
      this.analogSmartPortPage = new AnalogSmartPortPageClass(this);
      this.BaseDialog.PageBox.Add(this.analogSmartPortPage.Page);
      this.measuringRangePage = new MeasuringRangePageClass(this);
      this.BaseDialog.PageBox.Add(this.measuringRangePage.Page);
      this.digitalPortsPage = new DigitalPortsPageClass(this);
      this.BaseDialog.PageBox.Add(this.digitalPortsPage.Page);
      this.digitalPortPage = new DigitalPortPageClass(this);
      this.BaseDialog.PageBox.Add(this.digitalPortPage.Page);
      this.sensorAdditionalsPage = new SensorAdditionalsPageClass(this);
      this.BaseDialog.PageBox.Add(this.sensorAdditionalsPage.Page);
      this.canConfigurationPage = new CanConfigurationPageClass(this);
      this.BaseDialog.PageBox.Add(this.canConfigurationPage.Page);
      this.canChannelPage = new CanChannelPageClass(this);
      this.BaseDialog.PageBox.Add(this.canChannelPage.Page);
      this.hcsiChannelPage = new HcsiChannelPageClass(this);
      this.BaseDialog.PageBox.Add(this.hcsiChannelPage.Page);
      this.virtualChannelsPage = new VirtualChannelsPageClass(this);
      this.BaseDialog.PageBox.Add(this.virtualChannelsPage.Page);
      this.virtualChannelPage = new VirtualChannelPageClass(this);
      this.BaseDialog.PageBox.Add(this.virtualChannelPage.Page);
      this.autoUnitsPage = new AutoUnitsPageClass(this);
      this.BaseDialog.PageBox.Add(this.autoUnitsPage.Page);
      // Starts on the overview, so the footer state set below matches what RefreshFooter would
      // set: Close enabled, Backward disabled.
      this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      this.BaseDialog.Closing += new DialogCancelEventHandler(this.DialogClosing);
      // Subscribed after the first Select, so the caption built above stays until the user changes
      // page. From then on the header shows the selected page's Text.
      this.BaseDialog.PageBox.PageSelected += new PageBoxEventHandler(this.RefreshHeader);
      this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Backward);
      this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
      // Both handlers receive every footer click, and each ignores buttons other than its own.
      this.BaseDialog.Footer.ButtonClick += new FooterEventHandler(this.BackButtonClick);
      this.BaseDialog.Footer.ButtonClick += new FooterEventHandler(this.CloseButtonClick);
      this.BaseDialog.StartSize = new System.Drawing.Size(450, 550);
      this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Close, true);
      this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Backward, false);
      this.transmitterIsReady = true;
    }

    /// <summary>
    /// Adds the overview buttons from top to bottom, each followed by its click handler, a shared
    /// width group and a Stretch. Every button except display settings is disabled while the device
    /// records online, as read at this call. The display settings button stays enabled because its
    /// handler has its own online branch.
    /// </summary>
    private void CreateOverviewPage()
    {
      this.overviewPage = new PageClass("OverviewPage", Texts.MeasurementChannelConfiguration, PageClass.PageTypeEnum.Base);
      this.overviewPage.InsertButton("MeasuredValuesDisplaySettingsButton", Texts.MvdsCaption, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.MeasuredValuesDisplaySettingsButtonClicked));
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("AnalogSmartPortConfigurationButton", Texts.AnalogPortAtoH, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.AnalogSmartPortConfigurationButtonClicked));
      this.overviewPage.SetEnabled("AnalogSmartPortConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("DigitalPortConfigurationButton", Texts.DigitalPort, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.DigitalPortConfigurationButtonClicked));
      this.overviewPage.SetEnabled("DigitalPortConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("CanConfigurationButton", Texts.CanBus, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.CanConfigurationButtonClicked));
      this.overviewPage.SetEnabled("CanConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("VirtualChannelConfigurationButton", Texts.FormularL, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.VirtualChannelConfigurationButtonClicked));
      this.overviewPage.SetEnabled("VirtualChannelConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("SensorAdditionalsButton", Texts.AdditionalMeasurementChannelConfiguration, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.SensorAdditionalsButtonClicked));
      this.overviewPage.SetEnabled("SensorAdditionalsButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("SaveConfigurationButton", Texts.SaveConfiguration, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.SaveConfigurationButtonClicked));
      this.overviewPage.SetEnabled("SaveConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
      this.overviewPage.InsertButton("LoadConfigurationButton", Texts.LoadConfiguration, 35, true);
      this.overviewPage.SetWidthGroup("Buttons");
      this.overviewPage.AddClickEvent(new PageEventHandler(this.LoadConfigurationButtonClicked));
      this.overviewPage.SetEnabled("LoadConfigurationButton", !this.device.OnlineRecordingActive);
      this.overviewPage.Stretch();
    }

    /// <summary>
    /// Loads a complete configuration from a file the user picks into the device object. A
    /// cancelled or empty choice returns without any change.
    /// </summary>
    private void LoadConfigurationButtonClicked(PageClass sender, PageEventArgs e)
    {
      PathClass path = StandardWindows.PromptForSingleOpen("hesf4", Texts.ConfigurationFilter);
      if (MelriNo.Io.PathClass.IsNullOrEmpty(path))
        return;
      ResultClass result = this.device.LoadCompleteConfiguration(path);
      // The ResultClass is tested as a condition. On success the file comment dialog opens with
      // false as its third argument, whereas the save path passes true. On failure the result is
      // shown as a message.
      if (result)
      {
        new FileCommentDialogClass("FileCommentDialog", this.device, false).ShowModal();
      }
      else
      {
        StandardWindows.ShowResultMessage(result);
      }
    }

    /// <summary>
    /// Saving first reads the complete raw sensor configuration from the device. The file comment
    /// dialog for saving opens only in OnTransmissionSuccess, once that receive has succeeded.
    /// </summary>
    private void SaveConfigurationButtonClicked(PageClass sender, PageEventArgs e) => this.QueueSchedule(new ReceiveCompleteRawSensorConfigurationJobClass(this.device), ProgressSequenceEnum.Global);

    /// <summary>
    /// No device data is needed here, so the page is selected directly instead of through a job.
    /// </summary>
    private void SensorAdditionalsButtonClicked(PageClass sender, PageEventArgs e)
    {
      this.BaseDialog.PageBox.Select(this.sensorAdditionalsPage.Page.Name);
      this.RefreshFooter();
    }

    /// <summary>
    /// This button and the three below it only queue a receive job. OnTransmissionSuccess fills and
    /// selects the page after the data has arrived, so a failed receive leaves the overview shown.
    /// </summary>
    private void VirtualChannelConfigurationButtonClicked(PageClass sender, PageEventArgs e) => this.QueueSchedule(new ReceiveVirtualChannelsJobClass(this.device), ProgressSequenceEnum.Global);

    private void CanConfigurationButtonClicked(PageClass sender, PageEventArgs e) => this.QueueSchedule(new ReceiveExtendedCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);

    private void DigitalPortConfigurationButtonClicked(PageClass sender, PageEventArgs e) => this.QueueSchedule(new ReceiveExtendedDigitalPortsJobClass(this.device), ProgressSequenceEnum.Global);

    private void AnalogSmartPortConfigurationButtonClicked(PageClass sender, PageEventArgs e) => this.QueueSchedule(new ReceiveExtendedAnalogSmartPortsJobClass(this.device), ProgressSequenceEnum.Global);

    /// <summary>
    /// Offline, the display filter is read from the device first and the page is shown on success.
    /// During online recording no job is queued; the page is refreshed from the data already held
    /// and shown at once, and BackButtonClick likewise skips the transmit in that state.
    /// </summary>
    private void MeasuredValuesDisplaySettingsButtonClicked(PageClass sender, PageEventArgs e)
    {
      if (!this.device.OnlineRecordingActive)
        this.QueueSchedule(new ReceiveDisplayFilterJobClass(this.device), ProgressSequenceEnum.Global);
      else
      {
        this.measuredValuesDisplaySettingsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.measuredValuesDisplaySettingsPage.Page.Name);
        this.RefreshFooter();
      }
    }

    /// <summary>
    /// Runs on each page selection, so the caption follows the shown page.
    /// </summary>
    private void RefreshHeader(PageBoxClass sender, PageBoxEventArgs e) => this.BaseDialog.Header.Caption = e.Page.Text;

    /// <summary>
    /// Close can be used only on the overview and Backward only on other pages, so exactly one of
    /// the two is enabled. This is called after navigation, success, error and cancel.
    /// </summary>
    private void RefreshFooter()
    {
      this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Close, this.BaseDialog.PageBox.CurrentPage == this.overviewPage);
      this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.Backward, this.BaseDialog.PageBox.CurrentPage != this.overviewPage);
    }

    /// <summary>
    /// A chosen channel takes precedence over a transmit request. A channel number of 0 or more
    /// opens the single-port page for that channel; the request is reset before the page switch, so
    /// the next refresh does not open it again. Otherwise a transmit request locks the dialog,
    /// copies the page into the device model and queues the transmit. The flag itself is reset only
    /// in OnTransmissionSuccess, or by Reset on error.
    /// </summary>
    private void HandleRefreshForAnalogSmartPortsPage()
    {
      if (this.analogSmartPortsPage.RequestedChannelNumber >= 0)
      {
        this.analogSmartPortPage.Refresh(this.analogSmartPortsPage.RequestedChannelNumber, false);
        this.analogSmartPortsPage.ResetRequestedChannelNumber();
        this.BaseDialog.PageBox.Select(this.analogSmartPortPage.Page.Name);
        this.analogSmartPortsPage.Page.ClearAllErrors();
      }
      else
      {
        if (!this.analogSmartPortsPage.TransmitRequest)
          return;
        this.BaseDialog.Lock();
        this.analogSmartPortsPage.UpdateData();
        this.QueueSchedule(new TransmitAnalogSmartPortsJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// A measuring range request takes precedence over a sensor info request. The range page
    /// receives this page as the one to return to, which BackButtonClick later reads back through
    /// measuringRangePage.PreviousPage.
    /// </summary>
    private void HandleRefreshForAnalogSmartPortPage()
    {
      if (this.analogSmartPortPage.RequestedMeasuringRange != null)
      {
        this.measuringRangePage.Refresh(this.analogSmartPortPage.RequestedMeasuringRange, this.analogSmartPortPage.Page);
        this.analogSmartPortPage.ResetRequestedMeasuringRange();
        this.BaseDialog.PageBox.Select(this.measuringRangePage.Page.Name);
        this.analogSmartPortPage.ClearErrors();
      }
      else
      {
        if (this.analogSmartPortPage.RequestedHsiSensorInformation == null)
          return;
        // A fresh info page is created for the port that is shown now. It is removed again and the
        // field set back to null when the user goes back, after its data has been transmitted, or
        // when a job fails.
        this.hsiSensorInfoPage = new HsiSensoriInfoPageClass(this.analogSmartPortPage.AnalogSmartPort);
        this.BaseDialog.PageBox.Add(this.hsiSensorInfoPage.Page);
        this.analogSmartPortPage.ResetRequestedHsiSensorInformation();
        this.BaseDialog.PageBox.Select(this.hsiSensorInfoPage.Page.Name);
        this.analogSmartPortPage.ClearErrors();
      }
    }

    /// <summary>
    /// The three list requests are checked in this order, and only the first one that is set is
    /// handled per refresh; the others wait for the next call. Each flag is reset before its
    /// receive job is queued, so a repeated refresh does not queue it twice. The matching page is
    /// built or shown in OnTransmissionSuccess.
    /// </summary>
    private void HandleRefreshForSensorAdditionalsPage()
    {
      if (this.sensorAdditionalsPage.AnalogSignalListPageRequested)
      {
        this.sensorAdditionalsPage.ResetAnalogSignalListPageRequested();
        this.QueueSchedule(new ReceiveExtendedAnalogSignalListJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (this.sensorAdditionalsPage.UnitListPageRequested)
      {
        this.sensorAdditionalsPage.ResetUnitListPageRequested();
        this.QueueSchedule(new ReceiveExtendedUnitListJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else
      {
        if (!this.sensorAdditionalsPage.AutoUnitsPageRequested)
          return;
        this.sensorAdditionalsPage.ResetAutoUnitsPageRequested();
        this.QueueSchedule(new ReceiveAutoUnitsJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// Follows the analog smart ports pattern. A chosen channel opens the single-port page.
    /// Otherwise a transmit request locks the dialog and queues the transmit, whose success handler
    /// unlocks the dialog and resets the flag.
    /// </summary>
    private void HandleRefreshForDigitalPortsPage()
    {
      if (this.digitalPortsPage.RequestedChannelNumber >= 0)
      {
        this.digitalPortPage.Refresh(this.digitalPortsPage.RequestedChannelNumber);
        this.digitalPortsPage.ResetRequestedChannelNumber();
        this.BaseDialog.PageBox.Select(this.digitalPortPage.Page.Name);
        this.digitalPortsPage.Page.ClearAllErrors();
      }
      else
      {
        if (!this.digitalPortsPage.TransmitRequest)
          return;
        this.BaseDialog.Lock();
        this.digitalPortsPage.UpdateData();
        this.QueueSchedule(new TransmitDigitalPortsJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// Unlike the analog, CAN and virtual channel callers, this also passes the port's current unit
    /// list to the range page, in addition to the page to return to.
    /// </summary>
    private void HandleRefreshForDigitalPortPage()
    {
      if (this.digitalPortPage.RequestedMeasuringRange == null)
        return;
      this.measuringRangePage.Refresh(this.digitalPortPage.RequestedMeasuringRange, this.digitalPortPage.Page, this.digitalPortPage.GetCurrentUnitList());
      this.digitalPortPage.ResetRequestedMeasuringRange();
      this.BaseDialog.PageBox.Select(this.measuringRangePage.Page.Name);
      this.digitalPortPage.ClearErrors();
    }

    /// <summary>
    /// Opening a CAN or HCSI channel first transmits the edited CAN configuration. The channel page
    /// is opened only in OnTransmissionSuccess, where the requested number is read and reset. When
    /// no request is pending and RefreshHcsi is set, the shared HCSI counter decides whether sensor
    /// infos are received.
    /// </summary>
    private void HandleRefreshForCanConfigurationPage()
    {
      if (this.canConfigurationPage.RequestedChannelNumber >= 0)
      {
        this.canConfigurationPage.UpdateData();
        this.QueueSchedule(new TransmitCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (this.canConfigurationPage.RequestedHcsiChannelNumber >= 0)
      {
        this.canConfigurationPage.UpdateData();
        this.QueueSchedule(new TransmitCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (this.canConfigurationPage.TransmitRequest)
      {
        this.canConfigurationPage.UpdateData();
        this.QueueSchedule(new TransmitCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else
      {
        if (!this.canConfigurationPage.RefreshHcsi)
          return;
        // Counts 1 to 4 return early; the fifth count fails the comparison with
        // MaxHcsiSensorRefreshCount, resets the counter to 0 and queues the receive.
        ++this.refreshHcsiSensorInformationsCounter;
        if (this.refreshHcsiSensorInformationsCounter < MaxHcsiSensorRefreshCount)
          return;
        this.refreshHcsiSensorInformationsCounter = 0;
        this.QueueSchedule(new ReceiveHcsiSensorInformationsJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// Works like the other channel page handlers, but also refreshes the footer right after
    /// switching to the range page.
    /// </summary>
    private void HandlerRefreshForCanChannelPage()
    {
      if (this.canChannelPage.RequestedMeasuringRange == null)
        return;
      this.measuringRangePage.Refresh(this.canChannelPage.RequestedMeasuringRange, this.canChannelPage.Page);
      this.canChannelPage.ResetRequestedMeasuringRange();
      this.BaseDialog.PageBox.Select(this.measuringRangePage.Page.Name);
      this.canChannelPage.ClearErrors();
      this.RefreshFooter();
    }

    /// <summary>
    /// Every refresh on this page counts toward the shared HCSI limit; no request flags are
    /// checked.
    /// </summary>
    private void HandleRefreshForHcsiChannelPage()
    {
      ++this.refreshHcsiSensorInformationsCounter;
      if (this.refreshHcsiSensorInformationsCounter < MaxHcsiSensorRefreshCount)
        return;
      this.refreshHcsiSensorInformationsCounter = 0;
      this.QueueSchedule(new ReceiveHcsiSensorInformationsJobClass(this.device), ProgressSequenceEnum.Global);
    }

    /// <summary>
    /// Unlike the analog, digital and CAN handlers, this one resets the transmit request before
    /// queueing and does not lock the dialog.
    /// </summary>
    private void HandleRefreshForVirtualChannelsPage()
    {
      if (this.virtualChannelsPage.RequestedChannelNumber >= 0)
      {
        this.virtualChannelPage.Refresh(this.virtualChannelsPage.RequestedChannelNumber);
        this.virtualChannelsPage.ResetRequestedChannelNumber();
        this.virtualChannelsPage.ClearErrors();
        this.BaseDialog.PageBox.Select(this.virtualChannelPage.Page.Name);
      }
      else
      {
        if (!this.virtualChannelsPage.TransmitRequest)
          return;
        this.virtualChannelsPage.UpdateData();
        this.virtualChannelsPage.ResetTransmitRequest();
        this.QueueSchedule(new TransmitVirtualChannelsJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    private void HandleRefreshForVirtualChannelPage()
    {
      if (this.virtualChannelPage.RequestedMeasuringRange == null)
        return;
      this.measuringRangePage.Refresh(this.virtualChannelPage.RequestedMeasuringRange, this.virtualChannelPage.Page);
      this.virtualChannelPage.ResetRequestedMeasuringRange();
      this.BaseDialog.PageBox.Select(this.measuringRangePage.Page.Name);
      this.virtualChannelPage.ClearErrors();
    }

    /// <summary>
    /// A delete request transmits the unit list straight away. An add request opens the modal add
    /// dialog on the device's unit list and transmits only if it closes with OK. In both cases
    /// OnTransmissionSuccess rebuilds the list page.
    /// </summary>
    private void HandleRefreshForUnitListPage()
    {
      if (this.unitListPage.DeleteRequest)
      {
        this.unitListPage.ResetDeleteRequest();
        this.QueueSchedule(new TransmitUnitListJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else
      {
        if (!this.unitListPage.AddUnitRequest)
          return;
        this.unitListPage.ResetAddUnitRequest();
        this.addUnitDialog = new AddUnitDialogClass("AddUnitDialog", this.device.SensorConfiguration.UnitList);
        if (this.addUnitDialog.ShowModal() != MessageResultEnum.OK)
          return;
        this.QueueSchedule(new TransmitUnitListJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// Works like the unit list handler, except that the add dialog must return Yes, not OK, before
    /// the list is transmitted.
    /// </summary>
    private void HandleRefreshForAnalogSignalListPage()
    {
      if (this.analogSignalListPage.DeleteRequest)
      {
        this.analogSignalListPage.ResetDeleteRequest();
        this.QueueSchedule(new TransmitAnalogSignalListJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else
      {
        if (!this.analogSignalListPage.AddAnalogSignalRequest)
          return;
        this.analogSignalListPage.ResetAddAnalogSignalRequest();
        this.addAnalogSignalDialog = new AddAnalogSignalDialogClass("AddAnalogSignalDialog", this.device.SensorConfiguration.AnalogSignalList);
        if (this.addAnalogSignalDialog.ShowModal() != MessageResultEnum.Yes)
          return;
        this.QueueSchedule(new TransmitAnalogSignalListJobClass(this.device), ProgressSequenceEnum.Global);
      }
    }

    /// <summary>
    /// Dispatches to the handler for the selected page. The HSI counter is advanced before dispatch
    /// on every call. Only the two analog smart port pages turn a count of MaxHsiSensorRefreshCount
    /// or more into a sensor info receive, which is queued after anything their own handler queued.
    /// </summary>
    protected override void OnRefresh()
    {
      PageClass currentPage = this.BaseDialog.PageBox.CurrentPage;
      bool receiveHsiSensorInformations = false;
      ++this.refreshHsiSensorInformationsCounter;
      if (currentPage == this.analogSmartPortsPage.Page)
      {
        this.HandleRefreshForAnalogSmartPortsPage();
        if (this.refreshHsiSensorInformationsCounter >= MaxHsiSensorRefreshCount)
          receiveHsiSensorInformations = true;
      }
      else if (currentPage == this.analogSmartPortPage.Page)
      {
        this.HandleRefreshForAnalogSmartPortPage();
        if (this.refreshHsiSensorInformationsCounter >= MaxHsiSensorRefreshCount)
          receiveHsiSensorInformations = true;
      }
      else if (currentPage == this.sensorAdditionalsPage.Page)
        this.HandleRefreshForSensorAdditionalsPage();
      else if (currentPage == this.digitalPortsPage.Page)
        this.HandleRefreshForDigitalPortsPage();
      else if (currentPage == this.digitalPortPage.Page)
        this.HandleRefreshForDigitalPortPage();
      else if (currentPage == this.canConfigurationPage.Page)
        this.HandleRefreshForCanConfigurationPage();
      else if (currentPage == this.canChannelPage.Page)
        this.HandlerRefreshForCanChannelPage();
      else if (currentPage == this.hcsiChannelPage.Page)
        this.HandleRefreshForHcsiChannelPage();
      else if (currentPage == this.virtualChannelsPage.Page)
        this.HandleRefreshForVirtualChannelsPage();
      else if (currentPage == this.virtualChannelPage.Page)
        this.HandleRefreshForVirtualChannelPage();
      else
      {
        // The list pages exist only on demand, so both are checked for null before their pages are
        // compared.
        if (this.unitListPage != null && currentPage == this.unitListPage.Page)
          this.HandleRefreshForUnitListPage();
        if (this.analogSignalListPage != null && currentPage == this.analogSignalListPage.Page)
          this.HandleRefreshForAnalogSignalListPage();
      }
      if (!receiveHsiSensorInformations)
        return;
      this.refreshHsiSensorInformationsCounter = 0;
      this.QueueSchedule(new ReceiveAnalogPortsSmartSensorInfosJobClass(this.device), ProgressSequenceEnum.Global);
    }

    /// <summary>
    /// Closing goes ahead only if DialogManager.CloseByNamePath returns true for this dialog's Name
    /// followed by a dot. Otherwise the close is cancelled and the dialog stays open.
    /// </summary>
    private void DialogClosing(DialogClass sender, DialogCancelEventArgs e)
    {
      if (DialogManager.CloseByNamePath(this.Name + "."))
        return;
      e.Cancel = true;
    }

    /// <summary>
    /// Runs after each successful job and picks the follow-up by the job's type. Receive jobs
    /// started from the overview fill and show their page. Transmit jobs either return to a parent
    /// page or, if a page's transmit request started them, unlock the dialog and refresh in place.
    /// currentPage is taken before any Select, so the sensor info branches refresh the page the
    /// user was on. RefreshFooter runs at the end for every job type.
    /// </summary>
    protected override void OnTransmissionSuccess()
    {
      PageClass currentPage = this.BaseDialog.PageBox.CurrentPage;
      if (this.CurrentJob is ReceiveExtendedAnalogSmartPortsJobClass)
      {
        this.analogSmartPortsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.analogSmartPortsPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveExtendedDigitalPortsJobClass)
      {
        this.digitalPortsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.digitalPortsPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveExtendedCanConfigurationJobClass)
      {
        this.canConfigurationPage.Refresh(false);
        this.BaseDialog.PageBox.Select(this.canConfigurationPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveVirtualChannelsJobClass)
      {
        this.virtualChannelsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.virtualChannelsPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveDisplayFilterJobClass)
      {
        this.measuredValuesDisplaySettingsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.measuredValuesDisplaySettingsPage.Page.Name);
      }
      else if (this.CurrentJob is TransmitAnalogSmartPortsJobClass)
      {
        // This job type comes from two places. The HSI sensor info page's Backward click queues it
        // while hsiSensorInfoPage is set; that path returns to the single-port page and removes
        // the info page. The analog smart ports page's transmit request locked the dialog; that
        // path unlocks it and refreshes the list.
        if (this.hsiSensorInfoPage != null)
        {
          this.BaseDialog.PageBox.Select(this.analogSmartPortPage.Page.Name);
          this.BaseDialog.PageBox.Remove(this.hsiSensorInfoPage.Page.Name);
          this.hsiSensorInfoPage = null;
        }
        else
        {
          this.BaseDialog.Unlock();
          if (this.analogSmartPortsPage.TransmitRequest)
          {
            this.analogSmartPortsPage.ResetTransmitRequest();
            this.analogSmartPortsPage.Refresh();
          }
        }
      }
      else if (this.CurrentJob is TransmitExtendedAnalogSmartPortsJobClass)
      {
        // Queued by Backward on the single-port page. It returns to the port list with refreshed
        // values.
        this.analogSmartPortsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.analogSmartPortsPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveExtendedAnalogSignalListJobClass)
        this.CreateAndAddAnalogSignalListPage();
      else if (this.CurrentJob is ReceiveExtendedUnitListJobClass)
        this.CreateAndAddUnitListPage();
      else if (this.CurrentJob is TransmitUnitListJobClass)
        this.CreateAndAddUnitListPage();
      else if (this.CurrentJob is TransmitAnalogSignalListJobClass)
        this.CreateAndAddAnalogSignalListPage();
      else if (this.CurrentJob is TransmitDigitalPortsJobClass)
      {
        // The transmit comes either from a transmit request on the digital ports page, which then
        // stays shown, or from that page's Backward click, which sets no flag and so returns to
        // the overview. Unlock runs in both cases.
        this.BaseDialog.Unlock();
        if (this.digitalPortsPage.TransmitRequest)
        {
          this.digitalPortsPage.ResetTransmitRequest();
          this.digitalPortsPage.Refresh();
        }
        else
          this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      }
      else if (this.CurrentJob is TransmitExtendedDigitalPortsJobClass)
      {
        this.digitalPortsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.digitalPortsPage.Page.Name);
      }
      else if (this.CurrentJob is TransmitCanConfigurationJobClass)
      {
        // A pending channel number means this transmit was queued to open a CAN or HCSI channel
        // page. The number is reset once that page has been refreshed.
        if (this.canConfigurationPage.RequestedChannelNumber >= 0)
        {
          this.canChannelPage.Refresh(this.canConfigurationPage.RequestedChannelNumber);
          this.canConfigurationPage.ResetRequestedChannelNumber();
          this.BaseDialog.PageBox.Select(this.canChannelPage.Page.Name);
        }
        else if (this.canConfigurationPage.RequestedHcsiChannelNumber >= 0)
        {
          this.hcsiChannelPage.Refresh(this.canConfigurationPage.RequestedHcsiChannelNumber, false);
          this.canConfigurationPage.ResetRequestedHcsiChannelNumber();
          this.BaseDialog.PageBox.Select(this.hcsiChannelPage.Page.Name);
        }
        else
        {
          // As with digital ports: a transmit request keeps the CAN page shown, while a Backward
          // transmit returns to the overview.
          this.BaseDialog.Unlock();
          if (this.canConfigurationPage.TransmitRequest)
          {
            this.canConfigurationPage.ResetTransmitRequest();
            this.canConfigurationPage.Refresh(false);
          }
          else
            this.BaseDialog.PageBox.Select(this.overviewPage.Name);
        }
      }
      else if (this.CurrentJob is TransmitExtendedCanConfigurationJobClass)
      {
        this.canConfigurationPage.Refresh(false);
        this.BaseDialog.PageBox.Select(this.canConfigurationPage.Page.Name);
      }
      else if (this.CurrentJob is ReceiveAnalogPortsSmartSensorInfosJobClass)
      {
        // Only the analog page still shown is refreshed with the received sensor infos.
        this.BaseDialog.Unlock();
        if (currentPage == this.analogSmartPortsPage.Page)
          this.analogSmartPortsPage.Refresh();
        else if (currentPage == this.analogSmartPortPage.Page)
          this.analogSmartPortPage.Refresh(this.analogSmartPortPage.ChannelNumber, true);
      }
      else if (this.CurrentJob is TransmitVirtualChannelsJobClass)
      {
        // After the list page's transmit request, the list is refreshed in place. After the single
        // channel page's Backward click, the list is refreshed and shown.
        if (currentPage == this.virtualChannelsPage.Page)
          this.virtualChannelsPage.Refresh();
        else if (currentPage == this.virtualChannelPage.Page)
        {
          this.virtualChannelsPage.Refresh();
          this.BaseDialog.PageBox.Select(this.virtualChannelsPage.Page.Name);
        }
      }
      else if (this.CurrentJob is ReceiveAutoUnitsJobClass)
      {
        this.autoUnitsPage.Refresh();
        this.BaseDialog.PageBox.Select(this.autoUnitsPage.Page.Name);
      }
      else if (this.CurrentJob is TransmitAutoUnitsJobClass)
        this.BaseDialog.PageBox.Select(this.sensorAdditionalsPage.Page.Name);
      else if (this.CurrentJob is ReceiveHcsiSensorInformationsJobClass)
      {
        // Refreshes whichever HCSI-related page is still shown with the received sensor infos.
        this.BaseDialog.Unlock();
        if (currentPage == this.canConfigurationPage.Page)
          this.canConfigurationPage.Refresh(true);
        else if (currentPage == this.hcsiChannelPage.Page)
          this.hcsiChannelPage.Refresh(this.hcsiChannelPage.ChannelNumber, true);
      }
      else if (this.CurrentJob is ReceiveCompleteRawSensorConfigurationJobClass)
        new FileCommentDialogClass("SaveFileCommenDialog", this.device, true).ShowModal();
      else if (this.CurrentJob is TransmitDisplayFilterJobClass)
        this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      this.RefreshFooter();
    }

    /// <summary>
    /// A new page object replaces any page of the same name still in the PageBox. That happens
    /// after Reset has set the field to null without removing the page, or when a transmit rebuilds
    /// the page being shown. The field always refers to the newest instance, which OnRefresh and
    /// BackButtonClick compare against.
    /// </summary>
    private void CreateAndAddAnalogSignalListPage()
    {
      this.analogSignalListPage = new AnalogSignalListPageClass(this);
      if (this.BaseDialog.PageBox.Exists(this.analogSignalListPage.Page.Name))
      {
        this.BaseDialog.PageBox.Replace(this.analogSignalListPage.Page);
        this.BaseDialog.PageBox.Select(this.analogSignalListPage.Page.Name);
      }
      else
      {
        this.BaseDialog.PageBox.Add(this.analogSignalListPage.Page);
        this.BaseDialog.PageBox.Select(this.analogSignalListPage.Page.Name);
      }
    }

    /// <summary>
    /// Same as CreateAndAddAnalogSignalListPage, for the unit list page.
    /// </summary>
    private void CreateAndAddUnitListPage()
    {
      this.unitListPage = new UnitListPageClass(this);
      if (this.BaseDialog.PageBox.Exists(this.unitListPage.Page.Name))
      {
        this.BaseDialog.PageBox.Replace(this.unitListPage.Page);
        this.BaseDialog.PageBox.Select(this.unitListPage.Page.Name);
      }
      else
      {
        this.BaseDialog.PageBox.Add(this.unitListPage.Page);
        this.BaseDialog.PageBox.Select(this.unitListPage.Page.Name);
      }
    }

    /// <summary>
    /// Any failed job sends the user back to the overview. Pending transmit requests, the
    /// dynamically added list pages and the sensor info page are dropped, so nothing is sent
    /// again automatically.
    /// </summary>
    protected override void OnTransmissionError()
    {
      // Releases the lock taken before transmit-request jobs, so the overview can be used again.
      this.BaseDialog.Unlock();
      this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      this.Reset();
      this.RefreshFooter();
    }

    /// <summary>
    /// Clears the transmit requests of the three pages that lock the dialog and forgets the list
    /// pages. Those list pages stay in the PageBox and are replaced when next created; only the
    /// sensor info page is removed here.
    /// </summary>
    private void Reset()
    {
      this.canConfigurationPage.ResetTransmitRequest();
      this.digitalPortsPage.ResetTransmitRequest();
      this.analogSmartPortsPage.ResetTransmitRequest();
      this.unitListPage = null;
      this.analogSignalListPage = null;
      if (this.hsiSensorInfoPage != null)
        this.BaseDialog.PageBox.Remove(this.hsiSensorInfoPage.Page.Name);
      this.hsiSensorInfoPage = null;
    }

    /// <summary>
    /// A cancelled job changes no page, only the footer state.
    /// </summary>
    protected override void OnTransmissionCancel() => this.RefreshFooter();

    /// <summary>
    /// Called when the transmitter can take another job. The oldest queued job is scheduled and
    /// transmitterIsReady stays false; only an empty queue sets it back to true. For example, three
    /// quick clicks schedule the first job and queue two, which then run one after another.
    /// </summary>
    protected override void OnTransmitterReady()
    {
      if (this.jobQueue.Count > 0)
      {
        this.Schedule(this.jobQueue[0].Job, this.jobQueue[0].ProgressSequence);
        this.jobQueue.RemoveAt(0);
      }
      else
        this.transmitterIsReady = true;
    }

    /// <summary>
    /// On a detail page, Backward validates the input, stores the edits with UpdateData and queues
    /// the matching transmit. The move back to the parent page then happens in
    /// OnTransmissionSuccess, so a failed transmit lands on the overview instead. Invalid input
    /// shows the page's errors and stays put, and pages without device data return directly.
    /// </summary>
    private void BackButtonClick(FooterClass sender, FooterEventArgs e)
    {
      if (e.Button != FooterButtonEnum.Backward)
        return;
      PageClass currentPage = this.BaseDialog.PageBox.CurrentPage;
      if (currentPage == this.analogSmartPortPage.Page)
      {
        if (this.analogSmartPortPage.ValidateData())
        {
          this.analogSmartPortPage.UpdateData();
          this.QueueSchedule(new TransmitExtendedAnalogSmartPortsJobClass(this.device), ProgressSequenceEnum.Global);
        }
        else
        {
          this.analogSmartPortPage.Page.Box.ShowErrorMessages();
          this.analogSmartPortPage.RefreshMeasuringRangeButton();
        }
      }
      else if (currentPage == this.analogSmartPortsPage.Page)
        this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      else if (currentPage == this.measuringRangePage.Page)
      {
        // Returns to whichever page opened the range page. Any previous page other than the
        // analog, digital and CAN channel pages is taken to be the virtual channel page.
        this.measuringRangePage.Validate();
        if (!this.measuringRangePage.Page.HasError())
        {
          this.measuringRangePage.UpdateData();
          if (this.measuringRangePage.PreviousPage == this.analogSmartPortPage.Page)
          {
            this.analogSmartPortPage.RefreshMeasuringRangeButton();
            this.BaseDialog.PageBox.Select(this.analogSmartPortPage.Page.Name);
          }
          else if (this.measuringRangePage.PreviousPage == this.digitalPortPage.Page)
          {
            this.digitalPortPage.RefreshMeasuringRangeButton();
            this.BaseDialog.PageBox.Select(this.digitalPortPage.Page.Name);
          }
          else if (this.measuringRangePage.PreviousPage == this.canChannelPage.Page)
          {
            this.canChannelPage.RefreshMeasuringRangeButton();
            this.BaseDialog.PageBox.Select(this.canChannelPage.Page.Name);
          }
          else
          {
            this.virtualChannelPage.RefreshMeasuringRangeButton();
            this.BaseDialog.PageBox.Select(this.virtualChannelPage.Page.Name);
          }
        }
        else
          this.measuringRangePage.Page.Box.ShowErrorMessages();
      }
      else if (currentPage == this.digitalPortsPage.Page)
      {
        // The digital ports and CAN configuration pages transmit on every Backward click, without
        // validation. Because no transmit request flag is set, the success handler then shows the
        // overview.
        this.digitalPortsPage.UpdateData();
        this.QueueSchedule(new TransmitDigitalPortsJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (currentPage == this.digitalPortPage.Page)
      {
        if (this.digitalPortPage.ValidateData())
        {
          this.digitalPortPage.UpdateData();
          this.QueueSchedule(new TransmitExtendedDigitalPortsJobClass(this.device), ProgressSequenceEnum.Global);
        }
        else
        {
          this.digitalPortPage.Page.Box.ShowErrorMessages();
          this.digitalPortPage.RefreshMeasuringRangeButton();
        }
      }
      else if (currentPage == this.sensorAdditionalsPage.Page)
        this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      else if (currentPage == this.canChannelPage.Page)
      {
        this.canChannelPage.ValidateData();
        if (!this.canChannelPage.Page.HasError())
        {
          this.canChannelPage.UpdateData();
          this.QueueSchedule(new TransmitExtendedCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
        }
        else
          this.canChannelPage.Page.Box.ShowErrorMessages();
      }
      else if (currentPage == this.hcsiChannelPage.Page)
      {
        this.hcsiChannelPage.ValidateData();
        if (!this.hcsiChannelPage.Page.HasError())
        {
          this.hcsiChannelPage.UpdateData();
          this.QueueSchedule(new TransmitExtendedCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
        }
        else
          this.hcsiChannelPage.Page.Box.ShowErrorMessages();
      }
      else if (currentPage == this.canConfigurationPage.Page)
      {
        this.canConfigurationPage.UpdateData();
        this.QueueSchedule(new TransmitCanConfigurationJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (currentPage == this.virtualChannelsPage.Page)
        this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      else if (currentPage == this.virtualChannelPage.Page)
      {
        if (!this.virtualChannelPage.ValidateData())
        {
          this.virtualChannelPage.Page.Box.ShowErrorMessages();
          this.virtualChannelPage.RefreshMeasuringRangeButton();
        }
        else
        {
          this.virtualChannelPage.UpdateData();
          this.QueueSchedule(new TransmitVirtualChannelsJobClass(this.device), ProgressSequenceEnum.Global);
        }
      }
      else if (currentPage == this.autoUnitsPage.Page)
      {
        this.autoUnitsPage.UpdateData();
        this.QueueSchedule(new TransmitAutoUnitsJobClass(this.device), ProgressSequenceEnum.Global);
      }
      else if (currentPage == this.measuredValuesDisplaySettingsPage.Page)
      {
        this.measuredValuesDisplaySettingsPage.UpdateData();
        // During online recording the edits are kept in the model but not sent to the device.
        if (!this.device.OnlineRecordingActive)
          this.QueueSchedule(new TransmitDisplayFilterJobClass(this.device), ProgressSequenceEnum.Global);
        else
          this.BaseDialog.PageBox.Select(this.overviewPage.Name);
      }
      else if (this.hsiSensorInfoPage != null)
      {
        if (currentPage == this.hsiSensorInfoPage.Page)
        {
          // Sensor info edits are sent as the analog smart ports transmit, and
          // OnTransmissionSuccess then removes the info page. Without edits, the single-port page
          // is selected first and the info page is removed at once.
          if (this.hsiSensorInfoPage.DataToBeTransmitted)
          {
            this.hsiSensorInfoPage.UpdateData();
            this.QueueSchedule(new TransmitAnalogSmartPortsJobClass(this.device), ProgressSequenceEnum.Global);
          }
          else
          {
            this.BaseDialog.PageBox.Select(this.analogSmartPortPage.Page.Name);
            this.BaseDialog.PageBox.Remove(this.hsiSensorInfoPage.Page.Name);
            this.hsiSensorInfoPage = null;
          }
        }
      }
      else if (this.unitListPage != null)
      {
        if (currentPage == this.unitListPage.Page)
        {
          // List pages are removed and forgotten on leaving, so the next visit builds them again
          // from freshly received data.
          this.BaseDialog.PageBox.Select(this.sensorAdditionalsPage.Page.Name);
          this.BaseDialog.PageBox.Remove(this.unitListPage.Page.Name);
          this.unitListPage = null;
        }
      }
      else if (this.analogSignalListPage != null && currentPage == this.analogSignalListPage.Page)
      {
        this.BaseDialog.PageBox.Select(this.sensorAdditionalsPage.Page.Name);
        this.BaseDialog.PageBox.Remove(this.analogSignalListPage.Page.Name);
        this.analogSignalListPage = null;
      }
      this.RefreshFooter();
    }

    /// <summary>
    /// While the transmitter is free, the job goes straight to Schedule and the transmitter is
    /// marked busy. Otherwise the job waits in jobQueue until OnTransmitterReady picks it up.
    /// </summary>
    protected void QueueSchedule(JobClass job, ProgressSequenceEnum progressSequence)
    {
      if (this.transmitterIsReady)
      {
        this.transmitterIsReady = false;
        this.Schedule(job, progressSequence);
      }
      else
        this.jobQueue.Add(new SensorConfigurationDialogClass.QueueJobStruct(job, progressSequence));
    }

    private void CloseButtonClick(FooterClass sender, FooterEventArgs e)
    {
      // Close can be clicked only while RefreshFooter has it enabled, which is on the overview.
      if (e.Button != FooterButtonEnum.Close)
        return;
      this.Close();
    }

    private void WriteToApplicationSettings(string sectionName, string prefix)
    {
    }

    private void ReadFromApplicationSettings(string sectionName, string prefix)
    {
    }

    /// <summary>
    /// Shows the dialog modally and returns the result of how it was closed.
    /// </summary>
    public MessageResultEnum ShowModal() => this.BaseDialog.ShowModal();

    /// <summary>
    /// Keeps a queued job together with its progress sequence until OnTransmitterReady schedules
    /// it.
    /// </summary>
    private struct QueueJobStruct
    {
      public JobClass Job;
      public ProgressSequenceEnum ProgressSequence;

      public QueueJobStruct(JobClass job, ProgressSequenceEnum progressSequence)
      {
        this.Job = job;
        this.ProgressSequence = progressSequence;
      }
    }
  }
}
