using System;
using System.Globalization;

namespace ElveRo.PG5.CustomDataType
{
	/// <summary>
	/// Two unsigned numbers kept in one property text, separated by ';', such as a label's size
	/// "98;263".
	/// </summary>
	public class UintPair
	{
		/// <exception cref="FormatException">a part is not a number</exception>
		public uint[] GetValuesFromString(string sValue)
		{
			return Array.ConvertAll(sValue.Split(';'), s => uint.Parse(s.Trim(), CultureInfo.InvariantCulture));
		}
	}
}
