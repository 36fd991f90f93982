/*
 * Copies the game's progress between App's static fields and User's string store. AppToUser writes
 * each value, and each array element under its own "name_i" key. UserToApp reads them back in the
 * same order and then rebuilds every character's speed from the character table and the owned
 * counts. Neither call touches PlayerPrefs: User.Save writes the store and User.Load fills it.
 */
namespace SylaRiaFramework
{
	// Copies the game state between App and User.
	public class UserDataManager
	{
		public static UserDataManager instance = new UserDataManager();

		public void AppToUser()
		{
			User.SetData("floor", App.floor);
			User.SetData("stage", App.stage);
			User.SetData("loopcnt", App.loopcnt);
			User.SetData("stopFloor", App.stopFloor);
			User.SetData("prod", App.prod);
			User.SetData("prodBoostSpeed", App.prodBoostSpeed);
			User.SetData("boostTimer", App.boostTimer);
			User.SetData("spAttackTimer", App.spAttackTimer);
			User.SetData("highDamage", App.highDamage);
			User.SetData("tapCnt", App.tapCnt);
			User.SetData("touchPower", App.touchPower);
			User.SetData("friendHP", App.friendHP);
			User.SetData("charaClassNum", App.charaClassNum);
			// The length is stored, but UserToApp never reads it: it loops over the lengths App's
			// arrays have at that time, so saved elements past those lengths are ignored.
			User.SetData("charaNum_MAX", App.charaNum.Length);
			for (int i = 0; i < App.charaNum.Length; i++) {
				User.SetData("charaNum_" + i, App.charaNum[i]);
			}
			for (int i = 0; i < App.isTutorial.Length; i++) {
				User.SetData("isTutorial_" + i, App.isTutorial[i]);
			}
			for (int i = 0; i < App.cntLookedStory.Length; i++) {
				User.SetData("cntLookedStory_" + i, App.cntLookedStory[i]);
			}
		}

		public void UserToApp()
		{
			// A key missing from the store leaves the App field as it is, so a field keeps its
			// current default when the store lacks its key.
			User.GetData("floor", ref App.floor);
			User.GetData("stage", ref App.stage);
			User.GetData("loopcnt", ref App.loopcnt);
			User.GetData("stopFloor", ref App.stopFloor);
			User.GetData("prod", ref App.prod);
			User.GetData("prodBoostSpeed", ref App.prodBoostSpeed);
			User.GetData("boostTimer", ref App.boostTimer);
			User.GetData("spAttackTimer", ref App.spAttackTimer);
			User.GetData("highDamage", ref App.highDamage);
			User.GetData("tapCnt", ref App.tapCnt);
			User.GetData("touchPower", ref App.touchPower);
			User.GetData("friendHP", ref App.friendHP);
			User.GetData("charaClassNum", ref App.charaClassNum);
			for (int i = 0; i < App.charaNum.Length; i++) {
				User.GetData("charaNum_" + i, ref App.charaNum[i]);
			}
			for (int i = 0; i < App.isTutorial.Length; i++) {
				User.GetData("isTutorial_" + i, ref App.isTutorial[i]);
			}
			for (int i = 0; i < App.cntLookedStory.Length; i++) {
				User.GetData("cntLookedStory_" + i, ref App.cntLookedStory[i]);
			}

			// each character's speed: its count times its bonus (negative while locked, which the sum skips)
			for (int i = 0; i < App.charaSpeed.Length; i++) {
				// Row i of App.chara has to exist for every index of charaSpeed. For example, a
				// bonus of 2 with 3 of that character owned gives a speed of 6.
				BigDecimal bonus = 0;
				BigDecimal.TryParse(App.chara[i][(int)CHARA_CSV.BONUS], ref bonus);
				App.charaSpeed[i] = bonus * App.charaNum[i];
			}
			App.isUpdatedCharaSpeed = false;
		}
	}
}
