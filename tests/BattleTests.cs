/*
 * Drives the game through TestGame's Run script commands (wait, tap, send, show) and checks App's
 * static state, the listing that show prints, PlayerPrefs and the stub server's chip balance.
 * xUnit builds a new instance for each test, so the constructor runs before every test: it lets
 * five seconds of game time pass, marks every tutorial done and closes the tutorial popup. Goto
 * places App on a floor and carries the rabbit count in through User. Text reads a label out of
 * show's listing, and NotBuy reads the open popup's animator.
 */
using System.Text.RegularExpressions;
using ServerStub;
using SylaRiaFramework;
using UnityEngine;
using Xunit;

// The battle, tapping, buying and saving, on a game whose tutorials are done.
public class BattleTests : TestGame
{
    public BattleTests()
    {
        Run("wait 5");
        for (int i = 0; i < App.isTutorial.Length; i++) App.isTutorial[i] = true;
        foreach (var k in new[] { "backfloor", "boss", "shop", "story", "gameover" })
            PlayerPrefs.SetInt("looked_tutorial_" + k + "_popup_complete", 1);
        PlayerPrefs.SetInt("looked_tutorial_share_popup_complete", 2);
        // The tutorial flags are set first, so closing the popup here does not bring up the
        // tutorials again.
        Run("send TutorialPopup OnClose", "wait 1");
    }

    // the quoted text of the object whose path ends with name
    static string Text(string name)
    {
        // Takes the first line of show's listing that has "/name" followed by a quoted text, e.g.
        // `HomeScene/SpeedCounter "10/s"` gives 10/s. It turns the escaped \n back into real
        // newlines. With no match, Groups[1].Value is an empty string. The name goes into the
        // pattern unescaped.
        return Regex.Match(Run("show"), "/" + name + " \"([^\"]*)\"").Groups[1].Value.Replace("\\n", "\n");
    }

    // as the game stands on a floor: App's state, saved into User
    static void Goto(long floor, int stage, int loop, int rabbits)
    {
        App.floor = floor;
        App.stage = stage;
        App.loopcnt = loop;
        // LoadFloorData runs after floor, stage and loop are set, so the floor's data follows the
        // new position.
        App.LoadFloorData();
        // App is saved into User before charaNum_1 is written, so UserToApp carries the floor,
        // stage and loop just set back into App together with the rabbit count.
        UserDataManager.instance.AppToUser();
        User.SetData("charaNum_1", rabbits);
        UserDataManager.instance.UserToApp();
    }

    static bool NotBuy()
    {
        // Checks whether layer 0 of the popup in App.nowPopupObj is in its NotBuy state, which is
        // the state the tests expect after a refused purchase.
        return App.nowPopupObj.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("NotBuy");
    }

    [Fact]
    public void ProductionFellsTheEnemyAndAClearPaysMovesOnAndSaves()
    {
        // 5 rabbits at 2 each: 10 a second against the 30 HP of floor 1, the party losing 4 a second
        Goto(1, 1, 0, 5);
        // After one second: enemy 30 − 10 = 20, party 100 − 4 = 96.
        Run("wait 1");
        Assert.Equal("10/s", Text("SpeedCounter"));
        Assert.Equal(20f, (float)App.enemyHP, 0);
        Assert.Equal(96f, (float)App.friendHP, 0);
        // the counters, the battle held still
        App.isNextStageAnim = true;
        Run("wait 0.3");
        Assert.Equal(((BigInteger)App.enemyHP).ToUnitString(10) + "/30", Text("EnemyHPText"));
        Assert.Equal(((BigInteger)App.friendHP).ToUnitString(10) + "/100", Text("FriendHPText"));
        App.isNextStageAnim = false;
        // The remaining 20 HP falls in 2 s at 10 a second. The clear then pays floor 1's 10 gold
        // on top of the gold noted here.
        var gold = App.prod;
        Run("wait 2.2");
        Assert.True(App.isClearAnim);
        Assert.Equal(1, App.winCnt);
        Assert.Equal(BigDecimal.DecimalToString(gold + 10), Text("ProdCounter"));
        // Once the clear animation is over, the game is on floor 2 (40 HP). The party is healed,
        // the background is UI/2, and the User string saved in PlayerPrefs has a floor=2 line.
        Run("wait 4.5");
        Assert.Equal(2L, App.floor);
        Assert.Equal(2, App.stage);
        Assert.EndsWith("/40", Text("EnemyHPText"));
        Assert.True(App.friendHP > 96);
        Assert.Contains("[Image/UI/2]", Run("show"));
        // Both strings are wrapped in newlines, so floor=2 has to match a whole line, even when it
        // is the first or last line.
        Assert.Contains("\nfloor=2\n", "\n" + PlayerPrefs.GetString("User") + "\n");
    }

