/*
 * Drives the title, operation, result, race and movie scenes through simulated time and input. It
 * checks which clips are playing, which objects are active and which scene is current. Run, Step,
 * Hold and Click from the Game and EngineHost helpers advance the engine. Input is set before
 * frames are stepped and cleared afterwards, so a press lasts exactly as long as the frames run
 * while it is set. Most tests end by asserting that EngineHost recorded no errors during the run.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

// The title, the operation screen, the result, the quit dialog and the movie.
public class ScreenTests
{
    /// <summary>
    /// Both the Start button and the drive keys are expected to lead here.
    /// </summary>
    const string Race = "Scene/Ingame_Race04";

    /// <summary>
    /// GameObject.Find returns only active objects, so this reports visibility as well as
    /// existence.
    /// </summary>
    static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// Counts the entries in Game.Sounds() that name the clip, so a test can demand exactly one
    /// start or none.
    /// </summary>
    static int Playing(string clip) { return Game.Sounds().Count(s => s == clip); }

    // Runs to the given game time (seconds since launch).
    static void RunTo(float time) { Game.Run(time - Time.time); }

    static void RightClick()
    {
        // The right button is held for one frame and then released, which is how these tests open
        // the quit dialog.
        Input.SetMouseButton(1, true);
        EngineHost.Step();
        Input.SetMouseButton(1, false);
    }

    static void HoldLeftClick(float seconds)
    {
        // The button stays down for every frame run, so the hold has a length in seconds.
        Input.SetMouseButton(0, true);
        Game.Run(seconds);
        Input.SetMouseButton(0, false);
    }

    /// <summary>
    /// The alpha of the black overlay: 0 is clear and 1 is full black.
    /// </summary>
    static float FadeAlpha { get { return Game.Get<Image>("FadeBlack").color.a; } }

    [Fact]
    public void TitlePlaysItsIntroThenLeavesForTheOperationScreenAfterFiveSeconds()
    {
        Game.Launch("/args");
        RunTo(0.3f);
        Assert.Equal(1, Playing("S002_SYS_0001"));                     // loading voice
        Assert.True(Shown("FakeLoad1") && Shown("FakeLoad2"));
        RunTo(1.5f);
        Assert.False(Shown("FakeLoad1") || Shown("FakeLoad2"));
        Assert.Equal(1, Playing("bgm00"));
        RunTo(2.1f);
        Assert.Equal(1, Playing("S002_SYS_0002"));                     // title voice
        Assert.True(Shown("GameTitle"));
        Assert.False(Shown("TruckImage") || Shown("TruckImageBg"));
        // Up to 6.1 s the title has not left on its own, so there is no arrival sound and no
        // loading base yet.
        RunTo(6.1f);
        Assert.Equal(0, Playing("arrival02"));
        Assert.False(Shown("LoadingBase"));
        RunTo(6.5f);
        Assert.Equal(1, Playing("arrival02"));
        Assert.True(Shown("LoadingBase"));
        Assert.True(FadeAlpha > 0f);                                     // fading out
        // Steps at most 120 frames, stopping as soon as the scene name changes.
        for (int i = 0; i < 120 && EngineHost.SceneName == "Scene/Start"; i++) EngineHost.Step();
        Assert.Equal("Scene/Loading", EngineHost.SceneName);
        // The swap happens at full black, and the next 0.5 s fades back to clear.
        Assert.Equal(1f, FadeAlpha);
        Game.Run(0.5f);
        Assert.Equal(0f, FadeAlpha);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TitleClickCountsOnlyAfterTheLoadingVoiceAndLeavesOnce()
    {
        Game.Launch("/args");
        HoldLeftClick(1f);                                              // voice ends at 0.8, displays hide 0.5 s later
        // At 1.2 s the hold ended before the voice finished, so it has not counted and the loading
        // displays are still up.
        Game.Run(0.2f);
        Assert.Equal(0, Playing("arrival02"));
        Assert.True(Shown("FakeLoad1"));
        // This second hold starts after the voice, so it starts the leave.
        HoldLeftClick(0.5f);
        Assert.Equal(1, Playing("arrival02"));
        Assert.True(Shown("LoadingBase"));
        Game.Run(1.5f);
        Assert.Equal("Scene/Loading", EngineHost.SceneName);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void TitleClickIsIgnoredWhileTheQuitDialogIsOpen()
    {
        Game.Launch("/args");
        Game.Run(2f);
        RightClick();
        Assert.True(Shown("QuitDialog"));
        // While the dialog is open, a left click neither plays the sound nor leaves the title.
        HoldLeftClick(0.5f);
        Assert.Equal(0, Playing("arrival02"));
        Assert.Equal("Scene/Start", EngineHost.SceneName);
    }

    [Theory]
    [InlineData("StartButton", Race)]
    [InlineData("MovieStartButton", "Scene/Movie")]
    public void OperationScreenVoicesTheTutorialAndItsButtonsLeave(string button, string scene)
    {
        Game.Launch("/args");
        Game.GoTo(GameSetting.SceneName.LOADING);
        Assert.Equal(1, Playing("S002_SYS_0002"));                     // tutorial voice
        Game.Click(button);
        // One frame lets the click take effect.
        EngineHost.Step();
        Assert.Equal(1, Playing("arrival02"));
        Game.Run(2f);
        Assert.Equal(scene, EngineHost.SceneName);
        Assert.Empty(EngineHost.Errors);
    }

    [Theory]
    [InlineData(KeyCode.Space, true)]
    [InlineData(KeyCode.S, true)]
    [InlineData(KeyCode.DownArrow, true)]
    [InlineData(KeyCode.D, true)]
    [InlineData(KeyCode.RightArrow, true)]
    [InlineData(KeyCode.A, true)]
    [InlineData(KeyCode.LeftArrow, true)]
    [InlineData(KeyCode.UpArrow, false)]
    public void OperationScreenDriveKeyHeldStartsTheRaceOnce(KeyCode key, bool bStarts)
    {
        Game.Launch("/args");
        Game.GoTo(GameSetting.SceneName.LOADING);
        // A half-second hold spans many frames, yet the arrival sound must start only once.
        // UpArrow is the one key listed that must not start the race.
        Game.Hold(key, 0.5f);
        Assert.Equal(bStarts ? 1 : 0, Playing("arrival02"));
        Game.Run(1.5f);
        Assert.Equal(bStarts ? Race : "Scene/Loading", EngineHost.SceneName);
    }

    // Digits of a result timer as mm:ss.cc, from the digit sprites' names.
    static string TimerText(int rank)
    {
        // Digits are read from the sprite names of the timer's child images. Single-character
        // entries are separators and pass through as they are, so 45.25 s reads "00:45.25".
        Transform timer = GameObject.Find("TimerBaseR" + rank).transform;
        string[] parts = { "MinutesTens", "MinutesOnes", ":", "SecondsTens", "SecondsOnes", ".", "MillisecTens", "MillisecOnes" };
        return string.Concat(parts.Select(p => p.Length == 1 ? p : timer.Find(p).GetComponent<Image>().sprite.name));
    }

    [Fact]
    public void ResultShowsTopFiveWithDatesStarsAndThisRunInGreenThenQuits()
    {
        Game.Launch("/args");
        Game.Run(1 / 60f);
        SaveManager save = Game.Manager.GetSaveManager();
        // Four times fill ranks 1 to 4, 120 twice, and rank 5 stays the 5940 s placeholder shown
        // as "99:00.00".
        foreach (float t in new[] { 45.25f, 60f, 120f, 120f }) save.SetTime(t);
        // This run's 120 s equals ranks 3 and 4, and only rank 3 is marked.
        Game.Manager.SetResultTime(120f);
        Game.GoTo(GameSetting.SceneName.RESULT);
        Assert.Equal(new[] { "00:45.25", "01:00.00", "02:00.00", "02:00.00", "99:00.00" }, Enumerable.Range(1, 5).Select(TimerText));
        Assert.Equal(save.GetDayList().Take(5), Enumerable.Range(1, 5).Select(i => Game.Get<Text>("RegistTimeR" + i).text));
        Assert.Equal(new[] { false, false, false, false, true }, save.GetDayList().Take(5).Select(d => d == "-"));
        // stars: under 60 s 3, under 120 s 2, under 600 s 1, else 0
        Assert.Equal(new[] { "star3", "star2", "star1", "star1", "star0" }, Enumerable.Range(1, 5).Select(i => Game.Get<Image>("RankStar" + i).sprite.name));
        // only the first rank equal to this run's time turns green
        Assert.Equal(new[] { false, false, true, false, false },
            Enumerable.Range(1, 5).Select(i => GameObject.Find("TimerBaseR" + i).transform.Find("SecondsOnes").GetComponent<Image>().color == Color.green));
        // The result quits on its own between 4.8 s and 5.1 s after the scene appears.
        Game.Run(4.8f);
        Assert.False(EngineHost.HasQuit);
        Game.Run(0.3f);
        Assert.True(EngineHost.HasQuit);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void QuitDialogPausesTheRaceNoResumesItWithTheLyricsOnTimeAndYesQuits()
    {
        Game.Launch("/args");
        Game.GoTo(GameSetting.SceneName.INGAME);
        Game.Run(3.5f);                                                 // the BGM's second line is due at 4 s
        DisplayTimeController timer = Game.Get<DisplayTimeController>("TimerBase");
        Transform enemy = GameObject.FindGameObjectsWithTag("Enemy")[0].transform;
        RightClick();
        Assert.True(Shown("QuitDialog"));
        Assert.Equal("ゲームを終了しますか？", Game.Get<Text>("WindowMsg").text);
        // A time scale of zero is what freezes the timer, the enemy and the lyrics below.
        Assert.Equal(0f, Time.timeScale);
        EngineHost.Step();                                              // the lane car trails its path by a frame
        float fTime = timer.getNowTime();
        Vector3 v3Enemy = enemy.position;
        // Two seconds pass while paused: the timer, the enemy and the lyric line must all stay as
        // they were.
        Game.Run(2f);
        Assert.Equal(fTime, timer.getNowTime());
        Assert.Equal(v3Enemy, enemy.position);
        Assert.Equal("la la la", Game.Get<Text>("BgmLyricText").text);
        // No closes the dialog through an animation, so the dialog is still found one frame later.
        Game.Click("NoButton");
        EngineHost.Step();
        Assert.True(Shown("QuitDialog"));                               // closing animation
        Game.Run(0.5f);
        Assert.False(Shown("QuitDialog"));
        // After closing, time runs again, so the timer and the enemy move on.
        Assert.Equal(1f, Time.timeScale);
        Assert.True(timer.getNowTime() > fTime);
        Assert.NotEqual(v3Enemy, enemy.position);
        // the pause counts as play time: the 4 s line shows right away, not 0.5 s of play later
        Assert.StartsWith("na na na", Game.Get<Text>("BgmLyricText").text);
        Assert.False(EngineHost.HasQuit);
        // the dialog opens again, and Yes quits
        RightClick();
        // The Yes button quits within a second.
        Game.Click("YesButton");
        Game.Run(1f);
        Assert.True(EngineHost.HasQuit);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MoviePlaysPausesWithTheGameAndQuitsAtItsEnd()
    {
        Game.Launch("/args");
        Game.GoTo(GameSetting.SceneName.PLAYMOVIE);
        VideoPlayer video = Game.Get<VideoPlayer>("Video Player");
        Game.Run(1f);
        long nFrame = video.frame;
        // More than 50 frames in one second shows the video is playing.
        Assert.True(nFrame > 50);
        RightClick();
        Game.Run(1f);
        // While the dialog pauses the game, the video moves on by at most two frames.
        Assert.InRange(video.frame, nFrame, nFrame + 2);
        Game.Click("NoButton");
        Game.Run(0.5f);
        // After No, the video runs again.
        Assert.True(video.frame > nFrame + 10);
        Game.Run(1f);
        // The end of the movie falls between 3.5 s and 4.5 s of play, and reaching it quits.
        Assert.False(EngineHost.HasQuit);
        Game.Run(1f);
        Assert.True(EngineHost.HasQuit);
        Assert.Equal(179, video.frame);  // the last frame
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void MovieSkipButtonQuitsAtOnce()
    {
        Game.Launch("/args");
        Game.GoTo(GameSetting.SceneName.PLAYMOVIE);
        Game.Click("MovieSkipButton");
        // One frame after the skip button is enough to quit.
        EngineHost.Step();
        Assert.True(EngineHost.HasQuit);
    }
}
