// The start: a fresh world with the game's scenes registered and the preloader (build index 0) loading.
using GooglePlayGames;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class World
{
    public static AppStore Store { get; private set; }

    public static void Start(string dataPath, string cloudPath = null, float frameTime = 0, AppStore? store = null)
    {
        // The engine is reset first, so every later registration lands in a fresh world.
        Engine.Reset(dataPath);
        Social.Active = null;
        PlayGamesPlatform.CloudFolder = cloudPath;
        Engine.DeviceFrameTime = frameTime;
        // With no store given, GooglePlay is used.
        Store = store ?? AppStore.GooglePlay;

        // Prefabs are built before the menu assets and before any scene is registered.
        Prefabs.Build();
        MenuScene.BuildAssets();
        using (Engine.Assets())
        {
            Resources.Register("Music/main", Make.Clip("main", 120));
        }

        // Each scene name is tied to its build index and builder. Loading index 0 in Single mode
        // starts the preloader.
        SceneManager.Register("Preloader", 0, BuildPreloader);
        SceneManager.Register("MainScene", 1, MainScene.Build);
        SceneManager.Register("Menu", 2, MenuScene.Build);
        SceneManager.Register("LevelScene", 3, LevelScene.Build);
        SceneManager.LoadSceneAsync(0, LoadSceneMode.Single);
    }

    static void BuildPreloader()
    {
        Make.Add<TestPreloader>(Make.Obj("Preloader"));
    }
}
