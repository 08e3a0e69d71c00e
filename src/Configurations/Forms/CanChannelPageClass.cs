/*1.1799.0.0*/
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Forms;

namespace MelriNo.Hmg4k.Device.Configurations.Forms
{
    /// <summary>
    /// Backs one CAN channel's configuration page: builds the controls once, loads a channel into
    /// them with Refresh, checks them with ValidateData and writes them back with UpdateData. The
    /// J1939 fields are also kept consistent with each other while the user edits them.
    /// </summary>
    public class CanChannelPageClass
    {
        /// <summary>
        /// The dialog that owns this page. The channel data is reached through it, so Refresh
        /// depends on it being non-null and holding a device.
        /// </summary>
        private DeviceDialogClass parent;

        /// <summary>
        /// Returns null when no parent dialog was given, instead of reading through a null
        /// reference.
        /// </summary>
        private Hmg4kDeviceClass Device
        {
            get
            {
                Hmg4kDeviceClass device = null;
                if (parent != null)
                {
                    device = parent.Device;
                }
                return device;
            }
        }

        /// <summary>
        /// The channel being edited. It is set only by Refresh, so UpdateData,
        /// RefreshMeasuringRangeButton() and the measuring range click handler need Refresh to have
        /// run first.
        /// </summary>
        private CanChannelConfigurationClass CanChannel
        {
            get;
            set;
        }

        /// <summary>
        /// Set by EncodeJMessageId: true only when priority and source address are both
        /// non-negative, so a full J1939 message ID could be built. DecodeJMessageId does nothing
        /// while it is false. It starts false and keeps its last value whenever EncodeJMessageId's
        /// input check fails.
        /// </summary>
        private Boolean jMessageIdAvailable = false;

        /// <summary>
        /// Builds the whole control tree in a fixed order: mode, name, measuring range, resolution
        /// and offset first, then the four mode-specific subpanels. Control names given here are
        /// the keys that Refresh, UpdateData and ValidateData use later, so renaming one means
        /// changing every lookup.
        /// </summary>
        public CanChannelPageClass(DeviceDialogClass parent)
        {
            this.parent = parent;

            // requestedMeasuringRange
            this.ResetRequestedMeasuringRange();

            // page
            this.Page = new PageClass("CanChannelPage", Texts.Configuration, 2);

            // modeComboListBox
            this.Page.InsertCaptionLabel("ModeCaption", Texts.Mode);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("ModeComboListBox", -1, 25, this.GetModeComboListBoxItems());
            // Added right after the mode combo box is inserted. ModeComboListBoxChanged uses it to
            // choose which of the four subpanels is shown.
            this.Page.AddIndexChangedEvent(this.ModeComboListBoxChanged);
            this.Page.Anchor();

            // nameTextBox
            this.Page.InsertCaptionLabel("NameCaption", Texts.Name);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("NameTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // measuringRangeButton
            this.Page.InsertCaptionLabel("MeasuringRangeCaption", Texts.MeasuringRange);
            this.Page.SetWidthGroup("Caption");
            // The button's text is filled later by RefreshMeasuringRangeButton with the range's
            // string form. Its validation error is also shown on this button.
            this.Page.InsertButton("MeasuringRangeButton", "", 25, true);
            this.Page.Anchor();
            // A click only records the current range in RequestedMeasuringRange. The range is not
            // edited on this page.
            this.Page.AddClickEvent(this.MeasuringRangeButtonClick);

            // resolutionTextBox
            this.Page.InsertCaptionLabel("ResolutionCaption", Texts.Resolution);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("ResolutionTextBox", "", 25);
            this.Page.Anchor();

            // offsetTextBox
            this.Page.InsertCaptionLabel("OffsetCaption", Texts.Offset);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("OffsetTextBox", "", 25);
            this.Page.Anchor();

            // Common Message Subpanel
            this.InsertCommonMessageSubpanel();

            // J1939 Subpanel
            this.InsertJ1939Subpanel();

            // CanOpen PDO Subpanel
            this.InsertPdoSubpanel();

            // CanOpen SDO Subpanel
            this.InsertSdoSubpanel();
        }

        /// <summary>
        /// Fields for the SDO mode. Their captions say COB-ID, index and subindex are hex, which
        /// matches the hex parsing in UpdateData and the hex checks in ValidateData.
        /// </summary>
        private void InsertSdoSubpanel()
        {
            this.Page.BeginSubpanel("SdoSubpanel", 2, 2);

            // CobId
            this.Page.InsertCaptionLabel("SdoCobIdCaptionLabel", string.Format("{0} (hex)", Texts.CobId));
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SdoCobIdTextBox", "", 40);
            this.Page.Stretch();

            this.Page.InsertCaptionLabel("SdoOdIndexCaptionLabel", string.Format("{0} (hex)", Texts.Index));
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SdoOdIndexTextBox", "", 25);
            this.Page.Stretch();

            this.Page.InsertCaptionLabel("SdoOdSubindexCaptionLabel", string.Format("{0} (hex)", Texts.Subindex));
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SdoOdSubindexTextBox", "", 25);
            this.Page.Stretch();

            this.Page.InsertCaptionLabel("SdoDirectionCaptionLabel", Texts.TransmitDirection);
            this.Page.SetWidthGroup("Caption");
            // The selected index is stored unchanged as Sdo.Direction. Item order therefore sets
            // the stored value.
            this.Page.InsertComboListBox("SdoDirectionComboListBox", -1, 25, GetDirectionComboListBoxItems());
            this.Page.Stretch();

            this.Page.InsertCaptionLabel("SdoNumericFormatCaptionLabel", Texts.NumericFormat);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("SdoNumericFormatComboListBox", -1, 25, this.GetNumericFormatComboListBoxItems());
            this.Page.Stretch();

            this.Page.InsertCaptionLabel("SdoBitLengthCaptionLabel", Texts.BitLength);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SdoBitLengthTextBox", "", 25);
            this.Page.Stretch();

            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Index 0 is download and index 1 is upload. Reordering the items would change what an
        /// existing stored direction means.
        /// </summary>
        private IList<string> GetDirectionComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.TransmitDirectionDownload);
            items.Add(Texts.TransmitDirectionUpload);

            return items;
        }

