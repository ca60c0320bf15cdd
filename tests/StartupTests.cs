/*
 * Covers what happens at launch and the shared services behind every scene. It checks the options
 * read from the command line: screen size, volumes, weather and the debug log. It also checks
 * where the ranking file goes and how a corrupt one fails, and that a wrong launch argument quits,
 * both in-engine and as a separate host process. Other tests cover the fade-out, hold and fade-in
 * of a scene change, the web request manager against a local HttpListener, and the OK dialog's
 * open and close cycle. The CheckModel scene's key-driven test objects are covered too. Tests that
 * touch files use fresh temp folders, so no ranking data is shared between them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using GameSetting;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Launch options, save location, launch check, scene change, web request, OK dialog,
// test environment.
public class StartupTests
{
    /// <summary>
    /// Names of the three directional lights; a weather option must leave exactly one of them
    /// active.
    /// </summary>
    static readonly string[] Lights = { "Directional_Light_Day", "Directional_Light_Evening", "Directional_Light_Night" };

    /// <summary>
    /// Volume of the first playing source whose clip has this name. First throws if no such source
    /// is playing.
    /// </summary>
    static float Volume(string strClip)
    {
        return EngineHost.Objects.SelectMany(g => g.GetComponents<AudioSource>()).First(a => a.isPlaying && a.clip.name == strClip).volume;
    }

    /// <summary>
    /// A new GUID-named folder under the temp path for each call, so tests never share save files.
    /// </summary>
    static string NewFolder() { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName; }

    // A GetKeyDown press: down for one frame, then up for one.
    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        Game.Run(1 / 60f);
        Input.SetKey(key, false);
        Game.Run(1 / 60f);
    }

    // ---- launch options ----
    [Theory]
    [InlineData("resolution_width 1280 resolution_height 720 mstvol 50 bgmvol 80 sevol 40 vovol 60", 1280, 720, 0.3f, 0.2f, 0.4f)]
    [InlineData("", 960, 540, 1f, 0.2f, 0.6f)]  // defaults: master 100, BGM 60, SE 20, voice 100
    [InlineData("resolution_width 1280 full", 1920, 1080, 1f, 0.2f, 0.6f)]  // full takes the display's size
    public void LaunchOptionsSetScreenVolumesAndDebugLines(string strArgs, int nWidth, int nHeight, float fVoice, float fSe, float fBgm)
    {
        // The launch argument "/args" is prepended. RemoveEmptyEntries turns an empty option
        // string into just that one argument.
        string[] aArgs = ("/args " + strArgs).Split(' ', StringSplitOptions.RemoveEmptyEntries);
        Game.Launch(aArgs);
        // In the third row, "full" overrides the 1280 width with the display's 1920x1080.
        Assert.Equal((nWidth, nHeight), (Screen.width, Screen.height));
        Game.Run(0.3f);
        // Each expected volume is master times channel, as fractions of 100. In the first row,
        // master 50 times voice 60 gives 0.3, times SE 40 gives 0.2, and times BGM 80 gives 0.4.
        Assert.Equal(fVoice, Volume("S002_SYS_0001"), 3);  // the loading voice
        Game.GoTo(SceneName.INGAME);
        Assert.Equal(fSe, Volume("dump-truck-idling1"), 3);  // the engine SE
        Assert.Equal(fBgm, Volume("OpCryingTrue"), 3);  // the race BGM
        // Reading the private field through reflection fails if the field is renamed.
        var listLog = (List<string>)typeof(DrawDebugCode).GetField("listDebugLog", BindingFlags.Instance | BindingFlags.NonPublic)
            .GetValue(Game.Manager.GetComponent<DrawDebugCode>());  // no public reader
        // Every argument and both screen-size lines must appear among the logged lines.
        Assert.Subset(listLog.ToHashSet(), aArgs.Append("ScreenWidth:" + nWidth).Append("ScreenHeight:" + nHeight).ToHashSet());
        // With no options there is one argument, so 9 lines are expected; the first row's 13
        // arguments give 21.
        Assert.Equal(aArgs.Length + 8, listLog.Count);  // the program, its arguments and seven setting lines
        Assert.Empty(EngineHost.Errors);
    }

    [Theory]
    [InlineData("day", "SkyDay", "Directional_Light_Day")]
    [InlineData("evening", "SkyEvening", "Directional_Light_Evening")]
    [InlineData("night", "SkyNight", "Directional_Light_Night")]
    [InlineData("", "SkyNight", "Directional_Light_Night")]  // night when none
    public void WeatherArgumentSetsTheRaceSkyAndLight(string strWeather, string strSky, string strLight)
    {
        // Clearing the skybox first keeps one left by an earlier test from passing the check.
        RenderSettings.skybox = null;
        Game.Launch(("/args " + strWeather).Split(' ', StringSplitOptions.RemoveEmptyEntries));
        Game.GoTo(SceneName.INGAME);
        Assert.Equal(strSky, RenderSettings.skybox.name);
        Assert.Equal(new[] { strLight }, Lights.Where(n => GameObject.Find(n) != null));
        Assert.Empty(EngineHost.Errors);
    }

    // ---- save location ----
    [Theory]
    [InlineData("1", true)]
    [InlineData("0", false)]
    public void SaveDatHoldingOnePutsTheRankingUnderDocuments(string strSaveDat, bool bDocuments)
    {
        // HOME is saved so the finally block can restore it for later tests.
        string strHome = Environment.GetEnvironmentVariable("HOME");
        string strTempHome = NewFolder();
        Directory.CreateDirectory(Path.Combine(strTempHome, "Documents"));  // else Documents resolves to "" (the filesystem root)
        Environment.SetEnvironmentVariable("HOME", strTempHome);
        try
        {
            string strRoot = NewFolder();
            // Writes Game/save.dat holding "1" or "0" under the new root.
            File.WriteAllText(Path.Combine(Directory.CreateDirectory(Path.Combine(strRoot, "Game")).FullName, "save.dat"), strSaveDat);
            Game.LaunchIn(strRoot, "/args");
            Game.Run(1 / 60f);
            // Searches the whole temporary home recursively, since the exact subfolder under
            // Documents is not fixed here.
            Assert.Equal(bDocuments ? 1 : 0, Directory.GetFiles(strTempHome, "TimeData.sav", SearchOption.AllDirectories).Length);
            Assert.Equal(!bDocuments, File.Exists(Path.Combine(strRoot, "Game", "save", "TimeData.sav")));
            Assert.Empty(EngineHost.Errors);
        }
        finally { Environment.SetEnvironmentVariable("HOME", strHome); }
    }

    [Fact]
    public void CorruptRankingFileThrowsInTheManagersStartAndIsKept()
    {
        string strRoot = NewFolder();
        string strFile = Path.Combine(Directory.CreateDirectory(Path.Combine(strRoot, "Game", "save")).FullName, "TimeData.sav");
        byte[] aJunk = new byte[37];
        // A fixed seed gives the same 37 bytes on every run, and they are not a valid encrypted
        // ranking file.
        new System.Random(1).NextBytes(aJunk);
        File.WriteAllBytes(strFile, aJunk);
        Game.LaunchIn(strRoot, "/args");
        Game.Run(1 / 60f);
        // There must be exactly one error, a cryptographic one, thrown from GameManager.Start, and
        // the junk file must be left byte for byte as it was.
        Exception ex = Assert.Single(EngineHost.Errors);
        Assert.IsAssignableFrom<CryptographicException>(ex);
        Assert.Contains("GameManager.Start", ex.StackTrace);
        Assert.Equal(aJunk, File.ReadAllBytes(strFile));
    }

    // ---- launch check ----
    [Theory]
    [InlineData(new string[0], true)]
    [InlineData(new[] { "/args" }, false)]
    [InlineData(new[] { "/args2" }, true)]  // only the exact argument counts
    public void GameQuitsAtStartWithoutTheLaunchArgument(string[] aArgs, bool bQuit)
    {
        // The rows cover no arguments, the exact argument, and a near miss that must still quit.
        Game.Launch(aArgs);
        Game.Run(2 / 60f);
        Assert.Equal(bQuit, EngineHost.HasQuit);
    }

    [Fact]
    public async Task HostProcessQuitsAtOnceWithoutTheLaunchArgument()
    {
        // Runs the host as its own dotnet process, with standard input and output redirected so
        // the test can drive it and read what it prints.
        var info = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "host.dll") + "\"")
        { RedirectStandardInput = true, RedirectStandardOutput = true, UseShellExecute = false };
        using Process process = Process.Start(info);
        process.StandardInput.WriteLine("show");
        // Reading starts before the wait, so a full output pipe cannot block the child process.
        Task<string> output = process.StandardOutput.ReadToEndAsync();
        bool bExited = process.WaitForExit(15000);
        // On timeout the process is killed so it does not outlive the test, and the assert then
        // fails.
        if (!bExited) process.Kill();
        Assert.True(bExited);
        // The trimmed output must end with "quit".
        Assert.EndsWith("quit", (await output).TrimEnd());
    }

    // ---- scene change ----
    [Fact]
    public void SceneChangeFadesOutHoldsBlackAboutASecondLoadsAndFadesIn()
    {
        Game.Launch("/args");
        Game.Run(0.5f);
        Image imgBlack = Game.Get<Image>("FadeBlack");
        Assert.Equal(0f, imgBlack.color.a);
        Game.Manager.SceneChange(SceneName.LOADING);
        var listAlpha = new List<float>();
        var listScene = new List<string>();
        // Records the overlay alpha and scene name for 150 single frames.
        for (int i = 0; i < 150; i++) { EngineHost.Step(); listAlpha.Add(imgBlack.color.a); listScene.Add(EngineHost.SceneName); }
        int nBlack = listAlpha.IndexOf(1f);
        int nLoaded = listScene.IndexOf("Scene/Loading");
        Assert.InRange(nBlack, 17, 22);  // a third of a second, rising
        // Zip pairs each alpha with the next one, so the fade must rise strictly up to the first
        // full-black frame.
        Assert.True(listAlpha.Take(nBlack).Zip(listAlpha.Skip(1)).All(p => p.First < p.Second));
        // At 60 frames a second, 58 to 64 frames is about one second of black before the new scene
        // appears.
        Assert.InRange(nLoaded - nBlack, 58, 64);  // about a second of black while the scene waits
        Assert.All(listAlpha.Skip(nBlack).Take(nLoaded - nBlack), a => Assert.Equal(1f, a));
        // 18 to 24 frames after loading, the first fully clear frame arrives.
        Assert.InRange(listAlpha.IndexOf(0f) - nLoaded, 18, 24);  // back to clear
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void SceneRequestsWhileLoadingOrForTheCurrentSceneAreIgnored()
    {
        Game.Launch("/args");
        Game.Run(0.5f);
        Game.Manager.SceneChange(SceneName.LOADING);
        Game.Run(0.6f);
        // This request falls inside the black hold of the first change, and it must be dropped.
        Game.Manager.SceneChange(SceneName.RESULT);  // while loading
        Game.Run(2f);
        Assert.Equal("Scene/Loading", EngineHost.SceneName);
        // A request for the scene already shown starts no fade and no load.
        Game.Manager.SceneChange(SceneName.LOADING);  // the scene shown
        Game.Run(0.2f);
        Assert.Equal(0f, Game.Get<Image>("FadeBlack").color.a);
        Assert.False(Game.Manager.GetSceneManager().IsSceneLoading());
    }

    [Fact]
    public void TitleLoadedAgainKeepsOneManagerAndGoesOn()
    {
        Game.Launch("/args");
        Game.GoTo(SceneName.LOADING);
        Game.GoTo(SceneName.START);
        // After the title loads a second time, one object tagged GameManager remains. Eight
        // seconds later the title has left for the operation screen again.
        Assert.Single(GameObject.FindGameObjectsWithTag("GameManager"));
        Game.Run(8f);
        Assert.Equal("Scene/Loading", EngineHost.SceneName);
        Assert.Empty(EngineHost.Errors);
    }

    // ---- web request ----
    static int nServed;

    // A local server: /ok answers 200 "hello", anything else 404 "nope".
    static HttpListener Serve(out string strUrl)
    {
        // The URL is built on a port that FreePort found free just before.
        strUrl = "http://127.0.0.1:" + FreePort() + "/";
        var listener = new HttpListener();
        listener.Prefixes.Add(strUrl);
        listener.Start();
        // The counter is static, so each new server resets it.
        nServed = 0;
        // The loop serves requests on a worker task. When the listener is disposed,
        // GetContextAsync throws and the loop returns.
        Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); }
                catch { return; }
                // The count is taken on the worker task and read by the test, hence Interlocked.
                Interlocked.Increment(ref nServed);
                bool bOk = ctx.Request.Url.AbsolutePath == "/ok";
                byte[] aBody = Encoding.UTF8.GetBytes(bOk ? "hello" : "nope");
                ctx.Response.StatusCode = bOk ? 200 : 404;
                ctx.Response.OutputStream.Write(aBody);
                ctx.Response.Close();
            }
        });
        return listener;
    }

    static int FreePort()
    {
        // Port 0 asks the OS for any free port. The listener is stopped at once, so the port is
        // closed when it is returned, and a request to it fails to connect.
        var tcp = new TcpListener(IPAddress.Loopback, 0);
        tcp.Start();
        int nPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
        tcp.Stop();
        return nPort;
    }

    static WebRequestManager NewWeb()
    {
        Game.Launch("/args");
        Game.Run(1 / 60f);
        // The component is added after the game has started, and one more frame runs before it is
        // used.
        WebRequestManager web = new GameObject("Web").AddComponent<WebRequestManager>();
        Game.Run(1 / 60f);
        return web;
    }

    static void Fetch(WebRequestManager web, string strUrl)
    {
        web.Request(strUrl);
        // Pumps frames while the request is busy, sleeping 5 ms each time so the network has real
        // time to answer. It stops after 1000 rounds and then asserts that the request has
        // finished.
        for (int i = 0; i < 1000 && web.IsBusy(); i++) { Game.Run(1 / 60f); Thread.Sleep(5); }
        Assert.False(web.IsBusy());
    }

    [Fact]
    public void WebRequestFetchesThePageAndIgnoresASecondRequestWhileBusy()
    {
        using HttpListener server = Serve(out string strUrl);
        WebRequestManager web = NewWeb();
        web.Request(strUrl + "ok");
        // The second request comes while the first is still busy, so it is dropped: the server
        // sees one request and the text is the first page's.
        Fetch(web, strUrl + "missing");  // ignored: the first is still busy
        Assert.True(web.IsResponsed());
        Assert.False(web.IsError());
        Assert.Equal("hello", web.GetResponseString());
        Assert.Equal(Encoding.UTF8.GetBytes("hello"), web.GetResponseBinary());
        Assert.Equal(1, nServed);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void WebReplyOtherThan200KeepsTheOldTextAndAFailureSetsIsError()
    {
        using HttpListener server = Serve(out string strUrl);
        WebRequestManager web = NewWeb();
        Fetch(web, strUrl + "ok");
        // The 404 reply still counts as responded, but "hello" from the earlier fetch is kept.
        Fetch(web, strUrl + "missing");
        Assert.True(web.IsResponsed());
        Assert.Equal("hello", web.GetResponseString());
        // Nothing listens on a fresh closed port, so the request fails: IsError is set and
        // IsResponsed is cleared.
        Fetch(web, "http://127.0.0.1:" + FreePort() + "/");
        Assert.True(web.IsError());
        Assert.False(web.IsResponsed());
    }

    // ---- OK dialog ----
    [Fact]
    public void OkDialogShowsTheMessageAnswersTrueAndClosesAfterItsAnimation()
    {
        Game.Launch("/args");
        Game.Run(1 / 60f);
        // The dialog comes from the prefab and starts hidden at alpha 0 until opened.
        var gobj = GameObject.Instantiate(Resources.Load("Prefab/DialogBoxOk")) as GameObject;
        CanvasGroup group = gobj.GetComponent<CanvasGroup>();
        Text txtMsg = gobj.transform.Find("WindowMsg").GetComponent<Text>();
        DialogBoxOkController dialog = gobj.GetComponent<DialogBoxOkController>();
        Game.Run(1 / 60f);
        Assert.Equal(0f, group.alpha);

        dialog.open("hello");
        Game.Run(0.5f);
        Assert.Equal((1f, "hello"), (group.alpha, txtMsg.text));
        Assert.True(dialog.getWindowOpen());
        // Clicking OK sets the answer to true and hides the group at once. The window still counts
        // as open through the close animation, which ends between 0.2 s and 0.4 s.
        Game.Click("OkButton");
        Assert.True(dialog.getAnswer());
        Assert.Equal(0f, group.alpha);
        Game.Run(0.2f);
        Assert.True(dialog.getWindowOpen());  // still closing
        Game.Run(0.2f);
        Assert.False(dialog.getWindowOpen());
        dialog.open("again");
        // Opening the dialog again resets the answer to false.
        Assert.False(dialog.getAnswer());
        Assert.Empty(EngineHost.Errors);
    }

    // ---- test environment ----
    [Fact]
    public void CheckModelTurnsItsModelsAndDrivesTheCarWithTheArrows()
    {
        // Launches straight into the test scene, with no title.
        Game.Launch("Scene/CheckModel");
        Transform trCar = GameObject.Find("PlayerCar").transform;
        Game.Run(0.5f);
        Assert.InRange(GameObject.Find("TrackBalance").transform.position.y, -0.2f, 0.05f);  // settled on the ground
        Vector3 v3Settled = trCar.position;
        Game.Hold(KeyCode.RightArrow, 0.5f);
        // Half a second is 30 frames at 60 fps, which gives the expected angles of 30, 5 and 90
        // degrees.
        Assert.Equal(30f, GameObject.Find("ModelCheck").transform.eulerAngles.y, 1);  // a degree a frame
        Assert.Equal(5f, GameObject.Find("TestRotate").transform.eulerAngles.y, 1);  // ten degrees a second
        Assert.Equal(90f, trCar.eulerAngles.y, 1);  // three degrees a frame
        // Turning alone must not move the car.
        Assert.Equal(v3Settled, trCar.position);
        Game.Hold(KeyCode.UpArrow, 0.5f);
        // After the 90-degree turn the car's forward is +x: 30 units a second for 0.5 s gives 15.
        Assert.Equal(v3Settled.x + 15f, trCar.position.x, 1);  // 30 a second along its forward
        Assert.Equal(v3Settled.y, trCar.position.y, 3);
        // tilted while turned, it stands up on the ground again in one frame
        trCar.rotation = Quaternion.Euler(0, 90, 20);
        Game.Run(1 / 60f);
        Assert.Equal(0f, Vector3.Angle(Vector3.up, trCar.up), 1);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void CheckModelKeysMoveTheMeterTimerMapAndLoadingIcon()
    {
        Game.Launch("Scene/CheckModel");
        Game.Run(1 / 60f);
        Transform trNeedle = GameObject.Find("MeterNeedle").transform;
        // Pressing D on an empty meter leaves the needle at 0.
        Press(KeyCode.D);
        Assert.Equal(0f, trNeedle.eulerAngles.z, 1);  // stays at empty
        // Two U presses and one D leave the meter at 0.1 of full, which is -24 degrees, read back
        // as 336.
        Press(KeyCode.U); Press(KeyCode.U); Press(KeyCode.D);
        Assert.Equal(360f - 24f, trNeedle.eulerAngles.z, 1);  // 0.1 of -240 degrees
        // Twelve more U presses would pass full, but the needle stops at -240 degrees, read back
        // as 120.
        for (int i = 0; i < 12; i++) Press(KeyCode.U);
        Assert.Equal(120f, trNeedle.eulerAngles.z, 1);  // stays at full: -240 degrees

        Image imgSeconds = Game.Get<Image>("SecondsOnes");
        // T starts the timer and R stops it after 1.5 s. The ones digit reads 1 and still reads 1
        // after 1.5 s more, so the timer has stopped.
        Press(KeyCode.T);
        Game.Run(1.5f);
        Press(KeyCode.R);
        Assert.Equal("1", imgSeconds.sprite.name);
        Game.Run(1.5f);
        Assert.Equal("1", imgSeconds.sprite.name);

        Transform trMap = GameObject.Find("RoadMap").transform;
        float fMapY = trMap.position.y;
        // One A press moves the enemy car to z = -1 and scrolls the road map down by the same 1
        // unit.
        Press(KeyCode.A);
        Assert.Equal(-1f, GameObject.Find("EnemyCar").transform.position.z, 3);
        Assert.Equal(fMapY - 1f, trMap.position.y, 3);  // scrolled by the player's move

        Image imgLoading = Game.Get<Image>("LoadingImage");
        Press(KeyCode.L);
        var setSeen = new HashSet<string>();
        // Over 30 frames, or half a second, the loading icon shows four different sprites.
        for (int i = 0; i < 30; i++) { Game.Run(1 / 60f); setSeen.Add(imgLoading.sprite.name); }
        Assert.Equal(4, setSeen.Count);  // all four frames
        // After M, the sprite stays the same for half a second.
        Press(KeyCode.M);
        string strStopped = imgLoading.sprite.name;
        Game.Run(0.5f);
        Assert.Equal(strStopped, imgLoading.sprite.name);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TweenTestMovesAlongMovingPathTest()
    {
        Game.Launch("Scene/CheckModel");
        Transform trTween = GameObject.Find("TweenTest").transform;
        // At 5 s the object is on the first leg of the path, at x = -20. By 20.5 s it rests at the
        // path's end, (0, 0, 60).
        Game.Run(5f);
        Assert.Equal(-20f, trTween.position.x, 3);  // on the path's first leg
        Assert.InRange(trTween.position.z, 1f, 40f);
        Game.Run(15.5f);
        Assert.Equal(new Vector3(0, 0, 60), trTween.position);
        Assert.Empty(EngineHost.Errors);
    }
}
