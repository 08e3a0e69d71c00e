// Stand-in for the measuring device (not the real device): keeps the recording configuration in its memory.
using MelriNo.Hmg4k.Jobs;

namespace MelriNo.Hmg4k.StandIn
{
    public partial class DeviceStandInClass
    {
        /// <summary>Answers and takes the recording configuration with the model's own Write and Read.</summary>
        partial void RegisterRecording()
        {
            this.reads[ContentTypeEnum.RecordingConfiguration] = (sub, writer) => this.Memory.RecordingConfiguration.Write(writer);
            this.writes[ContentTypeEnum.RecordingConfiguration] = (sub, reader) => this.Memory.RecordingConfiguration.Read(reader);
            this.RegisterOnlineRecording();
        }
    }
}
