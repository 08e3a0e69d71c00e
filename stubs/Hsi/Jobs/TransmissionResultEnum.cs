// Replacement for the maker's library MelriNo.Hsi.Jobs: how a device job ended.
namespace MelriNo.Hsi.Jobs
{
    /// <summary>How a job's transmission ended.</summary>
    public enum TransmissionResultEnum
    {
        /// <summary>Completed.</summary>
        Success,

        /// <summary>Failed with an error.</summary>
        Error,

        /// <summary>Cancelled before completion.</summary>
        Cancel
    }
}
