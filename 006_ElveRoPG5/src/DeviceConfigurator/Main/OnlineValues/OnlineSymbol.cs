using System;

namespace ElveRo.PG5.DeviceConfigurator.Main.OnlineValues
{
    internal class OnlineSymbol
    {
        #region Internal methods and properties

        internal formatter.IFormatter Formatter { get; set; }

        internal int Value { get; set; }

        internal int WriteValue { get; private set; }

        internal uint Address { get; set; }

        internal Type SymType { get; private set; }

        internal string Name { get; private set; }

        internal bool IsWritable { get; private set; }

        internal string Expression { get; set; }

        internal Slot Slot { get; private set; }

        /// <summary>
        /// Construct an OnlineSymbol.
        /// </summary>
        /// <param name="name">Symbol name</param>
        /// <param name="symType">Symbol Type</param>
        /// <param name="isWritable">If true, this symbol is writable</param>
        /// <param name="slot">Slot for this symbol</param>
        internal OnlineSymbol(string name, Type symType, bool isWritable, Slot slot)
        {
            this.Name = name;
            this.SymType = symType;
            this.IsWritable = isWritable;
            this.Slot = slot;

            InitFormatter();
        }

        /// <summary>
        /// Symbols created this way have a null Slot.
        /// </summary>
        internal OnlineSymbol(string name, Type symType, bool isWritable) : this(name, symType, isWritable, null)
        {}

        private void InitFormatter()
        {
            switch (SymType)
            {
                case Type.Flag:
                    Formatter = new formatter.BinFormatter();
                    break;

                default:
                    // default to decimal
                    Formatter = new formatter.DecFormatter();
                    break;
            }
        }

        /// <summary>
        /// If symbol is register, set formatting.
        /// </summary>
        /// <param name="decimalPlace">Precision</param>
        internal void SetDecimalPoint(formatter.DecFormatter.DecimalPlace decimalPlace)
        {
            // Flags use BinFormatter, so for them the precision is silently ignored.
            if (Formatter is formatter.DecFormatter)
            {
                (Formatter as formatter.DecFormatter).DecimalPoint = decimalPlace;
            }
        }

        /// <summary>
        /// Get the symbol value, formatted.
        /// </summary>
        /// <returns></returns>
        internal string GetValueFormatted()
        {
            return Formatter.FormatValue(Value);
        }

        internal string GetWriteValueFormatted()
        {
            return Formatter.FormatValue(WriteValue);
        }

        /// <summary>
        /// Update the value contained in Symbol with value.
        /// The value is not written yet to the remote device.
        /// </summary>
        /// <param name="value">Value</param>
        /// <returns>True is value got accepted</returns>
        internal bool SetValue(string value)
        {
            try
            {
                this.Value = Formatter.GetValue(value);
            }
            catch
            {
                // Any exception from parsing is turned into false, and Value keeps its previous
                // content.
                return false;
            }

            return true;
        }

        /// <summary>
        /// Set the value, that will be written later at once.
        /// </summary>
        /// <param name="value">Value </param>
        /// <returns>True if value is correct and can be written</returns>
        internal bool SetWriteValue(string value)
        {
            try
            {
                this.WriteValue = Formatter.GetValue(value);
            }
            catch
            {
                // On failure the pending WriteValue is left unchanged, and it stays 0 until a
                // parse succeeds.
                return false;
            }

            return true;
        }

        #endregion

        protected bool Equals(OnlineSymbol other)
        {
            return Address == other.Address && SymType == other.SymType && string.Equals(Name, other.Name);
        }

        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact type check means an instance of a derived class never equals a plain
            // OnlineSymbol.
            if (obj.GetType() != this.GetType()) return false;
            return Equals((OnlineSymbol) obj);
        }

        /// <summary>
        /// Hashes the same three fields that Equals compares, so equal symbols always get equal
        /// hashes. Value, WriteValue, Formatter, Slot and Expression are left out, so they can
        /// change while the symbol sits in a hashed collection, but Address must not.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // The unchecked block lets addresses above int.MaxValue wrap to negative numbers,
                // and lets the multiplications overflow without throwing. For example, Address 1
                // with Flag (1) gives (1*397)^1 = 396 before the name is mixed in.
                int hashCode = (int) Address;
                hashCode = (hashCode*397)^(int) SymType;
                hashCode = (hashCode*397) ^ (Name != null ? Name.GetHashCode() : 0);
                return hashCode;
            }
        }

        internal enum Type
        {
            Register,
            Flag
        }
    }
}