    [Fact]
    public void TheLastStageOpensNextStagePopupAndLoopsToStageOneStronger()
    {
        App.cntLookedStory[6] = 1;
        // With 20 rabbits at 2 each (40 a second) against floor 10's 400 HP, the enemy falls after
        // 10 s, inside the 15 s wait.
        Goto(10, 10, 0, 20);
        Run("wait 15");
        Assert.NotNull(GameObject.Find("NextStagePopup"));
        // While NextStagePopup is open, the stage already reads 0 and the loop count 1.
        Assert.Equal(0, App.stage);
        Assert.Equal(1, App.loopcnt);
        Run("tap NextStagePopup/Buttons/bt_next", "wait 0.5");
        Assert.Null(GameObject.Find("NextStagePopup"));
        Assert.Equal(11L, App.floor);
        Assert.Equal(1, App.stage);
        // floor 1's enemy, its HP and gold doubled for the second loop
        Assert.EndsWith("/60", Text("EnemyHPText"));
        Assert.Equal((BigDecimal)60, App.EnemyMAXHP);
        Assert.Equal((BigDecimal)20, App.enemyGold);
        // The first line of show names the current scene.
        Assert.Equal("scene HomeScene", Run("show").Split('\n')[0]);

        // stepped back onto the last stage, a clear stays on it
        Run("send HomeScene/FightBoss OnClick", "wait 15");
        // Back on floor 10 with 20 rabbits, the 400 HP falls again within 15 s. This time bt_next
        // leaves floor, stage and loop where they are.
        Assert.NotNull(GameObject.Find("NextStagePopup"));
        Run("tap NextStagePopup/Buttons/bt_next", "wait 0.5");
        Assert.Equal(10L, App.floor);
        Assert.Equal(10, App.stage);
        Assert.Equal(0, App.loopcnt);
        Assert.EndsWith("/400", Text("EnemyHPText"));
    }

    [Fact]
    public void DefeatOpensGameOverPopupWhoseNextStepsBackOnABackFloorStage()
    {
        // The continue text quotes User.chip, so the server balance is set before the defeat.
        GameServer.chip = 3;
        Goto(2, 2, 0, 0);
        // With 1 HP and no rabbits, the party falls within the 3 s wait.
        App.friendHP = 1;
        Run("wait 3");
        Assert.NotNull(GameObject.Find("GameOverPopup"));
        Assert.Equal("Back to floor 1", Text("BackMes"));
        Assert.Equal("Continue on floor 2 for 10 chips" + System.Environment.NewLine + "You have " + User.chip + " chips", Text("ContinueMes"));
        // Going back lands on floor 1 stage 1 with isNegativeFeedBack set. The enemy is at full 30
        // HP and the party is healed.
        Run("tap GameOverPopup/Back/bt_next", "wait 0.5");
        Assert.Null(GameObject.Find("GameOverPopup"));
        Assert.Equal(1L, App.floor);
        Assert.Equal(1, App.stage);
        Assert.True(App.isNegativeFeedBack);
        Assert.Equal("30/30", Text("EnemyHPText"));
        Assert.True(App.friendHP > 97);
        // "Return" goes back to the floor that was lost
        Assert.Equal("Return", Text("fight_boss_text"));
        // From floor 1, the Return label takes the player back to floor 2, with the enemy at full
        // 40 HP.
        Run("send HomeScene/FightBoss OnClick", "wait 0.5");
        Assert.Equal(2L, App.floor);
        Assert.Equal(2, App.stage);
        Assert.Equal("40/40", Text("EnemyHPText"));
    }

