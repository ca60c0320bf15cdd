// The start: a console program that does the engine's part. It builds the first scene, runs the player loop at
// 60 frames a second of real time and carries out the commands read from standard input, one a line:
//   wait S | key NAME [S] | mouse N | click NAME | show
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    public static void Main(string[] args)
    {
        // A background thread fills this queue from standard input, so a read that is waiting for
        // the next line never holds up a frame.
        BlockingCollection<string> listCommand = new BlockingCollection<string>();
        new Thread(() =>
        {
            string strLine;
            while ((strLine = Console.ReadLine()) != null) listCommand.Add(strLine);
            // CompleteAdding at the end of input makes IsCompleted true, which lets the frame loop
            // stop once the pending waits have run out.
            listCommand.CompleteAdding();
        }) { IsBackground = true }.Start();

        EngineHost.SceneLoaded += strName => Console.WriteLine("scene: " + strName);
        Scenes.Start(args);

        // Each held key maps to the frame number at which it is released.
        Dictionary<KeyCode, int> dictRelease = new Dictionary<KeyCode, int>();
        // Commands are held back while nFrame is below nWaitUntil; nMouse is the button pressed
        // for the coming frame, or -1 for none.
        int nFrame = 0, nWaitUntil = 0, nMouse = -1;
        Stopwatch watch = Stopwatch.StartNew();
        // The first command is awaited briefly, so that piped commands come before the first frame.
        listCommand.TryTake(out string strFirst, 500);
        while (true)
        {
            string strCommand = strFirst;
            // Commands run back to back before a frame until a wait moves nWaitUntil past nFrame,
            // so "key Space" and "mouse 0" on consecutive lines reach the same frame; the awaited
            // first command runs before any queued one.
            while (nFrame >= nWaitUntil && (strCommand != null || listCommand.TryTake(out strCommand)))
            {
                Command(strCommand.Split(' ', StringSplitOptions.RemoveEmptyEntries), nFrame, ref nWaitUntil, ref nMouse, dictRelease);
                // Clearing strFirst here keeps the first command from running again on the next
                // pass.
                strFirst = strCommand = null;
            }

            EngineHost.Step();
            nFrame++;
            // A mouse button is held for exactly one step and released after it.
            if (nMouse >= 0) { Input.SetMouseButton(nMouse, false); nMouse = -1; }
            // ToList copies the due keys first, because removing entries while enumerating the
            // dictionary would throw.
            foreach (KeyCode key in dictRelease.Where(k => k.Value <= nFrame).Select(k => k.Key).ToList())
            {
                Input.SetKey(key, false);
                dictRelease.Remove(key);
            }
            // The loop ends on quit, or once input has ended, no first command is waiting and the
            // last wait has elapsed.
            if (EngineHost.HasQuit || (strFirst == null && listCommand.IsCompleted && nFrame >= nWaitUntil)) break;
            // Frame n is due n*1000/60 ms after the start, e.g. frame 60 at 1000 ms; a late frame
            // does not sleep, so slow frames are made up.
            int nSleep = (int)(nFrame * 1000 / 60 - watch.ElapsedMilliseconds);
            if (nSleep > 0) Thread.Sleep(nSleep);
        }
        Console.WriteLine(EngineHost.HasQuit ? "quit" : "input ended");
    }

    static void Command(string[] aStrPart, int nFrame, ref int nWaitUntil, ref int nMouse, Dictionary<KeyCode, int> dictRelease)
    {
        if (aStrPart.Length == 0) return;
        switch (aStrPart[0])
        {
            // For example, "wait 0.5" holds commands back for 30 frames.
            case "wait": nWaitUntil = nFrame + Frames(float.Parse(aStrPart[1], CultureInfo.InvariantCulture)); break;
            case "key":
                KeyCode key = Enum.Parse<KeyCode>(aStrPart[1], true);
                Input.SetKey(key, true);
                // A key is held for at least one step: pressed at frame 10 with release frame 11,
                // it is released right after the next step. "key Space 0.5" holds it for 30 steps.
                // Pressing a held key again replaces its release frame.
                dictRelease[key] = nFrame + Math.Max(1, aStrPart.Length > 2 ? Frames(float.Parse(aStrPart[2], CultureInfo.InvariantCulture)) : 1);
                break;
            case "mouse": nMouse = int.Parse(aStrPart[1]); Input.SetMouseButton(nMouse, true); break;
            case "click": Click(aStrPart[1]); break;
            case "show": Show(); break;
            default: Console.WriteLine("unknown command: " + string.Join(" ", aStrPart)); break;
        }
    }

    /// <summary>
    /// Seconds are rounded to the nearest frame: 1.01 s gives 60.6, so 61 frames.
    /// </summary>
    static int Frames(float fSeconds) { return (int)Math.Round(fSeconds * 60f); }

    static void Click(string strName)
    {
        Button button = GameObject.Find(strName)?.GetComponent<Button>();
        // Only a button that is found, active, enabled and interactable is clicked; any other case
        // prints a message and does nothing.
        if (button != null && button.isActiveAndEnabled && button.IsInteractable()) button.onClick.Invoke();
        else Console.WriteLine("no button to click: " + strName);
    }

    // Prints the screen: what a player would see and hear.
    static void Show()
    {
        Console.WriteLine("--- screen " + Screen.width + "x" + Screen.height + (Screen.fullScreen ? " full" : "") + ", scene " + EngineHost.SceneName
            + ", sky " + RenderSettings.skybox?.name + ", time scale " + Time.timeScale);
        foreach (GameObject gobj in EngineHost.Objects)
        {
            List<string> listPart = new List<string>();
            foreach (Component cmp in gobj.GetComponents<Component>())
            {
                if (cmp is Graphic graphic && graphic.enabled)
                {
                    // Newlines are escaped so each object stays on one output line.
                    string strWhat = graphic is Text text ? "text \"" + text.text.Replace("\n", "\\n") + "\""
                        : graphic is Image image ? "sprite " + image.sprite?.name : "image " + (graphic as RawImage)?.texture?.name;
                    listPart.Add(strWhat + " colour " + graphic.color + " alpha " + Alpha(gobj).ToString("0.00", CultureInfo.InvariantCulture));
                }
                else if (cmp is Renderer renderer && renderer.enabled) listPart.Add("model " + string.Join("/", renderer.sharedMaterials.Select(m => m.name
                    + (m.GetColor("_EmissionColor") != default(Color) ? " emission " + m.GetColor("_EmissionColor") : ""))));
                else if (cmp is Light light && light.enabled) listPart.Add("light " + light.color);
                else if (cmp is Camera camera && camera.enabled) listPart.Add("camera");
                else if (cmp is ParticleSystem particle && particle.isPlaying) listPart.Add("effect");
                else if (cmp is UnityEngine.Video.VideoPlayer video) listPart.Add("video frame " + video.frame + "/" + video.frameCount + (video.isPlaying ? " playing" : " paused"));
                else if (cmp is AudioSource audio && audio.isPlaying)
                    listPart.Add("sound " + audio.clip.name + " volume " + F(audio.volume) + " pitch " + F(audio.pitch));
            }
            // UI objects show their local position, and their rotation only when it is not zero;
            // other objects always show world position and rotation.
            string strAt = gobj.transform is RectTransform ? " at " + gobj.transform.localPosition
                + (gobj.transform.eulerAngles != Vector3.zero ? " turned " + gobj.transform.eulerAngles : "") : " at " + gobj.transform.position + " turned " + gobj.transform.eulerAngles;
            if (listPart.Count > 0) Console.WriteLine(gobj.name + strAt + ": " + string.Join(", ", listPart));
        }
        foreach (string strLabel in GUI.lastLabels) Console.WriteLine("gui: " + strLabel);
        Console.WriteLine("---");
    }

    static string F(float f) { return f.ToString("0.00", CultureInfo.InvariantCulture); }

    /// <summary>
    /// Multiplies the alphas of the enabled CanvasGroups from the object up through its parents;
    /// for example, 0.5 on a parent and 0.5 on the object give 0.25.
    /// </summary>
    static float Alpha(GameObject gobj)
    {
        float fAlpha = 1f;
        for (Transform tr = gobj.transform; tr != null; tr = tr.parent)
        {
            CanvasGroup group = tr.GetComponent<CanvasGroup>();
            if (group != null && group.enabled) fAlpha *= group.alpha;
        }
        return fAlpha;
    }
}
