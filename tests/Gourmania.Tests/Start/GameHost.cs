using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CyvoVia.Gourmania;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Storage;
using CyvoVia.Gourmania.Presentation;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;
using UnityEngine.Audio;
using Xunit;
using Object = UnityEngine.Object;

namespace Gourmania.Tests.Start
{
    /// <summary>
    /// The scene's root object as the host example sets it up: ViewController with a blank placeholder in each prefab slot,
    /// ViewUtils without art, the audio manager on a blank mixer, the start beside them, pointed at the game-server
    /// stand-in on a loopback port; a user folder, its own or an earlier start's. Tests on it share the engine stand-in's
    /// frames, so they run one at a time.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        public readonly string Folder;
        public readonly GameObject Root = new GameObject("Game");
        public readonly ViewController Controller;
        public readonly GameStart Start;
        public readonly GameServer Server;
        public readonly Network Internet = new Network();

        public GameHost(string pLanguage = "en", string pFolder = null)
        {
            Folder = pFolder ?? Path.Combine(Path.GetTempPath(), "gourmania-game-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            // The user database goes under this folder, so passing an earlier host's Folder
            // resumes its data.
            Application.persistentDataPath = Folder;
            // LockQueue is static, so a value left by an earlier test is cleared here and again in
            // Dispose.
            ViewController.LockQueue = false;
            var lListener = new TcpListener(IPAddress.Loopback, 0);
            lListener.Start();
            var lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
            lListener.Stop();
            // The social network's tokens are "token-<player id>".
            Server = new GameServer(lPort, pToken => pToken.StartsWith("token-") ? pToken.Substring(6) : null);

            // prefabs are assets: kept under an inactive object, they wake only as clones
            Root.SetActive(false);
            var lPrefabs = new GameObject("Prefabs");
            lPrefabs.SetActive(false);
            lPrefabs.transform.SetParent(Root.transform, false);
            Controller = Root.AddComponent<ViewController>();
            Controller.Views = (ViewController.PrefabViews)Fill(typeof(ViewController.PrefabViews), lPrefabs.transform);
            Controller.InterfaceRoot = new GameObject("Interface");
            Controller.InterfaceRoot.transform.SetParent(Root.transform, false);
            var lUtils = Root.AddComponent<ViewUtils>();
            // One empty array is shared by all four slots.
            lUtils.ObjectSprites = lUtils.CollectionSprites = lUtils.BoostSprites = lUtils.FairSprites = new ViewUtils.ObjectSprite[0];
            var lAudio = Root.AddComponent<AudioManager>();
            lAudio.Mixer = new AudioMixer();
            lAudio.MusicVolumeParameter = "Music";
            lAudio.SoundVolumeParameter = "Sound";
            Start = Root.AddComponent<GameStart>();
            Start.ServerAddress = Server.Address;
            Start.IsTest = true;
            Start.Language = pLanguage;
            Root.SetActive(true);
            // This frame runs the start, which makes Game; the lines below need Game.Model.
            Engine.RunFrame();
            // whether the device is online is the test's to say
            Internet.Storage = ((MobileModel)Game.Model).NetworkStorage;
            ((MobileModel)Game.Model).NetworkStorage = Internet;
        }

        public CyvoVia.Gourmania.Game Game
        {
            get { return Start.Game; }
        }

        internal GamePresenter Presenter
        {
            // Reads a private field by name, so renaming mGamePresenter breaks this.
            get { return (GamePresenter)typeof(CyvoVia.Gourmania.Game).GetField("mGamePresenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game); }
        }

        public void Dispose()
        {
            // The game may already be disposed by the test, and is not disposed twice.
            if (Game.IsAlive)
                Game.Dispose();
            // DestroyImmediate, because no later frame runs to carry out a deferred Destroy.
            Object.DestroyImmediate(Root);
            ViewController.LockQueue = false;
            Server.Dispose();
            if (Directory.Exists(Folder))
                Directory.Delete(Folder, true);
        }

        // The live view of type T under the root, or null.
        public T Find<T>() where T : Component
        {
            // A View counts only while Alive; other components count as soon as they are found.
            return Root.GetComponentsInChildren<T>().FirstOrDefault(i => !(i is CyvoVia.Gourmania.View.View) || ((CyvoVia.Gourmania.View.View)(object)i).Alive);
        }

        public T RunUntil<T>() where T : Component
        {
            // Up to 500 frames with a 10 ms sleep each, so at least 5 s, before a TimeoutException
            // naming the type.
            for (var i = 0; i < 500; i++)
            {
                Engine.RunFrame();
                var lView = Find<T>();
                if (lView != null)
                    return lView;
                Thread.Sleep(10);
            }
            throw new TimeoutException(typeof(T).Name);
        }

        // As a button wired in the editor: calls the handler on the live view of type T, then lets the game settle.
        public T Press<T>(string pHandler, params object[] pArguments) where T : Component
        {
            var lView = Find<T>();
            Assert.True(lView != null, typeof(T).Name + " is not shown");
            // The handler is matched by name and argument count. Single throws if there is no
            // match or more than one.
            typeof(T).GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Single(i => i.Name == pHandler && i.GetParameters().Length == pArguments.Length).Invoke(lView, pArguments);
            // If the handler ended the game, there is no model left to wait for.
            if (Game.IsAlive)
                Settle();
            return lView;
        }

        // Runs frames until the model thread has done what was queued; a few rounds, as model work queues view work and back.
        public void Settle()
        {
            for (var lRound = 0; lRound < 6; lRound++)
            {
                // Each round waits, with frames running, until the model thread reaches this empty
                // action. The extra frame then runs the view work it queued.
                Run(Game.Model, () => { }, () => Engine.RunFrame());
                Engine.RunFrame();
            }
        }

        // The scenes are not written: a scene view's activation stops where it looks for the scene's content, and the view
        // queue it held while loading goes on as it would after the load.
        public void SceneLoaded()
        {
            Settle();
            // Settle first, so the view queue held during loading resumes only after the model
            // work has finished.
            ViewController.LockQueue = false;
            Settle();
        }

        // Runs pAction on pModel's thread while the frames go on (the model may wait for the view), and waits for it.
        public static void Run(IModel pModel, Action pAction, Action pFrame = null)
        {
            var lDone = new ManualResetEventSlim();
            Exception lError = null;
            pModel.Run(() =>
            {
                try { pAction(); }
                catch (Exception e) { lError = e; }
                // Set runs even when the action throws, so the wait below always ends.
                lDone.Set();
            });
            // Polls every 1 ms and gives up after about 5000 tries. Frames keep running, so a
            // model action that waits for the view can finish.
            for (var i = 0; !lDone.Wait(1); i++)
            {
                if (i > 5000)
                    throw new TimeoutException("model thread");
                if (pFrame != null)
                    pFrame();
            }
            if (lError != null)
                throw lError;
        }

        public void Run(Action pAction)
        {
            Run(Game.Model, pAction, () => Engine.RunFrame());
        }

        // Each GameObject slot gets a blank object under pPrefabs, each array two of them.
        internal static object Fill(Type pType, Transform pPrefabs)
        {
            // Each type needs a parameterless constructor. Fields of any other type are filled by
            // recursion, as nested slot groups.
            var lResult = Activator.CreateInstance(pType);
            foreach (var lField in pType.GetFields())
            {
                if (lField.FieldType == typeof(GameObject))
                    lField.SetValue(lResult, Placeholder(lField.Name, pPrefabs));
                else if (lField.FieldType == typeof(GameObject[]))
                    lField.SetValue(lResult, new[] { Placeholder(lField.Name + " 1", pPrefabs), Placeholder(lField.Name + " 2", pPrefabs) });
                else
                    lField.SetValue(lResult, Fill(lField.FieldType, pPrefabs));
            }
            return lResult;
        }

        private static GameObject Placeholder(string pName, Transform pPrefabs)
        {
            var lObject = new GameObject(pName);
            lObject.transform.SetParent(pPrefabs, false);
            return lObject;
        }

        public sealed class Network : INetworkStorage
        {
            public INetworkStorage Storage;
            public bool IsReachable = true;

            public bool IsInternetReachable
            {
                // Reports only the test's flag; Request always forwards to the real storage.
                get { return IsReachable; }
            }

            public byte[] Request(string pUri, byte[] pData)
            {
                return Storage.Request(pUri, pData);
            }
        }
    }
}
