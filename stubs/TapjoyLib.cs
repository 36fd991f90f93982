// Stand-in for the Tapjoy SDK (offer wall, points, events): prints what was asked.
public class TapjoyLib
{
    public static TapjoyLib instance = new TapjoyLib();

    public void NotifyPid(string id)
    {
        System.Console.WriteLine("Tapjoy NotifyPid " + id);
    }

    public void GetTapPoints()
    {
        System.Console.WriteLine("Tapjoy GetTapPoints");
    }

    public void GetShowOffers()
    {
        System.Console.WriteLine("Tapjoy GetShowOffers");
    }
}
