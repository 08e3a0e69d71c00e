// Replacement for the maker's library MelriNo.Recording.Forms: draws the records of a recording view as a table.
using System;
using System.Drawing;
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

        private void BoxPaint(object sender, PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            Font font = this.box.Font;
            g.Clear(Color.White);
            int columns = this.view.Common.MetaData.ChannelCount;
            int first = this.vertical.Value;
            int x = -this.horizontal.Value * ColumnWidth;
            using (Font bold = new Font(font, FontStyle.Bold))
            {
                if (this.ShowRecordNumber)
                {
                    g.DrawString("Nr.", bold, Brushes.Black, x + 2, 2);
                    x += ColumnWidth;
                }
                if (this.ShowTime)
                {
                    g.DrawString("Time", bold, Brushes.Black, x + 2, 2);
                    x += ColumnWidth;
                }
                for (int c = 0; c < columns; c++)
                {
                    RecordingChannelMetaDataClass channel = this.view.GetChannel(c).MetaData;
                    g.DrawString(channel.Caption + " [" + channel.Unit + "]", bold, Brushes.Black, x + c * ColumnWidth + 2, 2);
                }
            }
            g.DrawLine(Pens.Gray, 0, RowHeight, this.box.Width, RowHeight);
            int y = RowHeight + 2;
            for (int r = first; r < this.view.Recording.Records.Count && y < this.box.Height; r++, y += RowHeight)
            {
                Device.RecordClass record = this.view.Recording.Records[r];
                x = -this.horizontal.Value * ColumnWidth;
                if (this.ShowRecordNumber)
                {
                    g.DrawString(record.Number.ToString(), font, Brushes.Black, x + 2, y);
                    x += ColumnWidth;
                }
                if (this.ShowTime)
                {
                    g.DrawString(record.Time.FormatTimeSpan(this.view.Time.DefaultTimeSpanFormat, this.view.Time.DefaultTimeSpanDecimals),
                        font, Brushes.Black, x + 2, y);
                    x += ColumnWidth;
                }
                for (int c = 0; c < columns && c < record.Values.Length; c++)
                {
                    string text = record.Values[c].ToString("F" + this.view.GetChannel(c).MetaData.Decimals);
                    g.DrawString(text, font, Brushes.Black, x + c * ColumnWidth + 2, y);
                }
            }
        }
    }
}
