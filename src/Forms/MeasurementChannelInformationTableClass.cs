using System.Collections.Generic;

using MelriNo.Graphic;

namespace MelriNo.Hmg4k.Device.Forms
{
    /// <summary>
    /// The channel information as a table of Id, Name and measuring range. It keeps the list it is given, so it
    /// shows what the jobs update in place.
    /// </summary>
    public class MeasurementChannelInformationTableClass : ITableModel
    {
        private static readonly string[] Headers = { "Id", "Name", "Messbereich" };

        private readonly IList<MeasurementChannelInformationClass> items;

        /// <summary>Shows items, a list the jobs keep up to date.</summary>
        public MeasurementChannelInformationTableClass(IList<MeasurementChannelInformationClass> items)
        {
            this.items = items;
        }

        /// <summary>Id, Name and Messbereich.</summary>
        public int ColumnCount
        {
            get { return Headers.Length; }
        }

        /// <summary>One row per channel.</summary>
        public int RowCount
        {
            get { return this.items.Count; }
        }

        /// <summary>Header of the column.</summary>
        public string GetHeaderText(int column)
        {
            return Headers[column];
        }

        /// <summary>Id, Name or "lower bis upper unit" with the channel's decimals.</summary>
        public string GetCellText(int row, int column)
        {
            MeasurementChannelInformationClass item = this.items[row];
            switch (column)
            {
                case 0:
                    return item.Id;
                case 1:
                    return item.Name;
                default:
                    return $"{item.Range.LowerValue.Format(item.Decimals)} bis {item.Range.UpperValue.Format(item.Decimals)} {item.Unit}";
            }
        }

        /// <summary>Widest cell text of the column.</summary>
        public float GetColumnWidth(int column, CanvasClass canvas)
        {
            float width = 0;
            for (int row = 0; row < this.items.Count; row++)
            {
                width = System.Math.Max(width, canvas.GetTextWidth(this.GetCellText(row, column)));
            }
            return width;
        }
    }
}