    [Fact]
    public void TheDebugWarpLandsOnAFloorThatEndsALoop()
    {
        // floor 20 is stage 10 of the second loop; the defeat then steps back to floor 19, stage 9
        Server.LoadBind("debug_warp_at_floor,3\ndebug_warp_goto_floor,20\ndebug_warp_getE,5000");
        Goto(3, 3, 0, 0);
        App.friendHP = 1;
        // 19 is loop 1, stage 9 (1 × 10 + 9).
        Run("wait 3", "tap GameOverPopup/Back/bt_next", "wait 0.5");
        Assert.Equal(19L, App.floor);
        Assert.Equal(9, App.stage);
        Assert.Equal(1, App.loopcnt);
        Assert.Equal("420/420", Text("EnemyHPText"));
        Assert.Equal("5000", Text("ProdCounter"));
    }

    [Fact]
    public void FightBossStepsBackAndReturnsToTheLastStageOfALoop()
    {
        Goto(20, 10, 1, 0);
        // With stopFloor at the current floor 20, the button reads Step back.
        App.stopFloor = 20;
        Run("wait 0.5");
        Assert.Equal("Step back", Text("fight_boss_text"));
        // Stepping back gives floor 19 = loop 1, stage 9, and the button changes to Return.
        Run("send HomeScene/FightBoss OnClick", "wait 0.5");
        Assert.Equal(19L, App.floor);
        Assert.Equal(9, App.stage);
        Assert.Equal(1, App.loopcnt);
        Assert.Equal("Return", Text("fight_boss_text"));
        Assert.Equal("420/420", Text("EnemyHPText"));
        // Returning lands on floor 20 with isNegativeFeedBack cleared. 800 is floor 10's 400
        // doubled for the second loop.
        Run("send HomeScene/FightBoss OnClick", "wait 0.5");
        Assert.Equal(20L, App.floor);
        Assert.Equal(10, App.stage);
        Assert.Equal(1, App.loopcnt);
        Assert.False(App.isNegativeFeedBack);
        Assert.Equal("800/800", Text("EnemyHPText"));
    }

