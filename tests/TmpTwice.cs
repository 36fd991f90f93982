using Xunit;
public class TmpA : TestGame { [Fact] public void A() { var s = Run("wait 5", "send TutorialPopup OnClose", "wait 1", "send TutorialPopup OnClose", "wait 3", "tap HomeScene/TouchProd", "wait 1", "show"); Assert.Contains("EnemyHPText \"29/30\"", s); } }
public class TmpB : TestGame { [Fact] public void B() { var s = Run("wait 5", "show"); Assert.Contains("tutorial_popup01", s); Assert.Contains("EnemyHPText \"30/30\"", s); Assert.Contains("ProdCounter \"100\"", s);
  Host.Player.Start(dataDir); s = Run("wait 5", "show"); Assert.Contains("scene HomeScene", s); } }
