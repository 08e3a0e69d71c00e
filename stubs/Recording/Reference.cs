// Replacement for the maker's library MelriNo.Recording.Reference: reference curves shown beside a recording.
using MelriNo.Recording.Channels;

namespace MelriNo.Recording.Reference
{
    public class ReferenceRecordingSettingsClass
    {
        /// <summary>Whether a new time recording gets the reference curves by itself.</summary>
        public bool ApplyReferenceRecordingAutomatic { get; set; }
    }

    /// <summary>Holds the reference recording and adds its curves to the views of other recordings.</summary>
    public class ReferenceRecordingManagerClass
    {
        public ReferenceRecordingSettingsClass Settings { get; } = new ReferenceRecordingSettingsClass();

        /// <summary>The recording whose curves serve as reference; none at first.</summary>
        public RecordingClass ReferenceRecording { get; set; }

        public void ApplyReference(RecordingClass recording)
        {
            if (this.ReferenceRecording == null)
            {
                return;
            }
            for (int i = 0; i < this.ReferenceRecording.MetaData.Common.ChannelCount; i++)
            {
                ViewChannelClass source = this.ReferenceRecording.ViewManager.SelectedView.GetChannel(i);
                recording.ViewManager.SelectedView.ReferenceChannels.Add(
                    new ViewChannelClass(this.ReferenceRecording, i, System.Drawing.Color.Gray) { IsVisible = source.IsVisible });
            }
        }
    }
}
