using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Text;
using System.Windows.Forms;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Io;
using MelriNo.Ports;
using Texts = MelriNo.Hmg4k.Connection.Forms.Texts;


namespace MelriNo.Hmg4k.Connection.Forms
{
	/// <summary>
	///		Represents a <see cref="TracerClass"/> wit a button on a dialog.
	/// </summary>
	public class TraceDialogClass : ManagedDialogClass
	{
		#region Fields
		/// <summary>
		/// May be null. Every handler checks for that before using the tracer.
		/// </summary>
		private ConnectionClass connection;

		/// <summary>
		///		The page.
		/// </summary>
		private PageClass page;

        /// <summary>
        /// Number of tracer entries already copied into the trace list box. Update appends from
        /// this index onward.
        /// </summary>
        private int count;

		private ListBoxClass logLb;
		#endregion Fields 

		#region Properties
		/// <summary>
		///		Gets and sets the connection which can be traced.
		///	</summary>
		public ConnectionClass Connection
		{
			get
            {
                return connection;
            }

			set
            {
				// Set caption.
				this.BaseDialog.Header.Caption = "";
                
                if (value != this.connection)
                {
                    // Another connection's tracer starts again at its first entry.
                    this.page.RemoveAllListItems("DetailListBox");
                    this.page.RemoveAllListItems("DecodeListBox");
                    this.page.RemoveAllListItems("TraceListBox");
                    this.count = 0;
                }

                connection = value;

                if (this.connection != null)
                {
				    if (this.connection.Port != null)
				    {
                        this.BaseDialog.Header.Caption = "Trace: " + this.connection.Port.ToString();
				    }

				    // Activate tracer.
				    this.connection.Tracer.Enabled = true;
                }

                // Copies the entries the tracer already holds straight away instead of waiting for
                // the next timer tick.
                this.Update();
			}            
		}
		#endregion Properties
		

		#region Construction and Destructions
		/// <summary>
		///		Class constructor.
		/// </summary>
		/// <param name="name">
		///		Name of the dialog.
		/// </param>
		public TraceDialogClass
		(
			string 	name
		)
            : base(name)
		{
			this.BaseDialog.Header.Caption = "Trace";
			this.BaseDialog.Form.Text = "Trace";

			// create page
			this.page = new PageClass("TraceDialog", "", 2);
            // Holds TraceItem objects. The log is saved from their ToString text.
            this.logLb = this.page.InsertListBox<TraceItem>("TraceListBox", 65, 30, null, true);
            logLb.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            logLb.SelectionMode = SelectionMode.One;
            this.page.AddSelectionChangedEvent(this.DrawDecodeListBox);
            // Selecting a new trace row redraws the decode list and empties the detail list,
            // because detail values refer to a decode row of the previous item.
            this.page.AddSelectionChangedEvent(this.ResetDetailListBox);
            
            this.page.Anchor();         
            this.page.AnchorVertical();

            this.page.BeginSubpanel("DecodeSubpanel", 1, 1);

            ListBoxClass decodeLb = this.page.InsertListBox<string>("DecodeListBox", 30, 20, null, true);
            decodeLb.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));

            this.page.Fit();            
		    this.page.AnchorVertical();

            // Registered after DecodeListBox is inserted, so selecting a decode row redraws the
            // detail values.
            this.page.AddSelectionChangedEvent(this.DrawDetailListBox);

