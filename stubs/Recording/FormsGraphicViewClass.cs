// Replacement for the maker's library MelriNo.Recording.Forms: draws a recording view as curves with a legend.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using MelriNo.Graphic;
using MelriNo.Recording.Channels;
using MelriNo.Recording.Device;
using MelriNo.Recording.Presentation;

namespace MelriNo.Recording.Forms
{
    /// <summary>Chart of a recording view in a picture box, its legend in another; zoom and shift Y tools.</summary>
    public class FormsGraphicViewClass
    {
        private const int AxisWidth = 55;
        private const int Margin = 10;
        private const int TimeAxisHeight = 22;
        private const int LegendRowHeight = 18;

        private readonly PictureBox graph;
        private readonly PictureBox legend;
        private RecordingViewClass view;
        private GraphicToolEnum tool = GraphicToolEnum.Normal;
        private int? dragY;

        public FormsGraphicViewClass(PictureBox graph, PictureBox legend, RecordingViewClass view)
        {
            this.graph = graph;
            this.legend = legend;
            this.view = view;
            this.graph.Paint += this.GraphPaint;
            this.graph.MouseDown += this.GraphMouseDown;
            this.graph.MouseMove += this.GraphMouseMove;
            this.graph.MouseUp += (sender, e) => this.dragY = null;
            if (this.legend != null)
            {
                this.legend.Paint += this.LegendPaint;
            }
        }

        /// <summary>When true, the data points are not marked.</summary>
        public bool SuppressLinePoints { get; set; }

        private Rectangle PlotArea
        {
            get
            {
                return new Rectangle(AxisWidth, Margin, Math.Max(1, this.graph.Width - 2 * AxisWidth),
                    Math.Max(1, this.graph.Height - Margin - TimeAxisHeight));
            }
        }

        public void SetGraphicTool(GraphicToolEnum mode)
        {
            this.tool = mode;
            this.graph.Cursor = mode == GraphicToolEnum.ZoomY ? Cursors.SizeNS : mode == GraphicToolEnum.ShiftY ? Cursors.Hand : Cursors.Default;
        }

        public void SetRecordingView(RecordingViewClass view)
        {
            this.view = view;
            this.Refresh();
        }

        public bool IsMouseOverGraphs(PointStruct point)
        {
            return this.PlotArea.Contains((int)point.X, (int)point.Y);
        }

        public bool IsMouseOverLeftYAxis(PointStruct point)
        {
            return point.X < AxisWidth && point.Y >= Margin && point.Y <= this.PlotArea.Bottom;
        }

        public bool IsMouseOverRightYAxis(PointStruct point)
        {
            return point.X >= this.PlotArea.Right && point.Y >= Margin && point.Y <= this.PlotArea.Bottom;
        }

        /// <summary>The channel whose legend entry lies under the point; null elsewhere.</summary>
        public int? GetLegendChannelIndex(PointStruct point)
        {
            int index = (int)(point.Y / LegendRowHeight);
            return point.Y >= 0 && index < this.view.Common.MetaData.ChannelCount ? index : (int?)null;
        }

        /// <summary>The data changed: the next Refresh draws everything anew.</summary>
        public void SetInvalid()
        {
            this.graph.Invalidate();
            if (this.legend != null)
            {
                this.legend.Invalidate();
            }
        }

        public void Refresh()
        {
            if (this.legend != null)
            {
                int height = Math.Max(this.legend.Parent != null ? this.legend.Parent.ClientSize.Height : 0,
                    this.view.GetAllChannels().Count * LegendRowHeight + 4);
                if (this.legend.Height != height)
                {
                    this.legend.Height = height;
                }
                this.legend.Refresh();
            }
            this.graph.Refresh();
        }

        /// <summary>Shown time range: the whole recording, or its last TimeWindow.</summary>
        private void GetTimeRange(out double start, out double end)
        {
            List<RecordClass> records = this.view.Recording.Records;
            end = records.Count > 0 ? records[records.Count - 1].Time.TotalSeconds : 0;
            start = this.view.TimeWindow.HasValue ? end - this.view.TimeWindow.Value.TotalSeconds : 0;
            if (end - start < 1)
            {
                end = start + 1;
            }
        }

        private float ToY(ViewChannelClass channel, double value, Rectangle area)
        {
            double span = channel.ScaleUpper - channel.ScaleLower;
            double normalized = span == 0 ? 0.5 : (value - channel.ScaleLower) / span;
            normalized = Math.Max(-0.05, Math.Min(1.05, normalized));
            return (float)(area.Bottom - normalized * area.Height);
        }

        /// <summary>Paints under the recording's lock, which those who add records hold too.</summary>
        private void GraphPaint(object sender, PaintEventArgs e)
        {
            lock (this.view.Recording)
            {
                this.Draw(e.Graphics);
            }
        }