        /// <summary>
        /// Fields for the PDO mode. UpdateData reads them only when the PDO mode is selected.
        /// </summary>
        private void InsertPdoSubpanel()
        {
            this.Page.BeginCoveredSubpanel("PdoSubpanel", 2, 2);

            // CobId
            this.Page.InsertCaptionLabel("PdoCobIdCaptionLabel", Texts.CobId);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("PdoCobIdTextBox", "", 40);
            this.Page.Stretch();

            // Numeric format
            this.Page.InsertCaptionLabel("PdoNumericFormatCaptionLabel", Texts.NumericFormat);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("PdoNumericFormatComboListBox", -1, 25, this.GetNumericFormatComboListBoxItems());
            this.Page.Stretch();

            // Bit position
            this.Page.InsertCaptionLabel("PdoBitPositionCaptionLabel", Texts.BitPosition);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("PdoBitPositionTextBox", "", 25);
            this.Page.Stretch();

            // Bit length
            this.Page.InsertCaptionLabel("PdoBitLengthCaptionLabel", Texts.BitLength);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("PdoBitLengthTextBox", "", 25);
            this.Page.Stretch();

            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Fields for the J1939 mode. Data page, PDU format, PDU specific, PGN, priority, source
        /// address and message ID are linked through Leave and Return key handlers. Editing one
        /// rewrites the others through the encode and decode methods below. Bit position and bit
        /// length are not linked.
        /// </summary>
        private void InsertJ1939Subpanel()
        {
            this.Page.BeginCoveredSubpanel("J1939Subpanel", 2, 2);

            // DataPage
            this.Page.InsertCaptionLabel("PgnDataPageCaptionLabel", Texts.DataPage);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("PgnDataPageComboListBox", -1, 25, GetDataPageComboListBoxItems());
            // A data page change rebuilds the PGN and then the message ID straight away, without
            // waiting for focus to leave.
            this.Page.AddIndexChangedEvent(this.DataPageIndexChanged);
            this.Page.Stretch();
            this.Page.Anchor();

            // PduFormat
            this.Page.InsertCaptionLabel("PgnPduFormatCaptionLabel", Texts.PduFormat);
            this.Page.SetWidthGroup("Caption");
            var textBox = this.Page.InsertTextBox("PgnPduFormatTextBox", "", 25);
            // PDU format and PDU specific share the same two handlers. Either one rebuilds the PGN
            // from the parts, then the message ID.
            textBox.Leave += this.PduFormatSpecificTextBoxLeave;
            textBox.KeyDown += this.PduFormatSpecificTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // PduSpecific
            this.Page.InsertCaptionLabel("PgnPduSpecificCaptionLabel", Texts.PduSpecific);
            this.Page.SetWidthGroup("Caption");
            textBox = this.Page.InsertTextBox("PgnPduSpecificTextBox", "", 25);
            textBox.Leave += this.PduFormatSpecificTextBoxLeave;
            textBox.KeyDown += this.PduFormatSpecificTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // Pgn
            this.Page.InsertCaptionLabel("PgnCaptionLabel", Texts.J1939Pgn);
            this.Page.SetWidthGroup("Caption");
            textBox = this.Page.InsertTextBox("PgnTextBox", "", 25);
            // Editing the PGN directly goes the other way: the PGN is split into its parts, then
            // the message ID is rebuilt.
            textBox.Leave += this.PgnTextBoxLeave;
            textBox.KeyDown += this.PgnTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // Priority
            this.Page.InsertCaptionLabel("PgnPriorityCaptionLabel", Texts.Priority);
            this.Page.SetWidthGroup("Caption");
            textBox = this.Page.InsertTextBox("PgnPriorityTextBox", "", 40);
            // Priority accepts -1 as well as 0 to 7. A negative value leaves the message ID empty;
            // see EncodeJMessageId.
            textBox.Leave += this.PgnPriorityTextBoxLeave;
            textBox.KeyDown += this.PgnPriorityTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // Source address
            this.Page.InsertCaptionLabel("PgnSourceAddressCaptionLabel", Texts.SourceAdresse);
            this.Page.SetWidthGroup("Caption");
            textBox = this.Page.InsertTextBox("PgnSourceAddressTextBox", "", 25);
            textBox.Leave += this.PgnSourceAddressTextBoxLeave;
            textBox.KeyDown += this.PgnSourceAddressTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // CAN-Id
            this.Page.InsertCaptionLabel("PgnCanIdCaptionLabel", Texts.J1939MessageId);
            this.Page.SetWidthGroup("Caption");
            textBox = this.Page.InsertTextBox("PgnCanIdTextBox", "", 25);
            // Editing the message ID splits it into source address, PGN and priority. The PGN is
            // then split into data page, PDU format and PDU specific.
            textBox.Leave += this.PgnCanIdTextBoxLeave;
            textBox.KeyDown += this.PgnCanIdTextBoxKeyDown;
            this.Page.Stretch();
            this.Page.Anchor();

            // Bit position
            this.Page.InsertCaptionLabel("PgnBitPositionCaptionLabel", Texts.BitPosition);
            this.Page.SetWidthGroup("Caption");
            // Entered as byte digit, comma, bit digit, for example "2,3". ValidateData checks this
            // form and UpdateData drops the comma before parsing.
            this.Page.InsertTextBox("PgnBitPositionTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // Bit length
            this.Page.InsertCaptionLabel("PgnBitLengthCaptionLabel", Texts.BitLength);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("PgnBitLengthTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            this.Page.EndSubPanel();
        }

        /// <summary>
        /// On Return, rebuilds the message ID from the new priority. If that worked, it decodes the
        /// ID back so priority, PGN and source address appear in their formatted form.
        /// </summary>
        void PgnPriorityTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.EncodeJMessageId();

                // Decoding only after a successful encode keeps a stale ID from overwriting what
                // the user just typed.
                if (jMessageIdAvailable)
                {
                    this.DecodeJMessageId();
                }
            }
        }

        /// <summary>
        /// Same encode-then-decode round trip as the Return key handler, run when focus leaves the
        /// priority box.
        /// </summary>
        private void PgnPriorityTextBoxLeave(object sender, EventArgs e)
        {
            this.EncodeJMessageId();

            if (jMessageIdAvailable)
            {
                this.DecodeJMessageId();
            }
        }

        /// <summary>
        /// Same sequence as for priority. The source address is one of the two fields that must be
        /// non-negative for an ID to be built.
        /// </summary>
        void PgnSourceAddressTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.EncodeJMessageId();

                if (jMessageIdAvailable)
                {
                    this.DecodeJMessageId();
                }
            }
        }

        /// <summary>
        /// Focus-leave version of the source address Return key handler.
        /// </summary>
        private void PgnSourceAddressTextBoxLeave(object sender, EventArgs e)
        {
            this.EncodeJMessageId();

            if (jMessageIdAvailable)
            {
                this.DecodeJMessageId();
            }
        }

