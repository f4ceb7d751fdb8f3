using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using CyvoVia.Gourmania;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Presentation;
using CyvoVia.Gourmania.View;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Gourmania.Tests.Start
{
    /// <summary>
    /// The engine stand-in's objects and frames are shared: the tests that run them run one at a time.
    /// </summary>
    [CollectionDefinition("Engine", DisableParallelization = true)]
    public sealed class EngineCollection
    {
    }

    /// <summary>
    /// The scene's root object as the editor sets it up: ViewController with a blank placeholder in each prefab slot (a canvas for the level's panels),
    /// ViewUtils with no art, and the start (test mode, no server), on the shipped data and a user folder of its own.
    /// </summary>
    public sealed class GameHost : IDisposable
    {
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "gourmania-game-" + Guid.NewGuid().ToString("N"));

        public GameHost()
        {
            Directory.CreateDirectory(mFolder);
            Application.persistentDataPath = mFolder;
            ViewController.LockQueue = false;

            Root.SetActive(false);
            // prefabs are assets: under an inactive object they never start
            var lPrefabs = new GameObject("Prefabs");
            lPrefabs.SetActive(false);
            lPrefabs.transform.SetParent(Root.transform, false);
            var lController = Root.AddComponent<ViewController>();
            lController.Views = (ViewController.PrefabViews)Fill(typeof(ViewController.PrefabViews), lPrefabs.transform);
            // the level's panels are canvases: their lock turns the raycaster off
            foreach (var lPanel in new[] { lController.Views.Level.PausePanel, lController.Views.Level.TargetsPanel, lController.Views.Level.BoostsPanel })
                lPanel.AddComponent<GraphicRaycaster>();
            lController.InterfaceRoot = new GameObject("Interface");
            lController.InterfaceRoot.transform.SetParent(Root.transform, false);
            var lUtils = Root.AddComponent<ViewUtils>();
            lUtils.ObjectSprites = lUtils.CollectionSprites = lUtils.BoostSprites = lUtils.FairSprites = new ViewUtils.ObjectSprite[0];
            Start = Root.AddComponent<GameStart>();
            Start.ServerAddress = "http://127.0.0.1:1/";
            Start.IsTest = true;
        }

        public GameObject Root { get; } = new GameObject("Game");

        public GameStart Start { get; }

        public Game Game
        {
            get { return Start.Game; }
        }

        public UserData UserData
        {
            get { return Game.Model.UserData; }
        }

        internal GamePresenter Presenter
        {
            get { return (GamePresenter)typeof(Game).GetField("mGamePresenter", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Game); }
        }

        /// <summary>
        /// Starts the game and runs frames until the view T of this game is up.
        /// </summary>
        internal T Boot<T>() where T : CyvoVia.Gourmania.View.View
        {
            Root.SetActive(true);
            return RunUntil<T>();
        }

        public void Dispose()
        {
            Game.Dispose();
            Object.DestroyImmediate(Root);
            ViewController.LockQueue = false;
            Directory.Delete(mFolder, true);
        }

        /// <summary>
        /// The active view T of this game that has started and is not destroyed, else null.
        /// </summary>
        internal T View<T>() where T : CyvoVia.Gourmania.View.View
        {
            return Root.GetComponentsInChildren<T>().FirstOrDefault(i => i.Alive);
        }

        internal T RunUntil<T>() where T : CyvoVia.Gourmania.View.View
        {
            RunUntil(() => View<T>() != null, typeof(T).Name);
            return View<T>();
        }

        /// <summary>
        /// Runs frames, the model thread working meanwhile, until pDone holds (at most 10 seconds).
        /// </summary>
        public void RunUntil(Func<bool> pDone, string pWhat)
        {
            for (var i = 0; i < 1000; i++)
            {
                if (pDone())
                    return;
                Engine.RunFrame();
                Thread.Sleep(10);
            }
            throw new TimeoutException(pWhat);
        }

        /// <summary>
        /// Runs pAction on the model thread, as presenters do, and waits for it.
        /// </summary>
        public void Model(Action pAction)
        {
            var lDone = new ManualResetEventSlim();
            Game.Model.Run(() =>
            {
                try { pAction(); }
                finally { lDone.Set(); }
            });
            Assert.True(lDone.Wait(TimeSpan.FromSeconds(10)), "model thread");
        }

        /// <summary>
        /// The scenes are not written: a scene view's activation stops where it looks for the scene's objects and
        /// leaves the view queue locked. This runs the frames of the load and lets the queue go on.
        /// </summary>
        public void SceneLoaded()
        {
            RunUntil(() => ViewController.LockQueue, "scene load");
            Engine.RunFrame();
            ViewController.LockQueue = false;
        }

        // Each GameObject slot gets a blank object, each array two of them.
        private static object Fill(Type pType, Transform pParent)
        {
            var lResult = Activator.CreateInstance(pType);
            foreach (var lField in pType.GetFields())
            {
                if (lField.FieldType == typeof(GameObject))
                    lField.SetValue(lResult, Blank(lField.Name, pParent));
                else if (lField.FieldType == typeof(GameObject[]))
                    lField.SetValue(lResult, new[] { Blank(lField.Name + " 1", pParent), Blank(lField.Name + " 2", pParent) });
                else
                    lField.SetValue(lResult, Fill(lField.FieldType, pParent));
            }
            return lResult;
        }

        private static GameObject Blank(string pName, Transform pParent)
        {
            var lObject = new GameObject(pName);
            lObject.transform.SetParent(pParent, false);
            return lObject;
        }
    }
}
