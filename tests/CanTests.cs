using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using MelriNo;
using MelriNo.Forms;
using MelriNo.Hmg4k.Device.Configurations;
using MelriNo.Hmg4k.Device.Configurations.Forms;
using MelriNo.Hmg4k.Device.Forms;
using MelriNo.Hmg4k.Jobs;
using Xunit;

namespace MelriNo.Hmg4k.Tests
{
    /// <summary>The CAN bus, CAN and HCSI channel and virtual channel pages with their jobs against the stand-in.</summary>
    public class CanTests
    {
        /// <summary>Types a text into a box and leaves it.</summary>
        private static void Type(DeviceDialogClass dialog, string name, string text)
        {
            Control box = UiClass.Find<Control>(dialog, name);
            box.Text = text;
            // Setting Text does not raise Leave, so the page's conversion code for that field runs
            // only when the leave handler is raised here; fields that recompute other fields on
            // leave must be filled through this helper.
            UiClass.Raise(box, "OnLeave");
        }

        private static SensorConfigurationClass Memory(LinkClass link)
        {
            return link.StandIn.Memory.SensorConfiguration;
        }

        /// <summary>The stand-in's active CAN and HCSI channels (it starts with some analog ports active).</summary>
        private static IEnumerable<HmgChannelClass> BusChannels(LinkClass link)
        {
            return Memory(link).GetActiveChannelList().Where(c => c.EncodedIndex >= HmgChannelClass.Encode(HmgChannelClass.CanGroup, 0)
                && c.EncodedIndex < HmgChannelClass.Encode(HmgChannelClass.VirtualGroup, 0));
        }

        [Fact]
        public void CanPageTransmitsPortSettingsAndActiveChannels()
        {
            using (LinkClass link = new LinkClass())
            {
                Memory(link).CanPort.PortMode = 2;
                Memory(link).CanChannels[5].Active = true;
                // A bit length of 0 makes channel 5 fail its check, which the refreshed page shows
                // as an error on that channel's button.
                Memory(link).CanChannels[5].Message.BitLength = 0;
                DeviceDialogClass dialog = UiClass.Dialog(link);
                CanConfigurationPageClass page = new CanConfigurationPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);

                link.Run(new ReceiveExtendedCanConfigurationJobClass(link.Device));
                page.Refresh(false);
                // Channel indexes count from 0, so "Channel5Button" belongs to CanChannels[5], the
                // one seeded with the bad bit length.
                Assert.Contains("bit length", UiClass.ErrorOf(page.Page, "Channel5Button"));
                Assert.Equal("", UiClass.ErrorOf(page.Page, "Channel4Button"));

                page.Page.SetSelectedIndex("BaudrateComboListBox", 4);
                page.Page.SetSelectedIndex("EndResistorModeComboListBox", 1);
                page.Page.SetSelectedIndex("AcknowledgeModeComboListBox", 1);
                page.Page.SetChecked("Channel4CheckBox", true);
                page.Page.SetChecked("Channel5CheckBox", false);
                // The checkbox changes swap the active channel from index 5 to index 4 before
                // UpdateData copies the controls back.
                page.UpdateData();
                link.Run(new TransmitCanConfigurationJobClass(link.Device));

                CanPortConfigurationClass port = Memory(link).CanPort;
                // PortMode stays 2 as seeded, because the page edits only baud rate, end resistor
                // and acknowledge; the other three values are the selected indexes.
                Assert.Equal(new[] { 2, 4, 1, 1 }, new[] { port.PortMode, port.Baudrate, port.EndResistorMode, port.AcknowledgeMode });
                // Single proves that unchecking channel 5 removed it, so index 4 is the only
                // active bus channel; its Id "K5" counts from one while its encoded index counts
                // from zero.
                HmgChannelClass channel = BusChannels(link).Single();
                Assert.Equal("K5", channel.Id);
                Assert.Equal(HmgChannelClass.Encode(HmgChannelClass.CanGroup, 4), channel.EncodedIndex);
            }
        }

