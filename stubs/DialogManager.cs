// Stand-in for the phone's native dialogs: prints the dialog and keeps its callback until Answer (the host's "answer yes|no").
using System;

public class DialogManager
{
    public static DialogManager instance = new DialogManager();

    private string yes, no, submit;
    private Action<bool> callback;

    public void SetLabel(string yes, string no, string submit)
    {
        this.yes = yes;
        this.no = no;
        this.submit = submit;
    }

    public void ShowSelectDialog(string message, Action<bool> callback)
    {
        System.Console.WriteLine("Dialog \"" + message + "\" [" + yes + "/" + no + "]");
        this.callback = callback;
    }

    public void ShowSubmitDialog(string message, Action<bool> callback)
    {
        System.Console.WriteLine("Dialog \"" + message + "\" [" + submit + "]");
        this.callback = callback;
    }

    public void Answer(bool yes)
    {
        var answered = callback;
        callback = null;
        if (answered != null)
        {
            answered(yes);
        }
    }
}
