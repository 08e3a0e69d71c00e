namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// One active measuring channel of the sensor configuration. Its encoded index names the channel's source
    /// (group * 256 + index within the group) and stays the same when other channels come and go.
    /// </summary>
    public class HmgChannelClass
    {
        /// <summary>Analog ports A to H; the index is port * 16 + smart-sensor channel.</summary>
        public const int AnalogGroup = 0;

        /// <summary>Digital ports I and J.</summary>
        public const int DigitalGroup = 1;

        /// <summary>CAN channels 1 to 28.</summary>
        public const int CanGroup = 2;

        /// <summary>HCSI channels 1 to 28.</summary>
        public const int HcsiGroup = 3;

        /// <summary>Virtual channels 1 to 4.</summary>
        public const int VirtualGroup = 4;

        public HmgChannelClass(int group, int index, string id, string name, MeasuringRangeClass range)
        {
            this.EncodedIndex = Encode(group, index);
            this.Id = id;
            this.Name = name ?? "";
            this.Range = range;
        }

        /// <summary>Encoded channel index: group * 256 + index.</summary>
        public int EncodedIndex { get; }

        /// <summary>Short channel label, e.g. "A", "B2", "I", "K5", "V1".</summary>
        public string Id { get; }

        public string Name { get; }

        /// <summary>The channel's measuring range (values, unit and decimals).</summary>
        public MeasuringRangeClass Range { get; }

        public string Unit
        {
            get { return this.Range.Unit; }
        }

        public int Decimals
        {
            get { return this.Range.Decimals; }
        }

        /// <summary>The encoded index of an index within a group.</summary>
        public static int Encode(int group, int index)
        {
            return group * 256 + index;
        }

        /// <summary>"Id: Name [Unit]".</summary>
        public override string ToString()
        {
            string text = this.Name == "" ? this.Id : this.Id + ": " + this.Name;
            return this.Unit == "" ? text : text + " [" + this.Unit + "]";
        }
    }
}