            ListBoxClass detailLb = this.page.InsertListBox<string>("DetailListBox", 30, 10, null, true);
            detailLb.Font = new System.Drawing.Font("Courier New", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.page.Fit();            

            this.page.EndSubPanel();

            this.page.InsertCaptionLabel("", "");
            this.page.InsertCheckBox("SwappCheckBox", Texts.Swapped, false);
            this.page.AddCheckedChangedEvent(this.SwappCheckBoxCheckedChanged);


			this.BaseDialog.PageBox.Add(this.page);

            // Init a timer.
            this.BaseDialog.TimerInterval = 200;
            // Polls the tracer every 200 ms and appends new entries.
            this.BaseDialog.TimerTick += this.TimerTick;
            this.BaseDialog.TimerEnabled = true;

            // Insert buttons
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Save);
            this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Stop, FooterButtonEnum.WatchStop);
            this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Start, FooterButtonEnum.WatchStart);
            this.BaseDialog.Footer.InsertApplicationSpecificButton(Texts.Delete, FooterButtonEnum.WatchDelete);
            this.BaseDialog.Footer.InsertStandardButton(FooterButtonEnum.Refresh);


			// Every handler receives every footer click and filters on e.Button.
			this.BaseDialog.Footer.ButtonClick += this.SaveButtonClick;
			this.BaseDialog.Footer.ButtonClick += this.StopButtonClick;
			this.BaseDialog.Footer.ButtonClick += this.StartButtonClick;
			this.BaseDialog.Footer.ButtonClick += this.DeleteButtonClick;

			this.BaseDialog.Closed += this.DialogClosed;

            // Refreshes the Start and Stop enabled states whenever the application goes idle, until the dialog closes.
            System.Windows.Forms.Application.Idle += this.OnIdle;
		}
		#endregion Construction and Destructions


		#region EventHandling

        /// <summary>
        ///		Form needs enabling update.
        /// </summary>
        private void OnIdle
        (
            object  sender,
            EventArgs e
        )
        {
            if (this.connection != null)
            {
                // Exactly one of Start and Stop is enabled while a connection is set; both are
                // disabled without one.
                this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.WatchStop, this.connection.Tracer.Enabled);
                this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.WatchStart, !this.connection.Tracer.Enabled);
            }
            else
            {
                this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.WatchStop, false);
                this.BaseDialog.Footer.SetEnabled(FooterButtonEnum.WatchStart, false);
            }
        }
        
        /// <summary>
		///		Updates the listbox.
		/// </summary>
		private void Update()
		{
            if (this.connection != null)
            {
			    // Appends only entries past count, which assumes the tracer only grows. The Delete
			    // handler resets count together with the tracer.
			    while (this.count < this.connection.Tracer.Count)
			    {
			        this.page.AddListItem<TraceItem>("TraceListBox", this.connection.Tracer[this.count]);
			        this.count++;
                }
			}
            else
			{
                this.count = 0;
			}
		}

        /// <summary>
        ///		Draws the detail listbox from the selected item of decode listbox.
        /// </summary>
        /// <param name="sender">
        ///		Event source.
        /// </param>
        /// <param name="e">
        ///		Event arguments.
        /// </param>
		private void DrawDetailListBox
		(
			PageClass		sender, 
			PageEventArgs	e
		)
		{
            // Clear listbox.
            this.page.RemoveAllListItems("DetailListBox");

			// The selected decode row index is used directly as the byte offset into Data.
			int selectedIndex = this.page.GetSelectedIndex("DecodeListBox");
            TraceItem selectedItem = this.page.GetSelectedItem<TraceItem>("TraceListBox");
            bool swapped = this.page.GetChecked("SwappCheckBox");

            // A cleared selection in either list leaves nothing to show.
            if ((selectedIndex < 0) || (selectedItem == null))
            {
                return;
            }

            // Eight bytes cover the widest value shown, f64.
            byte[] buffer = new byte[8];

            MemoryStream stream = new MemoryStream(buffer, 0, 8);
            BufferReaderClass reader = new BufferReaderClass(stream);
            BufferWriterClass writer = new BufferWriterClass(stream);

            // The two end-marker bytes are excluded. Example: Data length 20 at offset 5 gives 13,
            // clamped to 8.
            int length = selectedItem.Data.Length - 2 - selectedIndex;
            if (length > 8)
            {
                length = 8;
            }

            bool showU16 = (length >= 2);
            bool show32 = (length >= 4);
            bool show64 = (length >= 8);

            writer.WriteData(selectedItem.Data, selectedIndex, length);
            // Every read advances the stream, so it is rewound before each interpretation of the
            // same bytes.
            stream.Position = 0;
            this.page.AddListItem<string>("DetailListBox", "i8:  " + reader.ReadSByte());

            stream.Position = 0;
            this.page.AddListItem<string>("DetailListBox", "u8:  " + reader.ReadByte());

            if (showU16 == true)
            {
                if (swapped == true)
                {
                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "i16: " + reader.ReadInt16Swapped());

                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "u16: " + reader.ReadUInt16Swapped());
                }
                else
                {
                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "i16: " + reader.ReadInt16());

                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "u16: " + reader.ReadUInt16());
                }
            }

            if (show32 == true)
            {
                if (swapped == true)
                {
                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "i32: " + reader.ReadInt32Swapped());

                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "u32: " + reader.ReadUInt32Swapped());
                }
                else
                {
                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "i32: " + reader.ReadInt32());

                    stream.Position = 0;
                    this.page.AddListItem<string>("DetailListBox", "u32: " + reader.ReadUInt32());
                }

                stream.Position = 0;
                this.page.AddListItem<string>("DetailListBox", "f32: " + reader.ReadSingle());
            }

            // Float64
            if (show64 == true)
            {
                stream.Position = 0;
                this.page.AddListItem<string>("DetailListBox", "f64: " + reader.ReadDouble());
            }
		}

        /// <summary>
        ///		Determines whether a <see cref="TraceItem"/> is a <see cref="Hsi2CommunicationMessage"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to evaluate.
        /// </param>
        /// <returns>
        ///		True if message is a <see cref="Hsi2CommunicationMessage"/>, else false.
        /// </returns>
        private bool IsHsi2Message(TraceItem message)
        {
            // At least 12 bytes: an 8-byte header, a 2-byte CRC and a 2-byte end marker. Frames
            // start with 0x11 0x12 and end with 0x12 0x11.
            bool result = message.Data.Length >= 12;


            if (result == true)
            {
                result = result && (message.Data[0] == 0x11) && (message.Data[1] == 0x12);
                result = result && (message.Data[message.Data.Length - 2] == 0x12) && (message.Data[message.Data.Length - 1] == 0x11);
            }

            return result;
        }

        /// <summary>
        ///		Gets the complete frame type out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the frame type.
        /// </param>
        /// <returns>
        ///		The complete frame type.
        /// </returns>
        private UInt16 GetCompleteFrameType(TraceItem message)
        {
            // Little-endian: bytes 0x34, 0x12 give 0x1234.
            UInt16 result = message.Data[2];
            result |= (UInt16)(message.Data[3] << 8);

            return result;
        }

        /// <summary>
        ///		Gets the content type out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the content type.
        /// </param>
        /// <returns>
        ///		The content type.
        /// </returns>
        private UInt16 GetContentType(TraceItem message)
        {
            // The index is the low byte and the sub-index the high byte.
            UInt16 result = GetContentTypeIndex(message);
            result |= (UInt16)(GetContentTypeSubIndex(message) << 8);

            return result;
        }

        /// <summary>
        ///		Gets the content length out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the content length.
        /// </param>
        /// <returns>
        ///		The content length.
        /// </returns>
        private UInt16 GetContentLength(TraceItem message)
        {
            UInt16 result = message.Data[6];
            result |= (UInt16)(message.Data[7] << 8);

            return result;
        }

        /// <summary>
        ///		Gets the Crc out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the Crc.
        /// </param>
        /// <returns>
        ///		The Crc.
        /// </returns>
        private UInt16 GetCrc(TraceItem message)
        {
            // The CRC sits in the two bytes before the end marker, little-endian.
            UInt16 result = message.Data[message.Data.Length - 4];
            result |= (UInt16)(message.Data[message.Data.Length - 3] << 8);

            return result;
        }

        /// <summary>
        ///		Gets the frame type out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the frame type.
        /// </param>
        /// <returns>
        ///		The frame type.
        /// </returns>
        private byte GetFrametype(TraceItem message)
        {
            byte mask = 0x0f;

            // Frame type is the low nibble of byte 2. Example: 0x1234 gives FT 4.
            return (byte)(message.Data[2] & mask);
        }

        /// <summary>
        ///		Gets the frame type specific data out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the frame type specific data.
        /// </param>
        /// <returns>
        ///		The frame type specific data.
        /// </returns>
        private UInt16 GetFrametypeSpecificData(TraceItem message)
        {
            UInt16 mask = 0xfff0;

            UInt16 result = message.Data[2];
            result |= (UInt16)(message.Data[3] << 8);

            // The value is masked but not shifted. Example: 0x1234 gives FTSD 0x1230 = 4656.
            return (UInt16)(result & mask);
        }

        /// <summary>
        ///		Gets the content type out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the content type.
        /// </param>
        /// <returns>
        ///		The content type.
        /// </returns>
        private byte GetContentTypeIndex(TraceItem message)
        {
            return message.Data[4];
        }

        /// <summary>
        ///		Gets the content type out of a <see cref="TraceItem.Data"/>.
        /// </summary>
        /// <param name="message">
        ///		The message to get the content type.
        /// </param>
        /// <returns>
        ///		The content type.
        /// </returns>
        private byte GetContentTypeSubIndex(TraceItem message)
        {
            return message.Data[5];
        }

        /// <summary>
        ///		Draws the decode listbox from the selected item of trace listbox.
        /// </summary>
        /// <param name="sender">
        ///		Event source.
        /// </param>
        /// <param name="e">
        ///		Event arguments.
        /// </param>
		private void DrawDecodeListBox
		(
			PageClass		sender, 
			PageEventArgs	e
		)
		{
            // Clear listbox.
            this.page.RemoveAllListItems("DecodeListBox");

			TraceItem selected = this.page.GetSelectedItem<TraceItem>("TraceListBox");

            if (selected != null)
            {
                // An empty frame shows nothing.
                if (selected.Data.Length == 0)
                {
                    return;
                }

                if (IsHsi2Message(selected) == true)
                {
                    StringBuilder resultString = new StringBuilder();

                    // Timestamp and caption.
                    resultString.Append(selected.Timestamp.FormatTimeSpan(TimeSpanFormatEnum.Datum, 4));
                    resultString.Append("  ");
                    resultString.Append(selected.Caption);

                    this.page.AddListItem<string>("DecodeListBox", resultString.ToString());
                    // The builder is reused for the content rows.
                    resultString.Length = 0;

                    // Frame fields.
                    this.page.AddListItem<string>("DecodeListBox", "FT " + this.GetFrametype(selected) + " FTSD " + this.GetFrametypeSpecificData(selected));
                    this.page.AddListItem<string>("DecodeListBox", "CT " + this.GetContentTypeIndex(selected) + " CTSI " + this.GetContentTypeSubIndex(selected));

                    this.page.AddListItem<string>("DecodeListBox", "CL " + this.GetContentLength(selected));
                    this.page.AddListItem<string>("DecodeListBox", "CRC " + this.GetCrc(selected));

                    this.page.AddListItem<string>("DecodeListBox", "\r\n");
                    this.page.AddListItem<string>("DecodeListBox", "Adr Hex Ch");
                    this.page.AddListItem<string>("DecodeListBox", "==========");
                    
                    // Content bytes.
                    for (int w = 8; w < (selected.Data.Length - 4); w++)
                    {
                        resultString.Length = 0;

                        string address = (w - 8).ToString();
                        while (address.Length < 3)
                        {
                            address = " " + address;
                        }

                        resultString.Append(address + ": ");
                        resultString.Append(selected.Data[w].Format(2, true));

                        UTF8Encoding encoding = new UTF8Encoding();
                        // Decodes one byte alone, so bytes of 0x80 and above show as the
                        // replacement character.
                        string value = encoding.GetString(selected.Data, w, 1);
                        resultString.Append("  " + value);

                        this.page.AddListItem<string>("DecodeListBox", resultString.ToString());
                    }
                }
            }
		}

        /// <summary>
        ///		Clears the detail listbox.
        /// </summary>
        /// <param name="sender">
        ///		Event source.
        /// </param>
        /// <param name="e">
        ///		Event arguments.
        /// </param>
		private void ResetDetailListBox
		(
			PageClass		sender, 
			PageEventArgs	e
		)
		{
            // Clear listbox.
            this.page.RemoveAllListItems("DetailListBox");
		}
        
        /// <summary>
		///		Redraws the detail listbox when the swapped check box changes.
		/// </summary>
		/// <param name="sender">
		///		Event source.
		/// </param>
		/// <param name="e">
		///		Event arguments.
		/// </param>
		private void SwappCheckBoxCheckedChanged
		(
			PageClass		sender, 
			PageEventArgs	e
		)
		{
			int selectedTimeIndex = this.page.GetSelectedIndex("TraceListBox");
			int selectedHexIndex = this.page.GetSelectedIndex("DecodeListBox");

            // Redraws only when both a trace row and a decode row are selected.
            if ((selectedTimeIndex >= 0) && (selectedHexIndex >= 0))
            {
                this.DrawDetailListBox(sender, e);
            }
		}
		#endregion EventHandling 


		#region Private Methods
		/// <summary>
		///		Occurs whemn the dialog closed.
		/// </summary>
		/// <param name="sender">
		///		Event source.
		/// </param>
		/// <param name="e">
		///		Event arguments.
		/// </param>
		private void DialogClosed
		(
			DialogClass sender,
			EventArgs	e
		)
		{
            if (this.connection != null)
            {
            	// Closing the dialog stops tracing that the Connection setter started.
            	this.connection.Tracer.Enabled = false;
            }

            // A closed dialog no longer refreshes its buttons on idle.
            System.Windows.Forms.Application.Idle -= this.OnIdle;
        }

		/// <summary>
		///		Button (Save) clicked event handler.
		/// </summary>
		private void SaveButtonClick
		(
			FooterClass				sender, 
			FooterEventArgs			e
		)
		{
			if (e.Button == FooterButtonEnum.Save)
			{
				// create file path
				PathClass path = StandardWindows.PromptForSave(new PathClass(@".\TraceLog.txt"), "txt", "txt-Datei (*.txt)|*.txt");

				// A cancelled prompt leaves the result true, so no message is shown.
				ResultClass result = true;
				if (PathClass.IsNullOrEmpty(path) == false)
				{
					result = this.SaveLogToFile(path);
				}

				if (result == false)
				{
					StandardWindows.ShowResultMessage(result);
				}
			}
		}

		/// <summary>
		///		Button (Stop) clicked event handler.
		/// </summary>
		private void StopButtonClick
		(
			FooterClass				sender, 
			FooterEventArgs			e
		)
		{
			if (e.Button == FooterButtonEnum.WatchStop)
			{
                if (this.connection != null)
                {
				    this.connection.Tracer.Enabled = false;
                }
			}
		}

		/// <summary>
		///		Button (Start) clicked event handler.
		/// </summary>
		private void StartButtonClick
		(
			FooterClass				sender, 
			FooterEventArgs			e
		)
		{
			if (e.Button == FooterButtonEnum.WatchStart)
			{
                if (this.connection != null)
                {
				    this.connection.Tracer.Enabled = true;
                }
			}
		}

		/// <summary>
		///		Button (Delete) clicked event handler.
		/// </summary>
		private void DeleteButtonClick
		(
			FooterClass				sender, 
			FooterEventArgs			e
		)
		{
			if (e.Button == FooterButtonEnum.WatchDelete)
			{
				if (this.connection != null)
				{
                    // The tracer is cleared and count reset before Update, so old entries are not
                    // copied in again.
                    this.connection.Tracer.Clear();
					this.page.RemoveAllListItems("DetailListBox");
                    this.page.RemoveAllListItems("DecodeListBox");
                }
                this.page.RemoveAllListItems("TraceListBox");
                this.count = 0;

                this.Update();
			}
		}

		/// <summary>
		///		Timer tick event handler.
		/// </summary>
		private void TimerTick
		(
			DialogClass		sender, 
			EventArgs	e
		)
		{
			this.Update();
		}

		/// <summary>
		///		Saves a log as text file.
		/// </summary>
		/// <param name="filePath">
		///		The path to the text file.
		/// </param>
		public ResultClass SaveLogToFile
		(
			PathClass filePath
		)
		{
			return FileUtilities.WriteAllText(filePath, this.GetLogAsText());
		}

		/// <summary>
		///		Gets the log as text string.
		/// </summary>
		public string GetLogAsText()
		{
			StringBuilder sb = new StringBuilder();

			// Saves the list box contents, i.e. only entries already polled from the tracer.
			for (int i = 0; i < this.logLb.Items.Count; i++)
			{
				sb.Append(logLb.Items[i].ToString());
				sb.Append("\r\n");
			}

			return sb.ToString();
		}
		#endregion Private Methods
	}
}
