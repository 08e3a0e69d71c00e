// Replacement for the maker's library MelriNo.Update: a firmware file offered by the update server.
namespace MelriNo.Update
{
    /// <summary>
    /// A firmware file on the update server with the version and release it installs.
    /// </summary>
    public class FirmwareClass
    {
        /// <summary>Creates the entry.</summary>
        public FirmwareClass(string firmwareName, int version, int release)
        {
            this.FirmwareName = firmwareName;
            this.Version = version;
            this.Release = release;
        }

        /// <summary>The plain file name, both on the server and on disk.</summary>
        public string FirmwareName { get; }

        /// <summary>The firmware version.</summary>
        public int Version { get; }

        /// <summary>The firmware release within the version.</summary>
        public int Release { get; }

        /// <summary>True if this firmware is newer than the given version and release.</summary>
        public bool IsNewerThan(int version, int release)
        {
            return (this.Version > version) || ((this.Version == version) && (this.Release > release));
        }

        /// <summary>The file name.</summary>
        public override string ToString()
        {
            return this.FirmwareName;
        }
    }
}
