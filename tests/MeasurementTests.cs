using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using MelriNo.Document;
using MelriNo.Forms;
using MelriNo.Graphic.Forms;
using MelriNo.Hsi.Device;
using MelriNo.Hmg4k.Device;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Recording.Reference;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>Channel information and measured values through the dialogs, pages, the link and the stand-in.</summary>
    public class MeasurementTests
    {
        [Fact]
        public void ChannelInformationRefreshShowsTheStandInChannelsInDialogAndPage()
        {
            using (LinkClass link = new LinkClass())
            {
                // As after Connect: the channels are read once, then the dialog and the page show them.
                IList<MeasurementChannelInformationClass> list = link.Device.GetMeasurementChannelInformations();
                // The loop below reads list after the refresh, so it relies on the device filling
                // this same list instance rather than replacing it.
                link.Run(new ReceiveMeasurementChannelInformationJobClass(link.Device));
                // The channel count as first read; activating a port below must raise it.
                int before = list.Count;
                MeasurementChannelInformationDialogClass dialog = new MeasurementChannelInformationDialogClass("MeasurementTests.Info", link.Device);
                DeviceDialogClass host = UiClass.Dialog(link);
                MeasurementChannelInformationPageClass page = new MeasurementChannelInformationPageClass(link.Device);
                // A fixed, roomy window gives the table space to draw every channel row, so the
                // line count can match the channel count.
                host.BaseDialog.StartSize = new Size(600, 700);
                host.BaseDialog.PageBox.Add(page.Page);
                dialog.Show();
                host.Show();
                try
                {
                    // At pixel column 2 the count is one divider per channel row, unlike the +1
                    // framing count near the right edge in the next test.
                    Assert.Equal(before, CountLines(FindTableBox(host), 2));
                    IList<HmgChannelClass> active;
                    lock (link.StandIn.Memory)
                    {
                        link.StandIn.Memory.SensorConfiguration.AnalogSmartPorts[3].Active = true;
                        active = link.StandIn.Memory.SensorConfiguration.GetActiveChannelList();
                    }
                    // If the port added no channel, the refresh check below would prove nothing.
                    Assert.True(active.Count > before);
                    UiClass.Press(dialog.BaseDialog.Form, "Refresh");
                    // The refresh runs through the UI, so messages are pumped until the device
                    // count matches; WaitFor fails after its default 5000 ms.
                    UiClass.WaitFor(() => link.Device.MeasurementChannelCount == active.Count);

                    for (int i = 0; i < active.Count; i++)
                    {
                        Assert.Equal(active[i].Id, list[i].Id);
                        Assert.Equal(active[i].Name, list[i].Name);
                        Assert.Equal(active[i].Unit, list[i].Unit);
                        Assert.Equal(active[i].Decimals, list[i].Decimals);
                        Assert.Equal(active[i].Range.LowerValue, list[i].Range.LowerValue);
                        Assert.Equal(active[i].Range.UpperValue, list[i].Range.UpperValue);
                    }
                    // The page keeps the list it was made with, so it shows the refreshed channels.
                    page.Refresh();
                    Assert.Equal(active.Count, CountLines(FindTableBox(host), 2));
                }
                finally
                {
                    // Closing in finally keeps a failed assertion from leaving windows open for
                    // the tests that follow.
                    dialog.Close();
                    host.Close();
                }
            }
        }

        [Fact]
        public void MeasuredValuesPageDrawsARowPerChannelAfterOneValuesJob()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass host = UiClass.Dialog(link);
                MeasurementValuesPageClass page = new MeasurementValuesPageClass(host, new MeasurementSettingsClass());
                host.BaseDialog.StartSize = new Size(800, 900);
                host.BaseDialog.PageBox.Add(page.Page);
                host.Show();
                try
                {
                    PictureBox box = FindTableBox(host);
                    // The column 35 px in from the right edge meets row frames only; before any
                    // values job no row is drawn, so the count is zero.
                    Assert.Equal(0, CountLines(box, box.ClientSize.Width - 35));
                    link.Run(new ReceiveExtendedMeasurementValuesJobClass(link.Device));
                    page.Refresh();
                    // With no channels the +1 count below would be trivially 1, so rows must
                    // exist.
                    Assert.True(link.Device.MeasurementChannelCount > 0);
                    // Each row is framed, so the rows make one divider line more than there are rows.
                    Assert.Equal(link.Device.MeasurementChannelCount + 1, CountLines(box, box.ClientSize.Width - 35));
                }
                finally
                {
                    host.Close();
                }
            }
        }

        [Fact]
        public void ReadoutFilterAndMinMaxResetReachTheDevice()
        {
            using (LinkClass link = new LinkClass())
            {
                Hmg4kDeviceClass device = link.Device;
                MeasurementValuesClass values = device.MeasurementValues;
                ReadoutFilterEnum initial = link.StandIn.Memory.ReadoutFilter;
                device.ReadoutFilter = initial == ReadoutFilterEnum.Slow ? ReadoutFilterEnum.Off : ReadoutFilterEnum.Slow;
                // Cleared so that only the next poll can set it again.
                values.HasMinMaxValues = false;

                // A normal poll leaves the device's filter alone and brings min/max values.
                link.Run(new ReceiveExtendedMeasurementValuesJobClass(device));
                Assert.Equal(initial, link.StandIn.Memory.ReadoutFilter);
                Assert.True(values.HasMinMaxValues);

                link.Run(new ReceiveExtendedMeasurementValuesJobClass(device, true));
                Assert.Equal(device.ReadoutFilter, link.StandIn.Memory.ReadoutFilter);

                Thread.Sleep(300);
                link.Run(new ReceiveExtendedMeasurementValuesJobClass(device));
                Assert.Contains(Enumerable.Range(0, device.MeasurementChannelCount), i => values.GetMinValue(i) < values.GetMaxValue(i));

                // The reset goes out with the next values job, which clears the flag once it has
                // been sent.
                device.ResetMinMaxValues = true;
                link.Run(new ReceiveExtendedMeasurementValuesJobClass(device));
                Assert.False(device.ResetMinMaxValues);
                // Just after a reset every channel's min and max equal its current value.
                for (int i = 0; i < device.MeasurementChannelCount; i++)
                {
                    Assert.True(values.IsAvailable(i));
                    Assert.Equal(values.GetValue(i), values.GetMinValue(i));
                    Assert.Equal(values.GetValue(i), values.GetMaxValue(i));
                }
            }
        }

        [Fact]
        public void MeasuredValuesDialogFollowsTheRecordingStateOnlyWhileOpen()
        {
            using (LinkClass link = new LinkClass())
            {
                MeasurementValuesDialogClass dialog = new MeasurementValuesDialogClass("Test", "MeasurementTests.Values", link.Device,
                    (sender, e) => { }, new DocumentManagerClass(), new ReferenceRecordingManagerClass());
                dialog.Show();
                // The footer button named ApplicationSpecific1 is the one whose Enabled state
                // follows the recording.
                Button start = UiClass.Find<Button>(dialog, FooterButtonEnum.ApplicationSpecific1.ToString());
                try
                {
                    link.Device.OnlineRecordingActive = true;
                    // The footer is refreshed from the idle event, so raising it directly stands
                    // in for a pump of the message loop.
                    Application.RaiseIdle(EventArgs.Empty);
                    Assert.False(start.Enabled);
                    link.Device.OnlineRecordingActive = false;
                    Application.RaiseIdle(EventArgs.Empty);
                    Assert.True(start.Enabled);
                }
                finally
                {
                    dialog.Close();
                }

                // After the close the button has to keep its last state; it changes only if the
                // closed dialog is still hooked to the idle event.
                link.Device.OnlineRecordingActive = true;
                Application.RaiseIdle(EventArgs.Empty);
                Assert.True(start.Enabled, "the closed dialog still refreshes its footer");
            }
        }

        [Fact]
        public void TilesWithAPartlyFilledLastRowScrollToIt()
        {
            using (LinkClass link = new LinkClass())
            using (PictureBox box = new PictureBox())
            using (VScrollBar vertical = new VScrollBar())
            using (HScrollBar horizontal = new HScrollBar())
            {
                link.Run(new ReceiveExtendedMeasurementValuesJobClass(link.Device));
                int count = link.Device.MeasurementChannelCount;
                // At least three channels are needed so the first row holds two or more tiles and
                // the last channel wraps on its own.
                Assert.True(count >= 3);
                MeasurementSettingsClass settings = new MeasurementSettingsClass { PanelIllustration = PanelIllustrationEnum.Size_M };
                // The drawer is kept only by the handlers it attaches to the box and the scroll
                // bars.
                new FormsMeasurementValuesDrawerClass(box, vertical, horizontal, link.Device, settings);
                SizeF panel;
                float padding;
                using (Graphics graphics = box.CreateGraphics())
                {
                    // The panel is measured with the same settings as the drawer, so the size
                    // computed below matches the drawn tiles.
                    MeasurementValuesPanelClass panelInfos = new MeasurementValuesPanelClass(settings.PanelIllustration,
                        settings.ShowMinMaxValues, settings.ShowBars, new FormsCanvasClass(graphics, new Font("Arial", 8.0f), box.ClientSize), link.Device);
                    panel = panelInfos.GetTotalSize();
                    padding = panelInfos.Padding;
                }
                // All channels but the last fill the first row; the second row, with the last channel, is half in view.
                box.ClientSize = new Size((int)((count - 0.5f) * (panel.Width + padding)), (int)(10 + 1.5f * (panel.Height + padding)));
                using (Bitmap bitmap = new Bitmap(box.Width, box.Height))
                {
                    // Drawing to a bitmap forces a paint, which lays out the tiles and sets the
                    // scroll bars.
                    box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, box.Height));
                }
                Assert.True(vertical.Enabled, "no scroll bar for the partly filled last row");
                Assert.True(vertical.Maximum >= 1);
            }
        }

        /// <summary>The picture box of the dialog's table control.</summary>
        private static PictureBox FindTableBox(ManagedDialogClass dialog)
        {
            // Single throws unless the window holds exactly one table control.
            return FindAll(dialog.BaseDialog.Form).OfType<TableControl>().Single().TablePictureBox;
        }

        /// <summary>
        /// Yields every descendant depth first, each parent before its children, since
        /// Controls.Find needs a name.
        /// </summary>
        private static IEnumerable<Control> FindAll(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control grandChild in FindAll(child))
                {
                    yield return grandChild;
                }
            }
        }

        /// <summary>Draws the box and counts the grey divider lines of table rows down the pixel column x.</summary>
        private static int CountLines(PictureBox box, int x)
        {
            // The bitmap is the box's full size, so x must lie inside its width or GetPixel
            // throws.
            using (Bitmap bitmap = new Bitmap(box.Width, box.Height))
            {
                box.DrawToBitmap(bitmap, new Rectangle(0, 0, box.Width, box.Height));
                int lines = 0;
                bool inLine = false;
                for (int y = 0; y < bitmap.Height; y++)
                {
                    Color c = bitmap.GetPixel(x, y);
                    // Grey means a red value from 151 to 235 with green within 11 of it; blue is
                    // not checked.
                    bool line = c.R > 150 && c.R < 236 && Math.Abs(c.R - c.G) < 12;
                    // Only the first pixel of a grey run is counted, so a divider two pixels
                    // thick, say at y 40 and 41, counts as one line.
                    if (line && !inLine)
                    {
                        lines++;
                    }
                    inLine = line;
                }
                return lines;
            }
        }
    }
}
