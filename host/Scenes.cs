// The host's scenes and prefabs: what Unity's scene files would hold, only the objects, components and fields
// that the game's scripts look up or read, with blank placeholder art named for what it shows.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Scenes
{
    /// <summary>
    /// The effect prefab paths; each prefab object is named by the path without its "Effect/"
    /// prefix.
    /// </summary>
    static readonly string[] aStrPrefabEffect = { "Effect/BrakeSmoke", "Effect/WallHit", "Effect/WallSpark", "Effect/ETF_Explosion", "Effect/CrushSmoke" };

    // Starts the game as the engine does: registers every scene builder and prefab with the engine stand-in, runs the
    // game's initialize methods and loads the scene named in args ("Scene/<name>"), or Scene/Start.
    public static void Start(string[] args)
    {
        EngineHost.RegisterScene("Scene/Start", BuildStart);
        EngineHost.RegisterScene("Scene/Loading", BuildLoading);
        EngineHost.RegisterScene("Scene/Ingame_Race04", BuildRace);
        EngineHost.RegisterScene("Scene/Result", BuildResult);
        EngineHost.RegisterScene("Scene/Movie", BuildMovie);
        EngineHost.RegisterScene("Scene/CheckModel", BuildCheckModel);
        // Prefabs are built before the initialize methods run and before any scene loads, so
        // Resources.Load finds them from the first frame on.
        EngineHost.Build(BuildPrefabs);
        EngineHost.RunInitializeMethods(typeof(GameManager).Assembly);
        // The first argument starting with "Scene/" picks the scene; any others are ignored.
        EngineHost.LoadScene(args.FirstOrDefault(a => a.StartsWith("Scene/")) ?? "Scene/Start");
    }

    // ---- helpers ----
    static GameObject Obj(string strName, GameObject gobjParent = null, float x = 0, float y = 0, float z = 0)
    {
        GameObject gobj = new GameObject(strName);
        // Parenting keeps the local transform (worldPositionStays false), so the x, y and z set
        // below are relative to the parent.
        if (gobjParent != null) gobj.transform.SetParent(gobjParent.transform, false);
        gobj.transform.localPosition = new Vector3(x, y, z);
        return gobj;
    }

    static T Add<T>(GameObject gobj, Action<T> init = null) where T : Component
    {
        // init runs right after AddComponent and before the component is returned, so its settings
        // are in place for the caller.
        T cmp = gobj.AddComponent<T>();
        init?.Invoke(cmp);
        return cmp;
    }

    static Sprite Art(string strName)
    {
        // A blank 4x4 texture; both the texture and the sprite carry the name, which is what Show
        // prints.
        Sprite sprite = Sprite.Create(new Texture2D(4, 4) { name = strName }, new Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = strName;
        return sprite;
    }

    static Sprite[] Arts(string strPrefix, int nCount)
    {
        // Names are the prefix plus the index: Arts("loading", 4) gives loading0 to loading3, and
        // Arts("", 10) gives "0" to "9".
        return Enumerable.Range(0, nCount).Select(i => Art(strPrefix + i)).ToArray();
    }

    static GameObject Ui(string strName, GameObject gobjParent, string strSprite = null, float x = 0, float y = 0)
    {
        GameObject gobj = Obj(strName, gobjParent, x, y);
        // The RectTransform makes Show treat the object as UI and print its local position.
        gobj.AddComponent<RectTransform>();
        // Without a sprite name no Image is added, which suits plain containers and text labels.
        if (strSprite != null) Add<Image>(gobj, img => img.sprite = Art(strSprite));
        return gobj;
    }

    static GameObject Label(string strName, GameObject gobjParent, float x = 0, float y = 0)
    {
        GameObject gobj = Ui(strName, gobjParent, null, x, y);
        Add<Text>(gobj);
        return gobj;
    }

    static BoxCollider Box(GameObject gobj, Vector3 v3Size, bool bTrigger = false)
    {
        return Add<BoxCollider>(gobj, c => { c.size = v3Size; c.isTrigger = bTrigger; });
    }

    static Button ButtonUi(string strName, GameObject gobjParent, float x = 0, float y = 0)
    {
        // The button's sprite carries the button's own name.
        return Add<Button>(Ui(strName, gobjParent, strName, x, y));
    }

    static Animator Anim(GameObject gobj, params (string param, string state)[] aMap)
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController();
        // Each parameter gets a state lasting 0.25 s; the order of aMap matters, because earlier
        // mappings win.
        foreach (var map in aMap) controller.Map(map.param, map.state, 0.25f);
        return Add<Animator>(gobj, a => a.runtimeAnimatorController = controller);
    }

    static Renderer Model(string strName, GameObject gobjParent, params string[] aStrMaterial)
    {
        // Every material name gets a new Material, so no two renderers share one.
        return Add<MeshRenderer>(Obj(strName, gobjParent), r => r.sharedMaterials = aStrMaterial.Select(m => new Material(m)).ToArray());
    }

    static GameObject LoadingIcon(GameObject gobjParent)
    {
        GameObject gobj = Ui("LoadingBase", gobjParent);
        // The icon cycles through four frames, and its image starts on loading0.
        Add<LoadingWaitController>(gobj, l => l.loadingSprite = Arts("loading", 4));
        Ui("LoadingImage", gobj, "loading0");
        return gobj;
    }

    static GameObject Timer(string strName, GameObject gobjParent, float y = 0)
    {
        GameObject gobj = Ui(strName, gobjParent, null, 0, y);
        // The digit sprites are named "0" to "9", so Show prints the shown digit's name.
        Add<DisplayTimeController>(gobj, d => { d.timerMode = true; d.spDigit = Arts("", 10); });
        string[] aStrDigit = { "MinutesTens", "MinutesOnes", "TimerColon", "SecondsTens", "SecondsOnes", "MillisecTens", "MillisecOnes" };
        // Seven children are spaced 20 apart along x, from 0 to 120; index 2 is the colon with a
        // ":" sprite, and the rest start on "0".
        for (int i = 0; i < aStrDigit.Length; i++) Ui(aStrDigit[i], gobj, i == 2 ? ":" : "0", i * 20);
        return gobj;
    }

    static GameObject Meter(GameObject gobjParent)
    {
        GameObject gobj = Ui("MeterBase", gobjParent, "meter", 700, -400);
        Add<MeterController>(gobj, m => m.maxSpeedAngle = -240f);
        Ui("MeterNeedle", gobj, "needle");
        return gobj;
    }

    // A dialog box: a CanvasGroup, an animator with the open and close states named from strState, a message text.
    static GameObject Dialog(string strName, GameObject gobjParent, string strState)
    {
        GameObject gobj = Ui(strName, gobjParent, "dialog");
        Add<CanvasGroup>(gobj);
        // The state names are built from strState: "dialog" gives "Base Layer.dialogOpen" and
        // "Base Layer.dialogClose".
        Anim(gobj, ("IsOpen", "Base Layer." + strState + "Open"), ("IsClose", "Base Layer." + strState + "Close"));
        Label("WindowMsg", gobj, 0, 40);
        return gobj;
    }

    /// <summary>
    /// The as cast yields null when the loaded asset is not an AudioClip.
    /// </summary>
    static AudioClip Clip(string strPath) { return Resources.Load(strPath) as AudioClip; }

    // ---- the manager object: lives in Scene/Start and is kept across scenes by GameManager ----
    static void BuildManager()
    {
        GameObject gobj = Obj("GameManager");
        // The tag lets the manager be found by tag as well as by name.
        gobj.tag = "GameManager";
        // Five skybox materials in this order; any index into the list refers to this order.
        Add<SceneManager>(gobj, s => s.matSkyBox = new[] { "Sky0", "Sky1", "SkyDay", "SkyEvening", "SkyNight" }.Select(m => new Material(m)).ToList());
        Add<SeManager>(gobj);
        Add<VoiceManager>(gobj, SetVoices);
        Add<BgmManager>(gobj);
        Add<EffectManager>(gobj);
        Add<SaveManager>(gobj);
        Add<EnemyManager>(gobj);
        Add<DrawDebugCode>(gobj);
        Add<GameManager>(gobj);

        GameObject gobjCanvas = Ui("Canvas", gobj);
        Add<Image>(Ui("FadeBlack", gobjCanvas), i => i.color = Color.black);
        // The cinema bars sit at y 480 and -480 and start disabled, so they show only once
        // enabled.
        Add<Image>(Ui("CinemaBlackUp", gobjCanvas, null, 0, 480), i => { i.color = Color.black; i.enabled = false; });
        Add<Image>(Ui("CinemaBlackDown", gobjCanvas, null, 0, -480), i => { i.color = Color.black; i.enabled = false; });

        // The quit dialog sits inside a QuitDialog container and uses the "dialog" open and close
        // states, with Yes and No buttons at x -100 and 100.
        GameObject gobjDialog = Dialog("QuitDialogboxYesNo", Ui("QuitDialog", gobjCanvas), "dialog");
        Add<DialogBoxYesNoController>(gobjDialog);
        ButtonUi("YesButton", gobjDialog, -100, -40);
        ButtonUi("NoButton", gobjDialog, 100, -40);
    }

    // One voice entry per person, one play-list entry per request, the stop thresholds and a short mute.
    static void SetVoices(VoiceManager voice)
    {
        AudioClip[] aClip = { Clip("Sound/VOICE/S002_SYS_0001"), Clip("Sound/VOICE/S002_SYS_0002") };
        // Each PERSON name gets one entry, and every entry holds the same two clips.
        voice.voiceList = Enum.GetNames(typeof(EventArea.PERSON)).Select(n => new VoiceManager.VoiceList { name = n, voice = aClip }).ToArray();
        // play(n) builds a one-entry list that plays voice n of the SYSTEM person; the requests
        // below alternate between the two clips.
        Func<int, VoiceManager.PlayList[]> play = n => new[] { new VoiceManager.PlayList { person = EventArea.PERSON.SYSTEM, voice = n } };
        voice.nowLoad = play(0); voice.tutorial = play(1); voice.start1 = play(0); voice.start2 = play(1);
        voice.hitCar = play(0); voice.kamaCar = play(1); voice.deadCar = play(0); voice.hitWall = play(1);
        voice.stopCar1 = play(0); voice.stopCar2 = play(1); voice.stopCar3 = play(0);
        voice.finish = play(1); voice.result = play(0); voice.title = play(1);
        voice.timePassList = new[] { 1.0f, 3.0f, 5.0f };
        voice.muteSec = 0.1f;
    }

    // ---- Scene/Start: the title ----
    static void BuildStart()
    {
        // The manager is built only with Scene/Start.
        BuildManager();
        GameObject gobjUi = Ui("StartCanvas", null);
        GameObject gobjFake1 = Ui("FakeLoad1", gobjUi, "fake_loading1", 0, 100);
        GameObject gobjFake2 = Ui("FakeLoad2", gobjUi, "fake_loading2", 0, -100);
        // StartScene gets the two fake loading images and the title music.
        Add<StartScene>(Obj("StartScene"), s => { s.fakeLoad1 = gobjFake1; s.fakeLoad2 = gobjFake2; s.titleBGM = Clip("Sound/BGM/bgm00"); });
        Ui("TruckImageBg", gobjUi, "title_bg");
        Ui("TruckImage", gobjUi, "truck", 200);
        Ui("GameTitle", gobjUi, "title");
        LoadingIcon(gobjUi);
    }

    // ---- Scene/Loading: the operation screen ----
    static void BuildLoading()
    {
        GameObject gobjUi = Ui("LoadingCanvas", null);
        Add<LoadingScene>(Obj("LoadingScene"));
        GameObject gobjOperation = Ui("OperationBase", gobjUi, "operation");
        Add<OperationScreenController>(gobjOperation);
        ButtonUi("StartButton", gobjOperation, 0, -300);
        // MovieStartButton is a button with its own controller added on top.
        Add<MovieStartButtonController>(ButtonUi("MovieStartButton", gobjOperation, 300, -300).gameObject);
        LoadingIcon(gobjUi);
    }

    // ---- Scene/Ingame_Race04: a straight course along +z, the goal about twelve seconds' drive away ----
    static void BuildRace()
    {
        Add<RaceScene>(Obj("RaceScene"));
        BuildPlayerCar();

        GameObject gobjCamera = Obj("CameraRoot");
        Add<Cameramove>(gobjCamera);
        Add<AutoCameraRotate>(gobjCamera);
        Add<CameraShake>(gobjCamera);
        // Both cameras are tagged MainCamera and sit at (0, 4, -10) under CameraRoot, so the
        // camera scripts on the root move them together.
        foreach (string strCamera in new[] { "Main Camera", "Back Camera" })
        {
            GameObject gobj = Obj(strCamera, gobjCamera, 0, 4, -10);
            gobj.tag = "MainCamera";
            Add<Camera>(gobj);
        }

        GameObject gobjUi = Ui("RaceCanvas", null);
        Meter(gobjUi);
        // The race timer and its background both sit at y 480.
        Timer("TimerBase", gobjUi, 480);
        Ui("TruckTimerBase", gobjUi, "timer_bg", 0, 480);
        Add<RawImage>(Ui("RenderTexture", gobjUi, null, -800, 300));
        GameObject gobjArrival = Ui("ArrivalBase", gobjUi);
        Add<CanvasGroup>(gobjArrival);
        Add<ArrivalAnimationController>(gobjArrival, a => a.displayFrameMax = 1);
        Ui("Arrival01", gobjArrival, "arrival01", 0, 60);
        Ui("Arrival02", gobjArrival, "arrival02", 0, -60);
        Label("BgmLyricTextBg", gobjUi, 2, -452);
        Label("BgmLyricText", gobjUi, 0, -450);
        GameObject gobjChara = Ui("CharaVoiceBase", gobjUi, null, -600, -300);
        Add<CharaVoiceController>(gobjChara, c =>
        {
            c.afterManySeconds = 0.1f;
            c.faceTex = new Texture[] { new Texture2D(4, 4) { name = "face0" } };
            // Each PERSON gets one face entry, with a texture named face_ plus the person's name.
            c.faceTexMat = Enum.GetNames(typeof(EventArea.PERSON))
                .Select(n => new CharaVoiceController.FaceTexture { faceTex = new Texture[] { new Texture2D(4, 4) { name = "face_" + n } } }).ToArray();
        });
        Label("CharaVoice", gobjChara, 100, 0);
        GameObject gobjFace = Ui("CharaFace", Ui("CharaFaceMask", gobjChara), "face");
        Anim(gobjFace, ("IsFrameIn", "Base Layer.charaFrameIn"), ("IsFadeOut", "Base Layer.charaFadeOut"));
        // The balloon's states are on CharaLayer, while the face's states are on Base Layer.
        Anim(Ui("VoiceBalloon", gobjChara, "balloon", 100, 0), ("IsFadeIn", "CharaLayer.voiceFadeIn"), ("IsFadeOut", "CharaLayer.voiceFadeOut"));
        Add<UI_WrongWay>(Ui("WrongWay", gobjUi, "wrong_way"));

        // Three directional lights at height 50, one each for day, evening and night.
        foreach (string strLight in new[] { "Directional_Light_Day", "Directional_Light_Evening", "Directional_Light_Night" }) Add<Light>(Obj(strLight, null, 0, 50, 0));

        // the course: ground, side walls
        GameObject gobjGround = Obj("Ground", null, 0, -0.5f, 500);
        gobjGround.tag = "Ground";
        // The ground is 40 wide and 1200 long, centred at z 500, so it spans z -100 to 1100 with
        // its top at y 0.
        Box(gobjGround, new Vector3(40, 1, 1200));
        // The walls stand at x -15 and 15, which leaves the road between -14.5 and 14.5.
        Box(Obj("WallLeft", null, -15, 3, 500), new Vector3(1, 6, 1200));
        Box(Obj("WallRight", null, 15, 3, 500), new Vector3(1, 6, 1200));

        // enemy spawn points: one free-driving car coming head-on, one lane-driving car on a path
        GameObject gobjSpawn = Obj("EnemySpawnPoint");
        GameObject gobjFree = Obj("SpawnPointFree", gobjSpawn, 0, 0.5f, 260);
        // Turned 180 degrees, the free spawn point faces -z, toward the oncoming truck.
        gobjFree.transform.rotation = Quaternion.Euler(0, 180, 0);
        Add<EnemySpawnPoint>(gobjFree);
        // The lane spawn point sits on the first node of the EnemyLane01 path, and fMoveTime is
        // 10.
        Add<EnemySpawnPoint>(Obj("SpawnPointLane", gobjSpawn, 8, 0.5f, 60), s => { s.bLaneDrive = true; s.listLaneDrive = new List<string> { "EnemyLane01" }; s.fMoveTime = 10; });
        // The path nodes are 300 apart along z, from 60 to 660, in the lane at x 8.
        Add<iTweenPath>(Obj("EnemyLane01Path"), p => { p.pathName = "EnemyLane01"; p.nodes = new List<Vector3> { new Vector3(8, 0.5f, 60), new Vector3(8, 0.5f, 360), new Vector3(8, 0.5f, 660) }; });

        // event areas: a voiced two-line dialogue, the bomb attack, a light colour
        Area(80, e =>
        {
            e.bPlayVoice = true;
            e.eventScenario = new[]
            {
                new EventArea.EventScenario { word = "line1", person = EventArea.PERSON.SYSTEM, faciel = 0, voiceID = 0 },
                new EventArea.EventScenario { word = "line2", person = EventArea.PERSON.SYSTEM, faciel = 0, voiceID = 1 },
            };
        });
        // A bomb attack area at z 200.
        Area(200, e => e.bBombAttack = true);
        // At z 300 the light turns orange (1, 0.5, 0).
        Area(300, e => { e.bLightColor = true; e.LightColor = new Color(1f, 0.5f, 0f); });

        GameObject gobjBlock = Obj("WrongWayBlock", null, 0, 3, 400);
        // The block's trigger at z 400 is 28 wide; its solid wall child stands 20 units before it,
        // at z 380.
        Box(gobjBlock, new Vector3(28, 6, 2), true);
        Add<WrongWayBlock>(gobjBlock);
        GameObject gobjWall = Obj("BlockWall", gobjBlock, 0, 0, -20);
        gobjWall.tag = "WrongWayBlock";
        Box(gobjWall, new Vector3(28, 6, 1));
        Add<WrongWayBlockWall>(gobjWall);

        // the drum stands low on the road: the truck's body meets it, its forward ray passes over it
        GameObject gobjDrum = Obj("Cushiondrum", null, 0, 0.7f, 350);
        // The drum, a 1.2 cube centred at y 0.7, spans y 0.1 to 1.3; the truck's body box spans y
        // 0.1 to 2.9, while its RayPoint is at height 2.
        Box(gobjDrum, new Vector3(1.2f, 1.2f, 1.2f));
        Add<Rigidbody>(gobjDrum);
        Add<Cushiondrum>(gobjDrum);

        // The goal light sits above the goal at z 660, with range bounds 5 and 20.
        Add<LightController>(Add<Light>(Obj("GoalLight", null, 0, 10, 660)).gameObject, l => { l.rangeMin = 5; l.rangeMax = 20; l.displayFrameMax = 2; });
        Add<Mountain>(Obj("Mountain"));
        Add<BillBoard>(Obj("BillBoard", null, 20, 5, 250));

        GameObject gobjGoal = Obj("GoalArea", null, 0, 3, 660);
        // The Finish tag and the trigger box mark the goal at z 660, where the enemy lane path
        // also ends.
        gobjGoal.tag = "Finish";
        Box(gobjGoal, new Vector3(28, 6, 4), true);
        Add<GoalArea>(gobjGoal);
    }

    static void Area(float z, Action<EventArea> init)
    {
        // The area is named from z, so z 80 gives "EventArea80".
        GameObject gobj = Obj("EventArea" + z, null, 0, 2, z);
        // Each area is a trigger 20 wide, 4 high and 4 deep at height 2.
        Box(gobj, new Vector3(20, 4, 4), true);
        Add<MeshRenderer>(Obj("AreaMarker", gobj));
        // An empty effect array is set before init runs, so init can still replace it.
        Add<EventArea>(gobj, e => { e.gobjEffectArray = new GameObject[0]; init(e); });
    }

    // The truck: body box, sensors, tyres, lights, ray point and camera anchor.
    static void BuildPlayerCar()
    {
        GameObject gobjCar = Obj("PlayerCar");
        gobjCar.tag = "Player";
        // The body box, 3 by 2.8 by 5, is centred 1.5 above the car's origin.
        Add<BoxCollider>(gobjCar, c => { c.center = new Vector3(0, 1.5f, 0); c.size = new Vector3(3, 2.8f, 5); });
        Add<Rigidbody>(gobjCar);
        Add<CarController>(gobjCar);
        Add<CarAutoDrive>(gobjCar);
        GameObject gobjBody = Obj("CarBody", gobjCar);
        // The body is turned 180 degrees about y relative to the car, and both models hang under
        // it.
        gobjBody.transform.localRotation = Quaternion.Euler(0, 180, 0);
        Obj("CarContainer", gobjBody);
        Model("car_head", gobjBody, "em_body", "em_brake_head");
        Model("car_bed", gobjBody, "em_brake", "em_light");
        Add<TireRotate>(Obj("tire_FL", gobjCar, -1.2f, 0.5f, 2));
        // Only the right front tyre sets bRightTire.
        Add<TireRotate>(Obj("tire_FR", gobjCar, 1.2f, 0.5f, 2), t => t.bRightTire = true);
        // RayPoint sits 2 up and 3 forward of the car's origin.
        Obj("RayPoint", gobjCar, 0, 2, 3);
        Obj("CameraTransform", gobjCar);
        foreach (bool bRight in new[] { false, true })
        {
            // The sensors sit at x -1.8 and 1.8, just outside the body box's half width of 1.5,
            // and each is a trigger 4 long.
            GameObject gobjSensor = Obj(bRight ? "WallSensorR" : "WallSensorL", gobjCar, bRight ? 1.8f : -1.8f, 1.5f, 0);
            Box(gobjSensor, new Vector3(0.4f, 1, 4), true);
            Add<CarWallHitEffect>(gobjSensor, w => w.bRightSide = bRight);
        }
        // Four lights under the car, named for front, rear, left and right.
        foreach (string strSide in new[] { "Front", "Rear", "Left", "Right" }) Add<Light>(Obj("Directional_PlayerCar_" + strSide, gobjCar));
    }

    // ---- Scene/Result: the top five ----
    static void BuildResult()
    {
        // The result music plays from an AudioSource on the ResultScene object itself.
        Add<AudioSource>(Add<ResultScene>(Obj("ResultScene")).gameObject, a => a.clip = Clip("Sound/BGM/bgm00"));
        GameObject gobjUi = Ui("ResultCanvas", null);
        LoadingIcon(gobjUi);
        for (int i = 1; i <= 5; i++)
        {
            // Five rows step down by 100 from y 200 to -200, each with a timer, a rank label at x
            // 300 and a star at x 600.
            Timer("TimerBaseR" + i, gobjUi, 300 - i * 100);
            Add<RankRegistController>(Label("RegistTimeR" + i, gobjUi, 300, 300 - i * 100).gameObject);
            Add<RankStarController>(Ui("RankStar" + i, gobjUi, "star", 600, 300 - i * 100), r => r.spStar = Arts("star", 4));
        }
    }

    // ---- Scene/Movie: the opening movie, three seconds ----
    static void BuildMovie()
    {
        Add<MovieScene>(Obj("MovieScene"));
        GameObject gobjVideo = Obj("Video Player");
        // The movie is 180 frames long, three seconds at 60 frames a second.
        Add<VideoPlayer>(gobjVideo, v => v.frameCount = 180);
        Add<AudioSource>(gobjVideo);
        Add<MovieSkipButtonController>(ButtonUi("MovieSkipButton", Ui("MovieCanvas", null), 800, -450).gameObject);
    }

    // ---- Scene/CheckModel: the test environment ----
    static void BuildCheckModel()
    {
        Add<ModelCheck>(Model("ModelCheck", null, "model").gameObject);
        Add<TestRotate>(Model("TestRotate", null, "model").gameObject);
        Add<KeyInputController>(Obj("KeyInputController"), k => k.unitWidth = 0.1f);
        GameObject gobjUi = Ui("CheckCanvas", null);
        Meter(gobjUi);
        Timer("TimerBase", gobjUi, 480);
        Add<MapController>(Ui("MapBase", gobjUi, "map", -800, 0));
        // MapBase is found by name, so the RoadMap child lands under the map created just above.
        Ui("RoadMap", GameObject.Find("MapBase"), "road_map");
        LoadingIcon(gobjUi);
        GameObject gobjCar = Model("PlayerCar", null, "car").gameObject;
        gobjCar.transform.position = new Vector3(0, 1, 0);
        Add<PlayerCar>(gobjCar);
        Obj("TrackBalance", gobjCar);
        // A 200 by 200 ground tagged Ground for the test scene.
        Box(Obj("Ground", null, 0, -0.5f, 0), new Vector3(200, 1, 200)).gameObject.tag = "Ground";
        Obj("EnemyCar", null, 5, 0, 0);
        Add<iTweenPath>(Obj("MovingPathTest"), p => { p.pathName = "MovingPathTest"; p.nodes = new List<Vector3> { new Vector3(-20, 0, 0), new Vector3(-20, 0, 40), new Vector3(0, 0, 60) }; });
        Add<TweenTest>(Model("TweenTest", null, "model").gameObject);
    }

    // ---- prefabs loaded through Resources ----
    static void BuildPrefabs()
    {
        foreach (string strPath in aStrPrefabEffect)
        {
            // Substring(7) drops "Effect/", so "Effect/WallHit" gives an object named "WallHit".
            GameObject gobj = Obj(strPath.Substring(7));
            Add<ParticleSystem>(gobj);
            Resources.Register(strPath, gobj);
        }
        GameObject gobjTrail = Model("TireTrail", null, "tire_trail").gameObject;
        Add<CarTireTrail>(gobjTrail);
        Resources.Register("Effect/TireTrail", gobjTrail);
        GameObject gobjDetonator = Obj("Detonator-Base");
        Add<ParticleSystem>(gobjDetonator);
        Add<SetDetnatorLayer>(gobjDetonator);
        Resources.Register("Detonator-Base", gobjDetonator);
        // The OK dialog prefab uses the "dialogOk" open and close states and has one OK button.
        GameObject gobjDialogOk = Dialog("DialogBoxOk", null, "dialogOk");
        Add<DialogBoxOkController>(gobjDialogOk);
        ButtonUi("OkButton", gobjDialogOk, 0, -40);
        Resources.Register("Prefab/DialogBoxOk", gobjDialogOk);
        // Two enemy variants, which differ only in whether the body collider is a trigger.
        Resources.Register("Prefab/EnemyCar", EnemyCar("EnemyCar", false));
        Resources.Register("Prefab/EnemyCar_NoCollision", EnemyCar("EnemyCar_NoCollision", true));
    }

    static GameObject EnemyCar(string strName, bool bNoCollision)
    {
        GameObject gobj = Obj(strName);
        gobj.tag = "Enemy";
        Add<BoxCollider>(gobj, c => { c.center = new Vector3(0, 0.8f, 0); c.size = new Vector3(2.5f, 1.6f, 4.5f); c.isTrigger = bNoCollision; });
        // The enemy's Rigidbody does not use gravity.
        Add<Rigidbody>(gobj, r => r.useGravity = false);
        Add<EnemyCarController>(gobj);
        // Two ray points at x 0.8 and -0.8, 0.4 up and 2 forward.
        Obj("RayPointMR", gobj, 0.8f, 0.4f, 2);
        Obj("RayPointML", gobj, -0.8f, 0.4f, 2);
        Model("ene_body", Obj("EnemyCarModel", gobj), "enemy_body", "enemy_glass");
        return gobj;
    }
}