        /// <summary>
        /// Order matters: DecodeJMessageId first writes the PGN box from the ID, then DecodeJPgn
        /// splits that new PGN into its parts.
        /// </summary>
        void PgnCanIdTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.DecodeJMessageId();
                this.DecodeJPgn();
            }
        }

        /// <summary>
        /// Focus-leave version of the message ID handler. It runs both decoders in the same order.
        /// </summary>
        private void PgnCanIdTextBoxLeave(object sender, EventArgs e)
        {
            this.DecodeJMessageId();
            this.DecodeJPgn();
        }

        /// <summary>
        /// DecodeJPgn first updates data page, PDU format and PDU specific from the typed PGN.
        /// EncodeJMessageId then puts the same PGN into the message ID.
        /// </summary>
        void PgnTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.DecodeJPgn();
                this.EncodeJMessageId();
            }
        }

        /// <summary>
        /// Focus-leave version of the PGN handler.
        /// </summary>
        private void PgnTextBoxLeave(object sender, EventArgs e)
        {
            this.DecodeJPgn();
            this.EncodeJMessageId();
        }

        /// <summary>
        /// Runs on every index change, including changes made by code. Refresh and DecodeJPgn set
        /// this index, so they also trigger a rebuild.
        /// </summary>
        void DataPageIndexChanged(PageClass sender, PageEventArgs e)
        {
            this.EncodeJPgn();
            this.EncodeJMessageId();
        }

        /// <summary>
        /// Return in PDU format or PDU specific rebuilds the PGN, then the message ID.
        /// </summary>
        void PduFormatSpecificTextBoxKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                this.EncodeJPgn();
                this.EncodeJMessageId();
            }
        }

        /// <summary>
        /// Focus-leave version of the PDU format and PDU specific handler.
        /// </summary>
        private void PduFormatSpecificTextBoxLeave(object sender, EventArgs e)
        {
            this.EncodeJPgn();
            this.EncodeJMessageId();
        }

        /// <summary>
        /// The selected index is used directly as the 2-bit data page field of the PGN. Index bit 0
        /// lands on PGN bit 16 and index bit 1 on bit 17, so item order must match that bit layout.
        /// </summary>
        private IList<string> GetDataPageComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.Dp0Edp0);
            items.Add(Texts.Dp1Edp0);
            items.Add(Texts.Dp0Edp1);
            items.Add(Texts.Dp1Edp1);

            return items;
        }

        /// <summary>
        /// Fields for the common message mode. The multiplex selector subpanel is nested inside it.
        /// </summary>
        private void InsertCommonMessageSubpanel()
        {
            this.Page.BeginCoveredSubpanel("CommonMessageSubpanel", 2, 2);

            // frameTypeComboListBox
            this.Page.InsertCaptionLabel("FrameTypeCaptionLabel", Texts.FrameType);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("FrameTypeComboListBox", -1, 40, this.GetFrameTypeComboListBoxItems());
            this.Page.Stretch();
            this.Page.Anchor();

            // messageIdTextBox
            this.Page.InsertCaptionLabel("MessageIdCaptionLabel", Texts.MessageId);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("MessageIdTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // messageFormatComboListBox
            this.Page.InsertCaptionLabel("MessageFormatCaptionLabel", Texts.MessageFormat);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("MessageFormatComboListBox", -1, 25, this.GetMessageFormatBomboListBoxItems());
            this.Page.Stretch();
            // Shows or hides the multiplex selector subpanel whenever the message format changes.
            this.Page.AddIndexChangedEvent(this.MessageFormatComboListBoxChanged);
            this.Page.Anchor();

            // NumericFormatComboListBox
            this.Page.InsertCaptionLabel("NumericFormatCaptionLabel", Texts.NumericFormat);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("NumericFormatComboListBox", -1, 25, this.GetNumericFormatComboListBoxItems());
            this.Page.Stretch();
            this.Page.Anchor();

            // BytOrderComboListBox
            this.Page.InsertCaptionLabel("ByteOrderCaptionLabel", Texts.ByteOrder);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertComboListBox("ByteOrderComboListBox", -1, 25, this.GetByteOrderComboListBoxItems());
            this.Page.Stretch();
            this.Page.Anchor();

            // bitPositionTextBox
            this.Page.InsertCaptionLabel("BitPositionCaptionLabel", Texts.BitPosition);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("BitPositionTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // bitLengthTextBox
            this.Page.InsertCaptionLabel("BitLengthCaptionLabel", Texts.BitLength);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("BitLengthTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // Cm Multiplex Subpanel
            this.InsertCmMultiplexSubpanel();

            // Closes the common subpanel only after the nested multiplex subpanel has been closed.
            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Selector fields, used only when the message format is the multiplex one. ValidateData
        /// checks them only in that case.
        /// </summary>
        private void InsertCmMultiplexSubpanel()
        {
            this.Page.BeginSubpanel("CmMultiplexSubpanel", 2, 2);

            // selectorBitPositionTextBox
            this.Page.InsertCaptionLabel("SelectorBitPositionCaptionLabel", Texts.SelectorBitPosition);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SelectorBitPositionTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // selectorBitLengthTextBox
            this.Page.InsertCaptionLabel("SelectorBitLengthCaptionLabel", Texts.SelectorBitLength);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SelectorBitLengthTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            // selectorValueTextBox
            this.Page.InsertCaptionLabel("SelectinValueCaptionLabel", Texts.SelectionValue);
            this.Page.SetWidthGroup("Caption");
            this.Page.InsertTextBox("SelectorValueTextBox", "", 25);
            this.Page.Stretch();
            this.Page.Anchor();

            this.Page.EndSubPanel();
        }

        /// <summary>
        /// Index 0 is little-endian and index 1 is big-endian, stored directly as
        /// Message.ByteOrder.
        /// </summary>
        private IList<string> GetByteOrderComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.LittleEndian);
            items.Add(Texts.BigEndian);

            return items;
        }

        /// <summary>
        /// One item list shared by the common, PDO and SDO numeric format combo boxes. Each stores
        /// its selected index, so the order sets the meaning in all three.
        /// </summary>
        private IList<string> GetNumericFormatComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.UnsignedInteger);
            items.Add(Texts.Integer);
            items.Add(Texts.Float);

            return items;
        }

        /// <summary>
        /// The multiplex subpanel is visible only while the selected format equals
        /// MessageFormat.Multiple. Any other index hides it.
        /// </summary>
        private void MessageFormatComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);

            this.Page.SetVisibility("CmMultiplexSubpanel", index == (int)MessageFormat.Multiple);
        }

        /// <summary>
        /// Item order must match the MessageFormat values compared against in
        /// MessageFormatComboListBoxChanged and ValidateData.
        /// </summary>
        private IList<string> GetMessageFormatBomboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.NormalMessages);
            items.Add(Texts.MultiplexMessages);

            return items;
        }

        /// <summary>
        /// The selected index is stored directly as Message.FrameType.
        /// </summary>
        private IList<string> GetFrameTypeComboListBoxItems()
        {
            List<string> items = new List<string>();

            items.Add(Texts.StandardFrame);
            items.Add(Texts.ExtendedFrame);

            return items;
        }

        /// <summary>
        /// Each subpanel is visible only when the index equals its CanChannelMode value. An index
        /// matching none of the four hides all four.
        /// </summary>
        private void ModeComboListBoxChanged(PageClass sender, PageEventArgs e)
        {
            int index = sender.GetSelectedIndex(e.Name);

            sender.SetVisibility("CommonMessageSubpanel", index == (int)CanChannelMode.CanHmgCommon);
            sender.SetVisibility("J1939Subpanel", index == (int)CanChannelMode.CanJ1939);
            sender.SetVisibility("PdoSubpanel", index == (int)CanChannelMode.CanOpenPdo);
            sender.SetVisibility("SdoSubpanel", index == (int)CanChannelMode.CanOpenSdo);
        }

        /// <summary>
        /// Also called by the constructor, so a new page starts with no pending request.
        /// </summary>
        public void ResetRequestedMeasuringRange()
        {
            this.RequestedMeasuringRange = null;
        }

        /// <summary>
        /// Null until the measuring range button is clicked. Afterwards it holds the channel's
        /// range until ResetRequestedMeasuringRange clears it.
        /// </summary>
        public MeasuringRangeClass RequestedMeasuringRange 
        {
            get;
            private set;
        }

        /// <summary>
        /// Stores the range object taken from the channel, not a value typed on the page.
        /// </summary>
        private void MeasuringRangeButtonClick(PageClass sender, PageEventArgs e)
        {
            this.RequestedMeasuringRange = this.CanChannel.MeasuringRange;
        }

        /// <summary>
        /// Item order must match the CanChannelMode values, because ChannelMode is stored as this
        /// index and compared against those values.
        /// </summary>
        private IList<string> GetModeComboListBoxItems()
        {
            var items = new List<string>();

            items.Add(Texts.CanListenMode0Common);
            items.Add(Texts.CanListenMode1J1939);
            items.Add(Texts.CanListenMode2CanOpenPdo);
            items.Add(Texts.CanListenMode3CanOpenSdo);

            return items;
        }

        /// <summary>
        /// The Page obj.
        /// </summary>
        public PageClass Page
        {
            get;
            private set;
        }

        /// <summary>
        /// Loads channel channelNumber, counted from zero, into every control of all four modes,
        /// not just the active one. The page caption shows the number plus one, so channel 0
        /// appears as 1.
        /// </summary>
        public void Refresh(int channelNumber)
        {
            this.Page.ReplaceText(String.Format(Texts.ConfigurationChannelKMask, channelNumber + 1));
            // Replaces the channel being edited. From here on, UpdateData writes into this channel
            // object.
            this.CanChannel = this.Device.SensorConfiguration.CanChannels[channelNumber];

            // Resets the mode items before selecting the stored index. The selection triggers the
            // mode handler, which shows the matching subpanel.
            this.Page.SetListItems("ModeComboListBox", this.GetModeComboListBoxItems());
            this.Page.SetSelectedIndex("ModeComboListBox", this.CanChannel.ChannelMode);
            this.Page.SetText("NameTextBox", this.CanChannel.Name);
            this.RefreshMeasuringRangeButton();
            this.Page.SetText("ResolutionTextBox", FormatExtensions.Format(this.CanChannel.Resolution));
            this.Page.SetText("OffsetTextBox", FormatExtensions.Format(this.CanChannel.Offset));
            this.Page.SetSelectedIndex("FrameTypeComboListBox", this.CanChannel.Message.FrameType);
            // The message ID is shown in hex form, matching the hex parsing in UpdateData and the
            // hex check in ValidateData.
            this.Page.SetText("MessageIdTextBox", FormatExtensions.Format(this.CanChannel.Message.MessageId, 0, true));
            this.Page.SetSelectedIndex("MessageFormatComboListBox", this.CanChannel.Message.MessageFormat);
            this.Page.SetSelectedIndex("NumericFormatComboListBox", this.CanChannel.Message.NumericFormat);
            this.Page.SetSelectedIndex("ByteOrderComboListBox", this.CanChannel.Message.ByteOrder);
            this.Page.SetText("BitPositionTextBox", FormatExtensions.Format(this.CanChannel.Message.BitPosition));
            this.Page.SetText("BitLengthTextBox", FormatExtensions.Format(this.CanChannel.Message.BitLength));
            this.Page.SetText("SelectorBitPositionTextBox", FormatExtensions.Format(this.CanChannel.Message.SelectorPosition));
            this.Page.SetText("SelectorBitLengthTextBox", FormatExtensions.Format(this.CanChannel.Message.SelectorLength));
            this.Page.SetText("SelectorValueTextBox", FormatExtensions.Format(this.CanChannel.Message.SelectorValue));

            // J1939 PGN frame.
            this.Page.SetText("PgnPriorityTextBox", FormatExtensions.Format(this.CanChannel.Pgn.Priority));
            this.Page.SetSelectedIndex("PgnDataPageComboListBox", this.CanChannel.Pgn.DataPage);
            this.Page.SetText("PgnPduFormatTextBox", FormatExtensions.Format(this.CanChannel.Pgn.PduFormat));
            this.Page.SetText("PgnPduSpecificTextBox", FormatExtensions.Format(this.CanChannel.Pgn.PduSpecific));
            this.Page.SetText("PgnSourceAddressTextBox", FormatExtensions.Format(this.CanChannel.Pgn.SourceAddress));
            // Puts a comma after the first formatted digit. A stored 23 appears as "2,3", and
            // UpdateData removes the comma again.
            this.Page.SetText("PgnBitPositionTextBox", FormatExtensions.Format(this.CanChannel.Pgn.BitPosition).Substring(0, 1) + "," + FormatExtensions.Format(this.CanChannel.Pgn.BitPosition).Substring(1));
            this.Page.SetText("PgnBitLengthTextBox", FormatExtensions.Format(this.CanChannel.Pgn.BitLength));
            // The PGN and the message ID are not stored in the channel. They are rebuilt here from
            // the stored data page, PDU parts, priority and source address once those boxes are
            // filled.
            this.EncodeJPgn();
            this.EncodeJMessageId();

            // CanOpen PDO frame.
            this.Page.SetText("PdoCobIdTextBox", FormatExtensions.Format(this.CanChannel.Pdo.CobId, 0, true));
            this.Page.SetSelectedIndex("PdoNumericFormatComboListBox", this.CanChannel.Pdo.NumericFormat);
            this.Page.SetText("PdoBitPositionTextBox", FormatExtensions.Format(this.CanChannel.Pdo.BitPosition));
            this.Page.SetText("PdoBitLengthTextBox", FormatExtensions.Format(this.CanChannel.Pdo.BitLength));

            // CanOpen SDO frame.
            this.Page.SetText("SdoCobIdTextBox", FormatExtensions.Format(this.CanChannel.Sdo.CobId, 0, true));
            // The index is formatted with 4 hex digits and the subindex with 2, matching their
            // check limits of 65535 and 255.
            this.Page.SetText("SdoOdIndexTextBox", FormatExtensions.Format(this.CanChannel.Sdo.OdIndex, 4, true));
            this.Page.SetText("SdoOdSubindexTextBox", FormatExtensions.Format(this.CanChannel.Sdo.OdSubindex, 2, true));
            this.Page.SetSelectedIndex("SdoDirectionComboListBox", this.CanChannel.Sdo.Direction);
            this.Page.SetSelectedIndex("SdoNumericFormatComboListBox", this.CanChannel.Sdo.NumericFormat);
            this.Page.SetText("SdoBitLengthTextBox", FormatExtensions.Format(this.CanChannel.Sdo.BitLength));
        }

        /// <summary>
        /// Refreshes the measuring range button.
        /// </summary>
        public void RefreshMeasuringRangeButton()
        {
            // Uses the channel's own range. The overload below can show a different range without
            // changing the channel.
            this.RefreshMeasuringRangeButton(this.CanChannel.MeasuringRange);
        }

        /// <summary>
        /// Shows the given range on the button, marks the button with the range's own check result
        /// and adjusts the unit tooltips of resolution and offset.
        /// </summary>
        public void RefreshMeasuringRangeButton(MeasuringRangeClass measuringRange)
        {
            this.Page.SetText("MeasuringRangeButton", measuringRange.ToString());

            // An empty error message from Check leaves the button without an error mark.
            var result = measuringRange.Check();
            this.Page.SetError("MeasuringRangeButton", "", result.ErrorMessage);

            // With a unit such as "V", resolution shows "[V <per bit text>]" and offset shows
            // "[V]". Without a unit, both tooltips are cleared so no stale unit stays.
            if (!String.IsNullOrEmpty(measuringRange.Unit))
            {
                this.Page.SetTooltip("ResolutionTextBox", String.Format("[{0} {1}]", measuringRange.Unit, Texts.PerBit));
                this.Page.SetTooltip("OffsetTextBox", String.Format("[{0}]", measuringRange.Unit));
            }
            else
            {
                this.Page.SetTooltip("ResolutionTextBox", "");
                this.Page.SetTooltip("OffsetTextBox", "");
            }
        }

        /// <summary>
        /// Copies mode, name, resolution and offset, then only the fields of the selected mode. The
        /// other modes' data in the channel keeps its earlier values. Call ValidateData first,
        /// because parsing runs on the raw text.
        /// </summary>
        public void UpdateData()
        {
            // The mode is stored as the combo box index, and the branches below compare that index
            // with CanChannelMode values.
            this.CanChannel.ChannelMode = this.Page.GetSelectedIndex("ModeComboListBox");
            this.CanChannel.Name = this.Page.GetText("NameTextBox");
            this.CanChannel.Resolution = this.Page.GetText("ResolutionTextBox").ParseDouble();
            this.CanChannel.Offset = this.Page.GetText("OffsetTextBox").ParseDouble();

            if (this.CanChannel.ChannelMode == (int)CanChannelMode.CanHmgCommon)
            {
                this.CanChannel.Message.FrameType = this.Page.GetSelectedIndex("FrameTypeComboListBox");
                // The true argument parses the message ID as hex, the same form Refresh shows.
                this.CanChannel.Message.MessageId = this.Page.GetText("MessageIdTextBox").ParseUInt32(true);
                this.CanChannel.Message.MessageFormat = this.Page.GetSelectedIndex("MessageFormatComboListBox");
                this.CanChannel.Message.NumericFormat = this.Page.GetSelectedIndex("NumericFormatComboListBox");
                this.CanChannel.Message.ByteOrder = this.Page.GetSelectedIndex("ByteOrderComboListBox");
                this.CanChannel.Message.BitPosition = this.Page.GetText("BitPositionTextBox").ParseInt32();
                this.CanChannel.Message.BitLength = this.Page.GetText("BitLengthTextBox").ParseInt32();
                this.CanChannel.Message.SelectorPosition = this.Page.GetText("SelectorBitPositionTextBox").ParseInt32();
                this.CanChannel.Message.SelectorLength = this.Page.GetText("SelectorBitLengthTextBox").ParseInt32();
                this.CanChannel.Message.SelectorValue = this.Page.GetText("SelectorValueTextBox").ParseInt64();
            }
            else if (this.CanChannel.ChannelMode == (int)CanChannelMode.CanJ1939)
            {
                this.CanChannel.Pgn.Priority = this.Page.GetText("PgnPriorityTextBox").ParseInt32();
                this.CanChannel.Pgn.DataPage = this.Page.GetSelectedIndex("PgnDataPageComboListBox");
                this.CanChannel.Pgn.PduFormat = this.Page.GetText("PgnPduFormatTextBox").ParseInt32();
                this.CanChannel.Pgn.PduSpecific = this.Page.GetText("PgnPduSpecificTextBox").ParseInt32();
                this.CanChannel.Pgn.SourceAddress = this.Page.GetText("PgnSourceAddressTextBox").ParseInt32();
                // Drops the comma first, so "2,3" is parsed as 23.
                var bitPosition = this.Page.GetText("PgnBitPositionTextBox").Replace(",", string.Empty);
                this.CanChannel.Pgn.BitPosition = bitPosition.ParseInt32();
                this.CanChannel.Pgn.BitLength = this.Page.GetText("PgnBitLengthTextBox").ParseInt32();
            }
            else if (this.CanChannel.ChannelMode == (int)CanChannelMode.CanOpenPdo)
            {
                this.CanChannel.Pdo.CobId = this.Page.GetText("PdoCobIdTextBox").ParseUInt32(true);
                this.CanChannel.Pdo.NumericFormat = this.Page.GetSelectedIndex("PdoNumericFormatComboListBox");
                this.CanChannel.Pdo.BitPosition = this.Page.GetText("PdoBitPositionTextBox").ParseInt32();
                this.CanChannel.Pdo.BitLength = this.Page.GetText("PdoBitLengthTextBox").ParseInt32();
            }
            else
            {
                this.CanChannel.Sdo.CobId = this.Page.GetText("SdoCobIdTextBox").ParseUInt32(true);
                this.CanChannel.Sdo.OdIndex = this.Page.GetText("SdoOdIndexTextBox").ParseUInt32(true);
                this.CanChannel.Sdo.OdSubindex = this.Page.GetText("SdoOdSubindexTextBox").ParseUInt32(true);
                this.CanChannel.Sdo.Direction = this.Page.GetSelectedIndex("SdoDirectionComboListBox");
                this.CanChannel.Sdo.NumericFormat = this.Page.GetSelectedIndex("SdoNumericFormatComboListBox");
                this.CanChannel.Sdo.BitLength = this.Page.GetText("SdoBitLengthTextBox").ParseInt32();
            }
        }

        /// <summary>
        /// Clears every error mark first, then checks the shared fields and only the selected
        /// mode's fields. Marks left over from hidden subpanels are therefore removed.
        /// </summary>
        public void ValidateData()
        {
            this.Page.ClearAllErrors();

            //nameTextBox
            var inputText = this.Page.GetText("NameTextBox");
            // Name length must be between 0 and 31 characters, so an empty name passes.
            var validateResult = Validator.ValidateInputLength(inputText, 0, 31);
            this.Page.SetError("NameTextBox", "", validateResult.ErrorMessage);

            //resolutionTextBox
            validateResult = Validator.ValidateFloatInput(this.Page.GetText("ResolutionTextBox"),
                                                                          -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
            // Resolution and offset share one symmetric range, from -MeasuringRangeClass.Limit to
            // +MeasuringRangeClass.Limit.
            this.Page.SetError("ResolutionTextBox", "", validateResult.ErrorMessage);

            //offsetTextBox
            validateResult = Validator.ValidateFloatInput(this.Page.GetText("OffsetTextBox"),
                                                          -MeasuringRangeClass.Limit, MeasuringRangeClass.Limit);
            this.Page.SetError("OffsetTextBox", "", validateResult.ErrorMessage);

            // Uses the combo box selection, not the stored channel mode, so the check follows what
            // is currently shown.
            int modeComboListBoxIndex = this.Page.GetSelectedIndex("ModeComboListBox");

            //CAN-Mode = 0: Common HMG8010 message format.
            if (modeComboListBoxIndex == (int)CanChannelMode.CanHmgCommon)
            {
                //messageIdTextBox
                validateResult = Validator.ValidateHexInput(this.Page.GetText("MessageIdTextBox"), 0, 536870911);
                // The upper limit 536870911 is 2^29 - 1, the largest value of a 29-bit number.
                this.Page.SetError("MessageIdTextBox", "", validateResult.ErrorMessage);

                //BitPositionTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("BitPositionTextBox"),
                                                                0, 63);
                this.Page.SetError("BitPositionTextBox", "", validateResult.ErrorMessage);

                //BitLengthTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("BitLengthTextBox"),
                                                                1, 64);
                this.Page.SetError("BitLengthTextBox", "", validateResult.ErrorMessage);

                //CM-Multiplex-Support
                int messageFormatComboListBoxIndex = this.Page.GetSelectedIndex("MessageFormatComboListBox");
                // Selector fields are checked only for the multiplex format, the only case where
                // their subpanel is visible.
                if (messageFormatComboListBoxIndex == (int)MessageFormat.Multiple)
                {
                    //SelectorBitPositionTextBox
                    validateResult = Validator.ValidateIntegerInput(this.Page.GetText("SelectorBitPositionTextBox"),
                                                                    0, 63);
                    this.Page.SetError("SelectorBitPositionTextBox", "", validateResult.ErrorMessage);

                    //SelectorBitLengthTextBox
                    validateResult = Validator.ValidateIntegerInput(this.Page.GetText("SelectorBitLengthTextBox"),
                                                                    1, 32);
                    this.Page.SetError("SelectorBitLengthTextBox", "", validateResult.ErrorMessage);

                    //SelectorValueTextBox
                    validateResult = Validator.ValidateIntegerInput(this.Page.GetText("SelectorValueTextBox"),
                                                                    0, uint.MaxValue);
                    // The selector value may go up to uint.MaxValue, and UpdateData stores it with
                    // ParseInt64.
                    this.Page.SetError("SelectorValueTextBox", "", validateResult.ErrorMessage);
                }
            }
            //CAN-Mode = 1: CAN J1939 message format.
            else if (modeComboListBoxIndex == (int)CanChannelMode.CanJ1939)
            {
                //PriorityTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPriorityTextBox"),
                                                                -1, 7);
                // Priority and source address accept -1. EncodeJMessageId treats a negative value
                // as not set and then leaves the message ID empty.
                this.Page.SetError("PgnPriorityTextBox", "", validateResult.ErrorMessage);

                //PgnPduFormatTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPduFormatTextBox"),
                                                                0, 255);
                this.Page.SetError("PgnPduFormatTextBox", "", validateResult.ErrorMessage);

                //PgnPduSpecificTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPduSpecificTextBox"),
                                                                0, 255);
                this.Page.SetError("PgnPduSpecificTextBox", "", validateResult.ErrorMessage);

                //PgnSourceAddressTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnSourceAddressTextBox"),
                                                                -1, 255);
                this.Page.SetError("PgnSourceAddressTextBox", "", validateResult.ErrorMessage);

                //PgnBitPositionTextBox
                var text = this.Page.GetText("PgnBitPositionTextBox");
                // Becomes true once the bit position text had the right shape and its digits
                // parsed. The bit length check further down relies on it.
                var isBitTextBoxInt32 = false;
                var bitPositon = 000;
                // Only three characters with a comma in the middle are accepted, such as "2,3".
                // Any other shape gets the general bit position error.
                if ((text.Contains(",") && (text.IndexOf(',') == 1)) && (text.Length == 3))
                {
                    text = text.Replace(",", "");
                    isBitTextBoxInt32 = int.TryParse(text, out bitPositon);
                    // The two digits read together must lie between 11 and 88. For example "1,0"
                    // gives 10 and fails here.
                    if (!Validator.ValidateIntegerInput(text, 11, 88) || !isBitTextBoxInt32)
                    {
                        this.Page.SetError("PgnBitPositionTextBox", "", Texts.J1939BitPositionError);
                    }
                    else
                    {
                        // 88 passes the digit checks below, so it is reported here with its own
                        // error message.
                        if (bitPositon == 88)
                        {
                            this.Page.SetError("PgnBitPositionTextBox", "", Texts.J1939BitPosition88Error);
                        }

                        // The tens digit is the byte and the ones digit the bit. For 23, byte is 2
                        // and bit is 3.
                        int byteVal = bitPositon / 10;
                        int bitVal = bitPositon % 10;

                        // Byte and bit must each be 1 to 8. For example 19 fails because its bit
                        // digit is 9, and 20 fails because its bit digit is 0.
                        if(byteVal > 8 || byteVal < 1 || bitVal > 8 || bitVal < 1)
                        {
                            this.Page.SetError("PgnBitPositionTextBox", "", Texts.J1939BitPositionError);
                        }
                    }
                }
                else
                {
                    this.Page.SetError("PgnBitPositionTextBox", "", Texts.J1939BitPositionError);
                }

                //PgnBitLengthTextBox
                var bitLengthResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnBitLengthTextBox"), 2, 64);
                // Bit length must be 2 to 64. Only then is the field checked against the bit
                // position.
                if (bitLengthResult)
                {
                    int bitLength;
                    int.TryParse(this.Page.GetText("PgnBitLengthTextBox"), out bitLength);

                    if (isBitTextBoxInt32)
                    {
                        // Turns the position into a 0-based bit offset: (byte - 1) * 8 + (bit -
                        // 1). For "2,3" that is 8 + 2 = 10, so a length of 60 gives 70, which is
                        // over 64, and the length gets an error.
                        int start = ((bitPositon / 10) - 1) * 8;
                        start += ((bitPositon % 10) - 1);

                        if (bitLength + start > 64)
                        {
                            this.Page.SetError("PgnBitLengthTextBox", "", Texts.J3939MaxBitLengthError);
                        }
                    }
                }
                else
                {
                    this.Page.SetError("PgnBitLengthTextBox", "", Texts.J1939BitLengthError);
                }
            }
            //CAN-Mode = 2: CAN Open PDO message format
            else if (modeComboListBoxIndex == (int)CanChannelMode.CanOpenPdo)
            {
                //PdoCobIdTextBox.
                validateResult = Validator.ValidateHexInput(this.Page.GetText("PdoCobIdTextBox"),
                                                            0, 1073741823);
                // PDO and SDO COB-IDs are checked as hex up to 1073741823, which is 2^30 - 1.
                this.Page.SetError("PdoCobIdTextBox", "", validateResult.ErrorMessage);

                //PdoBitPositionTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PdoBitPositionTextBox"),
                                                                0, 63);
                this.Page.SetError("PdoBitPositionTextBox", "", validateResult.ErrorMessage);

                //PdoBitLengthTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PdoBitLengthTextBox"),
                                                                1, 64);
                this.Page.SetError("PdoBitLengthTextBox", "", validateResult.ErrorMessage);
            }
            //CAN-Mode = 3: CAN Open SDO message format.
            else
            {
                //SdoCobIdTextBox.
                validateResult = Validator.ValidateHexInput(this.Page.GetText("SdoCobIdTextBox"),
                                                            0, 1073741823);
                this.Page.SetError("SdoCobIdTextBox", "", validateResult.ErrorMessage);

                //SdoOdIndexTextBox.
                validateResult = Validator.ValidateHexInput(this.Page.GetText("SdoOdIndexTextBox"),
                                                            0, 65535);
                // The object index may be up to 65535 and the subindex up to 255, both given in
                // hex.
                this.Page.SetError("SdoOdIndexTextBox", "", validateResult.ErrorMessage);

                //SdoOdSubindexTextBox.
                validateResult = Validator.ValidateHexInput(this.Page.GetText("SdoOdSubindexTextBox"),
                                                            0, 255);
                this.Page.SetError("SdoOdSubindexTextBox", "", validateResult.ErrorMessage);

                //SdoBitLengthTextBox
                validateResult = Validator.ValidateIntegerInput(this.Page.GetText("SdoBitLengthTextBox"),
                                                                1, 32);
                this.Page.SetError("SdoBitLengthTextBox", "", validateResult.ErrorMessage);
            }
        }

        /// <summary>
        /// Decodes: dp-edp-pf-ps = pgn
        /// </summary>
        private void DecodeJPgn()
        {
            // Runs only if the PGN box holds a whole number from 0 to 262143. Otherwise the parts
            // stay as they are and the PGN box gets the error.
            if (this.ValidateJPgnData())
            {
                var pgn = this.Page.GetText("PgnTextBox").ParseUInt32();

                // Splits the PGN into three parts: bits 0-7 are PDU specific, bits 8-15 are PDU
                // format and bits 16-17 are the data page. For example 126980 gives PDU specific
                // 4, PDU format 240 and data page 1.
                var pduSpecific = (byte)BitCoding.Get(pgn, 0, 8);
                var pduFormat = (byte)BitCoding.Get(pgn, 8, 8);
                var dataPage = (byte)BitCoding.Get(pgn, 16, 2);

                this.Page.SetText("PgnPduFormatTextBox", FormatExtensions.Format(pduFormat));
                this.Page.SetText("PgnPduSpecificTextBox", FormatExtensions.Format(pduSpecific));
                // Setting the index triggers DataPageIndexChanged, which rebuilds the PGN and the
                // message ID from the new parts.
                this.Page.SetSelectedIndex("PgnDataPageComboListBox", dataPage);
            }
        }

        /// <summary>
        /// Encodes: dp-edp-pf-ps = pgn
        /// </summary>
        private void EncodeJPgn()
        {
            // Needs valid PDU format and PDU specific values. The data page comes from the combo
            // box index and is not checked.
            if (this.ValidateJPgnRelevantData())
            {
                var pduFormat = this.Page.GetText("PgnPduFormatTextBox").ParseByte();
                var pduSpecific = this.Page.GetText("PgnPduSpecificTextBox").ParseByte();
                var dataPage = (byte)this.Page.GetSelectedIndex("PgnDataPageComboListBox");

                // The PGN is built from zero, so no bits from the previous PGN remain.
                var pgn = 0U;
                pgn = (uint)BitCoding.Set(pgn, 0, 8, pduSpecific);
                pgn = (uint)BitCoding.Set(pgn, 8, 8, pduFormat);
                // For example PDU specific 4, PDU format 240 and data page index 1 give 4 + 240 *
                // 256 + 1 * 65536 = 126980.
                pgn = (uint)BitCoding.Set(pgn, 16, 2, dataPage);

                // Written as a plain decimal, the form ValidateJPgnData and DecodeJPgn parse.
                this.Page.SetText("PgnTextBox", FormatExtensions.Format(pgn));
            }
        }

        /// <summary>
        /// Decodes: p-sa = j1939-id
        /// </summary>
        private void DecodeJMessageId()
        {
            // Does nothing if the ID text is not valid hex within range, or if the last
            // EncodeJMessageId could not build a full ID.
            if (this.ValidateJCanIdData())
            {
                if (this.jMessageIdAvailable)
                {
                    string j1939Id = this.Page.GetText("PgnCanIdTextBox").Trim();

                    // An empty ID box stands for no ID and leaves the other fields unchanged.
                    if (j1939Id == "") { return; }

                    var jMessageId = this.Page.GetText("PgnCanIdTextBox").ParseUInt32(true);

                    // Source address is bits 0-7, the PGN bits 8-25 and the priority bits 26-28.
                    // For example 0x0CF00400 gives source address 0, PGN 61444 (0xF004) and
                    // priority 3.
                    var sourceAddress = (byte)BitCoding.Get(jMessageId, 0, 8);
                    var pgn = BitCoding.Get(jMessageId, 8, 18);
                    var priority = (byte)BitCoding.Get(jMessageId, 26, 3);

                    // The PGN box is written but its parts are not. Callers that need the parts
                    // run DecodeJPgn next.
                    this.Page.SetText("PgnSourceAddressTextBox", FormatExtensions.Format(sourceAddress));
                    this.Page.SetText("PgnTextBox", FormatExtensions.Format(pgn));
                    this.Page.SetText("PgnPriorityTextBox", FormatExtensions.Format(priority));
                }
            }
        }

        /// <summary>
        /// Encodes: p-sa = j1939-id
        /// </summary>
        private void EncodeJMessageId()
        {
            // Needs priority and source address between -1 and the top of their ranges, and the
            // PGN between 0 and 262143. Otherwise the ID box is left unchanged and
            // jMessageIdAvailable keeps its old value.
            if (this.ValidateJCanIdRelevantData())
            {
                var jMessageId = 0U;
                var pgn = this.Page.GetText("PgnTextBox").ParseUInt32();
                // Sets the PGN at bits 8-25 first. Source address and priority are added below
                // only if they are set.
                jMessageId = (uint)BitCoding.Set(jMessageId, 8, 18, pgn);

                var sourceAddress = this.Page.GetText("PgnSourceAddressTextBox").ParseInt32();
                var priority = this.Page.GetText("PgnPriorityTextBox").ParseInt32();

                // A negative priority or source address counts as not set. The ID is then shown as
                // empty.
                this.jMessageIdAvailable = !(sourceAddress < 0) && !(priority < 0);

                if (!(sourceAddress < 0))
                {
                    jMessageId = (uint)BitCoding.Set(jMessageId, 0, 8, (byte)sourceAddress);
                }

                if (!(priority < 0))
                {
                    jMessageId = (uint)BitCoding.Set(jMessageId, 26, 3, (byte)priority);
                }

                if (this.jMessageIdAvailable)
                {
                    // Shown as hex with a "0x" prefix. Priority 3, PGN 61444 and source address 0
                    // give 0x0CF00400.
                    this.Page.SetText("PgnCanIdTextBox", "0x" + FormatExtensions.Format(jMessageId, true));
                }
                else
                {
                    // Clears the ID when one of the two values is not set, instead of showing a
                    // partial ID.
                    this.Page.SetText("PgnCanIdTextBox", "");
                }
            }
        }

        /// <summary>
        /// Checks both PDU fields every time, even when the first fails, so each bad field gets its
        /// own error mark.
        /// </summary>
        private bool ValidateJPgnRelevantData()
        {
            var result = true;

            // PgnPduFormatTextBox
            var validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPduFormatTextBox"),
                                                                0, 255);
            this.Page.SetError("PgnPduFormatTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            // PgnPduSpecificTextBox
            validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPduSpecificTextBox"),
                                                                0, 255);
            this.Page.SetError("PgnPduSpecificTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            return result;
        }

        /// <summary>
        /// Checks priority, PGN and source address every time, setting or clearing each field's
        /// error mark, and returns false if any of them fails.
        /// </summary>
        private bool ValidateJCanIdRelevantData()
        {
            var result = true;

            //PriorityTextBox
            var validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnPriorityTextBox"),
                                                                -1, 7);
            this.Page.SetError("PgnPriorityTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            //PgnTextBox
            validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnTextBox"),
                                                            0, 262143);
            // 262143 is 2^18 - 1, the largest value of the 18-bit PGN field in the message ID.
            this.Page.SetError("PgnTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            //PgnSourceAddressTextBox
            validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnSourceAddressTextBox"),
                                                            -1, 255);
            this.Page.SetError("PgnSourceAddressTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            return result;
        }

        /// <summary>
        /// Checks only the PGN box. Its error mark is set or cleared as a side effect.
        /// </summary>
        private bool ValidateJPgnData()
        {
            var result = true;

            //PgnTextBox
            var validateResult = Validator.ValidateIntegerInput(this.Page.GetText("PgnTextBox"),
                                                                0, 262143);
            this.Page.SetError("PgnTextBox", "", validateResult.ErrorMessage);
            if (!validateResult) { result = false; }

            return result;
        }

        /// <summary>
        /// An empty message ID counts as valid and its error mark is cleared. Otherwise the text
        /// must be hex between 0 and 536870911.
        /// </summary>
        private bool ValidateJCanIdData()
        {
            var j1939MessageIdText = this.Page.GetText("PgnCanIdTextBox").Trim();

            if (j1939MessageIdText != "")
            {
                //J1939MessageIdTextBox
                var validateResult = Validator.ValidateHexInput(this.Page.GetText("PgnCanIdTextBox"),
                                                            0, 536870911);
                this.Page.SetError("PgnCanIdTextBox", "", validateResult.ErrorMessage);
                return validateResult;
            }
            else
            {
                this.Page.SetError("PgnCanIdTextBox", "", "");
                return true;
            }
        }

        /// <summary>
        /// Clears all errors on the panel.
        /// </summary>
        public void ClearErrors()
        {
            this.Page.ClearAllErrors();
        }
    }
}
