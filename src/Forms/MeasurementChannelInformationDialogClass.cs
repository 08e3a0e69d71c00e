/*
 * Shows a dialog with one table of the device's measurement channels: columns for id, name and
 * measuring range, drawn as text into a picture box. The constructor draws once through a
 * temporary Graphics object, and the page's paint handler redraws the same table from the device's
 * current channel list. The footer's Refresh button schedules a job to read the channel
 * information again, and OnTransmissionSuccess repaints the picture box when that job completes.
 */
using System;
using System.Windows.Forms;
using MelriNo.Forms;
using MelriNo.Graphic;
using MelriNo.Hmg4k.Jobs;
using MelriNo.Graphic.Forms;

namespace MelriNo.Hmg4k.Device.Forms
{
    public class MeasurementChannelInformationDialogClass : DeviceDialogClass
    {
        private PageClass page;
        private PictureBox pb;

        /// <summary>
        ///Default constructor. Initializes the dialog for the measurement channel information.
        /// </summary>
        /// <param name="name">Das Objekt soll anhand diesem Namen identifiziert werden können</param>
        /// <param name="device">device object</param> 
		public MeasurementChannelInformationDialogClass(string name, Hmg4kDeviceClass device)
            : base(name, device, false)
        {
            this.BaseDialog.Form.Text = "Messkanalinformationen";
            this.BaseDialog.Header.Caption = "Messkanalinformationen";

            page = new PageClass("");

            pb = page.InsertPictureBox("InfoPictureBox", 250, 300000);
            // The Graphics object comes from the picture box itself and serves only this first
            // drawing. It is disposed right after.
            var graphics = pb.CreateGraphics();
            var canvas = new FormsCanvasClass(graphics, pb.Font, pb.Size);
            var items = this.Device.GetMeasurementChannelInformations();
            if (items.Count == 0)
            {
                canvas.DrawText(10, 10, "Keine Messkanäle vorhanden");
            }
            else
            {
                PaintTable(canvas);
            }
            graphics.Dispose();

            page.AddPaintEvent(PagePaintEvent);

            page.Stretch();
                    this.BaseDialog.PageBox.Add(page);

            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Close);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Refresh);

            this.BaseDialog.Footer.ButtonClick += FooterButtonClick;

            BaseDialog.StartSize = new System.Drawing.Size(500, 400);
        }

        /// <summary>
        /// Handles Paint event of the PageBox control.
        /// </summary>
        ///<param name="sender">The page.</param>
        ///<param name="e">Event arguments</param>
        private void PagePaintEvent(PageClass sender, PagePaintEventArgs e)
        {
            // Channel data is fetched again on each paint, so a refresh shows whatever the last
            // job stored in the device.
            var items = this.Device.GetMeasurementChannelInformations();

            if (items.Count == 0)
            {
                e.Canvas.DrawText(10, 10, "Keine Messkanäle vorhanden");
            }
            else
            {
                PaintTable(e.Canvas);
            }
        }

        private void PaintTable(CanvasClass canvas)
        {
            // Column headers are drawn at y 5 and data rows start at y 30, 25 pixels apart.
            var pos = new PointStruct(5, 30);

            pos = DrawColum(pos, 0, canvas);
            // Each column restarts at the first data row, while X keeps the offset that DrawColum
            // advanced.
            pos.Y = 30;
            pos = DrawColum(pos, 1, canvas);

            pos.Y = 30;
            pos = DrawColum(pos, 2, canvas);

            // Y now holds the bottom of the last column. For example, 3 channels give 30 + 3 * 25
            // = 105.
            pb.Height = (int)pos.Y;
        }

        private PointStruct DrawColum(PointStruct pos, int toDraw, CanvasClass canvas)
        {
            var width = 0;

            // Cells are indexed by MeasurementChannelCount, not by the list PaintTable's caller
            // checked for emptiness.
            var cells = new string[this.Device.MeasurementChannelCount];
            var headline = "";
            for (var i = 0; i < this.Device.MeasurementChannelCount; i++)
            {
                var item = this.Device.GetMeasurementChannelInformation(i);
                switch (toDraw)
                {
                    case 0:
                        cells[i] = item.Id;
                        break;
                    case 1:
                        cells[i] = item.Name;
                        break;
                    case 2:
                        // The range is the lower and upper values, formatted with the channel's
                        // decimals and followed by its unit.
                        cells[i] = $"{item.Range.LowerValue.Format(item.Decimals)} bis {item.Range.UpperValue.Format(item.Decimals)} {item.Unit}";
                        break;
                }
                width = Math.Max((int)canvas.GetTextWidth(cells[i]), width);
            }
            switch (toDraw)
            {
                case 0:
                    headline = "Id";
                    break;
                case 1:
                    headline = "Name";
                    break;
                case 2:
                    headline = "Messbereich";
                    break;
            }
            // The column is as wide as its widest cell or header text, whichever is larger.
            width = Math.Max((int)canvas.GetTextWidth(headline), width);

            canvas.TextAlignment = AlignmentEnum.UpperLeft;
            canvas.SetBoldFont();
            canvas.DrawText(pos.X, 5, headline);
            canvas.SetRegularFont();
            for (var i = 0; i < this.Device.MeasurementChannelCount; i++)
            {
                canvas.DrawText(pos.X, pos.Y, cells[i]);
                pos.Y += 25;
            }
            // A 5-pixel gap is left before the next column starts.
            pos.X += width + 5;
            return pos;
        }

        private void FooterButtonClick(FooterClass sender, FooterEventArgs e)
        {
            if (e.Button == FooterButtonEnum.Close)
            {
                BaseDialog.Close();
            }
            else if (e.Button == FooterButtonEnum.Refresh)
            {
                // The job runs through the base dialog's scheduler, and its completion is reported
                // through OnTransmissionSuccess.
                Schedule(new ReceiveMeasurementChannelInformationJobClass(device), ProgressSequenceEnum.Normal);
            }
        }

        /// <summary>
        /// On successful transfer refresh the page.
        /// </summary>
        protected override void OnTransmissionSuccess()
        {
            // Only the channel-information job triggers a redraw.
            if (CurrentJob is ReceiveMeasurementChannelInformationJobClass)
            {
                // Refreshing the picture box makes PagePaintEvent draw the table again with the
                // new data.
                page.Refresh("InfoPictureBox");
            }
        }
    }
}