    [Fact]
    public void FightBossClearsTheEffectsAndNewOnesStillShow()
    {
        // the hero's attack drops a tissue effect every 10 frames, 11 at most
        Goto(10, 10, 0, 0);
        // Four seconds of attacking let the hero drop more than 11 effects, so 11 shows the cap.
        Run("send Chara_0/Anim ChangeSpriteAttack", "wait 4");
        Assert.Equal(11, GameObject.FindGameObjectsWithTag("Tishibuki").Length);
        // One tap command naming ten targets; each target is its own finger. Running it twice
        // gives 20 damage numbers.
        var ten = "tap" + string.Concat(System.Linq.Enumerable.Repeat(" HomeScene/TouchProd", 10));
        Run(ten, ten, "wait 0.1");
        Assert.Equal(20, GameObject.FindGameObjectsWithTag("DamageDispNum").Length);
        // FightBoss removes every damage number within 3 s. The tissue effects are checked only to
        // still be present after that.
        Run("send HomeScene/FightBoss OnClick", "wait 3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("DamageDispNum"));
        Run(ten, ten, "wait 0.1");
        Assert.Equal(20, GameObject.FindGameObjectsWithTag("DamageDispNum").Length);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Tishibuki"));
    }

    [Fact]
    public void ATapAndTheSpecialAttackDamageTheEnemy()
    {
        Goto(1, 1, 0, 0);
        var taps = App.tapCnt;
        // One tap does the tap damage of 1: 30 → 29.
        Run("tap HomeScene/TouchProd", "wait 0.3");
        Assert.Equal(taps + 1, App.tapCnt);
        Assert.Equal("29/30", Text("EnemyHPText"));
        // a second finger's release is matched where that finger lifts
        Run("tap HomeScene/EffectGage HomeScene/TouchProd", "wait 0.3");
        Assert.Equal("28/30", Text("EnemyHPText"));
        // Lifting EffectGage now fires the special attack: 50 × 1 = 50 ≥ 28, so the enemy falls.
        Run("tap HomeScene/EffectGage", "wait 0.3");
        // 50 times the tap damage fells the enemy; the gauge starts again
        Assert.True(App.isClearAnim);
        Assert.Equal((BigDecimal)50, App.highDamage);
        Assert.True(App.spAttackTimer > 599);
    }

    [Fact]
    public void BuyingCharactersCostsGoldUnlocksTheNextAndKeepsTheLimit()
    {
        Goto(1, 1, 0, 0);
        // Sets gold to exactly 60 whatever it was: adding −prod first brings it to 0.
        App.AddProd(-App.prod + 60);
        Run("tap HomeScene/Footer/bt_home", "send CharaShopCanvas/Icons/AutoProd1 OnClick", "wait 0.5");
        Assert.StartsWith("Rabbit\nCost 50 gold\nOwned 0", Text("Mes"));
        // 60 − 50 leaves 10 gold. Owning a rabbit unlocks the fawn (slot 2 goes from −1 to 0), and
        // one rabbit gives 2 a second.
        Run("tap CharaPopup/Buttons/bt_buy", "wait 0.5");
        Assert.Equal(new[] { 1, 1, 0, -1, -2 }, App.charaNum[..5]);
        Assert.Equal(2, App.charaClassNum);
        Assert.Equal(2, App.battleCharaMap[1]);
        Assert.Equal("10", Text("ProdCounter"));
        Assert.Equal("2/s", Text("SpeedCounter"));
        // The second rabbit costs 50 × 1.15 = 57.5, which is more than the 10 gold left.
        Assert.StartsWith("Rabbit\nCost 57.5 gold\nOwned 1", Text("Mes"));
        // too little gold for the second
        Run("tap CharaPopup/Buttons/bt_buy", "wait 0.2");
        Assert.True(NotBuy());
        Assert.Equal(1, App.charaNum[1]);

        // the hero raises the tap damage
        App.AddProd(1000);
        // A second hero brings the tap damage to 2.
        Run("tap CharaPopup/Buttons/bt_close", "send CharaShopCanvas/Icons/AutoProd0 OnClick", "wait 0.5", "tap CharaPopup/Buttons/bt_buy");
        Assert.Equal(2, App.charaNum[0]);
        Assert.Equal((BigDecimal)2, App.touchPower);

        // the fox stops at its limit of 9: the ninth is sold, the tenth is not
        App.charaNum[11] = 8;
        UserDataManager.instance.AppToUser();
        Run("tap CharaPopup/Buttons/bt_close", "send CharaShopCanvas/Icons/AutoProd11 OnClick", "wait 0.5");
        // With a billion gold, cost cannot be what refuses the tenth fox; only the limit of 9 is
        // tested.
        App.AddProd(1000000000);
        Run("tap CharaPopup/Buttons/bt_buy", "wait 0.2");
        Assert.Equal(9, App.charaNum[11]);
        Assert.False(NotBuy());
        Run("tap CharaPopup/Buttons/bt_buy", "wait 0.2");
        Assert.Equal(9, App.charaNum[11]);
        Assert.True(NotBuy());
    }

    [Fact]
    public void ItemsBoughtWithGoldAndChipsReachTheGame()
    {
        Goto(1, 1, 0, 1);
        App.AddProd(-App.prod + 300);
        // Item0 costs 50 (300 → 250) and sets this timer to 0.
        App.spAttackTimer = 500;
        Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/Items/Item0 OnClick", "wait 0.5", "tap ItemPopup/Buttons/bt_buy", "wait 0.2");
        Assert.Equal(0f, App.spAttackTimer);
        Assert.Equal("250", Text("ProdCounter"));
        Assert.Null(GameObject.Find("ItemPopup"));
        // Item1 costs 200 (250 → 50) and brings the tap power to 6. A second one cannot be paid
        // from the 50 left.
        Run("send ShopCanvas/Items/Item1 OnClick", "wait 0.5", "tap ItemPopup/Buttons/bt_buy", "wait 0.2");
        Assert.Equal((BigDecimal)6, App.touchPower);
        Run("send ShopCanvas/Items/Item1 OnClick", "wait 0.5", "tap ItemPopup/Buttons/bt_buy", "wait 0.2");
        Assert.True(NotBuy());
        Assert.Equal("50", Text("ProdCounter"));

        // chips, kept on the server
        GameServer.chip = 12;
        // Item2 costs 10 of the 12 chips. The boost runs about 300 s and doubles one rabbit's 2 a
        // second to 4.
        Run("tap ItemPopup/Buttons/bt_close", "send ShopCanvas/Items/Item2 OnClick", "wait 0.5", "tap ItemPopup/Buttons/bt_buy", "wait 1");
        Assert.Equal(2L, GameServer.chip);
        Assert.InRange(App.boostTimer, 298f, 300f);
        Assert.Equal("4/s x2.00", Text("SpeedCounter"));
        Assert.Equal((BigDecimal)4, App.prodSpeed);
        // 2 chips are too few for a second Item2, and the balance stays at 2.
        Run("send ShopCanvas/Items/Item2 OnClick", "wait 0.5", "tap ItemPopup/Buttons/bt_buy", "wait 1");
        Assert.True(NotBuy());
        Assert.Equal(2L, GameServer.chip);
    }

    [Fact]
    public void BoostPopupSellsBoostsForChipsUntilTheTimerRunsOut()
    {
        Goto(1, 1, 0, 1);
        GameServer.chip = 7;
        // Seven chips are not enough for bt_buy_2. bt_buy_1 costs 5, which leaves 2, and gives a
        // boost of about 60 s.
        Run("tap HomeScene/Footer/bt_shop", "send ShopCanvas/Items/Item3 OnClick", "wait 0.5");
        Assert.NotNull(GameObject.Find("ItemPopup/Buttons/bt_buy_4"));
        Run("tap ItemPopup/Buttons/bt_buy_2", "wait 1");
        Assert.True(NotBuy());
        Run("tap ItemPopup/Buttons/bt_buy_1", "wait 1");
        Assert.Equal(2L, GameServer.chip);
        Assert.Null(GameObject.Find("ItemPopup"));
        Assert.Equal("4/s x2.00", Text("SpeedCounter"));
        Assert.InRange(App.boostTimer, 58f, 60f);
        // the multiplier ends with the timer and the speed is summed again
        User.SetData("boostTimer", 1f);
        Run("wait 1.5");
        Assert.True(App.boostTimer <= 0);
        Assert.Equal((BigDecimal)1, App.prodBoostSpeed);
        Assert.Equal("2/s", Text("SpeedCounter"));
    }

    [Fact]
    public void NumbersParseFormatAndSaveAsTheGameShowsThem()
    {
        BigDecimal d = 7;
        Assert.True(BigDecimal.TryParse("-1234.5678", ref d));
        Assert.Equal("-1234.5678", d.ToString());
        // DecimalToString cuts to two decimals and ToFloatString(3) to three, without rounding:
        // …5678 gives .56 and .567.
        Assert.Equal("-1234.56", BigDecimal.DecimalToString(d));
        Assert.Equal("-1234.567", d.ToFloatString(3));
        // A failed parse leaves d as it was.
        Assert.False(BigDecimal.TryParse("x1", ref d));
        Assert.Equal("-1234.5678", d.ToString());
        // ToUnitString(n) keeps at most n digits. For 12345678901: 11 digits fit as they are; for
        // 10 it drops three digits to 12345678K; for 2 it steps through K (8 digits) and M (5
        // digits) to 12B.
        Assert.Equal("12345678901", ((BigInteger)12345678901L).ToUnitString(11));
        Assert.Equal("12345678K", ((BigInteger)12345678901L).ToUnitString(10));
        Assert.Equal("12B", ((BigInteger)12345678901L).ToUnitString(2));

        // absent keys leave the value; values come back as they went in
        var n = 5;
        User.GetData("no_such_key", ref n);
        Assert.Equal(5, n);
        // -1234.5678 × 3 = -3703.7034. Load restores the saved value over the 0 written after
        // Save.
        User.SetData("big", d * 3);
        User.SetData("speed", 1.5f);
        User.Save();
        User.SetData("big", 0);
        User.Load();
        BigDecimal big = 0;
        var speed = 0f;
        User.GetData("big", ref big);
        User.GetData("speed", ref speed);
        Assert.Equal("-3703.7034", big.ToString());
        Assert.Equal(1.5f, speed);
    }
}
