/*
 * Builds the game when the object starts. The model reads shipped files and the user's folder and
 * talks to ServerAddress, next to social, store, advertising and notification services, with this
 * object's ViewController as the view. Logging goes to Unity's console through this component from
 * Start onward. After that, Unity's pause and quit messages reach the game through Game, which
 * Start sets.
 */
namespace CyvoVia.Gourmania.View
{
    using System;
    using System.IO;
    using CyvoVia.Core;
    using CyvoVia.Gourmania.Model;
    using CyvoVia.Gourmania.Model.Viral;
    using CyvoVia.Gourmania.Stubs;
    using UnityEngine;

    /// <summary>
    /// On the scene's root object beside ViewController: creates the model, the services and the game, and forwards
    /// pause and quit to it.
    /// </summary>
    public sealed class GameStart : MonoBehaviour, Log.ILogProvider
    {
        public string Language = "en";
        public string ServerAddress = "https://game-api.example/";
        public bool IsTest;

        public CyvoVia.Gourmania.Game Game { get; private set; }

        private void Start()
        {
            // The object outlives scene loads, so the game and the pause and quit forwarding stay
            // alive while scenes change.
            DontDestroyOnLoad(gameObject);
            Log.LogProvider = this;

            // The view is taken from this same object; without a ViewController beside GameStart,
            // View is null.
            Game = new CyvoVia.Gourmania.Game
            {
                Model = new MobileModel
                {
                    DataStorage = new DataStorage(),
                    NetworkStorage = new NetworkStorage(),
                    DocumentsPath = Application.persistentDataPath,
                    Language = Language,
                    ServerAddress = ServerAddress,
                    IsTest = IsTest
                },
                // the sign-in is kept beside the user's database, as the device's SDK keeps it between starts
                Viral = new SocialNetwork(Path.Combine(Application.persistentDataPath, "social_session"), "token-player",
                    new SocialProfile { Id = "player", Name = "Player", FirstName = "Player" },
                    new SocialProfile { Id = "anna", Name = "Anna", FirstName = "Anna", Gender = ProfileGender.Female },
                    new SocialProfile { Id = "boris", Name = "Boris", FirstName = "Boris", Gender = ProfileGender.Male }),
                Billing = new Store(),
                Advertising = new AdNetwork(),
                Notifications = new LocalNotifications(),
                View = GetComponent<ViewController>()
            };
            Game.Start();
        }

        private void OnApplicationPause(bool pPause)
        {
            Game.Pause(pPause);
        }

        private void OnApplicationQuit()
        {
            Game.Dispose();
        }

        /// <summary>
        /// Debug and Info both go to Unity's plain log, so the two levels look alike there.
        /// </summary>
        void Log.ILogProvider.Debug(string pTag, object pMessage)
        {
            UnityEngine.Debug.Log(pTag + ": " + pMessage);
        }

        void Log.ILogProvider.Info(string pTag, object pMessage)
        {
            UnityEngine.Debug.Log(pTag + ": " + pMessage);
        }

        void Log.ILogProvider.Warning(string pTag, object pMessage)
        {
            UnityEngine.Debug.LogWarning(pTag + ": " + pMessage);
        }

        void Log.ILogProvider.Error(string pTag, object pMessage)
        {
            UnityEngine.Debug.LogError(pTag + ": " + pMessage);
        }

        void Log.ILogProvider.Exception(string pTag, Exception pException)
        {
            // The tag is dropped; only the exception itself is logged.
            UnityEngine.Debug.LogException(pException);
        }
    }
}
