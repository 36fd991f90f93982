// Stand-in for the ad SDK wrapper (interstitials): prints the interstitial asked for.
public class AdManager
{
    public static AdManager ins = new AdManager();

    public void ShowInterstitial(string key)
    {
        System.Console.WriteLine("Interstitial " + key);
    }
}
