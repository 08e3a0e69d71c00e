using System;
using System.Drawing;

using MelriNo.Graphic;
using MelriNo.Hsi.Device;

namespace MelriNo.Hmg4k.Device.Forms
{
    /// <summary>
    /// Layout of one measured value panel, scaled by the illustration size M to XXL: a value column (caption line
    /// and large value), the min/max column (if shown) and the bar column at the right edge (if shown), all of the
    /// panel's full height. Widths are measured with the canvas over all channels, so every panel is the same size.
    /// </summary>
    public class MeasurementValuesPanelClass
    {
        private readonly SizeF valueColumn;

        private readonly SizeF minMaxColumn;

        private readonly SizeF barColumn;

        /// <summary>Measures the panel for the device's current channels on canvas.</summary>
        public MeasurementValuesPanelClass(PanelIllustrationEnum illustration, bool showMinMaxValues, bool showBars, CanvasClass canvas, Hmg4kDeviceClass device)
        {
            float scale = illustration == PanelIllustrationEnum.Size_XXL ? 3f
                : illustration == PanelIllustrationEnum.Size_XL ? 2f
                : illustration == PanelIllustrationEnum.Size_L ? 1.5f : 1f;
            this.PanelCaptionFontSize = 8 * scale;
            this.PanelValueFontSize = 16 * scale;
            this.Padding = 4 * scale;
            MeasurementValuesClass values = device.MeasurementValues;
            int count = device.MeasurementChannelCount;

            canvas.SetFontSize(this.PanelCaptionFontSize);
            float caption = 0;
            float minMax = 0;
            for (int i = 0; i < count; i++)
            {
                ChannelMetaDataClass meta = values.GetMeasurementChannelInformation(i);
                // Id, twice the padding, name, a gap and the unit share the caption line.
                caption = Math.Max(caption, canvas.GetTextWidth(meta.Id) + canvas.GetTextWidth(meta.Name) + canvas.GetTextWidth(meta.Unit) + 4 * this.Padding);
                minMax = Math.Max(minMax, Math.Max(canvas.GetTextWidth(values.GetFormattedMinValue(i)), canvas.GetTextWidth(values.GetFormattedMaxValue(i))));
            }
            float captionHeight = canvas.GetTextHeight();

            canvas.SetFontSize(this.PanelValueFontSize);
            float value = MeasurementValuesTableClass.MeasureValues(canvas, device, 0);
            float height = captionHeight + canvas.GetTextHeight() + this.Padding;

            this.valueColumn = new SizeF(Math.Max(caption, value + 2 * this.Padding), height);
            this.minMaxColumn = new SizeF(showMinMaxValues ? minMax + 3 * this.Padding : 0, height);
            this.barColumn = new SizeF(showBars ? 10 * scale : 0, height);
            canvas.SetFontSize(this.PanelCaptionFontSize);
        }

        /// <summary>Space between panels (and twice of it between id and name).</summary>
        public float Padding { get; }

        /// <summary>Font size of id, name, unit, min and max.</summary>
        public float PanelCaptionFontSize { get; }

        /// <summary>Font size of the value.</summary>
        public float PanelValueFontSize { get; }

        /// <summary>Value column plus the min/max and bar columns that are shown.</summary>
        public SizeF GetTotalSize()
        {
            return new SizeF(this.valueColumn.Width + this.minMaxColumn.Width + this.barColumn.Width, this.valueColumn.Height);
        }

        /// <summary>Caption line and value.</summary>
        public SizeF GetMeasurementValueColumnSize()
        {
            return this.valueColumn;
        }

        /// <summary>Width 0 when min/max are not shown.</summary>
        public SizeF GetMinMaxColumnSize()
        {
            return this.minMaxColumn;
        }

        /// <summary>Width 0 when bars are not shown.</summary>
        public SizeF GetBarColumnSize()
        {
            return this.barColumn;
        }
    }
}
