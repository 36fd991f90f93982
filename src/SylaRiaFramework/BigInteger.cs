namespace SylaRiaFramework
{
	// Whole number of any size (counts, floors, HP shown in units).
	public struct BigInteger
	{
		public System.Numerics.BigInteger value;

		public BigInteger(System.Numerics.BigInteger v)
		{
			value = v;
		}

		public static implicit operator BigInteger(long v) { return new BigInteger(v); }

		public static BigInteger operator -(BigInteger a, BigInteger b) { return new BigInteger(a.value - b.value); }
		public static BigInteger operator %(BigInteger a, BigInteger b) { return new BigInteger(a.value % b.value); }
		public static bool operator ==(BigInteger a, BigInteger b) { return a.value == b.value; }
		public static bool operator !=(BigInteger a, BigInteger b) { return a.value != b.value; }
		public static bool operator <(BigInteger a, BigInteger b) { return a.value < b.value; }
		public static bool operator >(BigInteger a, BigInteger b) { return a.value > b.value; }
		public static bool operator <=(BigInteger a, BigInteger b) { return a.value <= b.value; }
		public static bool operator >=(BigInteger a, BigInteger b) { return a.value >= b.value; }

		public override bool Equals(object obj) { return obj is BigInteger && ((BigInteger)obj).value == value; }
		public override int GetHashCode() { return value.GetHashCode(); }
		public override string ToString() { return value.ToString(); }

		// Up to n digits as they are; longer numbers drop three digits per unit (K, M, B, T, then e15, e18...).
		public string ToUnitString(int n)
		{
			var v = value;
			int unit = 0;
			while (System.Numerics.BigInteger.Abs(v).ToString().Length > n) {
				v /= 1000;
				unit++;
			}
			string[] units = { "", "K", "M", "B", "T" };
			return v + (unit < units.Length ? units[unit] : "e" + unit * 3);
		}
	}
}
