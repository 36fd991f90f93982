// Stand-in for the Noah offer wall SDK: the wall is offered only when isOpenWall is set (by the host's `wall` command or a test).
public class AD_NoahManager
{
    public static AD_NoahManager instance = new AD_NoahManager();

    public bool isOpenWall;

    public bool IsOpenWallCheck()
    {
        System.Console.WriteLine("Noah IsOpenWallCheck " + isOpenWall);
        return isOpenWall;
    }

    public void OpenWall()
    {
        System.Console.WriteLine("Noah OpenWall");
    }
}
