/*
 * Holds what a command needs for one device parameter: the hash and optional index go into the
 * frame, and the converter scales between Value and the device's integer.
 */
using System;
using TransportLevel;

namespace Expressions
{
    /// <summary>
    /// A device parameter: its hash, optional index, converter and current value.
    /// </summary>
    [Serializable]
    public class JalmenexParameter
    {
        public JalmenexParameter(int hash, ValueConverter valueConverter)
        {
            Hash = hash;
            ValueConverter = valueConverter;
        }

        public JalmenexParameter(int hash, int index, ValueConverter valueConverter)
            : this(hash, valueConverter)
        {
            HasIndex = true;
            Index = index;
        }

        public int Hash { get; }
        public bool HasIndex { get; }
        public int Index { get; }
        public ValueConverter ValueConverter { get; }
        /// <summary>
        /// Untyped: the tests expect a decimal here after a write and a string after a
        /// read-and-check.
        /// </summary>
        public object Value { get; set; }
    }
}
