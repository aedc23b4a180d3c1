// The start: MainScene, the scene that stays loaded (camera, managers, fader, SceneController), in the order scenes.md gives.
using Buttons;
using UnityEngine;
using UnityEngine.UI;

public static class MainScene
{
    public static readonly Vector3 StartCameraPos = new Vector3(0, 10, -10);

    public static void Build()
    {
        // 1. The camera, its clouds and gestures.
        GameObject camGo = Make.Obj("Main Camera", null, StartCameraPos);
        camGo.tag = "MainCamera";
        camGo.transform.rotation = Quaternion.Euler(45, 0, 0);
        Camera cam = Make.Add<Camera>(camGo);
        cam.orthographic = true;
        cam.orthographicSize = 5.5f;
        GameObject cloudsGo = Make.Obj("Clouds", camGo.transform, new Vector3(0, 0, 5));
        ParticleSystem cloudsPs = Make.Add<ParticleSystem>(cloudsGo);
        CloudsParticles clouds = Make.Add<CloudsParticles>(cloudsGo, "ps", cloudsPs);
        CameraMan cameraMan = Make.Add<CameraMan>(camGo, "mainCamera", cam, "cloudsParticles", clouds,
            "animationCurveIn", Make.Ease(), "animationCurveOut", Make.Ease(), "startCameraPos", StartCameraPos);
        Make.Add<TurnOnDepthBuffer>(camGo);
        Make.Add<PanAndZoom>(camGo, "camera", cam, "cameraMan", cameraMan);
        Make.Add<TouchInput>(camGo);

        // 2. Managers, one root object each.
        Make.Add<Style>(Make.Obj("Style"), "style", Prefabs.Style);
        Make.Add<SaveManager>(Make.Obj("SaveManager"));
        Make.Add<LevelLoader>(Make.Obj("LevelLoader"), "chaptersScriptableObj", Resources.Load<ChaptersScriptableObject>("Chapters"));
        Make.Add<ReleaseManager>(Make.Obj("ReleaseManager"), "store", World.Store);
        BuildSoundManager();
        Make.Add<PowerManager>(Make.Obj("PowerManager"));
        Make.Add<SeasonsManager>(Make.Obj("SeasonsManager"));
        Make.Add<DevToDevAnalytics>(Make.Obj("DevToDevAnalytics"));
        Make.Add<PlayGamesScript>(Make.Obj("PlayGamesScript"));
        GameObject uiGo = Make.Obj("UIScript");
        Text status = Make.Add<Text>(Make.Obj("Status", uiGo.transform));
        Make.Add<UIScript>(uiGo, "statusTxt", status);
        Make.Add<PurchaseManager>(Make.Obj("PurchaseManager"),
            "nonConsumableProductIds", new[] { "unlock_chapters_1", "unlock_chapters_2", "unlock_chapters_3", "unlock_chapters_4" },
            "consumableProductIds", new[] { "donation_1", "donation_2", "donation_3", "donation_4" },
            "dummyNCPrices", new[] { "0.99", "1.99", "2.99", "4.99" });
        FirebaseRemoteControlInit rc = Make.Add<FirebaseRemoteControlInit>(Make.Obj("FirebaseRemoteControlInit"));
        Make.Add<FirebaseAnalyticsInit>(Make.Obj("FirebaseAnalyticsInit"));
        Make.Add<CrashlyticsInit>(Make.Obj("CrashlyticsInit"));
        Make.Add<AdManager>(Make.Obj("AdManager"), "FirebaseRC", rc);
        GameObject statsGo = Make.Obj("PerformanceStats");
        Make.Add<PerformanceStats>(statsGo, "fpsText", Make.Add<Text>(Make.Obj("FPS", statsGo.transform)));
        GameObject confettiGo = Make.Obj("Confetti");
        Make.Add<ConfettiController>(confettiGo, "particleSystem", Make.Add<ParticleSystem>(confettiGo));
        Make.Add<GlobalExceptionCatcher>(Make.Obj("GlobalExceptionCatcher"));
        Make.Add<ShaderVariantsLoader>(Make.Obj("ShaderVariantsLoader"), "shaderVariantCollection", new ShaderVariantCollection { name = "variants" });

        // 3. The fader and loading texts.
        GameObject canvas = Make.Obj("Canvas");
        CanvasGroup fader = Make.Add<CanvasGroup>(Make.Obj("Fader", canvas.transform));
        Text progress = Make.Add<Text>(Make.Obj("ProgressText", canvas.transform));
        Text title = Make.Add<Text>(Make.Obj("LoadingTitle", canvas.transform));
        title.text = "Loading";

        // 4. SceneController last: its Start needs LevelLoader's Start to have run.
        Make.Add<SceneController>(Make.Obj("SceneController"), "FaderCanvasGroup", fader, "progressText", progress,
            "loadingTitle", title, "cameraMan", cameraMan);
    }

    static void BuildSoundManager()
    {
        GameObject go = Make.Obj("SoundManager");
        SoundManager sm = Make.Add<SoundManager>(go);
        foreach (string source in new[] { "EfxSource", "MusicSource", "AqueductsSource", "WaterStreamSource", "WaterFallSource", "WaterMillSource", "OtherSource" })
        {
            Make.Set(sm, source, Make.Add<AudioSource>(Make.Obj(source, go.transform)));
        }
        Make.Set(sm, "AqueductTapClips", new[] { Make.Clip("tap0", 0.3f), Make.Clip("tap1", 0.3f), Make.Clip("tap2", 0.3f) },
            "AqFinishRotateSound", Make.Clip("finishRotate", 0.2f),
            "StarClips", new[] { Make.Clip("star0", 0.5f), Make.Clip("star1", 0.5f), Make.Clip("star2", 0.5f) },
            "WaterStreamClip", Make.Clip("waterStream", 4), "WaterFallClip", Make.Clip("waterFall", 4),
            "WaterMillClip", Make.Clip("waterMill", 4), "WinGameClip", Make.Clip("winGame", 2),
            "WindShrtClip", Make.Clip("windShort", 1.5f), "GameMusic", Make.Clip("gameMusic", 60));
    }
}
