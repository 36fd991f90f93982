// Stand-in for the review/ad checkpoint SDK: prints the checkpoints; the wall button is offered only when isWallButton is set (by the host's `wall` command or a test).
public class ReviewManager
{
    public static ReviewManager instance = new ReviewManager();

    public bool isWallButton;

    public void CheckPoint_Stage(int stage)
    {
        System.Console.WriteLine("Review CheckPoint_Stage " + stage);
    }

    public void CheckPoint_Pause()
    {
        System.Console.WriteLine("Review CheckPoint_Pause");
    }

    public void CheckPoint_CharaBuy(int id, int num)
    {
        System.Console.WriteLine("Review CheckPoint_CharaBuy " + id + " " + num);
    }

    public bool InvisibleWallButton()
    {
        System.Console.WriteLine("Review InvisibleWallButton " + isWallButton);
        return isWallButton;
    }
}
