using MelriNo.Graphic;
using MelriNo.Graphic.Forms;
using MelriNo.Hsi.Device;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace MelriNo.Hmg4k.Device.Forms
{
    /// <summary>
    /// Draws the measurement values of a device onto a forms picture box
    /// </summary>
    public class FormsMeasurementValuesDrawerClass
    {
        #region Field(s)
        /// <summary>
        /// Picture box to draw on
        /// </summary>
        private PictureBox pictureBox;

        /// <summary>
        /// Scroll bar
        /// </summary>
        private VScrollBar vScrollBar;

        /// <summary>
        /// Scrollbar
        /// </summary>
        private HScrollBar hScrollBar;

        /// <summary>
        /// top margin
        /// </summary>
        private const int MarginTop = 10;

        /// <summary>
        /// left margin
        /// </summary>
        private const int MarginLeft = 10;

        /// <summary>
        /// HMG4k device
        /// </summary>
        private Hmg4kDeviceClass device;

        /// <summary>
        /// Measurement Settings
        /// </summary>
        private MeasurementSettingsClass measurementSettings;

        /// <summary>
        /// Color for the table head row
        /// </summary>
        private readonly Color HeaderBackgroundColor = Color.FromArgb(72, 80, 88);

        /// <summary>
        /// Color for table head row text
        /// </summary>
        private readonly Color HeaderTextColor = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Color for table rows
        /// </summary>
        private readonly Color NormalBackgroundColor = Color.FromArgb(240, 240, 240);

        /// <summary>
        /// Color for alternate rows
        /// </summary>
        private readonly Color AlternateBackgroundColor = Color.FromArgb(255, 255, 255);

        /// <summary>
        /// Color for min- and max-bars
        /// </summary>
        private readonly Color MinMaxBarColor = Color.FromArgb(74, 81, 90);

        /// <summary>
        /// Text color for normal texts
        /// </summary>
        private readonly Color NormalTextColor = Color.FromArgb(8, 16, 32);

        /// <summary>
        /// Text color for red texts
        /// </summary>
        private readonly Color RedTextColor = Color.FromArgb(231, 0, 15);

        /// <summary>
        /// Color for table dividers
        /// </summary>
        private readonly Color TableDividerColor = Color.FromArgb(189, 186, 189);

        /// <summary>
        /// Color for value
        /// </summary>
        private readonly Color BlackColor = Color.FromArgb(0, 0, 0);

        #endregion

        #region Constructor(s)
        /// <summary>
        /// Constructor
        /// </summary>
        public FormsMeasurementValuesDrawerClass(PictureBox pictureBox, VScrollBar vScrollBar, HScrollBar hScrollBar, Hmg4kDeviceClass device, MeasurementSettingsClass measurementSettings)
        {
            // The scroll ranges set here are only starting values; every paint recalculates them
            // for the current layout.
            this.pictureBox = pictureBox;
            this.vScrollBar = vScrollBar;
            this.hScrollBar = hScrollBar;
            this.measurementSettings = measurementSettings;
            this.device = device;

            vScrollBar.Minimum = 0;
            vScrollBar.Maximum = 10;

            hScrollBar.Minimum = 0;
            hScrollBar.Maximum = 5;
            vScrollBar.SmallChange = 1;
            vScrollBar.LargeChange = 1;
            hScrollBar.LargeChange = 1;

            pictureBox.BackColor = Color.White;
            // Resizing and scrolling only invalidate the box, so all drawing happens in
            // PaintHandler and the layout is recalculated from the current size each time.
            pictureBox.Resize += ChangeHandler;
            pictureBox.Paint += PaintHandler;
            hScrollBar.Scroll += ChangeHandler;
            vScrollBar.Scroll += ChangeHandler;
        }
        #endregion

        #region Method(s)
        /// <summary>
        /// Causes the Panel to redraw itself
        /// </summary>
        public void Refresh()
        {
            // Passing true also invalidates child controls of the picture box.
            pictureBox.Invalidate(true);
        }

        /// <summary>
        /// Handle change events to decide if the picturebox should be redrawn
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChangeHandler(object sender, EventArgs e)
        {
            pictureBox.Invalidate(true);
        }

        /// <summary>
        /// Paint event handler of forms to paint
        /// </summary>
        /// <param name="sender">The Picturebox object</param>
        /// <param name="e">Event arguments which contain a ref to a forms graphic.</param>
        private void PaintHandler(object sender, PaintEventArgs e)
        {
            // A new canvas and font are built on every paint, sized to the sender's client area,
            // and released after it. The sender must be a PictureBox, otherwise the cast yields
            // null and reading ClientSize fails.
            using (Font font = new Font("Arial", 8.0f))
            using (FormsCanvasClass canvas = new FormsCanvasClass(e.Graphics, font, (sender as PictureBox).ClientSize))
            {
                // Drawn under the values' lock so a poll does not change the channels while they are drawn.
                lock (device.MeasurementValues.MyMeasurementValuesLocker)
                {
                    Paint(canvas);
                }
            }
        }

        /// <summary>
        /// Create a Canvas and paint it
        /// </summary>
        /// <param name="canvas"></param>
        private void Paint(CanvasClass canvas)
        {
            // Clears the whole area to white first so rows or panels from an earlier scroll
            // position don't stay visible.
            canvas.ForeGroundColor = (uint)Color.White.ToArgb();
            canvas.DrawFilledRectangle(0, 0, canvas.Width, canvas.Height);

            // With no channels nothing is laid out. A notice is shown instead, and DrawMessage
            // also hides both scroll bars.
            if (device.MeasurementChannelCount > 0)
            {
                if (measurementSettings.PanelIllustration == PanelIllustrationEnum.Line)
                {
                    DrawTable(canvas);
                }
                else
                {
                    DrawPanels(canvas);
                }
            }
            else
            {
                DrawMessage(canvas);
            }
        }

        /// <summary>
        /// Handle the visibility of the vertical scrollbar in line mode
        /// </summary>
        /// <param name="canvas">Canvas</param>
        /// <param name="tableInfos">Tables infos</param>
        private void HandleScrollBarsForTable(CanvasClass canvas, MeasurementValuesTableClass tableInfos)
        {
            // calc number of rows that fit in the table area
            float fittingRows = (canvas.Height - MarginTop - tableInfos.TableHeaderRowHeight) / tableInfos.TableRowHeight;

            // calc number of whole visible rows
            int availableRows = Convert.ToInt32(Math.Floor(fittingRows));

            // The bar is also shown when the channel count exactly equals the number of whole rows
            // that fit.
            if (device.MeasurementChannelCount >= availableRows)
            {
                vScrollBar.SmallChange = 1;
                // LargeChange equal to the visible row count sizes the thumb to the page. A
                // Windows Forms scroll bar only reaches Maximum - LargeChange + 1 by dragging, so
                // with 20 channels and 9 visible rows the first visible index goes up to 12.
                vScrollBar.LargeChange = availableRows;
                vScrollBar.Minimum = 0;
                vScrollBar.Maximum = device.MeasurementChannelCount;
                vScrollBar.Show();
                vScrollBar.Enabled = true;
            }
            else
            {
                // Value is reset before hiding so the table starts again at the first channel when
                // it fits completely.
                vScrollBar.Value = 0;
                vScrollBar.Hide();
                vScrollBar.Enabled = false;
            }

            // The table never scrolls horizontally; when it is wider than the canvas, the part
            // past the right edge is cut off.
            hScrollBar.Hide();
            hScrollBar.Enabled = false;
        }

        /// <summary>
        /// Handle the visibility of the vertical scrollbar in table mode
        /// </summary>
        /// <param name="canvas">Canvas</param>
        /// <param name="panelInfos">Panel informations</param>
        /// <param name="colCount">Number of Columns</param>
        /// <param name="rowCount">Number of Rows</param>
        /// <param name="drawPanelCount">Number of panel to draws</param>
        private void HandleScrollBarsForPanels(CanvasClass canvas, MeasurementValuesPanelClass panelInfos, int colCount, int rowCount, int drawPanelCount)
        {
            SizeF ps = panelInfos.GetTotalSize();
            // Height of all panel rows including padding and the top margin; it is compared with
            // the canvas height to decide whether scrolling is needed.
            float totalVisibleHeight = rowCount * (ps.Height + panelInfos.Padding) + MarginTop;

            // check if vertical scrolling is necessary
            if (totalVisibleHeight >= canvas.Height)
            {
                vScrollBar.SmallChange = 1;
                // With LargeChange 1 the scroll bar can reach Maximum itself, and each step moves
                // by one panel row.
                vScrollBar.LargeChange = 1;
                vScrollBar.Minimum = 0;
                // Highest first visible row: total rows minus the rows that fit on screen, plus
                // one. Example: rowCount 10, 3 columns, 12 visible panels (4 rows) gives 10 - (4 -
                // 1) = 7.
                vScrollBar.Maximum = rowCount - ((drawPanelCount / colCount) - 1);
                vScrollBar.Show();
                vScrollBar.Enabled = true;
            }
            else
            {
                // Value is reset before hiding so the panels start again at the first row when
                // they all fit.
                vScrollBar.Value = 0;
                vScrollBar.Hide();
                vScrollBar.Enabled = false;
            }

            // Panels wrap into rows, so horizontal scrolling is never used in tile mode.
            hScrollBar.Value = 0;
            hScrollBar.Hide();
            hScrollBar.Enabled = false;
        }

        /// <summary>
        /// Calculates the number of complete rows the panels will need
        /// </summary>
        /// <param name="canvasWidth"></param>
        /// <param name="panelWidth"></param>
        /// <returns></returns>
        private int GetPanelRowCount(float canvasWidth, float panelWidth)
        {
            // Rounds up, so a partly filled last row counts as a row. Example: 10 channels in 3
            // columns gives 3 full rows plus 1, so 4.
            int channels = device.MeasurementChannelCount;
            int columns = GetPanelColumnCount(canvasWidth, panelWidth);
            int complete = channels / columns;
            if (channels % columns != 0)
            {
                complete++;
            }
            return complete;
        }

        /// <summary>
        /// Determines the number of panels that fit next to each other.
        /// </summary>
        /// <param name="canvasWidth"></param>
        /// <param name="panelWidth"></param>
        /// <returns></returns>
        private int GetPanelColumnCount(float canvasWidth, float panelWidth)
        {
            // Both side margins are subtracted before dividing. At least one column is returned so
            // that a canvas narrower than one panel doesn't cause a division by zero in
            // GetPanelRowCount.
            int columns = Convert.ToInt32(Math.Floor((canvasWidth - (MarginLeft * 2)) / panelWidth));

            if (columns == 0)
            {
                columns = 1;
            }
            return columns;
        }

        /// <summary>
        /// Draw a message without panels or table
        /// </summary>
        /// <param name="canvas"></param>
        private void DrawMessage(CanvasClass canvas)
        {
            // Both bars are hidden and reset, so switching back to table or tiles later starts at
            // the top.
            vScrollBar.Value = 0;
            vScrollBar.Hide();
            vScrollBar.Enabled = false;
            hScrollBar.Value = 0;
            hScrollBar.Hide();
            hScrollBar.Enabled = false;

            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            // The notice is centred on the canvas using the measured width and height of the text.
            float startX = (canvas.Width / 2) - (canvas.GetTextWidth(Texts.MvNoActiveChannel) / 2);
            float startY = (canvas.Height / 2) - (canvas.GetTextHeight(Texts.MvNoActiveChannel) / 2);
            canvas.DrawText(startX, startY, Texts.MvNoActiveChannel);
        }

        /// <summary>
        /// Draws all informations as table
        /// </summary>
        /// <param name="canvas">The Target Canvas</param>
        private void DrawTable(CanvasClass canvas)
        {
            MeasurementValuesTableClass tableInfos = new MeasurementValuesTableClass(canvas, device, measurementSettings.ShowMinMaxValues, measurementSettings.ShowBars);
            // Must run before the loop, because the loop reads vScrollBar.Value as the index of
            // the first visible row.
            HandleScrollBarsForTable(canvas, tableInfos);
            float startX = MarginLeft;
            float startY = MarginTop;
            // Same row capacity as computed in HandleScrollBarsForTable. It is kept as a fraction
            // on purpose.
            float fittingRows = (canvas.Height - MarginTop - tableInfos.TableHeaderRowHeight) / tableInfos.TableRowHeight;

            DrawTableHeader(canvas, startX, startY, tableInfos);
            // Rows start below the header band, whose height is one text line plus MarginTop,
            // matching the rectangle drawn in DrawTableHeader.
            startY += canvas.GetTextHeight("T") + MarginTop;

            // Comparing against the fractional capacity also draws a partly visible last row. With
            // 9.6 rows of space, offsets 0 through 9 pass, so 10 rows are drawn and the tenth is
            // clipped at the bottom.
            for (int i = vScrollBar.Value; (i) < device.MeasurementChannelCount && (i - vScrollBar.Value) < fittingRows; i++)
            {
                DrawTableRow(canvas, startX, startY, tableInfos, i);
                startY += tableInfos.TableRowHeight;
            }
        }

        /// <summary>
        /// Draw panels as panels
        /// </summary>
        /// <param name="canvas">The Target Canvas</param>
        private void DrawPanels(CanvasClass canvas)
        {
            MeasurementValuesPanelClass panelInfos = new MeasurementValuesPanelClass(measurementSettings.PanelIllustration, measurementSettings.ShowMinMaxValues, measurementSettings.ShowBars, canvas, device);
            float startX = MarginLeft;
            float startY = MarginTop;

            // The column count uses the picture box client width and includes padding per panel.
            // GetPanelColumnCount works differently, subtracting margins and leaving padding out.
            int colCount = Convert.ToInt32(Math.Floor((pictureBox.ClientSize.Width) / (panelInfos.GetTotalSize().Width + panelInfos.Padding)));
            // A box narrower than one panel still shows one column, and colCount also serves as a
            // divisor below.
            if (colCount <= 0)
            {
                colCount = 1;
            }
            // Rows that fit on screen, counted without padding.
            int rowCount = Convert.ToInt32(Math.Floor((canvas.Height - startY) / panelInfos.GetTotalSize().Height));
            int drawPanelCount = rowCount * colCount;

            // The row count passed here is channels divided by columns, rounded up, so a partly
            // filled last row is counted.
            HandleScrollBarsForPanels(canvas, panelInfos, colCount, (device.MeasurementChannelCount + colCount - 1) / colCount, drawPanelCount);

            // The scroll value is a row index, so the first panel drawn is that row times the
            // column count.
            int min = vScrollBar.Value * colCount;
            int cntDrawn = 0;
            // One extra row past the visible capacity is allowed, so a partly visible row at the
            // bottom is filled instead of left empty.
            for (int i = min; i < device.MeasurementChannelCount && i < (drawPanelCount + min + colCount); i++)
            {
                DrawSimpleMeasurementValuePanel(canvas, startX, startY, panelInfos, i);
                // After every colCount panels the position wraps to the left margin and moves down
                // one panel height plus padding.
                if ((cntDrawn + 1) % colCount == 0)
                {
                    startY += panelInfos.GetTotalSize().Height + panelInfos.Padding;
                    startX = MarginLeft;
                }
                else
                {
                    startX += panelInfos.GetTotalSize().Width + panelInfos.Padding;
                }
                cntDrawn++;
            }
        }

        /// <summary>
        /// Draw the Table header
        /// </summary>
        /// <param name="canvas">Target canvas</param>
        /// <param name="x">Lefts start pos</param>
        /// <param name="y">Top start pos</param>
        /// <param name="tableInfos">Table informations</param>
        private void DrawTableHeader(CanvasClass canvas, float x, float y, MeasurementValuesTableClass tableInfos)
        {
            // Draw header rows
            canvas.SetFontSize(tableInfos.TableHeaderFontSize);

            // Draw baseline filled rectangles
            canvas.ForeGroundColor = (uint)HeaderBackgroundColor.ToArgb();
            // Below the minimum table width, the header keeps the minimum width and is cut off at
            // the right edge, so the columns don't overlap.
            if (canvas.Width < tableInfos.TableMinWidth)
            {
                // canvas is narrower than the table, row uses the minimum table width
                canvas.DrawFilledRectangle(x, y, tableInfos.TableMinWidth, canvas.GetTextHeight("T") + MarginTop);
            }
            else
            {
                // row will use full width
                canvas.DrawFilledRectangle(x, y, canvas.Width - (x * 2 + 20), canvas.GetTextHeight("T") + MarginTop);
            }

            // Draw head row names
            canvas.ForeGroundColor = (uint)HeaderTextColor.ToArgb();
            // Text is inset 5 pixels into the header band, which is one line plus MarginTop (10)
            // high.
            float txtY = y + 5;
            float txtX = x;
            canvas.DrawText(txtX, txtY, Texts.MvTableHeadChannel);
            txtX += tableInfos.IdColWidth;
            canvas.DrawText(txtX, txtY, Texts.MvTableHeadName);
            txtX += tableInfos.NameColWidth;
            string text = Texts.MvTableHeadValue;
            // The value heading is right-aligned inside its column, matching the right-aligned
            // values in the rows.
            canvas.DrawText(txtX + (tableInfos.MeasurementColWidth - canvas.GetTextWidth(text)), txtY, text);
            txtX += tableInfos.MeasurementColWidth;
            text = Texts.MvTableHeadUnit;
            canvas.DrawText(txtX + 5, txtY, text);
            // The header moves a fixed 60 pixels past the unit heading, while the rows move by
            // UnitColWidth.
            txtX += 60;
            // When both options are on, only the min/max heading is shown above the shared last
            // column.
            if (measurementSettings.ShowMinMaxValues)
            {
                text = Texts.MvTableHeadMinMax;
            }
            else if (measurementSettings.ShowBars)
            {
                text = Texts.MvTableHeadBars;
            }
            else
            {
                text = String.Empty;
            }
            canvas.DrawText(txtX, txtY, text);
        }

        /// <summary>
        /// Draw a individual row
        /// </summary>
        /// <param name="canvas">The Target canvas</param>
        /// <param name="x">Rows start left</param>
        /// <param name="y">Rows start top</param>
        /// <param name="tableInfos">Table informations</param>
        /// <param name="index">Current row number</param>
        private void DrawTableRow(CanvasClass canvas, float x, float y, MeasurementValuesTableClass tableInfos, int index)
        {
            ChannelMetaDataClass meta = device.MeasurementValues.GetMeasurementChannelInformation(index);

            // row background color
            uint backColor = (uint)NormalBackgroundColor.ToArgb();
            // Even indexes get the alternate color, so the first channel row is white and the rows
            // alternate from there.
            if (index % 2 == 0)
            {
                backColor = (uint)AlternateBackgroundColor.ToArgb();
            }


            canvas.SetFontSize(tableInfos.TableRowFontSize);
            canvas.SetRegularFont();

            if (canvas.Width < tableInfos.TableMinWidth)
            {
                // draw row base rectangle
                canvas.ForeGroundColor = backColor;
                canvas.DrawFilledRectangle(x, y, tableInfos.TableMinWidth, tableInfos.TableRowHeight);

                // draw row base border
                canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                canvas.DrawRectangle(x, y, tableInfos.TableMinWidth, tableInfos.TableRowHeight);
            }
            else
            {
                // draw row base rectangle
                canvas.ForeGroundColor = backColor;
                canvas.DrawFilledRectangle(x, y, canvas.Width - (x * 2 + 20), tableInfos.TableRowHeight);

                // draw row base border
                canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                canvas.DrawRectangle(x, y, canvas.Width - (x * 2 + 20), tableInfos.TableRowHeight);

            }
            // draw Channel id
            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            // Vertically centres the text in the row using the height of the current row font.
            float txtStartY = y + ((tableInfos.TableRowHeight - canvas.GetTextHeight()) / 2);
            float txtX = x;

            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            canvas.DrawText(txtX, txtStartY, meta.Id);
            txtX += tableInfos.IdColWidth;

            // draw channel name
            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            canvas.DrawText(txtX, txtStartY, meta.Name);

            // draw last value
            string value = device.MeasurementValues.GetFormattedFilteredValue(index);
            canvas.SetFontSize(12);
            canvas.SetBoldFont();
            txtX += tableInfos.NameColWidth;
            // check if red color is nessecary
            if (device.MeasurementValues.FilteredValueIsAboveBoundaries(index) || device.MeasurementValues.FilteredValueIsBelowBoundaries(index))
            {
                canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
            }
            else
            {
                canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            }
            // The value is drawn in bold 12 and right-aligned so decimal places line up down the
            // column.
            canvas.DrawText(txtX + (tableInfos.MeasurementColWidth - canvas.GetTextWidth(value)), txtStartY, value);
            txtX += tableInfos.MeasurementColWidth;

            // draw unit
            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            canvas.SetRegularFont();
            canvas.SetFontSize(10);
            canvas.DrawText(txtX + 5, txtStartY, meta.Unit);
            txtX += tableInfos.UnitColWidth;

            // draw min and max
            if (measurementSettings.ShowMinMaxValues)
            {
                // move one row up
                if (measurementSettings.ShowBars)
                {
                    // When bars are shown too, min and max move to the bottom of the row, leaving
                    // the top for the bar.
                    txtStartY = y + ((tableInfos.TableRowHeight - canvas.GetTextHeight()) - 5);
                }

                // draw min
                value = device.MeasurementValues.GetFormattedMinValue(index);
                canvas.DrawText(txtX, txtStartY, value);

                // draw max
                value = device.MeasurementValues.GetFormattedMaxValue(index);
                // On a narrow canvas the max value is right-aligned to the end of the min/bar
                // column; otherwise it goes to the right edge of the table.
                if (canvas.Width < (tableInfos.TableMinWidth + canvas.GetTextWidth(value)))
                {
                    canvas.DrawText(txtX + tableInfos.MinBarColWidth - canvas.GetTextWidth(value), txtStartY, value);
                }
                else
                {
                    canvas.DrawText(canvas.Width - canvas.GetTextWidth(value) - (x * 2 + 20), txtStartY, value);
                }
            }

            // draw bar
            if (measurementSettings.ShowBars)
            {
                // move bar on row down
                if (measurementSettings.ShowMinMaxValues)
                {
                    // The bar moves to the top of the row only when min/max text is shown, which
                    // then sits at the bottom. Otherwise it keeps the Y of the text.
                    txtStartY = y + 5;
                }

                float barHeight = 10;
                float barFreeTableWidth = canvas.Width - (x * 2 + 20) - txtX;

                if (barFreeTableWidth <= 0)
                {
                    // If the unit column already reaches the right edge, the bar uses a fixed 100
                    // pixels and extends past the visible area.
                    barFreeTableWidth = 100;
                }

                // Values map from the channel's measuring range onto 0 to barFreeTableWidth pixels
                // through LimitValue, NormalizeValue and CustomizeValue.
                RangeStruct valRange = new RangeStruct(device.GetMeasurementChannelInformation(index).Range.LowerValue, device.GetMeasurementChannelInformation(index).Range.UpperValue);
                RangeStruct guiRange = new RangeStruct(0, barFreeTableWidth);

                // draw normal bar
                canvas.ForeGroundColor = (uint)NormalBackgroundColor.ToArgb();
                canvas.DrawFilledRectangle(txtX, txtStartY, barFreeTableWidth, barHeight);
                canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                canvas.DrawRectangle(txtX, txtStartY, barFreeTableWidth, barHeight);

                // Min/max marks are drawn only when the device keeps min and max values and the
                // channel has a value.
                if (device.MeasurementValues.HasMinMaxValues && device.MeasurementValues.IsAvailable(index))
                {
                    // draw min and max bar
                    double maxValN = device.MeasurementValues.GetMaxValue(index);
                    float maxGuiVal = (float)guiRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(maxValN)));
                    double minValN = device.MeasurementValues.GetMinValue(index);
                    float minGuiVal = (float)guiRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(minValN)));

                    maxGuiVal = Math.Abs(maxGuiVal);

                    canvas.ForeGroundColor = (uint)AlternateBackgroundColor.ToArgb();
                    // The span between min and max is drawn in white over the grey bar, edged with
                    // the divider color.
                    canvas.DrawFilledRectangle(txtX + minGuiVal, txtStartY, maxGuiVal - minGuiVal, barHeight);
                    canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                    canvas.DrawRectangle(txtX + minGuiVal, txtStartY, maxGuiVal - minGuiVal, barHeight);
                    // check if red color is nessecary
                    if (device.MeasurementValues.MinValueIsBelowBoundaries(index))
                    {
                        canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                    }
                    else
                    {
                        canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                    }
                    // The min and max marks are 2 pixels wide; each turns red on its own when its
                    // value crosses the channel boundary.
                    canvas.DrawFilledRectangle(txtX + minGuiVal, txtStartY, 2, barHeight);
                    // check if red color is nessecary
                    if (device.MeasurementValues.MaxValueIsAboveBoundaries(index))
                    {
                        canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                    }
                    else
                    {
                        canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                    }
                    canvas.DrawFilledRectangle(txtX + maxGuiVal, txtStartY, 2, barHeight);
                }

                // draw channel value
                if (device.MeasurementValues.IsAvailable(index))
                {
                    double valN = device.MeasurementValues.GetValue(index);
                    // check if red color is nessecary
                    if (device.MeasurementValues.FilteredValueIsAboveBoundaries(index) || device.MeasurementValues.FilteredValueIsBelowBoundaries(index))
                    {
                        canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                    }
                    else
                    {
                        canvas.ForeGroundColor = (uint)BlackColor.ToArgb();
                    }
                    // txtX becomes the pixel of the current value. Nothing in this row uses the
                    // column position after this.
                    txtX = txtX + (float)guiRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(valN)));
                    // Five-point marker, 8 pixels wide, covering the bar height and ending in a
                    // tip 4 pixels below the bar.
                    PointStruct[] points = new PointStruct[]
                        {
                            new PointStruct(txtX, txtStartY + barHeight + 4), 
                            new PointStruct(txtX - 4, txtStartY + barHeight), 
                            new PointStruct(txtX - 4,txtStartY),
                            new PointStruct(txtX + 4,txtStartY),
                            new PointStruct(txtX + 4, txtStartY + barHeight),
                        };

                    canvas.FillPolygon(points);
                }
            }
        }

        /// <summary>
        /// Draw a panel for a measurement value
        /// </summary>
        /// <param name="canvas">Target canvas</param>
        /// <param name="panel">Drawn informations</param>
        /// <param name="index">Current channel number</param>
        /// <param name="x">Panels left start pos</param>
        /// <param name="y">Panels top start pos</param>
        private void DrawSimpleMeasurementValuePanel(CanvasClass canvas, float x, float y, MeasurementValuesPanelClass panel, int index)
        {
            canvas.SetFontSize(panel.PanelCaptionFontSize);
            float startX = x;
            float startY = y;
            SizeF totalSize = panel.GetTotalSize();
            ChannelMetaDataClass meta = device.MeasurementValues.GetMeasurementChannelInformation(index);

            // draw panel rectangle
            canvas.ForeGroundColor = (uint)NormalBackgroundColor.ToArgb();
            // Middle alignment applies to the caption texts; it is switched to LeftTop just for
            // the large value and restored afterwards.
            canvas.TextAlignment = AlignmentEnum.Middle;
            canvas.DrawFilledRectangle(x, y, totalSize.Width, totalSize.Height);
            canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
            canvas.DrawRectangle(x, y, totalSize.Width, totalSize.Height);

            string text;

            // draw min- and max-column
            if (device.MeasurementValues.HasMinMaxValues && measurementSettings.ShowMinMaxValues)
            {
                SizeF minMaxColSize = panel.GetMinMaxColumnSize();
                SizeF mvColSize = panel.GetMeasurementValueColumnSize();
                canvas.ForeGroundColor = (uint)AlternateBackgroundColor.ToArgb();
                // The min/max column fills everything right of the value column, bar column
                // included; the bar column is painted over it below.
                canvas.DrawFilledRectangle(startX + mvColSize.Width, startY, totalSize.Width - mvColSize.Width, totalSize.Height);
                canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                canvas.DrawRectangle(startX + mvColSize.Width, startY, minMaxColSize.Width, minMaxColSize.Height);
            }

            // draw bar-column
            if (measurementSettings.ShowBars)
            {
                SizeF barColSize = panel.GetBarColumnSize();
                startX = x + totalSize.Width - barColSize.Width;
                startY = y;
                canvas.ForeGroundColor = (uint)NormalBackgroundColor.ToArgb();
                canvas.DrawFilledRectangle(startX, startY, barColSize.Width, barColSize.Height);
                canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                canvas.DrawRectangle(startX, startY, barColSize.Width, barColSize.Height);
            }

            // draw name column
            canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            startX = x;
            // Captions start half a text line down from the panel top.
            startY = y + (canvas.GetTextHeight(meta.Id) / 2f);
            canvas.DrawText(startX, startY, meta.Id);

            // The name follows the id with a gap of twice the panel padding.
            startX = x + canvas.GetTextWidth(meta.Id) + (panel.Padding * 2);
            canvas.DrawText(startX, startY, meta.Name);

            // draw unit column
            startX = x + (panel.GetMeasurementValueColumnSize().Width - canvas.GetTextWidth(meta.Unit));
            canvas.DrawText(startX, startY, meta.Unit);

            // draw measurement Value
            startX = x;
            startY = y + canvas.GetTextHeight(meta.Id);
            canvas.SetFontSize(panel.PanelValueFontSize);

            // red if out of range
            if (device.MeasurementValues.FilteredValueIsBelowBoundaries(index) || device.MeasurementValues.FilteredValueIsAboveBoundaries(index))
            {
                canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
            }
            else
            {
                canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
            }
            text = device.MeasurementValues.GetFormattedFilteredValue(index);

            AlignmentEnum horzAlignFormerState = canvas.TextAlignment;
            canvas.TextAlignment = AlignmentEnum.LeftTop;

            // An error state colors the value red whether or not it is in range.
            if (device.MeasurementValues.HasError(index))
            {
                canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
            }
            canvas.DrawText(startX, startY, panel.GetMeasurementValueColumnSize().Width, panel.GetMeasurementValueColumnSize().Height, text);

            canvas.TextAlignment = horzAlignFormerState;

            // draw min and max caption
            if (device.MeasurementValues.HasMinMaxValues && measurementSettings.ShowMinMaxValues)
            {
                // draw max
                canvas.ForeGroundColor = (uint)NormalTextColor.ToArgb();
                text = device.MeasurementValues.GetFormattedMaxValue(index);
                canvas.SetFontSize(panel.PanelCaptionFontSize);
                // Max and min are right-aligned against the left edge of the bar column, max near
                // the top and min near the bottom of the value column.
                startX = x + panel.GetTotalSize().Width - panel.GetBarColumnSize().Width - canvas.GetTextWidth(text);
                startY = y + (canvas.GetTextHeight(text) / 2f);
                // check if red color is nessecary
                if (device.MeasurementValues.MaxValueIsAboveBoundaries(index))
                {
                    canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                }
                else
                {
                    canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                }
                canvas.DrawText(startX, startY, text);

                // draw min
                text = device.MeasurementValues.GetFormattedMinValue(index);
                startX = x + panel.GetTotalSize().Width - panel.GetBarColumnSize().Width - canvas.GetTextWidth(text);
                startY = y + panel.GetMeasurementValueColumnSize().Height - (canvas.GetTextHeight(text) / 2f);
                // check if red color is nessecary
                if (device.MeasurementValues.MinValueIsBelowBoundaries(index))
                {
                    canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                }
                else
                {
                    canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                }
                canvas.DrawText(startX, startY, text);
            }

            // draw bar
            if (device.MeasurementValues.IsAvailable(index))
            {
                // Panels skip the bar marks entirely for channels in error.
                if (device.MeasurementValues.HasError(index) == false)
                {
                    if (measurementSettings.ShowBars)
                    {
                        SizeF barColSize = panel.GetBarColumnSize();
                        startX = x + totalSize.Width - barColSize.Width;
                        startY = y;

                        RangeStruct valRange = new RangeStruct(device.GetMeasurementChannelInformation(index).Range.LowerValue, device.GetMeasurementChannelInformation(index).Range.UpperValue);
                        // The panel bar is vertical: a value maps onto 0 to the panel height, and
                        // the drawn position is counted down from the top.
                        RangeStruct panelRange = new RangeStruct(0, totalSize.Height);

                        // calc max
                        double maxValN = device.MeasurementValues.GetMaxValue(index);
                        // Turns the scaled height into a distance from the top. Example: height 60
                        // with max at 75% scales to 45, giving |45 - 60| = 15 pixels from the top.
                        float maxGuiVal = (float)panelRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(maxValN)));
                        maxGuiVal -= totalSize.Height;
                        maxGuiVal = Math.Abs(maxGuiVal);

                        // draw min and max values
                        if (device.MeasurementValues.HasMinMaxValues)
                        {
                            // draw min
                            double minValN = device.MeasurementValues.GetMinValue(index);
                            float minGuiVal = (float)panelRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(minValN)));
                            // The span between the max mark (maxGuiVal from the top) and the min
                            // mark (minGuiVal from the bottom). Example: height 60, max 15 from
                            // the top and min scaled to 12 give 60 - 12 - 15 = 33.
                            float barHeight = (startY + totalSize.Height - minGuiVal) - (startY + maxGuiVal);

                            // draw min-/max-range
                            canvas.ForeGroundColor = (uint)AlternateBackgroundColor.ToArgb();
                            canvas.DrawFilledRectangle(startX, startY + maxGuiVal, barColSize.Width, barHeight);
                            canvas.ForeGroundColor = (uint)TableDividerColor.ToArgb();
                            canvas.DrawRectangle(startX, startY + maxGuiVal, barColSize.Width, barHeight);

                            // draw max bar
                            // check if red color is nessecary
                            if (device.MeasurementValues.MaxValueIsAboveBoundaries(index))
                            {
                                canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                            }
                            else
                            {
                                canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                            }
                            canvas.DrawFilledRectangle(startX, startY + maxGuiVal, barColSize.Width, 2);

                            // draw min bar
                            // check if red color is nessecary
                            if (device.MeasurementValues.MinValueIsBelowBoundaries(index))
                            {
                                canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                            }
                            else
                            {
                                canvas.ForeGroundColor = (uint)MinMaxBarColor.ToArgb();
                            }
                            // The min mark sits minGuiVal pixels above the bottom edge of the
                            // panel.
                            canvas.DrawFilledRectangle(startX, startY + totalSize.Height - minGuiVal, barColSize.Width, 2);
                        }

                        // draw value
                        double valN = device.MeasurementValues.GetValue(index);
                        float valGuiVal = (float)panelRange.CustomizeValue(valRange.NormalizeValue(valRange.LimitValue(valN)));
                        // check if red color is nessecary
                        if (device.MeasurementValues.FilteredValueIsAboveBoundaries(index) || device.MeasurementValues.FilteredValueIsBelowBoundaries(index))
                        {
                            canvas.ForeGroundColor = (uint)RedTextColor.ToArgb();
                        }
                        else
                        {
                            canvas.ForeGroundColor = (uint)BlackColor.ToArgb();
                        }
                        // Converts the scaled value to a Y counted from the panel top, like the
                        // min and max marks.
                        startY = startY + totalSize.Height - valGuiVal;

                        // The arrow points left to startX - 3 and spans the bar column plus 1
                        // pixel, 7 pixels tall around the value line.
                        canvas.FillPolygon(new PointStruct[]
                        {
                            new PointStruct(startX -3, startY),
                            new PointStruct(startX, startY -3),
                            new PointStruct(startX + barColSize.Width + 1, startY -3),
                            new PointStruct(startX + barColSize.Width + 1, startY + 4),
                            new PointStruct(startX, startY + 4)
                        });
                    }
                }
            }
        }
        #endregion
    }
}
