using System;
using System.Globalization;

namespace TransportLevel
{
    /// <summary>
    /// Turns the device's integer into a value with the given number of decimals, and back.
    /// </summary>
    [Serializable]
    public class ValueConverter
    {
        private readonly decimal _divisor = 1;

        public ValueConverter(int decimals)
        {
            for (var i = 0; i < decimals; i++)
                _divisor *= 10;
        }

        public object ConvertTo(int data)
        {
            return data / _divisor;
        }

        public int ConvertFrom(object value)
        {
            return (int)(Convert.ToDecimal(value, CultureInfo.InvariantCulture) * _divisor);
        }
    }
}
