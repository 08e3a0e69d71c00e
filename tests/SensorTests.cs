/*
 * Drives the sensor configuration pages (analog ports, a single port with its measuring range,
 * sensor info, digital port, signal list dialog) and the whole sensor configuration dialog against
 * a LinkClass. Page tests set values in link.StandIn.Memory, receive, Refresh, edit controls,
 * UpdateData, transmit and compare memory again. Controls are reached through a page's private
 * "controls" dictionary by reflection. Dialog tests navigate by clicking named controls and
 * pressing Backward. Wait returns only after the expected page or value appears and after the
 * dialog's private transmitterIsReady flag is true. Modal windows are answered through
 * StandardWindows.AutoAnswer or UiClass.OnModal, and AutoAnswer is reset to null in finally
 * blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Hsi.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>The sensor configuration pages (display settings, analog and digital ports, units, signals, auto units, files) with their jobs against the stand-in.</summary>
    public class SensorTests
    {
        private static SensorConfigurationClass Memory(LinkClass link)
        {
            return link.StandIn.Memory.SensorConfiguration;
        }

        /// <summary>
        /// Reads a private instance field by name. A wrong name makes GetField return null and the
        /// call throw, and a wrong T makes the cast throw.
        /// </summary>
        private static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        private static Control Get(PageClass page, string name)
        {
            // A name missing from the page's controls dictionary throws KeyNotFoundException.
            return Field<Dictionary<string, Control>>(page, "controls")[name];
        }

        [Fact]
        public void AnalogPortsPageTransmitsTheActiveFlags()
        {
            using (LinkClass link = new LinkClass())
            {
                // Port 4 is made active with lower value 500, and port 5 gets the same lower value
                // without that. After Refresh only Channel4Button shows an error.
                Memory(link).AnalogSmartPorts[4].Active = true;
                Memory(link).AnalogSmartPorts[4].MeasuringRange.LowerValue = 500;
                Memory(link).AnalogSmartPorts[5].MeasuringRange.LowerValue = 500;
                AnalogSmartPortsPageClass page = new AnalogSmartPortsPageClass(UiClass.Dialog(link));
                // Memory edits reach the device only through this receive job, so it must run
                // before Refresh.
                link.Run(new ReceiveExtendedAnalogSmartPortsJobClass(link.Device));
                page.Refresh();
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "Channel4Button"));
                Assert.Equal("", UiClass.ErrorOf(page.Page, "Channel5Button"));
                Assert.True(page.Page.GetChecked("Channel0CheckBox"));
                Assert.False(page.Page.GetChecked("Channel3CheckBox"));
                Assert.Contains("Smart sensor S3", page.Page.GetText("Channel1Button"));

                // The click alone raises TransmitRequest. UpdateData then copies the check boxes
                // into the device, and only after that can the transmit carry port 3's flag.
                UiClass.Click(Get(page.Page, "Channel3CheckBox"));
                Assert.True(page.TransmitRequest);
                page.UpdateData();
                link.Run(new TransmitAnalogSmartPortsJobClass(link.Device));
                Assert.True(Memory(link).AnalogSmartPorts[3].Active);
                Assert.Equal("A, B1, B2, C, D, E", Memory(link).GetActiveChannelListString());
            }
        }

        [Fact]
        public void AnalogPortAndRangePagesValidateAndTransmitThePort()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                AnalogSmartPortPageClass page = new AnalogSmartPortPageClass(dialog);
                MeasuringRangePageClass rangePage = new MeasuringRangePageClass(dialog);
                link.Run(new ReceiveExtendedAnalogSmartPortsJobClass(link.Device));
                // Port 2 arrives from memory as "Tank". A name of 32 characters is refused, and
                // the error is attached to NameTextBox.
                page.Refresh(2, false);
                Assert.Equal("Tank", page.Page.GetText("NameTextBox"));
                page.Page.SetText("NameTextBox", new string('x', 32));
                Assert.False(page.ValidateData());
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "NameTextBox"));

                UiClass.Click(Get(page.Page, "MeasuringRangeButton"));
                // The measuring range button only sets RequestedMeasuringRange. The range page is
                // then refreshed with that range and with the port page as its second argument.
                rangePage.Refresh(page.RequestedMeasuringRange, page.Page);
                rangePage.Page.SetText("LowerValueTextBox", "1e11");
                rangePage.Validate();
                Assert.NotEqual("", UiClass.ErrorOf(rangePage.Page, "LowerValueTextBox"));
                rangePage.Page.SetText("LowerValueTextBox", "250");
                rangePage.Page.SetText("UpperValueTextBox", "-50");
                // A unit text that is not in the list is refused, while "kPa" is accepted and,
                // after the transmit, appears in memory's UnitList.
                rangePage.Page.SetText("UnitComboBox", "kilopascal abs");
                rangePage.Validate();
                Assert.NotEqual("", UiClass.ErrorOf(rangePage.Page, "UnitComboBox"));
                rangePage.Page.SetText("UnitComboBox", "kPa");
                rangePage.Validate();
                Assert.False(rangePage.Page.HasError());
                rangePage.UpdateData();

                AnalogSignalClass volts = new AnalogSignalClass(AnalogSignalClass.StStandard, AnalogSignalClass.UqVoltage, 0, 10000);
                page.Page.SetText("NameTextBox", "Oil");
                page.Page.SetSelectedItem("AnalogSignalComboListBox", volts);
                Assert.True(page.ValidateData());
                page.UpdateData();
                link.Run(new TransmitExtendedAnalogSmartPortsJobClass(link.Device));
                AnalogSmartPortConfigurationClass port = Memory(link).AnalogSmartPorts[2];
                Assert.Equal("Oil", port.Name);
                Assert.Equal(volts, port.AnalogSignal);
                // Lower 250 and upper -50 pass validation, and the range prints as -50.00 ...
                // 250.00.
                Assert.Equal("-50.00 ... 250.00 kPa", port.MeasuringRange.ToString());
                Assert.True(Memory(link).UnitList.Contains("kPa"));

                // Port H from 4 ... 20 mA to Pt100 with its unit, then from Pt100 to 0 ... 10 V.
                page.Refresh(7, false);
                page.Page.SetSelectedItem("AnalogSignalComboListBox", new AnalogSignalClass(AnalogSignalClass.StPt100, AnalogSignalClass.UqVoltage, 0, 0));
                // PtUnit index 1 is stored as 1. Switching back to the voltage signal is
                // transmitted in full, and the comparison uses AnalogSignalClass equality.
                page.Page.SetSelectedIndex("PtUnitComboListBox", 1);
                page.UpdateData();
                link.Run(new TransmitExtendedAnalogSmartPortsJobClass(link.Device));
                Assert.Equal(AnalogSignalClass.StPt100, Memory(link).AnalogSmartPorts[7].AnalogSignal.SignalType);
                Assert.Equal(1, Memory(link).AnalogSmartPorts[7].PtUnit);
                page.Page.SetSelectedItem("AnalogSignalComboListBox", volts);
                page.UpdateData();
                link.Run(new TransmitExtendedAnalogSmartPortsJobClass(link.Device));
                Assert.Equal(volts, Memory(link).AnalogSmartPorts[7].AnalogSignal);
            }
        }

        [Fact]
        public void SensorInfoPageChoosesTheSmartSensorChannels()
        {
            using (LinkClass link = new LinkClass())
            {
                link.Run(new ReceiveExtendedAnalogSmartPortsJobClass(link.Device));
                // Port 0's info page has nothing to transmit, while port 1's page does and shows
                // the smart channel check boxes.
                HsiSensoriInfoPageClass analog = new HsiSensoriInfoPageClass(link.Device.SensorConfiguration.AnalogSmartPorts[0]);
                Assert.False(analog.DataToBeTransmitted);
                Assert.Equal("17.05.2023", analog.Page.GetText("LastCalibrationDateTextBox"));

                HsiSensoriInfoPageClass page = new HsiSensoriInfoPageClass(link.Device.SensorConfiguration.AnalogSmartPorts[1]);
                Assert.True(page.DataToBeTransmitted);
                Assert.True(page.Page.GetChecked("Channel0CheckBox"));
                Assert.False(page.Page.GetChecked("Channel2CheckBox"));
                // Channel 0 is turned off and channel 2 on, giving the mask 6 (binary 110,
                // channels 1 and 2). The active list loses B1 and gains B3, so the letter suffixes
                // count channels from 1.
                page.Page.SetChecked("Channel0CheckBox", false);
                page.Page.SetChecked("Channel2CheckBox", true);
                page.UpdateData();
                link.Run(new TransmitAnalogSmartPortsJobClass(link.Device));
                Assert.Equal(6u, Memory(link).AnalogSmartPorts[1].SmartChannelsActive);
                Assert.Equal("A, B2, B3, C", Memory(link).GetActiveChannelListString());
            }
        }

        [Fact]
        public void DigitalPortPageValidatesAndTransmitsTheTimeMode()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                DigitalPortPageClass page = new DigitalPortPageClass(dialog);
                MeasuringRangePageClass rangePage = new MeasuringRangePageClass(dialog);
                link.Run(new ReceiveExtendedDigitalPortsJobClass(link.Device));
                page.Refresh(0);

                // Port mode 5 with extended mode 0 and timeout 0 is refused, and the error is
                // attached to TimeoutTextBox.
                page.Page.SetSelectedIndex("PortModeComboListBox", 5);
                page.Page.SetSelectedIndex("ExtendedModeComboListBox", 0);
                page.Page.SetText("TimeoutTextBox", "0");
                Assert.False(page.ValidateData());
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "TimeoutTextBox"));

                page.Page.SetSelectedIndex("PortModeComboListBox", 3);
                UiClass.Click(Get(page.Page, "TimeMeasuringRangeButton"));
                // The range page gets the digital page's current unit list. Unit "min" ends up as
                // TimeUnit 1, and RefreshMeasuringRangeButton updates the button after the range
                // page wrote back.
                rangePage.Refresh(page.RequestedMeasuringRange, page.Page, page.GetCurrentUnitList());
                rangePage.Page.SetSelectedItem("UnitComboListBox", "min");
                rangePage.Page.SetText("UpperValueTextBox", "60");
                rangePage.Validate();
                rangePage.UpdateData();
                page.RefreshMeasuringRangeButton();
                page.Page.SetSelectedIndex("TimeModeComboListBox", 2);
                Assert.True(page.ValidateData());
                page.UpdateData();
                link.Run(new TransmitExtendedDigitalPortsJobClass(link.Device));

                DigitalPortConfigurationClass port = Memory(link).DigitalPorts[0];
                Assert.Equal(3, port.PortMode);
                Assert.Equal(2, port.TimeMode);
                Assert.Equal(1, port.TimeUnit);
                Assert.Equal("0 ... 60 min", port.MeasuringRange.ToString());
            }
        }

        [Fact]
        public void CheckRefusesBadRangesAndPortSettings()
        {
            // Equal bounds are refused, and so are an upper value of 2e10 and a fourth argument of
            // 9.
            Assert.False(new MeasuringRangeClass(5, 5, "bar", 1).Check());
            Assert.False(new MeasuringRangeClass(0, 2e10, "bar", 1).Check());
            Assert.False(new MeasuringRangeClass(0, 1, "bar", 9).Check());

            AnalogSmartPortConfigurationClass analog = new AnalogSmartPortConfigurationClass(0);
            analog.MeasuringRange.UpperValue = -1;
            // Check returns a result whose ErrorMessage names the faulty field. The same result
            // converts to true when nothing is wrong.
            Assert.Contains("lower range value", analog.Check().ErrorMessage);
            // With PortMode 0 the invalid range no longer matters, so the range is only checked in
            // an active port mode.
            analog.PortMode = 0;
            Assert.True(analog.Check());

            DigitalPortConfigurationClass digital = new DigitalPortConfigurationClass(0);
            digital.MeasuringRange.Unit = "l/min";
            digital.KFactor = 0;
            Assert.Contains("K-factor", digital.Check().ErrorMessage);
            digital.PortMode = 0;
            Assert.True(digital.Check());
            // Mode 5 adds the timeout rule, which refuses ExtendedTimeout 101.
            digital.PortMode = 5;
            digital.ExtendedTimeout = 101;
            Assert.Contains("timeout", digital.Check().ErrorMessage);
        }

        [Fact]
        public void AddAnalogSignalDialogRefusesLimitsOutOfRange()
        {
            AnalogSignalListClass signals = new AnalogSignalListClass();
            AddAnalogSignalDialogClass dialog = new AddAnalogSignalDialogClass("AddAnalogSignalDialog", signals);
            PageClass page = Field<PageClass>(dialog, "page");
            List<string> messages = new List<string>();
            string[] errors = new string[2];
            bool stayedOpen = false;
            // Every message box is recorded and answered "Ok" so that the modal dialog never
            // blocks the test.
            StandardWindows.AutoAnswer = (kind, text) => { messages.Add(text); return "Ok"; };
            try
            {
                // The callback runs while the modal dialog is open. It clicks Ok three times:
                // 2..25 is refused on the upper box, then 2..2.5 on the lower box, then 2..12 is
                // accepted and closes the dialog with Yes.
                MessageResultEnum result = UiClass.RunModal(dialog.ShowModal, form =>
                {
                    Button ok = UiClass.Find<Button>(form, "Ok");
                    page.SetSelectedIndex("UnitComboListBox", AnalogSignalClass.UqCurrent);
                    page.SetText("LowerRangeTextBox", "2");
                    page.SetText("UpperRangeTextBox", "25");
                    ok.PerformClick();
                    errors[0] = UiClass.ErrorOf(page, "UpperRangeTextBox");
                    page.SetText("UpperRangeTextBox", "2.5");
                    ok.PerformClick();
                    errors[1] = UiClass.ErrorOf(page, "LowerRangeTextBox");
                    stayedOpen = form.Visible;
                    page.SetText("UpperRangeTextBox", "12");
                    ok.PerformClick();
                });
                Assert.Equal(MessageResultEnum.Yes, result);
            }
            finally
            {
                StandardWindows.AutoAnswer = null;
            }
            Assert.NotEqual("", errors[0]);
            Assert.Contains("1", errors[1]);
            Assert.True(stayedOpen);
            // Exactly one message box appears for each of the two refused clicks.
            Assert.Equal(2, messages.Count);
            // The limits are stored times 1000, so "2" and "12" become 2000 and 12000.
            Assert.Contains(new AnalogSignalClass(AnalogSignalClass.StCustom, AnalogSignalClass.UqCurrent, 2000, 12000), Enumerable.Range(0, signals.Count).Select(signals.GetSignal));
            // AddSignal reports false for this voltage signal on the same list.
            Assert.False(signals.AddSignal(new AnalogSignalClass(AnalogSignalClass.StCustom, AnalogSignalClass.UqVoltage, 0, 200)));
        }

        [Fact]
        public void SavedConfigurationLoadedAndTransmittedRestoresTheDevice()
        {
            string file = Path.Combine(Path.GetTempPath(), "hmg4k-" + Guid.NewGuid().ToString("N") + ".hesf4");
            using (LinkClass link = new LinkClass())
            {
                SensorConfigurationDialogClass dialog = Open(link);
                // Save and Open questions are answered with the temporary file path, and any other
                // question with "Ok".
                StandardWindows.AutoAnswer = (kind, text) => kind == "Save" || kind == "Open" ? file : "Ok";
                try
                {
                    // The save modal is given a comment and confirmed. The click waits until the
                    // file exists.
                    using (UiClass.OnModal(form => { UiClass.Find<Control>(form, "CommentTextBox").Text = "Test rig 7"; UiClass.Press(form, "Save"); }))
                    {
                        Do(dialog, "SaveConfigurationButton", () => File.Exists(file));
                    }
                    // Memory is changed after saving so that loading and transmitting has
                    // something to restore.
                    Memory(link).AnalogSmartPorts[2].Name = "Changed";
                    Memory(link).AnalogSmartPorts[2].MeasuringRange.UpperValue = 1;
                    Memory(link).DigitalPorts[0].Active = true;
                    link.Device.ConfigurationFileComment = "";
                    string comment = null;
                    // The load modal shows the saved comment, which is captured before Transmit is
                    // pressed.
                    using (UiClass.OnModal(form => { comment = UiClass.Find<Control>(form, "CommentTextBox").Text; UiClass.Press(form, "Transmit"); }))
                    {
                        Do(dialog, "LoadConfigurationButton", () => true);
                    }
                    Assert.Equal("Test rig 7", comment);
                    Assert.Equal("Tank", Memory(link).AnalogSmartPorts[2].Name);
                    Assert.Equal(100, Memory(link).AnalogSmartPorts[2].MeasuringRange.UpperValue);
                    Assert.False(Memory(link).DigitalPorts[0].Active);

                    byte[] data = File.ReadAllBytes(file);
                    // Cutting the last three bytes makes LoadCompleteConfiguration report the file
                    // as damaged.
                    File.WriteAllBytes(file, data.Take(data.Length - 3).ToArray());
                    ResultClass damaged = link.Device.LoadCompleteConfiguration(new MelriNo.Io.PathClass(file));
                    Assert.Contains("damaged", damaged.ErrorMessage);
                }
                finally
                {
                    StandardWindows.AutoAnswer = null;
                    dialog.Close();
                    File.Delete(file);
                }
            }
        }

        /// <summary>Clicks a control of the dialog's current page, waits until the condition holds and the dialog's jobs are done.</summary>
        private static void Do(SensorConfigurationDialogClass dialog, string name, Func<bool> until)
        {
            // The control is looked up on the page the dialog currently shows, so a name must
            // belong to that page.
            UiClass.Click(Get(dialog.BaseDialog.PageBox.CurrentPage, name));
            Wait(dialog, until);
        }

        private static void Back(SensorConfigurationDialogClass dialog, Func<bool> until)
        {
            UiClass.Press(dialog.BaseDialog.Form, "Backward");
            Wait(dialog, until);
        }

        /// <summary>
        /// The order matters: first the expected page or value, then transmitterIsReady. Memory is
        /// thus read only after the job started by the navigation has finished.
        /// </summary>
        private static void Wait(SensorConfigurationDialogClass dialog, Func<bool> until)
        {
            UiClass.WaitFor(until, 10000);
            UiClass.WaitFor(() => Field<bool>(dialog, "transmitterIsReady"), 10000);
        }

        /// <summary>Opens the sensor configuration dialog as the measured values dialog does (modeless here).</summary>
        private static SensorConfigurationDialogClass Open(LinkClass link)
        {
            // Show is modeless, so the test thread keeps control and drives the dialog itself.
            SensorConfigurationDialogClass dialog = new SensorConfigurationDialogClass("Measured Values", "SensorTests.SensorConfigurationDialog", link.Device, new MeasurementSettingsClass());
            dialog.Show();
            return dialog;
        }

        /// <summary>
        /// The returned delegate reads CurrentPage at each poll. Compound conditions call On(...)()
        /// to test the page inline.
        /// </summary>
        private static Func<bool> On(SensorConfigurationDialogClass dialog, string page)
        {
            return () => dialog.BaseDialog.PageBox.CurrentPage.Name == page;
        }

        [Fact]
        public void DialogReachesThePagesAndTransmitsWhatIsEdited()
        {
            using (LinkClass link = new LinkClass())
            {
                SensorConfigurationDialogClass dialog = Open(link);
                try
                {
                    Do(dialog, "DigitalPortConfigurationButton", On(dialog, "DigitalPortsPage"));
                    // The digital port check box is transmitted as soon as it is clicked, without
                    // any Backward.
                    Do(dialog, "Channel1CheckBox", () => Memory(link).DigitalPorts[1].Active);
                    Do(dialog, "Channel0Button", On(dialog, "DigitalPortPage"));
                    dialog.BaseDialog.PageBox.CurrentPage.SetText("NameTextBox", "Pump");
                    // Leaving the port page with Backward transmits the typed name, and the dialog
                    // returns to the port list.
                    Back(dialog, () => Memory(link).DigitalPorts[0].Name == "Pump" && On(dialog, "DigitalPortsPage")());
                    Back(dialog, On(dialog, "OverviewPage"));

                    // The CAN port mode is set in memory before the page opens so that the page
                    // loads it. The baudrate index then goes out on Backward.
                    Memory(link).CanPort.PortMode = 2;
                    Do(dialog, "CanConfigurationButton", On(dialog, "CanSettingsPage"));
                    dialog.BaseDialog.PageBox.CurrentPage.SetSelectedIndex("BaudrateComboListBox", 4);
                    Back(dialog, () => Memory(link).CanPort.Baudrate == 4 && On(dialog, "OverviewPage")());

                    Do(dialog, "AnalogSmartPortConfigurationButton", On(dialog, "AnalogSmartPortsSummaryPage"));
                    Do(dialog, "Channel2Button", On(dialog, "AnalogSmartPortPage"));
                    Do(dialog, "MeasuringRangeButton", On(dialog, "MeasuringRangePage"));
                    dialog.BaseDialog.PageBox.CurrentPage.SetText("UpperValueTextBox", "250");
                    Back(dialog, On(dialog, "AnalogSmartPortPage"));
                    Back(dialog, () => Memory(link).AnalogSmartPorts[2].MeasuringRange.UpperValue == 250 && On(dialog, "AnalogSmartPortsSummaryPage")());
                    Back(dialog, On(dialog, "OverviewPage"));

                    Do(dialog, "SensorAdditionalsButton", On(dialog, "SensorAdditionalsPage"));
                    Do(dialog, "UnitListButton", On(dialog, "UnitListPage"));
                    // UnitListItem1 is disabled, so that unit cannot be selected for deletion. The
                    // new unit is the last item, and that is the one checked for deletion.
                    Assert.False(Get(dialog.BaseDialog.PageBox.CurrentPage, "UnitListItem1").Enabled);
                    using (UiClass.OnModal(form => { UiClass.Find<Control>(form, "NewUnitTextBox").Text = "mbar"; UiClass.Press(form, "Ok"); }))
                    {
                        Do(dialog, "AddButton", () => Memory(link).UnitList.Contains("mbar"));
                    }
                    dialog.BaseDialog.PageBox.CurrentPage.SetChecked("UnitListItem" + (link.Device.SensorConfiguration.UnitList.Count - 1), true);
                    Do(dialog, "DeleteButton", () => !Memory(link).UnitList.Contains("mbar"));
                    Back(dialog, On(dialog, "SensorAdditionalsPage"));
                    Do(dialog, "AnalogSignalListButton", On(dialog, "AnalogSignalListPage"));
                    int count = Memory(link).AnalogSignalList.Count;
                    using (UiClass.OnModal(form => { UiClass.Find<Control>(form, "UpperRangeTextBox").Text = "5"; UiClass.Press(form, "Ok"); }))
                    {
                        Do(dialog, "AddButton", () => Memory(link).AnalogSignalList.Count == count + 1);
                    }
                    // The added signal sits at index count, the old length of the list.
                    dialog.BaseDialog.PageBox.CurrentPage.SetChecked("AnalogSignalListItem" + count, true);
                    Do(dialog, "DeleteButton", () => Memory(link).AnalogSignalList.Count == count);
                    Back(dialog, On(dialog, "SensorAdditionalsPage"));
                    // RangeIndex[1] shows in TemperatureComboListBox, and the pressure selection
                    // comes back as RangeIndex[0].
                    Memory(link).AutoUnits.RangeIndex[1] = 3;
                    Do(dialog, "AutoUnitsConfigurationButton", On(dialog, "AutoUnitsPage"));
                    Assert.Equal(3, dialog.BaseDialog.PageBox.CurrentPage.GetSelectedIndex("TemperatureComboListBox"));
                    dialog.BaseDialog.PageBox.CurrentPage.SetSelectedIndex("PressureComboListBox", 2);
                    Back(dialog, () => Memory(link).AutoUnits.RangeIndex[0] == 2 && On(dialog, "SensorAdditionalsPage")());
                    Back(dialog, On(dialog, "OverviewPage"));

                    link.StandIn.Memory.ReadoutFilter = ReadoutFilterEnum.Lazy;
                    Do(dialog, "MeasuredValuesDisplaySettingsButton", On(dialog, "MeasurementSettings"));
                    // ReadoutFilterEnum values are used directly as indices of
                    // ReadoutFilterComboBox.
                    Assert.Equal((int)ReadoutFilterEnum.Lazy, dialog.BaseDialog.PageBox.CurrentPage.GetSelectedIndex("ReadoutFilterComboBox"));
                    dialog.BaseDialog.PageBox.CurrentPage.SetSelectedIndex("ReadoutFilterComboBox", (int)ReadoutFilterEnum.Off);
                    Back(dialog, () => link.StandIn.Memory.ReadoutFilter == ReadoutFilterEnum.Off && On(dialog, "OverviewPage")());
                }
                finally
                {
                    dialog.Close();
                }
            }
        }

        [Fact]
        public void FailedSensorInfoTransmitLeavesBackwardWorking()
        {
            using (LinkClass link = new LinkClass())
            {
                SensorConfigurationDialogClass dialog = Open(link);
                try
                {
                    Do(dialog, "AnalogSmartPortConfigurationButton", On(dialog, "AnalogSmartPortsSummaryPage"));
                    Do(dialog, "Channel1Button", On(dialog, "AnalogSmartPortPage"));
                    Do(dialog, "SensorRecognitionButton0", On(dialog, "HsiSensorInfoPage"));
                    // The device does not answer while its memory is held, so the transmit fails.
                    lock (link.StandIn.Memory)
                    {
                        Back(dialog, On(dialog, "OverviewPage"));
                    }
                    // Pumping messages after the lock is released lets the failed transmit finish
                    // before the next clicks. The navigation that follows shows that the dialog
                    // still works.
                    UiClass.Pump(500);
                    Do(dialog, "SensorAdditionalsButton", On(dialog, "SensorAdditionalsPage"));
                    Do(dialog, "UnitListButton", On(dialog, "UnitListPage"));
                    Back(dialog, On(dialog, "SensorAdditionalsPage"));
                }
                finally
                {
                    dialog.Close();
                }
            }
        }
    }
}
