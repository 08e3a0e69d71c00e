using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;

namespace MelriNo.Hmg4k.Connection
{
    /// <summary>One traced frame: when, what, and its bytes.</summary>
    public class TraceItem
    {
        public TraceItem(TimeSpan timestamp, string caption, byte[] data)
        {
            this.Timestamp = timestamp;
            this.Caption = caption;
            this.Data = data;
        }

        /// <summary>Time of day the frame passed.</summary>
        public TimeSpan Timestamp { get; }

        /// <summary>"Tx" for a frame sent, "Rx" for one received.</summary>
        public string Caption { get; }

        public byte[] Data { get; }

        /// <summary>The line of the trace list and of the saved trace log.</summary>
        public override string ToString()
        {
            StringBuilder text = new StringBuilder(this.Timestamp.FormatTimeSpan(TimeSpanFormatEnum.Datum, 4));
            text.Append("  ").Append(this.Caption).Append(' ');
            foreach (byte b in this.Data)
            {
                text.Append(' ').Append(b.Format(2, true));
            }
            return text.ToString();
        }
    }

    /// <summary>Records every frame sent and received while enabled; safe to read while a job writes.</summary>
    public class TracerClass
    {
        private readonly List<TraceItem> items = new List<TraceItem>();

        public bool Enabled { get; set; }

        public int Count
        {
            get { lock (this.items) { return this.items.Count; } }
        }

        public TraceItem this[int index]
        {
            get { lock (this.items) { return this.items[index]; } }
        }

        public void Clear()
        {
            lock (this.items)
            {
                this.items.Clear();
            }
        }

        public void Add(string caption, byte[] data)
        {
            if (this.Enabled)
            {
                lock (this.items)
                {
                    this.items.Add(new TraceItem(DateTime.Now.TimeOfDay, caption, data));
                }
            }
        }
    }
}
