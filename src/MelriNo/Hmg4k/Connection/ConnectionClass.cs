using System;
using System.IO;
using System.IO.Ports;

using MelriNo.Ports;

namespace MelriNo.Hmg4k.Connection
{
    /// <summary>The serial link to the device: one request frame, one answer frame.</summary>
    public class ConnectionClass
    {
        private SerialPort serialPort;

        private readonly PortSettingsClass settings;

        public ConnectionClass(PortSettingsClass settings)
        {
            this.settings = settings;
        }

        /// <summary>The settings of the open port; null while closed.</summary>
        public PortSettingsClass Port
        {
            get { return this.serialPort != null ? this.settings : null; }
        }

        public TracerClass Tracer { get; } = new TracerClass();

        /// <summary>Jobs of every dialog lock this while they use the link.</summary>
        public object SyncRoot { get; } = new object();

        /// <summary>Answer timeout in milliseconds.</summary>
        public int Timeout { get; set; } = 2000;

        public ResultClass Open()
        {
            try
            {
                SerialPort port = new SerialPort(this.settings.PortName, this.settings.BaudRate, this.settings.Parity,
                    this.settings.DataBits, this.settings.StopBits);
                port.ReadTimeout = this.Timeout;
                port.WriteTimeout = this.Timeout;
                port.Open();
                port.DiscardInBuffer();
                this.serialPort = port;
                return true;
            }
            catch (Exception e)
            {
                return new ResultClass(e.Message);
            }
        }

        public void Close()
        {
            if (this.serialPort != null)
            {
                this.serialPort.Close();
                this.serialPort = null;
            }
        }

        /// <summary>
        /// Sends one request and returns the content of the device's answer. An error frame, a bad frame or no
        /// answer in time throws IOException.
        /// </summary>
        public byte[] Exchange(FrameTypeEnum frameType, byte contentType, byte subIndex, byte[] content)
        {
            if (this.serialPort == null)
            {
                throw new IOException("The connection is not open.");
            }
            byte[] request = new Hsi2FrameClass(frameType, contentType, subIndex, content).ToBytes();
            this.Tracer.Add("Tx", request);
            // An answer that came too late for an earlier request must not pass for the answer to this one.
            this.serialPort.DiscardInBuffer();
            this.serialPort.Write(request, 0, request.Length);
            Hsi2FrameClass answer;
            byte[] raw;
            try
            {
                answer = Hsi2FrameClass.Read(this.serialPort.BaseStream, out raw);
            }
            catch (TimeoutException)
            {
                throw new IOException("The device does not answer.");
            }
            this.Tracer.Add("Rx", raw);
            if (answer.FrameType != FrameTypeEnum.Answer || answer.ContentType != contentType)
            {
                throw new IOException("The device refused content type " + contentType + ".");
            }
            return answer.Content;
        }
    }
}
