// Stand-in for the Google Play Games plugin (GooglePlayGames, GooglePlayGames.BasicApi): sign-in signs in a local player; saved games live in a cloud folder.
using System;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi
{
    public enum DataSource
    {
        ReadCacheOrNetwork
    }

    public struct PlayGamesClientConfiguration
    {
        internal bool savedGamesEnabled;

        public class Builder
        {
            bool savedGames;

            public Builder EnableSavedGames()
            {
                savedGames = true;
                return this;
            }

            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration { savedGamesEnabled = savedGames };
            }
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static string cloudFolder;
        static PlayGamesPlatform instance;

        // The shared "cloud": a folder of slot files; two installs pointed at the same folder share their slots.
        public static string CloudFolder
        {
            get { return cloudFolder ?? Path.Combine(Application.persistentDataPath, "cloud"); }
            set { cloudFolder = value; }
        }

        readonly PlayGamesClientConfiguration configuration;
        readonly LocalPlayer player = new LocalPlayer();
        readonly CloudSavedGameClient savedGameClient;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            this.configuration = configuration;
            savedGameClient = new CloudSavedGameClient(player);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (instance != null && Social.Active == instance)
            {
                Debug.LogWarning("[Play Games] already initialized; the new configuration is ignored");
                return;
            }
            instance = new PlayGamesPlatform(configuration);
        }

        public static PlayGamesPlatform Activate()
        {
            if (instance == null) InitializeInstance(new PlayGamesClientConfiguration());
            Social.Active = instance;
            return instance;
        }

        public ILocalUser localUser
        {
            get { return player; }
        }

        public ISavedGameClient SavedGame
        {
            get { return configuration.savedGamesEnabled ? savedGameClient : null; }
        }

        class LocalPlayer : ILocalUser
        {
            public bool authenticated { get; private set; }

            /// <summary>
            /// Always succeeds without any sign-in screen and calls back with true before
            /// returning, whereas the plugin signs in with a Google account asynchronously and can
            /// report false.
            /// </summary>
            public void Authenticate(Action<bool> callback)
            {
                if (!authenticated)
                {
                    authenticated = true;
                    Debug.Log("[Play Games] signed in as the local player");
                }
                callback(true);
            }
        }
    }
}
