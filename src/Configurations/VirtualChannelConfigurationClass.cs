/*
 * Checks and stores one computed channel's settings. A recursive-descent parser checks a formula's
 * syntax and channel ids without evaluating it. CheckFormula loads the text into the formula and
 * position fields, which Peek, Take and the Parse methods share. ParseSum handles + and -,
 * ParseProduct * and /, ParsePower signs and right-associative ^, and ParseOperand parentheses,
 * numbers, function calls and ids. Parse errors travel as FormatException from Error and become a
 * failed ResultClass.
 */
using System;
using System.Globalization;
using System.Linq;

using MelriNo.Io;

namespace MelriNo.Hmg4k.Device.Configurations
{
    /// <summary>
    /// One virtual channel: a value the device computes with a formula from other channels. A formula is made of
    /// numbers, + - * / ^, parentheses, the functions SQRT ABS LN LOG EXP SIN COS TAN and channel ids: A to H
    /// (optionally with a sensor channel number 1 to 32), I, J, K1 to K28 (CAN or HCSI channels) and the virtual
    /// channels before this one (V1 to V3).
    /// </summary>
    public class VirtualChannelConfigurationClass
    {
        /// <summary>
        /// A name here counts as a function only when '(' follows it; otherwise it is tested as a
        /// channel id and fails, e.g. "ABS" alone.
        /// </summary>
        private static readonly string[] Functions = { "SQRT", "ABS", "LN", "LOG", "EXP", "SIN", "COS", "TAN" };

        /// <summary>
        /// Parser state, reset by each CheckFormula call; the Parse methods advance position
        /// through this text.
        /// </summary>
        private string formula = "";

        private int position;

        public VirtualChannelConfigurationClass(int channelNumber)
        {
            // The number also limits which V ids IsChannelId accepts.
            this.ChannelNumber = channelNumber;
        }

        /// <summary>0..3, shown as V1..V4.</summary>
        public int ChannelNumber { get; }

        public bool Active { get; set; }

        /// <summary>0..31 characters.</summary>
        public string Name { get; set; } = "";

        /// <summary>0..127 characters.</summary>
        public string Formula { get; set; } = "";

        public MeasuringRangeClass MeasuringRange { get; } = new MeasuringRangeClass();

        /// <summary>Name, formula (which an active channel needs) and measuring range.</summary>
        public ResultClass Check()
        {
            if (this.Name.Length > 31)
            {
                return new ResultClass("The name has more than 31 characters.");
            }
            // The formula is checked with emptyAllowed false, so an empty formula fails here
            // whatever Active holds; the range is checked only after name and formula pass.
            ResultClass result = this.CheckFormula(this.Formula, false);
            return result ? this.MeasuringRange.Check() : result;
        }

        /// <summary>Checks a formula's syntax and channel ids; emptyAllowed lets "" pass.</summary>
        public ResultClass CheckFormula(string formula, bool emptyAllowed)
        {
            this.formula = formula ?? "";
            this.position = 0;
            if (this.formula.Trim() == "")
            {
                return emptyAllowed ? (ResultClass)true : new ResultClass("The formula is empty.");
            }
            try
            {
                this.ParseSum();
                // Leftover text after a complete sum is an error, e.g. "A B" stops at B.
                if (this.Peek() != '\0')
                {
                    throw this.Error("'{0}' is not expected here.", this.Peek());
                }
                return true;
            }
            catch (FormatException e)
            {
                return new ResultClass(e.Message);
            }
        }

        /// <summary>"Name = formula | measuring range", the button text of the channel.</summary>
        public override string ToString()
        {
            // An empty formula shows as "-"; e.g. name "P" and formula "A*2" give "P = A*2 | "
            // followed by the range text.
            string text = (this.Formula == "" ? "-" : this.Formula) + " | " + this.MeasuringRange;
            return this.Name == "" ? text : this.Name + " = " + text;
        }

        public void Read(BufferReaderClass reader)
        {
            // Same field order as Write; both must change together.
            this.Active = reader.ReadBoolean();
            this.Name = reader.ReadString();
            this.Formula = reader.ReadString();
            this.MeasuringRange.Read(reader);
        }

        public void Write(BufferWriterClass writer)
        {
            writer.WriteBoolean(this.Active);
            writer.WriteString(this.Name);
            writer.WriteString(this.Formula);
            this.MeasuringRange.Write(writer);
        }

