using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The race (Scene/Ingame_Race04), a straight course along +z with the goal at z=660.
public class RaceTests
{
    /// <summary>
    /// IsVoice recognises both of these clips by their shared "S002" prefix.
    /// </summary>
    const string Voice0 = "S002_SYS_0001", Voice1 = "S002_SYS_0002";

    // The race after its first frame; bEnemies false stops the enemy manager.
    static CarController Race(bool bEnemies = true)
    {
        Game.Launch("/args");
        // A fixed seed makes random choices such as spawns and bomb offsets the same on every run.
        Random.InitState(6);
        Game.GoTo(GameSetting.SceneName.INGAME);
        // The enemy manager's object is deactivated after the first frame, so any enemy already
        // placed in that frame stays.
        if (!bEnemies) Game.Manager.GetEnemyManager().SetActive(false);
        return Game.Get<CarController>("PlayerCar");
    }

    // The race once the 3-second intro is over.
    static CarController Driving(bool bEnemies = true)
    {
        CarController car = Race(bEnemies);
        // 3.1 s is the 3-second intro plus a margin of about six frames at 60 per second.
        Game.Run(3.1f);
        return car;
    }

    /// <summary>
    /// First throws when no source is playing that clip, so the call also asserts that the sound is
    /// on.
    /// </summary>
    static AudioSource Playing(string strClip) { return Game.Sources().First(a => a.isPlaying && a.clip.name == strClip); }

    // The sounds started over the given seconds (or until the condition holds), each with its time.
    static List<(float t, string clip)> Played(float seconds, System.Func<bool> until = null)
    {
        // Sources already playing are marked as seen, so only sounds started from now on are
        // listed; a source is listed once, even if it stops and starts again.
        var seen = new HashSet<AudioSource>(Game.Sources().Where(a => a.isPlaying));
        var list = new List<(float, string)>();
        // The frame count is the seconds at 60 per second, so 2.6 gives 156 frames; the condition
        // is checked before each step, so one already true gives an empty list.
        for (int i = 0; i < (int)System.Math.Round(seconds * 60) && !(until?.Invoke() ?? false); i++)
        {
            EngineHost.Step();
            // seen.Add is false for a known source, so the filter both selects and records new
            // sources; the time is taken after the step.
            foreach (AudioSource a in Game.Sources().Where(a => a.isPlaying && seen.Add(a))) list.Add((Time.time, a.clip.name));
        }
        return list;
    }

    static bool IsVoice((float t, string clip) p) { return p.clip.StartsWith("S002"); }

    static string[] Voices(List<(float t, string clip)> list) { return list.Where(IsVoice).Select(p => p.clip).ToArray(); }

    /// <summary>
    /// Only clones, which carry the "(Clone)" suffix; prefab originals in the scene are left out.
    /// </summary>
    static GameObject[] Clones(string strName) { return EngineHost.Objects.Where(g => g.name == strName + "(Clone)").ToArray(); }

    static Transform Find(string strName) { return GameObject.Find(strName).transform; }

    /// <summary>
    /// Puts the truck on the road surface at y = 0; x defaults to the course centre line.
    /// </summary>
    static void Place(CarController car, float z, float x = 0) { car.transform.position = new Vector3(x, 0, z); }

    // Back camera, main camera, cinema bars.
    static bool[] Views()
    {
        // The order here is the order of the expected arrays in the tests.
        return new[] { Game.Get<Camera>("Back Camera").enabled, Game.Get<Camera>("Main Camera").enabled,
            Game.Manager.transform.Find("Canvas/CinemaBlackUp").GetComponent<Image>().enabled };
    }

    // The camera is shaken off its anchor on the truck.
    static bool Shaking() { return Find("CameraTransform").position.x != Find("CameraRoot").position.x; }

    /// <summary>
    /// Reading materials makes this renderer's own copies, which the game changes at run time; a
    /// colour never set reads as (0,0,0,0).
    /// </summary>
    static Color Emission() { return Find("car_bed").GetComponent<Renderer>().materials.First(m => m.name.StartsWith("em_brake")).GetColor("_EmissionColor"); }

    // The timer's digits as mm:ss.c.
    static string Timer()
    {
        // Sprite.Create names each sprite after its texture, so the sprite names are the digits;
        // the fifth image gives tenths, as in "00:02.5".
        string[] a = "MinutesTens MinutesOnes SecondsTens SecondsOnes MillisecTens".Split(' ').Select(n => Game.Get<Image>(n).sprite.name).ToArray();
        return a[0] + a[1] + ":" + a[2] + a[3] + "." + a[4];
    }

