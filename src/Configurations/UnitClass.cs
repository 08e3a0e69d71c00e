namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>One entry of the unit list: the unit text and whether the user may delete it.</summary>
    public class UnitClass
    {
        public UnitClass(string text, bool deletable)
        {
            this.Text = text ?? "";
            this.Deletable = deletable;
        }

        public string Text { get; }

        /// <summary>False for the units the device predefines.</summary>
        public bool Deletable { get; }

        public static explicit operator string(UnitClass unit)
        {
            return unit.Text;
        }

        public override string ToString()
        {
            return this.Text;
        }
    }
}
