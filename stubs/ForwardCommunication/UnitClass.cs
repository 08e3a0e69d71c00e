// Replacement for the maker's library MelriNo.ForwardCommunication.Symbols: a unit symbol such as "bar" or "l/min".
using System;

namespace MelriNo.ForwardCommunication.Symbols
{
    /// <summary>A unit symbol; two units are equal when their texts are equal.</summary>
    public class UnitClass : IEquatable<UnitClass>
    {
        /// <summary>The unit with the symbol text (null becomes the empty unit).</summary>
        public UnitClass(string symbol)
        {
            this.Symbol = symbol ?? "";
        }

        /// <summary>The symbol text, "" for the empty unit.</summary>
        public string Symbol { get; private set; }

        public static explicit operator string(UnitClass unit)
        {
            return unit == null ? null : unit.Symbol;
        }

        public static explicit operator UnitClass(string symbol)
        {
            return new UnitClass(symbol);
        }

        /// <summary>True if the other unit has the same symbol text.</summary>
        public bool Equals(UnitClass other)
        {
            return (other != null) && string.Equals(this.Symbol, other.Symbol, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return this.Equals(obj as UnitClass);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(this.Symbol);
        }

        /// <summary>The symbol text.</summary>
        public override string ToString()
        {
            return this.Symbol;
        }
    }
}
