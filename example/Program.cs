// One short example of a caller's part for the scripts that no scene uses: the OK dialog, the web request and
// SaveTime. It starts the game's first scene as the host does, then calls them as a game script would:
//   dotnet run --project example -- <the launcher's argument> URL TIME...
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Example
{
    public static void Main(string[] args)
    {
        Scenes.Start(new string[0]);
        Frames(1);
        if (EngineHost.HasQuit) { Console.WriteLine("quit"); return; }

        // the OK dialog: open, click OK, wait for the close
        GameObject gobjDialog = UnityEngine.Object.Instantiate(Resources.Load("Prefab/DialogBoxOk")) as GameObject;
        DialogBoxOkController dialog = gobjDialog.GetComponent<DialogBoxOkController>();
        Frames(1);
        dialog.open("Hello from the example");
        Frames(30);
        Console.WriteLine("dialog shows \"" + gobjDialog.transform.Find("WindowMsg").GetComponent<Text>().text + "\" alpha " + gobjDialog.GetComponent<CanvasGroup>().alpha);
        gobjDialog.transform.Find("OkButton").GetComponent<Button>().onClick.Invoke();
        Console.WriteLine("answer " + dialog.getAnswer());
        while (dialog.getWindowOpen()) Frames(1);
        Console.WriteLine("dialog closed");

        // the web request: a second request while the first is busy is ignored
        WebRequestManager web = new GameObject("WebRequestManager").AddComponent<WebRequestManager>();
        Frames(1);
        web.Request(args[1]);
        web.Request(args[1]);
        while (web.IsBusy()) Frames(1);
        Console.WriteLine("responsed " + web.IsResponsed() + ", error " + web.IsError() + ", text \"" + web.GetResponseString()
            + "\", " + (web.GetResponseBinary()?.Length ?? 0) + " bytes");

        // the ranking: each time saved, then the ten ranks
        SaveManager save = GameObject.Find("GameManager").GetComponent<GameManager>().GetSaveManager();
        foreach (string strTime in args.Skip(2)) save.SaveTime(float.Parse(strTime, CultureInfo.InvariantCulture));
        for (int i = 1; i <= 10; i++) Console.WriteLine("rank " + i + ": " + save.LoadKeyData("Time" + i.ToString("00")));
    }

    // Lets frames pass, 60 a second.
    static void Frames(int nCount)
    {
        for (int i = 0; i < nCount; i++)
        {
            EngineHost.Step();
            Thread.Sleep(1000 / 60);
        }
    }
}
