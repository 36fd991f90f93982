// Stand-in for the IGAWorks ad SDK (first-time experience events): prints what was asked.
public class AD_IGAWorks
{
    public static AD_IGAWorks instance = new AD_IGAWorks();

    public void FirstTimeExperience(string name)
    {
        System.Console.WriteLine("IGAWorks FirstTimeExperience " + name);
    }
}
