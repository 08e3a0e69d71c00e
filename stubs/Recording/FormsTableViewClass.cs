// Replacement for the maker's library MelriNo.Recording.Forms: draws the records of a recording view as a table.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

using MelriNo.Recording.Channels;
using MelriNo.Recording.Presentation;

namespace MelriNo.Recording.Forms
{
    /// <summary>Table of a recording view: record number, time and one column per visible channel, with scroll bars.</summary>
    public class FormsTableViewClass
    {
        private const int RowHeight = 18;
        private const int ColumnWidth = 110;

        private readonly PictureBox box;
        private readonly VScrollBar vertical;
        private readonly HScrollBar horizontal;
        private RecordingViewClass view;
        private bool online;

        public FormsTableViewClass(PictureBox box, VScrollBar vertical, HScrollBar horizontal, RecordingViewClass view, bool online)
        {
            this.box = box;
            this.vertical = vertical;
            this.horizontal = horizontal;
            this.view = view;
            this.online = online;
            this.box.Paint += this.BoxPaint;
            this.vertical.Scroll += (sender, e) => this.box.Invalidate();
            this.horizontal.Scroll += (sender, e) => this.box.Invalidate();
        }

        /// <summary>Whether the record number column is shown.</summary>
        public bool ShowRecordNumber { get; set; } = true;

        /// <summary>Whether the time column is shown.</summary>
        public bool ShowTime { get; set; } = true;

        public void SetRecordingView(RecordingViewClass view, bool online)
        {
            this.view = view;
            this.online = online;
            this.RefreshOnline();
        }

        /// <summary>Redraws with the records added since; an online table follows the newest record.</summary>
        public void RefreshOnline()
        {
            int rows = Math.Max(1, this.box.Height / RowHeight - 1);
            int count = this.view.Recording.Records.Count;
            this.vertical.Maximum = Math.Max(0, count - 1);
            this.vertical.LargeChange = rows;
            if (this.online)
            {
                this.vertical.Value = Math.Max(0, Math.Min(this.vertical.Maximum, count - rows));
            }
            int columns = (this.ShowRecordNumber ? 1 : 0) + (this.ShowTime ? 1 : 0) + this.view.Common.MetaData.ChannelCount;
            this.horizontal.Maximum = Math.Max(0, columns - 1);
            this.horizontal.LargeChange = Math.Max(1, this.box.Width / ColumnWidth);
            this.box.Refresh();
        }

        /// <summary>The shown columns: header text and width (at least ColumnWidth, wide enough for the header).</summary>
        private List<KeyValuePair<string, int>> GetColumns(Graphics g, Font font)
        {
            List<string> headers = new List<string>();
            if (this.ShowRecordNumber)
            {
                headers.Add("Nr.");
            }
            if (this.ShowTime)
            {
                headers.Add("Time");
            }
            for (int c = 0; c < this.view.Common.MetaData.ChannelCount; c++)
            {
                RecordingChannelMetaDataClass channel = this.view.GetChannel(c).MetaData;
                headers.Add(channel.Caption + " [" + channel.Unit + "]");
            }
            return headers.Select(h => new KeyValuePair<string, int>(h, Math.Max(ColumnWidth, (int)g.MeasureString(h, font).Width + 12))).ToList();
        }

        /// <summary>The texts of a row, one per shown column.</summary>
        private IEnumerable<string> GetCells(Device.RecordClass record)
        {
            if (this.ShowRecordNumber)
            {
                yield return record.Number.ToString();
            }
            if (this.ShowTime)
            {
                yield return record.Time.FormatTimeSpan(this.view.Time.DefaultTimeSpanFormat, this.view.Time.DefaultTimeSpanDecimals);
            }
            for (int c = 0; c < this.view.Common.MetaData.ChannelCount && c < record.Values.Length; c++)
            {
                yield return record.Values[c].ToString("F" + this.view.GetChannel(c).MetaData.Decimals);
            }
        }

        /// <summary>Paints under the recording's lock, which those who add records hold too.</summary>
        private void BoxPaint(object sender, PaintEventArgs e)
        {
            lock (this.view.Recording)
            {
                this.Draw(e.Graphics);
            }
        }

        /// <summary>Header and the rows from the vertical scroll position; the horizontal one gives the first column.</summary>
        private void Draw(Graphics g)
        {
            Font font = this.box.Font;
            g.Clear(Color.White);
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                List<KeyValuePair<string, int>> columns = this.GetColumns(g, bold);
                int left = -columns.Take(this.horizontal.Value).Sum(c => c.Value);
                int x = left;
                foreach (KeyValuePair<string, int> column in columns)
                {
                    g.DrawString(column.Key, bold, Brushes.Black, x + 2, 2);
                    x += column.Value;
                }
                g.DrawLine(Pens.Gray, 0, RowHeight, this.box.Width, RowHeight);
                int y = RowHeight + 2;
                for (int r = this.vertical.Value; r < this.view.Recording.Records.Count && y < this.box.Height; r++, y += RowHeight)
                {
                    x = left;
                    int i = 0;
                    foreach (string cell in this.GetCells(this.view.Recording.Records[r]))
                    {
                        g.DrawString(cell, font, Brushes.Black, x + 2, y);
                        x += columns[i++].Value;
                    }
                }
            }
        }
    }
}
