// Does Unity's part for the game and no more: the scene's root object with ViewController (a blank placeholder object in
// each prefab slot: scenes and art are not written) and the start, pointed at the game-server stand-in on a free loopback
// port; the data where Application.streamingAssetsPath points (the build packs it there), a user folder, and frames run
// by the engine stand-in. Input, a line at a time: "Type.Method [argument]" calls that method on the active component of
// that type (as a button wired in the editor would), "screen" prints the active objects, "quit" ends.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using CyvoVia.Gourmania.Stubs;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;

static class Program
{
    static void Main(string[] pArgs)
    {
        // Port 0 makes the system pick a free loopback port; the listener is stopped again so
        // GameServer's HttpListener can bind it.
        var lListener = new TcpListener(IPAddress.Loopback, 0);
        lListener.Start();
        var lPort = ((IPEndPoint)lListener.LocalEndpoint).Port;
        lListener.Stop();
        // the social-network stand-in's tokens are "token-{id}"
        var lServer = new GameServer(lPort, pToken => pToken.StartsWith("token-") ? pToken.Substring(6) : null);

        // the player's log goes to a file, as Unity's does
        Directory.CreateDirectory(Application.persistentDataPath);
        var lLog = Path.Combine(Application.persistentDataPath, "Player.log");
        // Synchronized so several threads can share the writer; AutoFlush puts each line in the
        // file at once.
        Console.SetError(TextWriter.Synchronized(new StreamWriter(lLog) { AutoFlush = true }));
        Console.WriteLine("Game server at {0}, log in {1}. Input: Type.Method [argument], screen, quit.", lServer.Address, lLog);

        // the project's prefabs: not in the scene
        var lPrefabs = new GameObject("Prefabs");
        // Inactive, so the placeholders under it never count as active in the hierarchy.
        lPrefabs.SetActive(false);
        Object.DontDestroyOnLoad(lPrefabs);

        var lRoot = new GameObject("Game");
        // Kept inactive until every field is set: components on an inactive object get Awake only
        // when it is activated.
        lRoot.SetActive(false);
        var lController = lRoot.AddComponent<ViewController>();
        lController.Views = (ViewController.PrefabViews)Placeholders(typeof(ViewController.PrefabViews), lPrefabs.transform);
        lController.InterfaceRoot = new GameObject("Interface");
        lController.InterfaceRoot.transform.SetParent(lRoot.transform, false);
        // the scene's sprite lists, without art
        var lUtils = lRoot.AddComponent<ViewUtils>();
        // The four lists share one empty array.
        lUtils.ObjectSprites = lUtils.CollectionSprites = lUtils.BoostSprites = lUtils.FairSprites = new ViewUtils.ObjectSprite[0];
        // the scene's audio manager, on a blank mixer
        var lAudio = lRoot.AddComponent<AudioManager>();
        lAudio.Mixer = new AudioMixer();
        lAudio.MusicVolumeParameter = "Music";
        lAudio.SoundVolumeParameter = "Sound";
        var lStart = lRoot.AddComponent<GameStart>();
        lStart.ServerAddress = lServer.Address;
        lStart.IsTest = pArgs.Contains("--test");
        lRoot.SetActive(true);

        var lLines = new BlockingCollection<string>();
        // ReadLine blocks, so input is read off the main thread; frames and commands stay on the
        // main thread. The end of input becomes "quit".
        new Thread(() =>
        {
            string lLine;
            while ((lLine = Console.ReadLine()) != null)
                lLines.Add(lLine);
            lLines.Add("quit");
        }) { IsBackground = true }.Start();

        var lRunning = true;
        // "quit" goes through Application.Quit too, so both ways end the loop here.
        Application.quitting += () => lRunning = false;
        while (lRunning)
        {
            Engine.RunFrame();
            string lLine;
            // Lines after a quit are left unexecuted.
            while (lRunning && lLines.TryTake(out lLine))
                Execute(lLine.Trim(), lRoot.transform);
            // About 30 frames a second, plus the frame's own time.
            Thread.Sleep(33);
        }
        lServer.Dispose();
    }