        private FormatException Error(string format, params object[] args)
        {
            // position is zero-based, so adding 1 gives the 1-based column shown to the user.
            return new FormatException(string.Format("Formula, position {0}: ", this.position + 1) + string.Format(format, args));
        }

        /// <summary>The next character that is not blank; '\0' at the end.</summary>
        private char Peek()
        {
            // Peek moves position past blanks, so the Substring calls in ParseOperand start at the
            // token itself.
            while (this.position < this.formula.Length && char.IsWhiteSpace(this.formula[this.position]))
            {
                this.position++;
            }
            return this.position < this.formula.Length ? this.formula[this.position] : '\0';
        }

        private bool Take(string characters)
        {
            char next = this.Peek();
            if (next == '\0' || characters.IndexOf(next) < 0)
            {
                return false;
            }
            this.position++;
            return true;
        }

        private void ParseSum()
        {
            do
            {
                this.ParseProduct();
            }
            while (this.Take("+-"));
        }

        private void ParseProduct()
        {
            do
            {
                this.ParsePower();
            }
            while (this.Take("*/"));
        }

        private void ParsePower()
        {
            // A leading sign binds looser than ^: "-A^2" takes the sign, then parses A^2 as one
            // power.
            if (this.Take("+-"))
            {
                this.ParsePower();
                return;
            }
            this.ParseOperand();
            // Recursing after ^ makes powers right-associative: 2^3^2 groups as 2^(3^2).
            if (this.Take("^"))
            {
                this.ParsePower();
            }
        }

        private void ParseOperand()
        {
            char next = this.Peek();
            int start = this.position;
            if (this.Take("("))
            {
                this.ParseSum();
                if (!this.Take(")"))
                {
                    throw this.Error("')' is missing.");
                }
            }
            else if (char.IsDigit(next) || next == '.')
            {
                // The scan takes digits, '.', e and E, and a sign only right after e or E, so
                // "1.5e-3" is one token while "2-3" stops at '-'; blanks end the token.
                while (this.position < this.formula.Length && (char.IsDigit(this.formula[this.position]) || ".eE".IndexOf(this.formula[this.position]) >= 0
                    || ("+-".IndexOf(this.formula[this.position]) >= 0 && "eE".IndexOf(this.formula[this.position - 1]) >= 0)))
                {
                    this.position++;
                }
                double number;
                if (!double.TryParse(this.formula.Substring(start, this.position - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    // Resetting position makes the message point at the token's first character,
                    // e.g. "1e" fails at its start.
                    this.position = start;
                    throw this.Error("'{0}' is not a number.", this.formula.Substring(start).Split(' ')[0]);
                }
            }
            else if (char.IsLetter(next))
            {
                while (this.position < this.formula.Length && char.IsLetterOrDigit(this.formula[this.position]))
                {
                    this.position++;
                }
                string name = this.formula.Substring(start, this.position - start).ToUpperInvariant();
                // The function's argument must be a parenthesized expression, which the recursive
                // ParseOperand call parses.
                if (Functions.Contains(name) && this.Peek() == '(')
                {
                    this.ParseOperand();
                }
                else if (!this.IsChannelId(name))
                {
                    this.position = start;
                    throw this.Error("'{0}' is no channel this formula can use.", name);
                }
            }
            else
            {
                // The first text has no placeholder, so next is ignored there; e.g. "A+" ends too
                // early.
                throw this.Error(next == '\0' ? "The formula ends too early." : "'{0}' is not expected here.", next);
            }
        }

        /// <summary>Whether an id names a channel this virtual channel may read.</summary>
        private bool IsChannelId(string id)
        {
            int number;
            // A one-letter id gives an empty suffix, so numbered is false and id[1] is never read;
            // a suffix starting with 0, such as "K05" or "A0", is refused.
            bool numbered = int.TryParse(id.Substring(1), NumberStyles.None, CultureInfo.InvariantCulture, out number) && id[1] != '0';
            switch (id[0])
            {
                case 'A': case 'B': case 'C': case 'D': case 'E': case 'F': case 'G': case 'H':
                    return id.Length == 1 || (numbered && number <= 32);
                case 'I': case 'J':
                    return id.Length == 1;
                case 'K':
                    return numbered && number <= 28;
                case 'V':
                    // Only earlier virtual channels: for ChannelNumber 2 (V3) V1 and V2 pass, and
                    // for ChannelNumber 0 no V id passes.
                    return numbered && number <= this.ChannelNumber;
                default:
                    return false;
            }
        }
    }
}
