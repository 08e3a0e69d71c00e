/*
 * Checks and serialises the settings of one CAN channel. CanChannelConfigurationClass holds the
 * scaling and measuring range shared by all formats, plus one settings object per message format.
 * ChannelMode picks which object Check validates and ToString shows, while Read and Write always
 * carry all four. Each FindError chains its rules with ??, so it returns the message of the first
 * broken rule, or null when all hold. CanRules holds the range and value-field rules the formats
 * share, and Check turns the resulting string into a ResultClass.
 */
using System;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>Message format of a CAN channel; the values are the mode combo's indexes.</summary>
    public enum CanChannelMode
    {
        /// <summary>
        /// These values also index the formats array in CanChannelConfigurationClass.ToString and
        /// select the case in FindFormatError, so their order must match the Message, Pgn, Pdo, Sdo
        /// order there.
        /// </summary>
        CanHmgCommon = 0,
        CanJ1939 = 1,
        CanOpenPdo = 2,
        CanOpenSdo = 3
    }

    /// <summary>Whether a common CAN message carries one value or several selected by a multiplexer field.</summary>
    public enum MessageFormat
    {
        Normal = 0,
        /// <summary>
        /// Only this value makes CanMessageConfigurationClass.FindError check the selector
        /// position, length and value.
        /// </summary>
        Multiple = 1
    }

    /// <summary>How the bits of a value are read: 0 unsigned integer, 1 signed integer, 2 float.</summary>
    public enum NumericFormatEnum
    {
        Unsigned = 0,
        Integer = 1,
        /// <summary>
        /// A Float value passes ValueField only with a bit length of 32 or 64.
        /// </summary>
        Float = 2
    }

    /// <summary>The range rules the CAN message formats share; each returns null when the rule holds.</summary>
    internal static class CanRules
    {
        /// <summary>
        /// Bounds are inclusive and the values are widened to long, so uint ids and negative "any"
        /// markers can be checked the same way.
        /// </summary>
        public static string OutOfRange(string what, long value, long min, long max)
        {
            return value < min || value > max ? string.Format("{0} must lie between {1} and {2}.", what, min, max) : null;
        }

        /// <summary>A value field of a message: its numeric format, start bit and length within the 64 data bits.</summary>
        public static string ValueField(int numericFormat, int position, int length, int maxLength)
        {
            // The rules run in order and ?? stops at the first message. Example: position 48 and
            // length 32 pass their own ranges but give 80 > 64, so the fourth rule reports it.
            return OutOfRange("The numeric format", numericFormat, 0, 2)
                ?? OutOfRange("The bit position", position, 0, 63)
                ?? OutOfRange("The bit length", length, 1, maxLength)
                ?? (position + length > 64 ? "The value reaches beyond the 64 data bits." : null)
                ?? (numericFormat == (int)NumericFormatEnum.Float && length != 32 && length != 64
                    ? "A float value needs a bit length of 32 or 64." : null);
        }
    }

    /// <summary>A message in the common format (mode 0): identifier, value field and optional multiplexer.</summary>
    public class CanMessageConfigurationClass
    {
        /// <summary>0 standard (11-bit id), 1 extended (29-bit id).</summary>
        public int FrameType { get; set; }

        /// <summary>
        /// The default 0x100 lies within both the 11-bit and the 29-bit id limit that FindError
        /// applies.
        /// </summary>
        public uint MessageId { get; set; } = 0x100;

        /// <summary>MessageFormat as int.</summary>
        public int MessageFormat { get; set; }

        /// <summary>NumericFormatEnum as int.</summary>
        public int NumericFormat { get; set; }

        /// <summary>0 little endian, 1 big endian.</summary>
        public int ByteOrder { get; set; }

        public int BitPosition { get; set; }

        public int BitLength { get; set; } = 16;

        public int SelectorPosition { get; set; }

        public int SelectorLength { get; set; } = 8;

        /// <summary>The multiplexer value that selects this channel's value, 0..uint.MaxValue.</summary>
        public long SelectorValue { get; set; }

        internal string FindError()
        {
            // A frame type outside 0 and 1 picks the 29-bit limit here, but the frame type rule
            // below fails first.
            uint maxId = this.FrameType == 0 ? 0x7FFu : 0x1FFFFFFFu;
            // The message id is tested against the limit of the frame type: 0x800 fails for a
            // standard frame but passes for an extended one.
            string error = CanRules.OutOfRange("The frame type", this.FrameType, 0, 1)
                ?? (this.MessageId > maxId ? string.Format("The message id of this frame type must not exceed 0x{0:X}.", maxId) : null)
                ?? CanRules.OutOfRange("The message format", this.MessageFormat, 0, 1)
                ?? CanRules.OutOfRange("The byte order", this.ByteOrder, 0, 1)
                ?? CanRules.ValueField(this.NumericFormat, this.BitPosition, this.BitLength, 64);
            // The selector fields matter only for a multiplexed message. A Normal message, or an
            // earlier error, ends the check here.
            if (error != null || this.MessageFormat != (int)Configurations.MessageFormat.Multiple)
            {
                return error;
            }
            // Because ?? evaluates its right side lazily, the shift below runs only after the
            // selector length has passed 1..32, so it stays within long. With a length of 8 the
            // selector value may be 0..255, and with 32 it may go up to uint.MaxValue.
            return CanRules.OutOfRange("The selector bit position", this.SelectorPosition, 0, 63)
                ?? CanRules.OutOfRange("The selector bit length", this.SelectorLength, 1, 32)
                ?? (this.SelectorPosition + this.SelectorLength > 64 ? "The selector reaches beyond the 64 data bits." : null)
                ?? CanRules.OutOfRange("The selector value", this.SelectorValue, 0, (1L << this.SelectorLength) - 1);
        }

        public override string ToString()
        {
            string text = "ID 0x" + this.MessageId.Format(true);
            // The property named MessageFormat hides the enum of the same name, so the enum is
            // qualified with its namespace. Only a multiplexed message gets "#" and its selector
            // value appended.
            return this.MessageFormat == (int)Configurations.MessageFormat.Multiple ? text + " #" + this.SelectorValue.Format() : text;
        }

        /// <summary>
        /// Read and Write must handle the same fields in the same order and with the same widths,
        /// or every later field of the stream shifts.
        /// </summary>
        public void Read(BufferReaderClass reader)
        {
            this.FrameType = reader.ReadSByte();
            this.MessageId = reader.ReadUInt32();
            this.MessageFormat = reader.ReadSByte();
            this.NumericFormat = reader.ReadSByte();
            this.ByteOrder = reader.ReadSByte();
            this.BitPosition = reader.ReadSByte();
            this.BitLength = reader.ReadSByte();
            this.SelectorPosition = reader.ReadSByte();
            this.SelectorLength = reader.ReadSByte();
            this.SelectorValue = reader.ReadInt64();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteSByte((sbyte)this.FrameType);
            writer.WriteUInt32(this.MessageId);
            writer.WriteSByte((sbyte)this.MessageFormat);
            writer.WriteSByte((sbyte)this.NumericFormat);
            writer.WriteSByte((sbyte)this.ByteOrder);
            writer.WriteSByte((sbyte)this.BitPosition);
            writer.WriteSByte((sbyte)this.BitLength);
            writer.WriteSByte((sbyte)this.SelectorPosition);
            writer.WriteSByte((sbyte)this.SelectorLength);
            writer.WriteInt64(this.SelectorValue);
        }
    }

    /// <summary>
    /// A J1939 parameter group (mode 1). The PGN is data page (bits 16-17), PDU format (8-15) and PDU specific
    /// (0-7); the 29-bit message id adds the priority (26-28) and the source address (0-7) around it.
    /// </summary>
    public class CanJ1939ConfigurationClass
    {
        /// <summary>0..7, -1 = any priority.</summary>
        public int Priority { get; set; } = 6;

        /// <summary>0..3 = DP/EDP 00, 10, 01, 11: bit 0 is DP, bit 1 is EDP.</summary>
        public int DataPage { get; set; }

        public int PduFormat { get; set; } = 0xF0;

        public int PduSpecific { get; set; } = 0x04;

        /// <summary>0..255, -1 = any sender.</summary>
        public int SourceAddress { get; set; }

        /// <summary>Start of the value as two digits, byte then bit, each 1..8: 23 is byte 2, bit 3.</summary>
        public int BitPosition { get; set; } = 11;

        public int BitLength { get; set; } = 16;

        /// <summary>The parameter group number made of data page, PDU format and PDU specific.</summary>
        public uint GetPgn()
        {
            // Each part is masked to its width before shifting, so a part that is too large cannot
            // spill into its neighbours. The defaults give 0 << 16 | 0xF0 << 8 | 0x04 = 0xF004,
            // which is 61444.
            return (uint)((this.DataPage & 3) << 16 | (this.PduFormat & 0xFF) << 8 | (this.PduSpecific & 0xFF));
        }

        internal string FindError()
        {
            // BitPosition 23 splits into startByte 2 and startBit 3.
            int startByte = this.BitPosition / 10;
            int startBit = this.BitPosition % 10;
            bool positionValid = startByte >= 1 && startByte <= 8 && startBit >= 1 && startBit <= 8;
            // Turns byte and bit into a zero-based bit offset: 23 gives (2 - 1) * 8 + 3 - 1 = 10,
            // and the default 11 gives 0. The result is used only after positionValid has passed
            // in the chain below.
            int start = (startByte - 1) * 8 + startBit - 1;
            // J1939 allows bit lengths from 2 to 64. Example: position 81 gives start 56, so a
            // length of 16 reaches 72 and fails the last rule.
            return CanRules.OutOfRange("The priority", this.Priority, -1, 7)
                ?? CanRules.OutOfRange("The data page", this.DataPage, 0, 3)
                ?? CanRules.OutOfRange("The PDU format", this.PduFormat, 0, 255)
                ?? CanRules.OutOfRange("The PDU specific", this.PduSpecific, 0, 255)
                ?? CanRules.OutOfRange("The source address", this.SourceAddress, -1, 255)
                ?? (positionValid ? null : "The bit position must be given as byte and bit, each from 1 to 8.")
                ?? CanRules.OutOfRange("The bit length", this.BitLength, 2, 64)
                ?? (start + this.BitLength > 64 ? "The value reaches beyond the 64 data bits." : null);
        }

        public override string ToString()
        {
            return "PGN " + this.GetPgn().Format();
        }

        public void Read(BufferReaderClass reader)
        {
            this.Priority = reader.ReadSByte();
            this.DataPage = reader.ReadSByte();
            // PDU format, PDU specific and source address are stored as Int16 because 0..255, and
            // -1 for any sender, do not fit into an sbyte.
            this.PduFormat = reader.ReadInt16();
            this.PduSpecific = reader.ReadInt16();
            this.SourceAddress = reader.ReadInt16();
            this.BitPosition = reader.ReadSByte();
            this.BitLength = reader.ReadSByte();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteSByte((sbyte)this.Priority);
            writer.WriteSByte((sbyte)this.DataPage);
            writer.WriteInt16((short)this.PduFormat);
            writer.WriteInt16((short)this.PduSpecific);
            writer.WriteInt16((short)this.SourceAddress);
            writer.WriteSByte((sbyte)this.BitPosition);
            writer.WriteSByte((sbyte)this.BitLength);
        }
    }

    /// <summary>A CANopen process data object (mode 2).</summary>
    public class CanPdoConfigurationClass
    {
        public uint CobId { get; set; } = 0x181;

        /// <summary>NumericFormatEnum as int.</summary>
        public int NumericFormat { get; set; }

        public int BitPosition { get; set; }

        public int BitLength { get; set; } = 16;

        internal string FindError()
        {
            // A COB-ID may be any value up to 0x3FFFFFFF. The value field uses the shared rules
            // with the full 64 data bits.
            return CanRules.OutOfRange("The COB-ID", this.CobId, 0, 0x3FFFFFFF)
                ?? CanRules.ValueField(this.NumericFormat, this.BitPosition, this.BitLength, 64);
        }

        public override string ToString()
        {
            return "PDO 0x" + this.CobId.Format(true);
        }

        public void Read(BufferReaderClass reader)
        {
            this.CobId = reader.ReadUInt32();
            this.NumericFormat = reader.ReadSByte();
            this.BitPosition = reader.ReadSByte();
            this.BitLength = reader.ReadSByte();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteUInt32(this.CobId);
            writer.WriteSByte((sbyte)this.NumericFormat);
            writer.WriteSByte((sbyte)this.BitPosition);
            writer.WriteSByte((sbyte)this.BitLength);
        }
    }

    /// <summary>A CANopen service data object (mode 3): an object dictionary entry read by SDO transfer.</summary>
    public class CanSdoConfigurationClass
    {
        public uint CobId { get; set; } = 0x581;

        public uint OdIndex { get; set; } = 0x6000;

        public uint OdSubindex { get; set; } = 1;

        /// <summary>0 download, 1 upload.</summary>
        public int Direction { get; set; } = 1;

        /// <summary>NumericFormatEnum as int.</summary>
        public int NumericFormat { get; set; }

        public int BitLength { get; set; } = 16;

        internal string FindError()
        {
            // An SDO value always starts at bit 0 and is at most 32 bits long. A float therefore
            // passes only with a length of 32, since 64 exceeds maxLength.
            return CanRules.OutOfRange("The COB-ID", this.CobId, 0, 0x3FFFFFFF)
                ?? CanRules.OutOfRange("The object index", this.OdIndex, 0, 0xFFFF)
                ?? CanRules.OutOfRange("The object subindex", this.OdSubindex, 0, 0xFF)
                ?? CanRules.OutOfRange("The transfer direction", this.Direction, 0, 1)
                ?? CanRules.ValueField(this.NumericFormat, 0, this.BitLength, 32);
        }

        public override string ToString()
        {
            // Shows the COB-ID, then the object index and subindex joined by a dot.
            return "SDO 0x" + this.CobId.Format(true) + " " + this.OdIndex.Format(4, true) + "." + this.OdSubindex.Format(2, true);
        }

        public void Read(BufferReaderClass reader)
        {
            this.CobId = reader.ReadUInt32();
            this.OdIndex = reader.ReadUInt32();
            this.OdSubindex = reader.ReadUInt32();
            this.Direction = reader.ReadSByte();
            this.NumericFormat = reader.ReadSByte();
            this.BitLength = reader.ReadSByte();
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteUInt32(this.CobId);
            writer.WriteUInt32(this.OdIndex);
            writer.WriteUInt32(this.OdSubindex);
            writer.WriteSByte((sbyte)this.Direction);
            writer.WriteSByte((sbyte)this.NumericFormat);
            writer.WriteSByte((sbyte)this.BitLength);
        }
    }

    /// <summary>
    /// One CAN channel: a value taken from CAN messages in one of four message formats, scaled with resolution
    /// and offset. Each format keeps its settings while another one is selected.
    /// </summary>
    public class CanChannelConfigurationClass
    {
        public bool Active { get; set; }

        /// <summary>CanChannelMode as int.</summary>
        public int ChannelMode { get; set; } = (int)CanChannelMode.CanHmgCommon;

        /// <summary>0..31 characters.</summary>
        public string Name { get; set; } = "";

        /// <summary>Value per bit of the raw value.</summary>
        public double Resolution { get; set; } = 1;

        /// <summary>Added to the scaled value.</summary>
        public double Offset { get; set; }

        public MeasuringRangeClass MeasuringRange { get; } = new MeasuringRangeClass();

        public CanMessageConfigurationClass Message { get; } = new CanMessageConfigurationClass();

        public CanJ1939ConfigurationClass Pgn { get; } = new CanJ1939ConfigurationClass();

        public CanPdoConfigurationClass Pdo { get; } = new CanPdoConfigurationClass();

        public CanSdoConfigurationClass Sdo { get; } = new CanSdoConfigurationClass();

        /// <summary>The name, scaling, measuring range and the settings of the selected message format.</summary>
        public ResultClass Check()
        {
            // The measuring range is checked before the chain, but its message is used only if the
            // name and scaling pass.
            ResultClass range = this.MeasuringRange.Check();
            // A NaN resolution or offset fails the Limit comparison and is refused here as well.
            string error = CanRules.OutOfRange("The name length", this.Name.Length, 0, 31)
                ?? (Math.Abs(this.Resolution) <= MeasuringRangeClass.Limit && Math.Abs(this.Offset) <= MeasuringRangeClass.Limit
                    ? null : "Resolution and offset must lie within ±9.999999999E9.")
                ?? (this.Resolution == 0 ? "The resolution must not be 0." : null)
                ?? (range ? null : range.ErrorMessage)
                ?? this.FindFormatError();
            // A null error means every rule held.
            return error == null ? (ResultClass)true : new ResultClass(error);
        }

        private string FindFormatError()
        {
            // A ChannelMode outside 0..3 matches no case and ends in the default message.
            switch ((CanChannelMode)this.ChannelMode)
            {
                case CanChannelMode.CanHmgCommon:
                    return this.Message.FindError();
                case CanChannelMode.CanJ1939:
                    return this.Pgn.FindError();
                case CanChannelMode.CanOpenPdo:
                    return this.Pdo.FindError();
                case CanChannelMode.CanOpenSdo:
                    return this.Sdo.FindError();
                default:
                    return "No message format is selected.";
            }
        }

        /// <summary>"Name | message | measuring range", the button text of the channel.</summary>
        public override string ToString()
        {
            // The array order follows the CanChannelMode values, so ChannelMode can index it
            // directly.
            object[] formats = { this.Message, this.Pgn, this.Pdo, this.Sdo };
            // An out-of-range mode shows "-" instead of throwing.
            string message = this.ChannelMode >= 0 && this.ChannelMode < formats.Length ? formats[this.ChannelMode].ToString() : "-";
            string text = message + " | " + this.MeasuringRange;
            return this.Name == "" ? text : this.Name + " | " + text;
        }

        /// <summary>
        /// All four format blocks are read whatever ChannelMode is, so the stream layout does not
        /// depend on the mode and each format keeps its settings.
        /// </summary>
        public void Read(BufferReaderClass reader)
        {
            this.Active = reader.ReadBoolean();
            this.ChannelMode = reader.ReadSByte();
            this.Name = reader.ReadString();
            this.Resolution = reader.ReadDouble();
            this.Offset = reader.ReadDouble();
            this.MeasuringRange.Read(reader);
            this.Message.Read(reader);
            this.Pgn.Read(reader);
            this.Pdo.Read(reader);
            this.Sdo.Read(reader);
        }

        /// <summary>
        /// Must write the same fields in the same order as Read, including the formats that are not
        /// selected.
        /// </summary>
        public void Write(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
            writer.WriteSByte((sbyte)this.ChannelMode);
            writer.WriteString(this.Name);
            writer.WriteDouble(this.Resolution);
            writer.WriteDouble(this.Offset);
            this.MeasuringRange.Write(writer);
            this.Message.Write(writer);
            this.Pgn.Write(writer);
            this.Pdo.Write(writer);
            this.Sdo.Write(writer);
        }
    }
}