    // A new object of the slots' class with a blank object in each slot; two in an array (a fair's windows are indexed by
    // its id, and there are two fairs; the notification gift has one for coins and one for the rest).
    static object Placeholders(Type pType, Transform pPrefabs)
    {
        // Any other field type is taken as a nested slot class and filled the same way, so it must
        // be constructible without arguments.
        var lSlots = Activator.CreateInstance(pType);
        foreach (var lField in pType.GetFields())
        {
            if (lField.FieldType == typeof(GameObject))
                lField.SetValue(lSlots, Placeholder(lField.Name, pPrefabs));
            else if (lField.FieldType == typeof(GameObject[]))
                lField.SetValue(lSlots, new[] { Placeholder(lField.Name + " 1", pPrefabs), Placeholder(lField.Name + " 2", pPrefabs) });
            else
                lField.SetValue(lSlots, Placeholders(lField.FieldType, pPrefabs));
        }
        return lSlots;
    }

    static GameObject Placeholder(string pName, Transform pPrefabs)
    {
        var lObject = new GameObject(pName);
        lObject.transform.SetParent(pPrefabs, false);
        return lObject;
    }

    static void Execute(string pLine, Transform pRoot)
    {
        // At most two parts, so the argument keeps its spaces.
        var lParts = pLine.Split(new[] { ' ' }, 2);
        if (lParts[0] == "quit")
        {
            Application.Quit();
            return;
        }
        if (lParts[0] == "screen")
        {
            Print(pRoot, string.Empty);
            return;
        }

        var lName = lParts[0].Split('.');
        // The game's assembly is searched before the engine's, so its type wins when simple names
        // clash.
        var lType = typeof(ViewController).Assembly.GetTypes().Concat(typeof(Component).Assembly.GetTypes())
            .FirstOrDefault(t => t.Name == lName[0] && typeof(Component).IsAssignableFrom(t));
        // Reflection, because the type is known only at run time.
        var lComponent = lType == null ? null : typeof(Object).GetMethod("FindObjectOfType").MakeGenericMethod(lType).Invoke(null, null);
        // Overloads are told apart only by parameter count, and a line carries at most one
        // argument; the first match wins.
        var lMethod = lComponent == null || lName.Length != 2 ? null : lType
            .GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .FirstOrDefault(m => m.Name == lName[1] && m.GetParameters().Length == lParts.Length - 1);
        if (lMethod == null)
        {
            Console.WriteLine(lComponent == null ? "no active " + lName[0] : "no method " + lParts[0] + " with " + (lParts.Length - 1) + " argument(s)");
            return;
        }

        try
        {
            var lArguments = lMethod.GetParameters()
                .Select(p => Convert.ChangeType(lParts[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
            lMethod.Invoke(lComponent, lArguments);
        }
        catch (TargetInvocationException lException)
        {
            // Unwrapped so the log shows the method's own exception, not the reflection wrapper.
            Debug.LogException(lException.InnerException);
        }
        catch (Exception lException) when (lException is FormatException || lException is InvalidCastException || lException is OverflowException)
        {
            Console.WriteLine(lException.Message);
        }
    }

    static void Print(Transform pObject, string pIndent)
    {
        if (!pObject.gameObject.activeInHierarchy)
            return;
        // Only this object's own components; Transform is left out because every object has one.
        var lComponents = pObject.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == pObject.gameObject && !(c is Transform)).Select(c => c.GetType().Name);
        Console.WriteLine("{0}{1} [{2}]", pIndent, pObject.name, string.Join(", ", lComponents));
        for (var i = 0; i < pObject.childCount; i++)
            Print(pObject.GetChild(i), pIndent + "  ");
    }
}
