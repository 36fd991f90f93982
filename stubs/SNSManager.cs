// Stand-in for the social network SDK: prints the post and the size of its image, which must exist.
using System.IO;

public class SNSManager
{
    public static SNSManager instance = new SNSManager();

    public void PostToFacebook(string text, string url, string imagePath)
    {
        Post("Facebook", text, url, imagePath);
    }

    public void PostToTwitter(string text, string url, string imagePath)
    {
        Post("Twitter", text, url, imagePath);
    }

    public void PostToLINE(string text, string url, string imagePath)
    {
        Post("LINE", text, url, imagePath);
    }

    private void Post(string sns, string text, string url, string imagePath)
    {
        if (!File.Exists(imagePath))
        {
            System.Console.WriteLine("Post " + sns + " failed: no image " + imagePath);
            return;
        }

        System.Console.WriteLine("Post " + sns + " \"" + text + "\" " + url + " image " +
                                 new FileInfo(imagePath).Length + " bytes");
    }
}