        [Fact]
        public void CanChannelPageTransmitsCommonMessage()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                CanChannelPageClass page = new CanChannelPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);
                link.Run(new ReceiveExtendedCanConfigurationJobClass(link.Device));
                // The page is loaded with channel 2, so CanChannels[2] is where the edits must
                // land after the transmit job.
                page.Refresh(2);

                page.Page.SetSelectedIndex("ModeComboListBox", (int)CanChannelMode.CanHmgCommon);
                page.Page.SetText("NameTextBox", "Engine speed");
                page.Page.SetText("ResolutionTextBox", 0.125.Format());
                page.Page.SetSelectedIndex("FrameTypeComboListBox", 1);
                // The id is typed as hex without a prefix and is read back as 0x0CF00400, a value
                // above 0x7FF that is accepted because frame type 1 was chosen just before.
                page.Page.SetText("MessageIdTextBox", "0CF00400");
                page.Page.SetSelectedIndex("MessageFormatComboListBox", (int)MessageFormat.Multiple);
                page.Page.SetText("BitPositionTextBox", "24");
                page.Page.SetText("BitLengthTextBox", "16");
                // With the Multiple message format a selector of 4 bits allows values 0 to 15, so
                // 3 passes the check.
                page.Page.SetText("SelectorBitLengthTextBox", "4");
                page.Page.SetText("SelectorValueTextBox", "3");
                page.ValidateData();
                Assert.False(page.Page.HasError());
                page.UpdateData();
                link.Run(new TransmitExtendedCanConfigurationJobClass(link.Device));

                CanChannelConfigurationClass channel = Memory(link).CanChannels[2];
                Assert.Equal("Engine speed", channel.Name);
                Assert.Equal(0.125, channel.Resolution);
                Assert.Equal(0x0CF00400u, channel.Message.MessageId);
                // FrameType and MessageFormat both read 1 here: extended frame and
                // MessageFormat.Multiple as cast from the enum.
                Assert.Equal(new[] { 1, 1, 24, 16, 4 }, new[] { channel.Message.FrameType, channel.Message.MessageFormat,
                    channel.Message.BitPosition, channel.Message.BitLength, channel.Message.SelectorLength });
                Assert.Equal(3, channel.Message.SelectorValue);
                // Check on the transmitted channel must agree with ValidateData on the page, which
                // found no error.
                Assert.True(channel.Check());
            }
        }

        [Fact]
        public void CanChannelPageConvertsPgnAndMessageIdBothWaysAndTransmitsJ1939()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                CanChannelPageClass page = new CanChannelPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);
                page.Refresh(7);
                page.Page.SetSelectedIndex("ModeComboListBox", (int)CanChannelMode.CanJ1939);
                // Switching to J1939 on a fresh channel shows the default id 0x18F00400, which is
                // priority 6, PGN 61444 (0xF004), source address 0.
                Assert.Equal("0x18F00400", page.Page.GetText("PgnCanIdTextBox"));

                // PGN to its parts and the message id: 0x1FEEE = data page 1, PDU format 254, PDU specific 238.
                page.Page.SetText("PgnPriorityTextBox", "3");
                page.Page.SetText("PgnSourceAddressTextBox", "17");
                // Priority and source address are set first so that leaving the PGN box builds the
                // id from all three.
                Type(dialog, "PgnTextBox", "130798");
                Assert.Equal("254", page.Page.GetText("PgnPduFormatTextBox"));
                Assert.Equal("238", page.Page.GetText("PgnPduSpecificTextBox"));
                Assert.Equal(1, page.Page.GetSelectedIndex("PgnDataPageComboListBox"));
                // 0xDFEEE11 is (3 << 26) + (0x1FEEE << 8) + 17: 0xC000000 + 0x1FEEE00 + 0x11.
                Assert.Equal("0xDFEEE11", page.Page.GetText("PgnCanIdTextBox"));

                // The message id to priority, PGN, source address and the PGN's parts.
                Type(dialog, "PgnCanIdTextBox", "0x18FEF100");
                // 0x18FEF100 splits into priority 6 (bits 26 to 28), PGN (id >> 8) & 0x3FFFF =
                // 0xFEF1 = 65265, source address 0x00; the PGN gives PDU format 0xFE = 254 and PDU
                // specific 0xF1 = 241.
                Assert.Equal(new[] { "6", "65265", "0", "254", "241" }, new[] { "PgnPriorityTextBox", "PgnTextBox",
                    "PgnSourceAddressTextBox", "PgnPduFormatTextBox", "PgnPduSpecificTextBox" }.Select(page.Page.GetText));
                // Bit 16 of the PGN 0xFEF1 is clear, so the data page combo goes back to index 0.
                Assert.Equal(0, page.Page.GetSelectedIndex("PgnDataPageComboListBox"));

                // The position is typed as byte,bit; the transmitted value 21 shows it is stored
                // with the byte in the tens and the bit in the ones.
                page.Page.SetText("PgnBitPositionTextBox", "2,1");
                page.Page.SetText("PgnBitLengthTextBox", "16");
                page.ValidateData();
                Assert.False(page.Page.HasError());
                page.UpdateData();
                link.Run(new TransmitExtendedCanConfigurationJobClass(link.Device));

                CanJ1939ConfigurationClass pgn = Memory(link).CanChannels[7].Pgn;
                Assert.Equal(65265u, pgn.GetPgn());
                Assert.Equal(new[] { 6, 0, 21, 16 }, new[] { pgn.Priority, pgn.SourceAddress, pgn.BitPosition, pgn.BitLength });
                Assert.Equal((int)CanChannelMode.CanJ1939, Memory(link).CanChannels[7].ChannelMode);
            }
        }

        [Fact]
        public void CanChannelPageRefusesBadInputOnItsField()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                CanChannelPageClass page = new CanChannelPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);
                // A fresh channel 0 in its default mode is used; nothing is received first.
                page.Refresh(0);

                // "0x7G" holds a non-hex digit and 65 is over the 64 data bits, while the
                // untouched bit position must stay free of error.
                page.Page.SetText("MessageIdTextBox", "0x7G");
                page.Page.SetText("BitLengthTextBox", "65");
                page.ValidateData();
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "MessageIdTextBox"));
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "BitLengthTextBox"));
                Assert.Equal("", UiClass.ErrorOf(page.Page, "BitPositionTextBox"));

                page.Page.SetSelectedIndex("ModeComboListBox", (int)CanChannelMode.CanJ1939);
                // The bad id is refused on leave and the PGN box keeps the value from the default
                // id, 61444.
                Type(dialog, "PgnCanIdTextBox", "0x2000000G");
                Assert.NotEqual("", UiClass.ErrorOf(page.Page, "PgnCanIdTextBox"));
                Assert.Equal("61444", page.Page.GetText("PgnTextBox"));
                // "8,8" becomes 88, byte 8 bit 8, and the error message quotes that stored form.
                page.Page.SetText("PgnBitPositionTextBox", "8,8");
                page.ValidateData();
                Assert.Contains("88", UiClass.ErrorOf(page.Page, "PgnBitPositionTextBox"));
            }
        }

        [Fact]
        public void CanChannelCheckRules()
        {
            // Each case starts from a new default channel, changes only the listed fields and
            // returns Check's message, "" when the channel passes.
            Func<Action<CanChannelConfigurationClass>, string> check = change =>
            {
                CanChannelConfigurationClass channel = new CanChannelConfigurationClass();
                change(channel);
                return channel.Check().ErrorMessage;
            };
            Assert.Equal("", check(c => { }));
            // 0x800 is one above the largest standard 11-bit id, so it fails until frame type 1
            // allows it.
            Assert.Contains("0x7FF", check(c => c.Message.MessageId = 0x800));
            Assert.Equal("", check(c => { c.Message.MessageId = 0x800; c.Message.FrameType = 1; }));
            // Position 56 plus length 16 reaches bit 72, past the 64 data bits.
            Assert.Contains("64 data bits", check(c => { c.Message.BitPosition = 56; c.Message.BitLength = 16; }));
            Assert.Contains("float", check(c => c.Message.NumericFormat = (int)NumericFormatEnum.Float));
            // A 4-bit selector holds 0 to 15, so 16 fails; the next case shows the selector value
            // is ignored outside message format 1.
            Assert.Contains("selector value", check(c => { c.Message.MessageFormat = 1; c.Message.SelectorLength = 4; c.Message.SelectorValue = 16; }));
            Assert.Equal("", check(c => { c.Message.SelectorValue = 16; }));
            Assert.Contains("resolution", check(c => c.Resolution = 0));
            Assert.Contains("lower range value", check(c => c.MeasuringRange.LowerValue = 200));
            // In mode 1 the J1939 fields are checked: 88 decodes as byte 8 bit 8, which with
            // length 2 lies past the 64 data bits.
            Assert.Contains("64 data bits", check(c => { c.ChannelMode = 1; c.Pgn.BitPosition = 88; c.Pgn.BitLength = 2; }));
            // 19 decodes as byte 1 bit 9, a bit number no byte has.
            Assert.Contains("byte and bit", check(c => { c.ChannelMode = 1; c.Pgn.BitPosition = 19; }));
            Assert.Contains("bit length", check(c => { c.ChannelMode = 3; c.Sdo.BitLength = 33; }));
            // A mode outside the known ones is reported as a message format error.
            Assert.Contains("message format", check(c => c.ChannelMode = -1));
        }

        [Fact]
        public void HcsiChannelPageShowsSensorAndTransmitsName()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                CanConfigurationPageClass canPage = new CanConfigurationPageClass(dialog);
                HcsiChannelPageClass page = new HcsiChannelPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(canPage.Page);
                dialog.BaseDialog.PageBox.Add(page.Page);
                link.Run(new ReceiveExtendedCanConfigurationJobClass(link.Device));
                canPage.Refresh(false);
                // Only after the CAN port is switched to HCSI mode and transmitted does the page
                // flag that HCSI sensor data must be fetched.
                canPage.Page.SetSelectedIndex("ModeComboListBox", (int)CanPortMode.Hcsi);
                canPage.Page.SetChecked("HcsiChannel1CheckBox", true);
                canPage.UpdateData();
                link.Run(new TransmitCanConfigurationJobClass(link.Device));
                Assert.True(canPage.RefreshHcsi);

                link.Run(new ReceiveHcsiSensorInformationsJobClass(link.Device));
                canPage.Refresh(true);
                Assert.Contains("°C", canPage.Page.GetText("HcsiChannel1Button"));
                page.Refresh(1, false);
                // The page shows channel index 1 as number 2.
                Assert.Equal("2", page.Page.GetText("ChannelNumberTextBox"));
                Assert.Equal("3403", page.Page.GetText("DeviceIdTextBox"));
                Assert.Equal("921501 / S107187", page.Page.GetText("MatNrSerialNrTextBox"));
                Assert.Contains("100", page.Page.GetText("MeasuringRangeTextBox"));

                page.Page.SetText("NameTextBox", "Oil temperature");
                page.ValidateData();
                Assert.False(page.Page.HasError());
                page.UpdateData();
                link.Run(new TransmitExtendedCanConfigurationJobClass(link.Device));
                Assert.Equal("Oil temperature", Memory(link).HcsiChannels[1].Name);
                // Sending the name activates no other channel: the only bus channel is HCSI index
                // 1, and its unit comes from the sensor information.
                HmgChannelClass channel = BusChannels(link).Single();
                Assert.Equal(HmgChannelClass.Encode(HmgChannelClass.HcsiGroup, 1), channel.EncodedIndex);
                Assert.Equal("°C", channel.Unit);
            }
        }

        [Fact]
        public void VirtualChannelsPageActivatesChannels()
        {
            using (LinkClass link = new LinkClass())
            {
                // Virtual channel 2 is active with a name but no formula, which the page reports
                // as empty.
                Memory(link).VirtualChannels[2].Active = true;
                Memory(link).VirtualChannels[2].Name = "Sum";
                DeviceDialogClass dialog = UiClass.Dialog(link);
                VirtualChannelsPageClass page = new VirtualChannelsPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);
                link.Run(new ReceiveVirtualChannelsJobClass(link.Device));
                page.Refresh();
                Assert.StartsWith("Sum", page.Page.GetText("VChannel2Link"));
                Assert.Contains("empty", UiClass.ErrorOf(page.Page, "VChannel2Link"));

                // Channel 0 is switched on and channel 2 off, so exactly one of the four virtual
                // channels ends up active.
                page.Page.SetChecked("VChannel0CheckBox", true);
                page.Page.SetChecked("VChannel2CheckBox", false);
                page.UpdateData();
                link.Run(new TransmitVirtualChannelsJobClass(link.Device));
                Assert.Equal(new[] { true, false, false, false }, Memory(link).VirtualChannels.Select(c => c.Active));
            }
        }

        [Fact]
        public void VirtualChannelPageEditsNameFormulaAndRange()
        {
            using (LinkClass link = new LinkClass())
            {
                DeviceDialogClass dialog = UiClass.Dialog(link);
                VirtualChannelPageClass page = new VirtualChannelPageClass(dialog);
                dialog.BaseDialog.PageBox.Add(page.Page);
                link.Run(new ReceiveVirtualChannelsJobClass(link.Device));
                page.Refresh(1);

                // The reference 'V2' is refused and named in the message, while 'V1' in the next
                // formula is accepted.
                page.Page.SetText("FormulaTextBox", "A * (B2 - V2)");
                Assert.False(page.ValidateData());
                Assert.Contains("'V2'", UiClass.ErrorOf(page.Page, "FormulaTextBox"));
                // SQRT, brackets and the exponent form 1.5e2 are all accepted.
                page.Page.SetText("FormulaTextBox", "SQRT(A * (K3 - 1.5e2)) / V1");
                page.Page.SetText("NameTextBox", "Power");
                Assert.True(page.ValidateData());
                page.UpdateData();
                // The button click opens the range request, whose upper value is then set directly
                // and shown on the refreshed button before the transmit job.
                UiClass.Click(dialog, "MeasuringRangeButton");
                page.RequestedMeasuringRange.UpperValue = 250;
                page.RefreshMeasuringRangeButton();
                Assert.Contains("250", page.Page.GetText("MeasuringRangeButton"));
                link.Run(new TransmitVirtualChannelsJobClass(link.Device));

                VirtualChannelConfigurationClass channel = Memory(link).VirtualChannels[1];
                Assert.Equal("Power", channel.Name);
                Assert.Equal("SQRT(A * (K3 - 1.5e2)) / V1", channel.Formula);
                Assert.Equal(250, channel.MeasuringRange.UpperValue);
                // CheckFormula can be called on its own; an unclosed bracket names the missing
                // ')'.
                Assert.Contains("')'", channel.CheckFormula("(A + 2", true).ErrorMessage);
            }
        }
    }
}
