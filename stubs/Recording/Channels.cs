// Replacement for the maker's library MelriNo.Recording.Channels: channel descriptions of a recording and its view.
using System.Drawing;

using MelriNo.Io;

namespace MelriNo.Recording.Channels
{
    /// <summary>What a recorded channel is: caption, unit, decimals and measuring range.</summary>
    public class RecordingChannelMetaDataClass
    {
        public string Caption { get; set; } = "";
        public string Unit { get; set; } = "";
        public int Decimals { get; set; }
        public double LowerValue { get; set; }
        public double UpperValue { get; set; }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteString(this.Caption);
            writer.WriteString(this.Unit);
            writer.WriteInt32(this.Decimals);
            writer.WriteDouble(this.LowerValue);
            writer.WriteDouble(this.UpperValue);
        }

        public static RecordingChannelMetaDataClass Read(BufferReaderClass reader)
        {
            return new RecordingChannelMetaDataClass
            {
                Caption = reader.ReadString(),
                Unit = reader.ReadString(),
                Decimals = reader.ReadInt32(),
                LowerValue = reader.ReadDouble(),
                UpperValue = reader.ReadDouble()
            };
        }
    }

    /// <summary>How a view shows one channel of a recording: visibility, scales and colour.</summary>
    public class ViewChannelClass
    {
        public ViewChannelClass(RecordingClass recording, int index, Color color)
        {
            this.Recording = recording;
            this.Index = index;
            this.Color = color;
            this.ScaleLower = this.MetaData.LowerValue;
            this.ScaleUpper = this.MetaData.UpperValue;
        }

        /// <summary>The recording the values come from (the view's own, or a reference).</summary>
        public RecordingClass Recording { get; }

        /// <summary>Index of the channel in that recording.</summary>
        public int Index { get; }

        public RecordingChannelMetaDataClass MetaData
        {
            get { return this.Recording.MetaData.Channels[this.Index]; }
        }

        public Color Color { get; set; }
        public bool IsVisible { get; set; } = true;
        public bool ShowLeftScale { get; set; }
        public bool ShowRightScale { get; set; }

        /// <summary>Value range shown between the bottom and the top of the chart.</summary>
        public double ScaleLower { get; set; }
        public double ScaleUpper { get; set; }
    }
}
