namespace SylaRiaFramework
{
	// The game's formulas; coefficients from the constants table (App.num).
	public static class Calc
	{
		// the hero's tap damage for its count
		public static BigDecimal GetTapDamage(long n)
		{
			return (BigDecimal)App.num["tap_damage"] * n;
		}

		// a character's price grows with the count owned
		public static BigDecimal CostChara(BigDecimal baseCost, long num, int id)
		{
			return baseCost * Pow(App.num["chara_cost_rate"], num);
		}

		// the gold of the enemy on that floor
		public static BigDecimal GetEnemyGold(long floor)
		{
			long n = App.stagedata.GetLength(0) - 1;
			var row = App.stagedata[(floor - 1) % n];
			return Grow(row[(int)FLOOR.GOLD], "enemy_gold_loop_rate", (floor - 1) / n);
		}

		public static BigDecimal DamageSPAttackToEnemy()
		{
			return App.touchPower * App.num["sp_attack_rate"];
		}

		// a table value times its rate to the power of the loop count
		public static BigDecimal Grow(string value, string rateKey, long loop)
		{
			BigDecimal v = 0;
			BigDecimal.TryParse(value, ref v);
			return v * Pow(App.num[rateKey], loop);
		}

		static BigDecimal Pow(float rate, long n)
		{
			BigDecimal r = 1;
			for (long i = 0; i < n; i++) {
				r = r * rate;
			}
			return r;
		}
	}
}
