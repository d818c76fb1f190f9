using System;
using System.Text;

namespace ElveRo.PG5
{
	/// <summary>
	/// A version "major.minor.build[.revision]" as the templates, the device files and the firmware
	/// name it. Revision -1 means "not given": it is left out of the text and counts as 0 when
	/// comparing.
	/// </summary>
	public class VersionEx : ICloneable, IComparable
	{
		public static readonly VersionEx Zero = new VersionEx(0, 0, 0);
		public static readonly VersionEx MaxVersion = new VersionEx(int.MaxValue, int.MaxValue, int.MaxValue, int.MaxValue);

		public int Major { get; set; }
		public int Minor { get; set; }
		public int Build { get; set; }
		public int Revision { get; set; }

		public VersionEx() : this(0, 0, 0)
		{
		}

		public VersionEx(int major, int minor, int build) : this(major, minor, build, -1)
		{
		}

		public VersionEx(int major, int minor, int build, int revision)
		{
			Major = major;
			Minor = minor;
			Build = build;
			Revision = revision;
		}

		/// <summary>
		/// Parses two to four numbers split by separator; a missing build is 0, a missing revision
		/// -1. Throws FormatException on any other text.
		/// </summary>
		public static VersionEx Parse(string s, char separator)
		{
			VersionEx v;
			if (!TryParse(s, separator, out v))
			{
				throw new FormatException(string.Format("'{0}' is not a version.", s));
			}
			return v;
		}

		public static bool TryParse(string s, char separator, out VersionEx version)
		{
			version = null;
			string[] parts = (s ?? string.Empty).Trim().Split(separator);
			if (parts.Length < 2 || parts.Length > 4)
			{
				return false;
			}
			int[] n = new int[] { 0, 0, 0, -1 };
			for (int i = 0; i < parts.Length; i++)
			{
				if (!int.TryParse(parts[i].Trim(), out n[i]) || n[i] < 0)
				{
					return false;
				}
			}
			version = new VersionEx(n[0], n[1], n[2], n[3]);
			return true;
		}

		public object Clone()
		{
			return new VersionEx(Major, Minor, Build, Revision);
		}

		/// <returns>-1, 0 or 1</returns>
		public int CompareTo(object obj)
		{
			VersionEx other = obj as VersionEx;
			if (other == null)
			{
				return 1;
			}
			int[] a = { Major, Minor, Build, Math.Max(Revision, 0) };
			int[] b = { other.Major, other.Minor, other.Build, Math.Max(other.Revision, 0) };
			for (int i = 0; i < a.Length; i++)
			{
				if (a[i] != b[i])
				{
					return a[i] < b[i] ? -1 : 1;
				}
			}
			return 0;
		}

		public override string ToString()
		{
			return ToString('.');
		}

		public string ToString(char separator)
		{
			return ToString(separator, 0);
		}

		/// <summary>
		/// The numbers joined by separator (none if null), each padded with zeros to digits
		/// places; e.g. 1.20.3 with (null, 2) gives "012003".
		/// </summary>
		public string ToString(char? separator, int digits)
		{
			StringBuilder sb = new StringBuilder();
			int[] parts = Revision < 0 ? new int[] { Major, Minor, Build } : new int[] { Major, Minor, Build, Revision };
			for (int i = 0; i < parts.Length; i++)
			{
				if (i > 0 && separator.HasValue)
				{
					sb.Append(separator.Value);
				}
				sb.Append(parts[i].ToString().PadLeft(digits, '0'));
			}
			return sb.ToString();
		}

		public override bool Equals(object obj)
		{
			return CompareTo(obj) == 0;
		}

		public override int GetHashCode()
		{
			return (Major << 24) ^ (Minor << 16) ^ (Build << 8) ^ Math.Max(Revision, 0);
		}

		public static bool operator <(VersionEx a, VersionEx b) { return a.CompareTo(b) < 0; }
		public static bool operator >(VersionEx a, VersionEx b) { return a.CompareTo(b) > 0; }
		public static bool operator <=(VersionEx a, VersionEx b) { return a.CompareTo(b) <= 0; }
		public static bool operator >=(VersionEx a, VersionEx b) { return a.CompareTo(b) >= 0; }
		public static bool operator ==(VersionEx a, VersionEx b) { return ReferenceEquals(a, null) ? ReferenceEquals(b, null) : a.Equals(b); }
		public static bool operator !=(VersionEx a, VersionEx b) { return !(a == b); }
	}
}