    [Fact]
    public void TruckDrivesItselfToTheGoalThenTheResultScreen()
    {
        CarController car = Race();
        CanvasGroup arrival = Game.Get<CanvasGroup>("ArrivalBase");
        // Up to 900 frames, 15 s, for the arrival panel to fade fully in.
        for (int i = 0; i < 900 && arrival.alpha < 1; i++) EngineHost.Step();
        Assert.Equal(1f, arrival.alpha);
        float fTime = Game.Manager.GetResultTime();
        Assert.InRange(fTime, 10f, 11f);
        // The save folder is new, so this result is the only ranking entry.
        Assert.Equal(fTime, Game.Manager.GetSaveManager().GetRankingList()[0]);
        Assert.Equal(new[] { "OpCryingTrue", Voice1 }, Game.Sounds().OrderBy(s => s));

        // enemies stop: a spawn point put at the truck stays unused
        Transform point = Find("EnemySpawnPoint").Find("SpawnPointFree");
        // A spawn point placed on the truck would spawn at once if enemies were still coming.
        point.gameObject.SetActive(true);
        point.position = car.transform.position;
        Vector3 v3View = Find("CameraRoot").forward;
        Game.Run(1);
        Assert.Empty(Clones("EnemyCar"));
        // Over that second the camera has turned about 40 degrees from its view at the goal.
        Assert.InRange(Vector3.Angle(v3View, Find("CameraRoot").forward), 38f, 42f);
        Assert.InRange(Playing("OpCryingTrue").volume, 0.5f, 0.58f);
        Game.Run(3.8f);
        // 4.8 s after the goal the race scene remains; 2 s later the result scene has loaded.
        Assert.Equal("Scene/Ingame_Race04", EngineHost.SceneName);
        Game.Run(2);
        Assert.Equal("Scene/Result", EngineHost.SceneName);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void IntroDrivesItselfInCinemaModeThenHandsOver()
    {
        CarController car = Race(false);
        float t0 = Time.time;
        // Taken out of play so that its event does not sound during this test.
        GameObject.Find("EventArea80").SetActive(false);
        // 4 units right of centre at the start: the intro must steer back, so the truck faces
        // towards negative x.
        Place(car, 0, 4);
        Assert.Contains(Voice0, Game.Sounds());
        Game.Run(0.5f);
        Assert.Equal(new[] { true, false, true }, Views());
        Assert.Null(GameObject.Find("MeterBase"));
        Assert.True(car.transform.forward.x < 0);
        var played = Played(2.6f).Where(IsVoice).ToList();
        Assert.Equal(Voice1, played.Single().clip);
        // Voice1 comes at the end of the 3-second intro, within 0.05 s.
        Assert.InRange(played[0].t - t0, 2.95f, 3.05f);
        Assert.Equal(new[] { false, true, false }, Views());
        Assert.NotNull(GameObject.Find("MeterBase"));
        // off centre again, the truck no longer steers itself
        car.transform.rotation = Quaternion.identity;
        // Once control is handed over, a truck off centre and facing straight ahead stays at a
        // heading of 0.
        Place(car, car.transform.position.z, 4);
        Game.Run(0.5f);
        Assert.Equal(0f, car.transform.eulerAngles.y);
    }

    [Fact]
    public void BrakeLightsSmokesAndMarksThenEachStopVoiceOncePerStop()
    {
        CarController car = Driving(false);
        float fSpeed = car.GetMoveSpeed();
        Input.SetKey(KeyCode.Space, true);
        Game.Run(0.5f);
        // Half a second of braking removes at least 0.2 of speed but leaves at least 0.4.
        Assert.InRange(car.GetMoveSpeed(), 0.4f, fSpeed - 0.2f);
        Assert.Equal(Color.white, Emission());
        Assert.NotEmpty(Clones("BrakeSmoke"));
        Assert.Equal(new[] { "tire_FL", "tire_FR" }, Clones("TireTrail").Select(g => g.transform.parent.name));
        Input.SetKey(KeyCode.Space, false);
        Game.Run(1 / 60f);
        // One frame after release the brake emission is dark again.
        Assert.Equal(0f, Emission().r);
        Assert.All(Clones("TireTrail"), g => Assert.Null(g.transform.parent));

        // standing still: STOP1..3 at 1, 3 and 5 s, once each; moving again re-arms them
        Input.SetKey(KeyCode.DownArrow, true);
        // Reversing is held for 8 s, 480 frames: the truck comes to a stop and the three stop
        // voices play 2 s apart.
        var played = Played(8).Where(IsVoice).ToList();
        Assert.Equal(0f, car.GetMoveSpeed());
        Assert.Equal(new[] { Voice0, Voice1, Voice0 }, Voices(played));
        Assert.All(new[] { 1, 2 }, i => Assert.InRange(played[i].t - played[i - 1].t, 1.95f, 2.05f));
        Assert.InRange(Playing("dump-truck-idling1").pitch, 1f, 1.4f);
        Input.SetKey(KeyCode.DownArrow, false);
        Game.Run(0.5f);
        Assert.True(car.GetMoveSpeed() > 0);
        // After moving again the stop voices are re-armed: the first one plays once more within 3
        // s.
        Input.SetKey(KeyCode.S, true);
        Assert.Equal(new[] { Voice0 }, Voices(Played(3)));
        Input.SetKey(KeyCode.S, false);
    }

    [Theory]
    [InlineData(KeyCode.D, 1)]
    [InlineData(KeyCode.LeftArrow, -1)]
    public void SteeringTurnsTruckAndTyresAndSmokesPastTheDriftAngle(KeyCode key, int nSign)
    {
        CarController car = Driving(false);
        float fSpeed = car.GetMoveSpeed();
        // Engine pitch tracks 2 × speed + 1, up to 0.4 above it; at speed 0.5 it lies between 2
        // and 2.4.
        Assert.InRange(Playing("dump-truck-idling1").pitch - (fSpeed * 2 + 1), 0f, 0.4f);
        // Four frames turn the truck and its front tyre by at least 5 degrees but are short of the
        // drift angle, so there is no smoke yet.
        Game.Hold(key, 4 / 60f);
        Assert.Equal(nSign, System.Math.Sign(car.transform.forward.x));
        Assert.InRange(Vector3.Angle(Find("tire_FL").right, car.transform.right), 5f, 90f);
        Assert.Empty(Clones("BrakeSmoke"));
        // Another 0.3 s passes the drift angle: smoke appears and speed drops by more than 0.05.
        Game.Hold(key, 0.3f);
        Assert.NotEmpty(Clones("BrakeSmoke"));
        Assert.True(car.GetMoveSpeed() < fSpeed - 0.05f);
    }

    [Fact]
    public void WallAheadBacksTheTruckOffWithTheWallVoiceAtMostEveryThreeSeconds()
    {
        CarController car = Driving(false);
        float z = car.transform.position.z;
        GameObject gobjWall = new GameObject("TestWall");
        // The wall stands 3 units ahead of the ray origin along the course.
        gobjWall.transform.position = Find("RayPoint").position + new Vector3(0, 0, 3);
        gobjWall.AddComponent<BoxCollider>().size = new Vector3(4, 4, 1);
        var played = Played(1 / 60f);
        // Within one frame speed is set to exactly -0.3 and the truck has moved 0.3 units back.
        Assert.Equal(-0.3f, car.GetMoveSpeed());
        Assert.Equal(z - 0.3f, car.transform.position.z, 3);
        Assert.Equal(new[] { Voice1 }, Voices(played));
        // Over the next 3.5 s the wall voice plays once more, 3 to 3.1 s after the first.
        played = played.Concat(Played(3.5f)).Where(IsVoice).ToList();
        Assert.Equal(new[] { Voice1, Voice1 }, Voices(played));
        Assert.InRange(played[1].t - played[0].t, 3f, 3.1f);
    }

    [Fact]
    public void SideWallHalvesSpeedWithSparksAndCameraShake()
    {
        CarController car = Driving(false);
        Assert.False(Shaking());
        float fSpeed = car.GetMoveSpeed();
        // x = 13 puts the truck against the side wall.
        Place(car, car.transform.position.z, 13f);
        var played = Played(1 / 60f);
        // halved on touching (and scraped ×0.9 the same frame)
        Assert.InRange(car.GetMoveSpeed(), fSpeed * 0.45f, fSpeed / 2 + 0.01f);
        Assert.Contains("kick", played.Select(p => p.clip));
        Assert.NotEmpty(Clones("WallHit"));
        Assert.True(Shaking());
        Game.Run(0.3f);
        Assert.NotEmpty(Clones("WallSpark"));
        Assert.True(car.transform.position.x < 13f);
    }

    [Fact]
    public void TimerCountsMeterFollowsSpeedAndLyricsFollowTheBgm()
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");  // a comma for the decimal point
        try
        {
            CarController car = Race(false);
            Text lyric = Game.Get<Text>("BgmLyricText");
            Game.Run(0.4f);
            // The background music plays at 0.6 once the race has started.
            Assert.Equal(0.6f, Playing("OpCryingTrue").volume, 3);
            Assert.Equal("", lyric.text ?? "");
            Game.Run(0.3f);
            Assert.Equal("la la la", lyric.text);
            Game.Run(4.8f);
            // 5.5 s after the start, less the 3-second intro, gives 2.5 s on the timer.
            Assert.Equal("00:02.5", Timer());
            // The needle turns 240 degrees per unit of speed: speed 0.5 gives 240; at speed 0 the
            // 360 reads as 0.
            Assert.Equal(360 - 240 * car.GetMoveSpeed(), Find("MeterNeedle").eulerAngles.z, 2);
            Assert.Equal("na na na" + System.Environment.NewLine + "on the road", lyric.text);
            Game.Hold(KeyCode.Space, 2);
            Assert.Equal(0f, car.GetMoveSpeed());
            Assert.Equal(0f, Find("MeterNeedle").eulerAngles.z, 2);
            // The timer keeps counting while the truck stands: two more seconds give 4.5.
            Assert.Equal("00:04.5", Timer());
        }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    [Fact]
    public void EnemiesSpawnWithinReachOneOnItsLane()
    {
        CarController car = Race();
        GameObject lane = Clones("EnemyCar_NoCollision").Single();
        float t0 = Time.time;
        Game.Run(1);
        Assert.Equal(8f, lane.transform.position.x, 3);
        // The lane car moves along +z at 60 units per second from about z = 60, within 3 units.
        Assert.InRange(lane.transform.position.z - 60f - 60f * (Time.time - t0), -3f, 3f);
        Assert.Empty(Clones("EnemyCar"));
        Place(car, 155);
        Game.Run(1 / 60f);
        Assert.Empty(Clones("EnemyCar"));
        // Between z = 155 and 165 the truck passes a spawn trigger; the enemy appears about 90
        // units ahead, facing the truck.
        Place(car, 165);
        Game.Run(1 / 60f);
        Transform enemy = Clones("EnemyCar").Single().transform;
        Assert.Equal(180f, enemy.eulerAngles.y, 1);
        Assert.InRange(enemy.position.z, 250f, 260f);
        // lifted off the road, it falls at gravity times the frame time (and noses down a little)
        enemy.position += new Vector3(0, 5, 0);
        float y = enemy.position.y;
        Game.Run(1 / 60f);
        // One frame of gravity is 9.81 / 60, about 0.164 units, with up to 0.01 more allowed.
        Assert.InRange(y - enemy.position.y, 9.81f / 60, 9.81f / 60 + 0.01f);
    }

    [Theory]
    [InlineData(false, Voice0)]
    [InlineData(true, Voice1)]
    public void EnemyHitByTheTruckCrashesWithVoiceThenExplodesLater(bool bFromBehind, string strVoice)
    {
        Driving();
        // Taken out of play so that its event does not sound during this test.
        GameObject.Find("EventArea200").SetActive(false);
        Played(3, () => Clones("EnemyCar").Length > 0);
        GameObject enemy = Clones("EnemyCar").Single();
        // the truck put against the enemy's front (head-on) or, turned round, against its back
        CarController car = Game.Get<CarController>("PlayerCar");
        if (bFromBehind) car.transform.rotation = Quaternion.Euler(0, 180, 0);
        Place(car, enemy.transform.position.z - 4, enemy.transform.position.x);
        // Stops in the frame in which the explosion effect first appears, so Time.time afterwards
        // is that frame's time.
        var played = Played(0.5f, () => Clones("ETF_Explosion").Length > 0);
        Assert.Same(enemy.transform, Clones("CrushSmoke").Single().transform.parent);
        float tCrash = Time.time;
        played = played.Where(p => p.t == tCrash).ToList();
        Assert.Contains("kick", played.Select(p => p.clip));
        Assert.Equal(new[] { strVoice }, Voices(played));
        Vector3 v3Last = Vector3.zero;
        // The enemy's position is kept each frame while it exists, to compare with where the
        // detonation appears.
        played = Played(2.1f, () => { if (enemy != null) v3Last = enemy.transform.position; return false; });
        Assert.True(enemy == null);
        Assert.Equal(v3Last, Clones("Detonator-Base").Single().transform.position);
        var blast = played.Single(p => p.clip.StartsWith("NearExplosion"));
        // The enemy explodes 1.5 to 2.02 s after the crash, with Voice0 in the same frame.
        Assert.InRange(blast.t - tCrash, 1.5f, 2.02f);
        Assert.Contains((blast.t, Voice0), played);
        Assert.Empty(EngineHost.Errors);
    }

    [Fact]
    public void DialogueAreaShowsFaceAndLinesInTurnWithTheBgmDucked()
    {
        CarController car = Race(false);
        // 100 units behind the start, inside the dialogue area, before the intro ends.
        Place(car, -100);
        Game.Run(3.1f);
        AudioSource bgm = Playing("OpCryingTrue");
        // Taken through its parent while the line is not yet shown, since GameObject.Find below
        // finds it only once it is active.
        Text line = Find("CharaVoiceBase").Find("CharaVoice").GetComponent<Text>();
        Played(2, () => GameObject.Find("CharaVoice") != null);
        Assert.Equal("line1", line.text);
        Assert.Equal("face_SYSTEM", Game.Get<Image>("CharaFace").sprite.name);
        Assert.NotNull(GameObject.Find("VoiceBalloon"));
        // During the dialogue the music is ducked from 0.6 to 0.24, 40 percent of its level.
        Assert.Equal(0.24f, bgm.volume, 3);
        Assert.False(Game.Get<Text>("BgmLyricText").enabled);
        var played = Played(1).Where(IsVoice).ToList();
        Assert.Equal("line2", line.text);
        Assert.Equal(new[] { Voice0, Voice1 }, Voices(played));
        // The two lines start 0.8 s apart, within 0.05 s.
        Assert.InRange(played[1].t - played[0].t, 0.75f, 0.85f);
        Game.Run(1.6f);
        Assert.Null(GameObject.Find("CharaVoice"));
        Assert.Equal(0.6f, bgm.volume, 3);
        Assert.True(Game.Get<Text>("BgmLyricText").enabled);
    }

    [Fact]
    public void BombAreaStartsExplosionsAroundTheTruckAndPassingAgainKeepsThemOn()
    {
        CarController car = Driving(false);
        // Waits up to 3 s for the first detonation after driving off.
        var played = Played(3, () => Clones("Detonator-Base").Length > 0);
        // The explosion lands ahead of the truck and off to one side, not on it.
        Vector3 v3Off = Clones("Detonator-Base").Single().transform.position - car.transform.position;
        Assert.InRange(v3Off.z, 1f, 30f);
        Assert.InRange(System.Math.Abs(v3Off.x), 0.3f, 10f);
        Assert.InRange(v3Off.y, 0f, 3f);
        Assert.StartsWith("NearExplosion", played.Last().clip);
        Assert.True(Shaking());
        // Placed back in the area at z = 190; within the next second more detonations are added.
        Place(car, 190);
        Game.Run(1);
        int nCount = Clones("Detonator-Base").Length;
        Game.Run(1);
        Assert.True(Clones("Detonator-Base").Length > nCount);
    }

    [Fact]
    public void LightAreaTurnsTheTrucksLightsToItsColour()
    {
        // z = 290 is inside the light area, and 0.3 s later all four lights have its colour (1,
        // 0.5, 0).
        Place(Driving(false), 290);
        Game.Run(0.3f);
        foreach (string s in new[] { "Front", "Rear", "Left", "Right" })
            Assert.Equal(new Color(1f, 0.5f, 0f), Game.Get<Light>("Directional_PlayerCar_" + s).color);
    }

    [Fact]
    public void WrongWayWallWarnsWithTheSeEverySecondOnceTheBlockIsPassed()
    {
        CarController car = Driving(false);
        // At z = 390 the block wall appears within half a second.
        Place(car, 390);
        Assert.Null(GameObject.Find("BlockWall"));
        Game.Run(0.5f);
        Assert.NotNull(GameObject.Find("BlockWall"));
        Image warning = Game.Get<Image>("WrongWay");
        Assert.False(warning.enabled);
        car.transform.rotation = Quaternion.Euler(0, 180, 0);
        // Turned round, the truck runs until the warning shows and then for 2.5 s more, giving
        // three warning sounds.
        var played = Played(2, () => warning.enabled);
        played.AddRange(Played(2.5f));
        Assert.Equal(3, played.Count(p => p.clip == "kick"));
        Assert.True(warning.enabled);
    }

    [Fact]
    public void CushionDrumFliesWithTheSeOnlyOnce()
    {
        CarController car = Driving(false);
        Rigidbody drum = Game.Get<Rigidbody>("Cushiondrum");
        // At z = 340 the truck reaches the drum: it is given a velocity and the sound plays.
        Place(car, 340);
        var played = Played(0.5f);
        Vector3 v3Velocity = drum.velocity;
        Assert.NotEqual(Vector3.zero, v3Velocity);
        Assert.Equal(new[] { "kick" }, played.Select(p => p.clip));
        // Placing the truck there again starts no sound and leaves the drum's velocity as it was.
        Place(car, 340);
        Assert.Empty(Played(0.5f));
        Assert.Equal(v3Velocity, drum.velocity);
    }
}
