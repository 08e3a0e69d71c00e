// The icons are blank placeholders: each is a transparent bitmap of the size its name gives, made in code.
using System.Collections.Generic;
using System.Drawing;

namespace MelriNo.Hmg4k
{
    /// <summary>
    /// Icons shown in dialog headers (blank transparent placeholders).
    /// </summary>
    public static class Icons
    {
        private static readonly Dictionary<string, Bitmap> cache = new Dictionary<string, Bitmap>();

        /// <summary>Measured values icon, 32 x 32.</summary>
        public static Bitmap MeasurementValues_32 => Blank(nameof(MeasurementValues_32), 32);

        /// <summary>Receive configuration icon, 32 x 32.</summary>
        public static Bitmap ReceiveConfiguration3_32 => Blank(nameof(ReceiveConfiguration3_32), 32);

        /// <summary>Transmit configuration icon, 32 x 32.</summary>
        public static Bitmap TransmitConfiguration3_32 => Blank(nameof(TransmitConfiguration3_32), 32);

        /// <summary>Settings icon, 32 x 32.</summary>
        public static Bitmap Settings_32 => Blank(nameof(Settings_32), 32);

        /// <summary>Recordings icon, 32 x 32.</summary>
        public static Bitmap Recordings_32 => Blank(nameof(Recordings_32), 32);

        /// <summary>
        /// Gets the blank bitmap of the given name, creating it transparent on first use.
        /// </summary>
        private static Bitmap Blank(string name, int size)
        {
            lock (cache)
            {
                Bitmap bitmap;
                if (!cache.TryGetValue(name, out bitmap))
                {
                    bitmap = new Bitmap(size, size, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
                    using (Graphics graphics = Graphics.FromImage(bitmap))
                    {
                        graphics.Clear(Color.Transparent);
                    }
                    cache[name] = bitmap;
                }
                return bitmap;
            }
        }
    }
}
