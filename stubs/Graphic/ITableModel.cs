// Replacement for the maker's library MelriNo.Graphic: the table content a table drawer shows.
namespace MelriNo.Graphic
{
    /// <summary>A table of texts: a header row and RowCount rows of ColumnCount cells.</summary>
    public interface ITableModel
    {
        /// <summary>Number of columns.</summary>
        int ColumnCount { get; }

        /// <summary>Number of rows below the header.</summary>
        int RowCount { get; }

        /// <summary>Header text of the column.</summary>
        string GetHeaderText(int column);

        /// <summary>Text of the cell.</summary>
        string GetCellText(int row, int column);

        /// <summary>Width the column needs on the canvas (its widest text, without padding).</summary>
        float GetColumnWidth(int column, CanvasClass canvas);
    }
}
