using System;
using System.IO;
using System.Threading;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using CyvoVia.Gourmania.View.Game;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace Gourmania.Tests.Start
{
    /// <summary>
    /// The start on the scene's root object, on the engine stand-in with the shipped data and a user folder of its own.
    /// </summary>
    [Collection("Engine")]
    public sealed class StartTests : IDisposable
    {
        private readonly string mFolder = Path.Combine(Path.GetTempPath(), "gourmania-start-" + Guid.NewGuid().ToString("N"));
        private readonly GameObject mRoot = new GameObject("Game");
        private readonly GameStart mStart;

        public StartTests()
        {
            Directory.CreateDirectory(mFolder);
            Application.persistentDataPath = mFolder;

            // the scene as the editor sets it up: no prefabs, so each view is an object of its own
            mRoot.SetActive(false);
            var lController = mRoot.AddComponent<ViewController>();
            lController.Views = new ViewController.PrefabViews
            {
                Common = new ViewController.PrefabViewsCommon(), Game = new ViewController.PrefabViewsGame(),
                Area = new ViewController.PrefabViewsArea(), Level = new ViewController.PrefabViewsLevel(),
                Viral = new ViewController.PrefabViewsViral()
            };
            lController.InterfaceRoot = new GameObject("Interface");
            lController.InterfaceRoot.transform.SetParent(mRoot.transform, false);
            mStart = mRoot.AddComponent<GameStart>();
            mStart.ServerAddress = "http://127.0.0.1:1/";
            mStart.IsTest = true;
            mRoot.SetActive(true);
        }

        public void Dispose()
        {
            mStart.Game.Dispose();
            Object.DestroyImmediate(mRoot);
            Directory.Delete(mFolder, true);
        }

        private T RunUntil<T>() where T : CyvoVia.Gourmania.View.View
        {
            for (var i = 0; i < 500; i++)
            {
                Engine.RunFrame();
                var lView = mRoot.GetComponentInChildren<T>();
                if (lView != null && lView.Alive)
                    return lView;
                Thread.Sleep(10);
            }
            throw new TimeoutException(typeof(T).Name);
        }

        [Fact]
        public void BootsThroughThePreloaderToTheMenu()
        {
            var lMenu = RunUntil<MenuView>();

            var lModel = mStart.Game.Model;
            Assert.NotNull(lModel.StaticData.Levels[235].Episode);
            Assert.True(lModel.UserData.IsLoaded);
            Assert.Equal(1, lModel.UserData.Levels.Current.Level.Id);
            Assert.NotEqual("exit_title", mRoot.GetComponent<ViewController>().Tools.Localization.Translate("exit_title"));

            // the menu's presenter answers its view: in test mode the cheats open
            lMenu.OnCheats();
            RunUntil<CheatsView>();
        }
    }
}
