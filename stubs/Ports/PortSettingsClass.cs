// Replacement for the maker's library MelriNo.Ports: the settings of a communication port.
using System.IO.Ports;

namespace MelriNo.Ports
{
    /// <summary>Settings of a communication port; the connection settings dialog edits them.</summary>
    public class PortSettingsClass
    {
        public enum KindEnum
        {
            SerialPort
        }

        public KindEnum Kind { get; set; } = KindEnum.SerialPort;
        public string PortName { get; set; } = "";
        public int BaudRate { get; set; } = 115200;
        public Parity Parity { get; set; } = Parity.None;
        public int DataBits { get; set; } = 8;
        public StopBits StopBits { get; set; } = StopBits.One;

        public override string ToString()
        {
            return this.PortName + ", " + this.BaudRate + " Bd";
        }
    }
}
