using System.Globalization;

namespace SylaRiaFramework
{
	// Number of any size with a fixed number of decimal places (gold, speed, damage, HP).
	public struct BigDecimal
	{
		public const int DECIMALS = 6;
		static readonly System.Numerics.BigInteger SCALE = System.Numerics.BigInteger.Pow(10, DECIMALS);

		// the value times SCALE
		System.Numerics.BigInteger scaled;

		BigDecimal(System.Numerics.BigInteger s)
		{
			scaled = s;
		}

		public static implicit operator BigDecimal(long v) { return new BigDecimal(v * SCALE); }
		public static implicit operator BigDecimal(float v) { return new BigDecimal(new System.Numerics.BigInteger(System.Math.Round((double)v * 1e6))); }
		public static implicit operator BigDecimal(BigInteger v) { return new BigDecimal(v.value * SCALE); }
		public static explicit operator BigInteger(BigDecimal d) { return new BigInteger(d.scaled / SCALE); }
		public static explicit operator float(BigDecimal d) { return (float)((double)d.scaled / 1e6); }

		public static BigDecimal operator +(BigDecimal a, BigDecimal b) { return new BigDecimal(a.scaled + b.scaled); }
		public static BigDecimal operator -(BigDecimal a, BigDecimal b) { return new BigDecimal(a.scaled - b.scaled); }
		public static BigDecimal operator -(BigDecimal a) { return new BigDecimal(-a.scaled); }
		public static BigDecimal operator *(BigDecimal a, BigDecimal b) { return new BigDecimal(a.scaled * b.scaled / SCALE); }
		public static bool operator <(BigDecimal a, BigDecimal b) { return a.scaled < b.scaled; }
		public static bool operator >(BigDecimal a, BigDecimal b) { return a.scaled > b.scaled; }
		public static bool operator <=(BigDecimal a, BigDecimal b) { return a.scaled <= b.scaled; }
		public static bool operator >=(BigDecimal a, BigDecimal b) { return a.scaled >= b.scaled; }

		// Reads "-12.5", "300"; decimals beyond DECIMALS are cut. Leaves d as it was when s is no number.
		public static bool TryParse(string s, ref BigDecimal d)
		{
			if (s == null) return false;
			var neg = s.StartsWith("-");
			var parts = s.TrimStart('-').Split('.');
			System.Numerics.BigInteger whole, frac = 0;
			if (parts.Length > 2 || !System.Numerics.BigInteger.TryParse(parts[0], NumberStyles.None, CultureInfo.InvariantCulture, out whole)) return false;
			if (parts.Length == 2) {
				var f = (parts[1] + new string('0', DECIMALS)).Substring(0, DECIMALS);
				if (!System.Numerics.BigInteger.TryParse(f, NumberStyles.None, CultureInfo.InvariantCulture, out frac)) return false;
			}
			var v = whole * SCALE + frac;
			d = new BigDecimal(neg ? -v : v);
			return true;
		}

		// exact, as saved: "12.5", "300"
		public override string ToString()
		{
			return Format(DECIMALS, true);
		}

		// for display: at most two decimals, "12.5", "300"
		public static string DecimalToString(BigDecimal d)
		{
			return d.DecimalToString();
		}

		public string DecimalToString()
		{
			return Format(2, true);
		}

		// exactly n decimals: "2.00"
		public string ToFloatString(int n)
		{
			return Format(n, false);
		}

		string Format(int places, bool trim)
		{
			var a = System.Numerics.BigInteger.Abs(scaled);
			var frac = (a % SCALE).ToString().PadLeft(DECIMALS, '0').Substring(0, places);
			if (trim) frac = frac.TrimEnd('0');
			var s = (a / SCALE) + (frac.Length > 0 ? "." + frac : "");
			return (scaled.Sign < 0 && s.Trim('0', '.').Length > 0 ? "-" : "") + s;
		}
	}
}
