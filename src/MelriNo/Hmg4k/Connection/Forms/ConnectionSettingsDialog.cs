using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;

using System.IO.Ports;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Properties;
using MelriNo.Ports;


namespace MelriNo.Hmg4k.Connection.Forms
{
	/// <summary>
	/// Edits the serial port name and baud rate and writes them into the settings object passed in,
	/// but only when validation passes.
	/// </summary>
	public class ConnectionSettingsDialog
	{
        /// <summary>
        ///		The page where the settings are displayed.
        /// </summary>
        private PageClass page;

        /// <summary>
        ///		The base dialog.
        /// </summary>
        private DialogClass baseDialog;

        /// <summary>
        ///		The port settings for all connection types.
        /// </summary>
        private PortSettingsClass settings;

        /// <summary>
        ///		Gets the valid baudrates for serial ports.
        /// </summary>
        private static readonly string[] StandardBaudrates = new string[]{"1200", "9600", "19200", "38400", "57600", "115200", "460800"};


        #region COM Port Comparer
        /// <summary>
        ///		Sorts com port names in ascending order using a human comparison function.
        /// </summary>
        private class PortComparer : IComparer<string>
        {
            /// <summary>
            ///		Retrieves the number of a COM port name
            /// </summary>
            /// <returns>
            ///		The port number.
            /// </returns>
            private int GetPortNumber
            (
                string name
            )
            {
                // Names not of the form "COMn" get int.MaxValue, so they sort after every numbered
                // port, e.g. COM3 < COM10 < "USB0".
                int result = int.MaxValue;

                // Needs more than three characters, so a bare "COM" is never parsed.
                if (name.Length > 3)
                {
                    if (name.Substring(0, 3).ToLowerInvariant() == "com")
                    {
                        if (name.Substring(3).TryParseInt32(out result) == false)
                        {
                            result = int.MaxValue;
                        }
                    }
                }

                return result;
            }
    

            /// <summary>
            ///		Compares two com port names.
            /// </summary>
            /// <returns>
            ///		1 if x > y, -1 if x < y, else 0
            /// </returns>
            public int Compare
            (
                string x, 
                string y
            )
            {
                int portX = this.GetPortNumber(x);
                int portY = this.GetPortNumber(y);

                // Names that map to the same number compare equal, and Array.Sort is not stable,
                // so their relative order is unspecified.
                if (portX < portY)
                {
                    return -1;
                }
                else if (portX > portY)
                {
                    return 1;
                }
                else
                {
                    return 0;
                }
            }
        }
        #endregion COM Port Comparer


        #region Initialize
        /// <summary>
        ///		Retrieves all avaibale ports.
        /// </summary>
        /// <returns>
        ///		All com ports in ascending order.
        /// </returns>
        private IList<string> GetComports()
        {
            // GetPortNames gives no defined order. A plain string sort would put COM10 between
            // COM1 and COM2.
            string[] comPorts = SerialPort.GetPortNames();

            Array.Sort(comPorts, new PortComparer());

            return comPorts;
        }

        /// <summary>
        ///		Confirm button clicked event handler.
        /// </summary>
        private void FooterButtonClick
		(
            FooterClass             sender, 
            FooterEventArgs			e
		)
		{
            if (e.Button != FooterButtonEnum.Ok)
            {
                return;
            }
            PageClass page = this.baseDialog.PageBox[0];


            ResultClass result;

            string portName = page.GetText("PortName");
            // Requires a port name of at least one character.
            result = Validator.ValidateInputLength(portName, 1, 0);
            page.SetError("PortName", "", result.ErrorMessage);            

            string baudrate = page.GetText("Baudrate");
            // The baud rate may be any integer from 100 to 1,000,000, not only one of
            // StandardBaudrates.
            result = Validator.ValidateIntegerInput(baudrate, 100, 1000000);
            page.SetError("Baudrate", "", result.ErrorMessage);

            // Both fields are validated before checking, so all errors are shown together.
            if (this.baseDialog.PageBox.HasError() == true)
            {
                this.baseDialog.PageBox.ShowErrorMessages();
                
                // Keeps the dialog open so the user can correct the input.
                e.CloseDialog = false;
            }
            else
            {
                // Framing is fixed at 8 data bits, no parity, one stop bit; only the port and baud
                // rate come from the user.
                this.settings.Kind = PortSettingsClass.KindEnum.SerialPort;
                this.settings.PortName = portName;
                this.settings.BaudRate = baudrate.ParseInt32();
                this.settings.Parity = Parity.None;
                this.settings.DataBits = 8;
                this.settings.StopBits = StopBits.One;
            }
		}
            
    	/// <summary>
		///		Class constructor.
		/// </summary>
		/// <param name="settings">
		///		The port settings for all connection types.
		/// </param>
		public ConnectionSettingsDialog
        (
            PortSettingsClass settings
        )
		{  
            this.settings = settings;

            this.baseDialog = new DialogClass();
     		this.baseDialog.Header.Caption = Texts.CaptionConnectionSettings;

            this.page = new PageClass("", "", 4);

            this.page.InsertHeadLabel("", Texts.CaptionSertialPort);
            this.page.Stretch();
            this.page.InsertCaptionLabel("", Texts.CaptionPort);
            // Prefilled with the current settings so OK without edits keeps them.
            this.page.InsertComboBox("PortName", settings.PortName, 12, this.GetComports());
            this.page.InsertCaptionLabel("BaudrateCaptionLabel", Texts.CaptionBaudrate);
            this.page.InsertComboBox("Baudrate", settings.BaudRate.Format(), 12, StandardBaudrates);

            this.baseDialog.PageBox.Add(this.page);
            
            // Insert buttons
        	this.baseDialog.Footer.InsertMessageButtons(MessageButtonsEnum.OkCancel);

            // Insert event handlers
            this.baseDialog.Footer.ButtonClick += this.FooterButtonClick;
		}
        #endregion Initialize


        #region Gui Methods
        /// <summary>
        ///		Show the dialog.
        /// </summary>
        public MessageResultEnum ShowModal()
        {
            return this.baseDialog.ShowModal();
        }
        #endregion Gui Methods
	}
}