        private void Draw(Graphics g)
        {
            Rectangle area = this.PlotArea;
            Font font = this.graph.Font;
            g.Clear(Color.White);
            g.DrawRectangle(Pens.Black, area);
            double start, end;
            this.GetTimeRange(out start, out end);
            g.DrawString(TimeSpan.FromSeconds(start).FormatTimeSpan(this.view.Time.DefaultTimeSpanFormat, this.view.Time.DefaultTimeSpanDecimals),
                font, Brushes.Black, area.Left, area.Bottom + 4);
            string endText = TimeSpan.FromSeconds(end).FormatTimeSpan(this.view.Time.DefaultTimeSpanFormat, this.view.Time.DefaultTimeSpanDecimals);
            g.DrawString(endText, font, Brushes.Black, area.Right - g.MeasureString(endText, font).Width, area.Bottom + 4);
            bool leftDrawn = false;
            bool rightDrawn = false;
            foreach (ViewChannelClass channel in this.view.GetAllChannels())
            {
                if (!channel.IsVisible)
                {
                    continue;
                }
                if (channel.ShowLeftScale && !leftDrawn)
                {
                    this.DrawScale(g, channel, area, 2);
                    leftDrawn = true;
                }
                if (channel.ShowRightScale && !rightDrawn)
                {
                    this.DrawScale(g, channel, area, area.Right + 3);
                    rightDrawn = true;
                }
                this.DrawCurve(g, channel, area, start, end);
            }
        }

        private void DrawScale(Graphics g, ViewChannelClass channel, Rectangle area, float x)
        {
            using (Brush brush = new SolidBrush(channel.Color))
            {
                int decimals = channel.MetaData.Decimals;
                g.DrawString(channel.ScaleUpper.ToString("F" + decimals), this.graph.Font, brush, x, area.Top);
                g.DrawString(((channel.ScaleUpper + channel.ScaleLower) / 2).ToString("F" + decimals), this.graph.Font, brush, x, area.Top + area.Height / 2 - 6);
                g.DrawString(channel.ScaleLower.ToString("F" + decimals), this.graph.Font, brush, x, area.Bottom - 14);
            }
        }

        private void DrawCurve(Graphics g, ViewChannelClass channel, Rectangle area, double start, double end)
        {
            List<PointF> points = new List<PointF>();
            foreach (RecordClass record in channel.Recording.Records)
            {
                double time = record.Time.TotalSeconds;
                if (time >= start && time <= end && channel.Index < record.Values.Length)
                {
                    float x = (float)(area.Left + (time - start) / (end - start) * area.Width);
                    points.Add(new PointF(x, this.ToY(channel, record.Values[channel.Index], area)));
                }
            }
            using (Pen pen = new Pen(channel.Color))
            {
                g.SetClip(area);
                if (points.Count > 1)
                {
                    g.DrawLines(pen, points.ToArray());
                }
                if (!this.SuppressLinePoints || points.Count == 1)
                {
                    foreach (PointF point in points)
                    {
                        g.DrawRectangle(pen, point.X - 1.5f, point.Y - 1.5f, 3, 3);
                    }
                }
                g.ResetClip();
            }
        }

        private void LegendPaint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Color.White);
            int y = 2;
            foreach (ViewChannelClass channel in this.view.GetAllChannels())
            {
                using (Brush brush = new SolidBrush(channel.Color))
                {
                    e.Graphics.FillRectangle(brush, 4, y + 5, 12, 6);
                    string caption = channel.MetaData.Caption + (channel.MetaData.Unit.Length > 0 ? " [" + channel.MetaData.Unit + "]" : "");
                    e.Graphics.DrawString(caption, this.legend.Font, channel.IsVisible ? Brushes.Black : Brushes.Gray, 20, y);
                }
                y += LegendRowHeight;
            }
        }

        /// <summary>ZoomY: a click halves the visible value range around the point (Shift doubles it). ShiftY: drag.</summary>
        private void GraphMouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button != MouseButtons.Left || !this.PlotArea.Contains(e.Location))
            {
                return;
            }
            if (this.tool == GraphicToolEnum.ZoomY)
            {
                double factor = (Control.ModifierKeys & Keys.Shift) != 0 ? 2 : 0.5;
                double at = (this.PlotArea.Bottom - e.Y) / (double)this.PlotArea.Height;
                foreach (ViewChannelClass channel in this.view.GetAllChannels())
                {
                    double span = channel.ScaleUpper - channel.ScaleLower;
                    double center = channel.ScaleLower + at * span;
                    channel.ScaleLower = center - span * factor / 2;
                    channel.ScaleUpper = center + span * factor / 2;
                }
                this.Refresh();
            }
            else if (this.tool == GraphicToolEnum.ShiftY)
            {
                this.dragY = e.Y;
            }
        }

        private void GraphMouseMove(object sender, MouseEventArgs e)
        {
            if (this.tool != GraphicToolEnum.ShiftY || !this.dragY.HasValue)
            {
                return;
            }
            double moved = (e.Y - this.dragY.Value) / (double)this.PlotArea.Height;
            foreach (ViewChannelClass channel in this.view.GetAllChannels())
            {
                double shift = moved * (channel.ScaleUpper - channel.ScaleLower);
                channel.ScaleLower += shift;
                channel.ScaleUpper += shift;
            }
            this.dragY = e.Y;
            this.Refresh();
        }
    }
}
