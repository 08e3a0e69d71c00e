// Replacement for the maker's library MelriNo.Recording.Device.EventRecording: states of an event-triggered recording.
namespace MelriNo.Recording.Device.EventRecording
{
    /// <summary>Where an event recording stands with its trigger.</summary>
    public enum TriggerStateEnum
    {
        WaitingForBeginEvent,
        WaitingForTrigger,
        Triggered,
        Finished
    }
}
