using System;

using MelriNo.Graphic;

namespace MelriNo.Hmg4k.Device.Forms
{
    /// <summary>
    /// Layout of the measured values table: column widths measured with the canvas over all channels (ids and
    /// names in the row font, values in 12 pt bold, units, min and max in 10 pt), row and header heights.
    /// </summary>
    public class MeasurementValuesTableClass
    {
        /// <summary>Space added to each measured column.</summary>
        private const float CellPadding = 10;

        /// <summary>Width of the bar when no min/max text needs more.</summary>
        private const float MinimumBarWidth = 100;

        /// <summary>Measures the table for the device's current channels on canvas.</summary>
        public MeasurementValuesTableClass(CanvasClass canvas, Hmg4kDeviceClass device, bool showMinMaxValues, bool showBars)
        {
            MeasurementValuesClass values = device.MeasurementValues;
            int count = device.MeasurementChannelCount;

            canvas.SetRegularFont();
            canvas.SetFontSize(this.TableHeaderFontSize);
            float id = canvas.GetTextWidth(Texts.MvTableHeadChannel);
            float name = canvas.GetTextWidth(Texts.MvTableHeadName);
            float value = canvas.GetTextWidth(Texts.MvTableHeadValue);
            this.TableHeaderRowHeight = canvas.GetTextHeight("T") + 10;

            canvas.SetFontSize(this.TableRowFontSize);
            for (int i = 0; i < count; i++)
            {
                ChannelMetaDataClass meta = values.GetMeasurementChannelInformation(i);
                id = Math.Max(id, canvas.GetTextWidth(meta.Id));
                name = Math.Max(name, canvas.GetTextWidth(meta.Name));
            }

            canvas.SetFontSize(12);
            canvas.SetBoldFont();
            float valueHeight = canvas.GetTextHeight();
            value = MeasureValues(canvas, device, value);

            canvas.SetRegularFont();
            canvas.SetFontSize(10);
            float unit = canvas.GetTextWidth(Texts.MvTableHeadUnit);
            float minMax = 0;
            for (int i = 0; i < count; i++)
            {
                unit = Math.Max(unit, canvas.GetTextWidth(values.GetMeasurementChannelInformation(i).Unit));
                minMax = Math.Max(minMax, canvas.GetTextWidth(values.GetFormattedMinValue(i)) + canvas.GetTextWidth(values.GetFormattedMaxValue(i)));
            }
            float smallHeight = canvas.GetTextHeight();

            this.IdColWidth = id + CellPadding;
            this.NameColWidth = name + CellPadding;
            this.MeasurementColWidth = value + CellPadding;
            // The header places the min/max heading 60 px after the unit column's start.
            this.UnitColWidth = Math.Max(60, unit + 5 + CellPadding);
            this.MinBarColWidth = showMinMaxValues ? minMax + 2 * CellPadding : 0;
            if (showBars)
            {
                this.MinBarColWidth = Math.Max(this.MinBarColWidth, MinimumBarWidth);
            }
            // The rows span the canvas width less 40 px; below this width they keep every column whole.
            this.TableMinWidth = this.IdColWidth + this.NameColWidth + this.MeasurementColWidth + this.UnitColWidth + this.MinBarColWidth + 40;
            // With min/max and bars, the bar (5 px down, 10 px high, 4 px tip) sits above the min/max text (5 px up).
            this.TableRowHeight = Math.Max(valueHeight + 10, showMinMaxValues && showBars ? smallHeight + 26 : 0);

            canvas.SetFontSize(this.TableHeaderFontSize);
        }

        /// <summary>
        /// The widest of width and the value texts of all channels (filtered value and both range ends with the
        /// channel's decimals) in the canvas's current font.
        /// </summary>
        internal static float MeasureValues(CanvasClass canvas, Hmg4kDeviceClass device, float width)
        {
            for (int i = 0; i < device.MeasurementChannelCount; i++)
            {
                MeasurementChannelInformationClass info = device.GetMeasurementChannelInformation(i);
                width = Math.Max(width, canvas.GetTextWidth(device.MeasurementValues.GetFormattedFilteredValue(i)));
                width = Math.Max(width, canvas.GetTextWidth(info.Range.LowerValue.Format(info.Decimals)));
                width = Math.Max(width, canvas.GetTextWidth(info.Range.UpperValue.Format(info.Decimals)));
            }
            return width;
        }

        /// <summary>Font size of the header row.</summary>
        public float TableHeaderFontSize { get; } = 10;

        /// <summary>Font size of ids and names.</summary>
        public float TableRowFontSize { get; } = 10;

        /// <summary>Header text height plus 10.</summary>
        public float TableHeaderRowHeight { get; }

        /// <summary>Height of a channel row.</summary>
        public float TableRowHeight { get; }

        /// <summary>All columns plus the margins the rows leave.</summary>
        public float TableMinWidth { get; }

        /// <summary>Width of the id column.</summary>
        public float IdColWidth { get; }

        /// <summary>Width of the name column.</summary>
        public float NameColWidth { get; }

        /// <summary>Width of the value column (12 pt bold).</summary>
        public float MeasurementColWidth { get; }

        /// <summary>Width of the unit column, at least the 60 px the header advances.</summary>
        public float UnitColWidth { get; }

        /// <summary>Column of min/max texts and/or bar; 0 when neither is shown.</summary>
        public float MinBarColWidth { get; }
    }
}
