// Replacement for the maker's library MelriNo.Recording.Presentation: the views of a recording.
using System;
using System.Collections.Generic;
using System.Drawing;

using MelriNo.Recording.Channels;

namespace MelriNo.Recording.Presentation
{
    /// <summary>The mouse tool of a graphic view.</summary>
    public enum GraphicToolEnum
    {
        Normal,
        ZoomY,
        ShiftY
    }

    public class GraphicToolClass
    {
        public GraphicToolEnum Mode { get; set; } = GraphicToolEnum.Normal;
    }

    /// <summary>How times are shown.</summary>
    public class TimeSettingsClass
    {
        public TimeSpanFormatEnum DefaultTimeSpanFormat { get; set; } = TimeSpanFormatEnum.Datum;

        public int DefaultTimeSpanDecimals { get; set; } = 1;
    }

    /// <summary>The common part of a view: the recording's common data.</summary>
    public class ViewCommonClass
    {
        public ViewCommonClass(CommonMetaDataClass metaData)
        {
            this.MetaData = metaData;
        }

        public CommonMetaDataClass MetaData { get; }
    }

    /// <summary>A view of a recording: its channels with scales and visibility, and the shown time window.</summary>
    public class RecordingViewClass
    {
        private static readonly Color[] Colors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple,
            Color.Teal, Color.Brown, Color.Magenta };

        private readonly List<ViewChannelClass> channels = new List<ViewChannelClass>();

        public RecordingViewClass(RecordingClass recording)
        {
            this.Recording = recording;
            this.Common = new ViewCommonClass(recording.MetaData.Common);
        }

        public RecordingClass Recording { get; }

        public ViewCommonClass Common { get; }

        public TimeSettingsClass Time { get; } = new TimeSettingsClass();

        /// <summary>When set, only this last part of the recording is shown.</summary>
        public TimeSpan? TimeWindow { get; set; }

        /// <summary>Channels of reference recordings drawn beside the recording's own.</summary>
        public List<ViewChannelClass> ReferenceChannels { get; } = new List<ViewChannelClass>();

        /// <summary>The view of channel index of the recording; made when first asked for.</summary>
        public ViewChannelClass GetChannel(int index)
        {
            while (this.channels.Count <= index)
            {
                int next = this.channels.Count;
                this.channels.Add(new ViewChannelClass(this.Recording, next, Colors[next % Colors.Length])
                {
                    ShowLeftScale = next == 0
                });
            }
            return this.channels[index];
        }

        /// <summary>All channels to draw: the recording's, then the references'.</summary>
        public IList<ViewChannelClass> GetAllChannels()
        {
            List<ViewChannelClass> all = new List<ViewChannelClass>();
            for (int i = 0; i < this.Common.MetaData.ChannelCount; i++)
            {
                all.Add(this.GetChannel(i));
            }
            all.AddRange(this.ReferenceChannels);
            return all;
        }

        /// <summary>Shows every channel over its measuring range and the whole time.</summary>
        public void FullScale()
        {
            this.TimeWindow = null;
            foreach (ViewChannelClass channel in this.GetAllChannels())
            {
                channel.ScaleLower = channel.MetaData.LowerValue;
                channel.ScaleUpper = channel.MetaData.UpperValue;
            }
        }
    }

    /// <summary>The views of a recording; one is selected.</summary>
    public class ViewManagerClass
    {
        public ViewManagerClass(RecordingClass recording)
        {
            this.SelectedView = new RecordingViewClass(recording);
        }

        public RecordingViewClass SelectedView { get; }
    }
}
