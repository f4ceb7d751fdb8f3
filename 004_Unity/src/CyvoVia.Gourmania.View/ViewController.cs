/*
 * Creates views and runs queued work on the main thread for the Unity view layer. Awake records
 * the main thread id and builds a registry that maps each view interface to a descriptor. A
 * descriptor holds the concrete view component type and either a fixed inspector-assigned prefab
 * or a selector that picks a prefab from a variant object. CreateView may only be called on that
 * thread; it looks up the descriptor, clones the prefab (or makes an empty object for a non-window
 * view), parents it and returns the view component. Run lets any thread queue an action under a
 * lock, and Update drains that queue each frame unless LockQueue is set. ShowLoader and HideLoader
 * fade the Loading overlay in and out with DOTween.
 */
namespace CyvoVia.Gourmania.View
{
    using DG.Tweening;
    using CyvoVia.Core;
    using CyvoVia.Gourmania.Model.Static.Fairs;
    using CyvoVia.Gourmania.Model.Static.Items;
    using CyvoVia.Gourmania.View.Area;
    using CyvoVia.Gourmania.View.Common;
    using CyvoVia.Gourmania.View.Game;
    using CyvoVia.Gourmania.View.Level;
    using CyvoVia.Gourmania.View.Level.Panels;
    using CyvoVia.Gourmania.View.Level.Ribbons;
    using CyvoVia.Gourmania.View.Tools;
    using CyvoVia.Gourmania.View.Viral;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using UnityEngine;
    using UnityEngine.UI;

    public sealed class ViewController : MonoBehaviour, IViewController
    {
        /// <summary>
        /// These prefab references are assigned in the inspector and read only in Awake, so
        /// changing them at runtime does not change the registry that has already been built.
        /// </summary>
        [Serializable]
        public class PrefabViews
        {
            public PrefabViewsCommon Common;
            public PrefabViewsGame Game;
            public PrefabViewsArea Area;
            public PrefabViewsLevel Level;
            public PrefabViewsViral Viral;
        }

        [Serializable]
        public class PrefabViewsCommon
        {
            public GameObject Confirm;
            public GameObject Info;
            public GameObject Error;
            public GameObject Preloader;
            public GameObject Cheats;
            public GameObject Drop;
        }

        [Serializable]
        public class PrefabViewsGame
        {
            public GameObject Menu;
            public GameObject Bank;
            public GameObject BoostAdd;
            public GameObject BoostOpen;
            public GameObject LivesAdd;
            public GameObject BossHelp;
            public GameObject Collections;
            public GameObject EpisodeLock;
            public GameObject Tutorial;
            public GameObject DailyBonus;
            /// <summary>
            /// FairEnter and FairFinish are indexed by fair Id minus one, so fair Id 1 uses element
            /// 0; the arrays need an entry for every fair id that is requested.
            /// </summary>
            public GameObject[] FairEnter;
            public GameObject[] FairFinish;
            /// <summary>
            /// Element 0 is used for item Id 3 and element 1 for any other item id, so this array
            /// needs at least two entries.
            /// </summary>
            public GameObject[] NotificationGift;
        }

        [Serializable]
        public class PrefabViewsArea
        {
            public GameObject Area;
            public GameObject AreaFair;
            public GameObject TopPanel;
            public GameObject BottomPanel;
            public GameObject FairsPanel;
        }

        [Serializable]
        public class PrefabViewsLevel
        {
            public GameObject Level;
            public GameObject PausePanel;
            public GameObject TargetsPanel;
            public GameObject BoostsPanel;
            public GameObject TargetsRibbon;
            public GameObject WinRibbon;
            public GameObject TargetsFail;
            public GameObject Enter;
            public GameObject Win;
            public GameObject Lose;
            public GameObject Exit;
        }

        [Serializable]
        public class PrefabViewsViral
        {
            public GameObject SelectFriends;
            public GameObject Requests;
            public GameObject FriendBeat;
            public GameObject FriendPass;
            public GameObject NewCollection;
            public GameObject NewRecord;
            public GameObject EpisodeComplete;
        }

        public PrefabViews Views;
        public GameObject InterfaceRoot;
        public GameObject Loading;

        /// <summary>
        /// Holds the managed thread id captured in Awake; CreateView compares the calling thread
        /// against it and throws on any other thread.
        /// </summary>
        public static int ViewThread { get; private set; }
        /// <summary>
        /// While this is true, Update runs no queued actions; they stay in the queue in order until
        /// it is cleared. It is static, so the flag is shared by every ViewController.
        /// </summary>
        public static bool LockQueue { get; set; }

        /// <summary>
        /// Forwards to the static ViewUtils.Tools, so assigning it here is what gives the
        /// translation helpers and ViewUtils.Time their backing service.
        /// </summary>
        public IViewTools Tools
        {
            get
            {
                return ViewUtils.Tools;
            }
            set
            {
                ViewUtils.Tools = value;
            }
        }

        /// <summary>
        /// Filled in Awake; CreateView depends on it being built first.
        /// </summary>
        private IDictionary<Type, ViewDesc> mCreators;
        /// <summary>
        /// Shared between threads: Run enqueues from any thread and Update dequeues on the view
        /// thread, and both do so only inside lock(mRunActions).
        /// </summary>
        private readonly Queue<Action> mRunActions = new Queue<Action>();
        /// <summary>
        /// Fade duration in seconds, used both for showing and for hiding the loader.
        /// </summary>
        private readonly float ShowLoaderTime = 0.5f;

        [ContextMenu("ShowLoader")]
        public void ShowLoader()
        {
            // The Loading object must have a direct child named "Bar"; that child is the spinner
            // rotated while the loader is visible.
            var lBar = Loading.transform.FindChild("Bar");

            var lCanvasGroup = Loading.GetComponent<CanvasGroup>();
            // Killing without completing stops a hide fade that is still running, so its
            // OnComplete never fires and cannot deactivate the overlay after this show has begun.
            lCanvasGroup.DOKill(false);

            // The alpha is reset so the fade always starts from fully transparent, even if a hide
            // was stopped halfway.
            lCanvasGroup.alpha = 0.0f;

            // The overlay is activated in OnStart, when the fade actually begins, rather than
            // before the tween is set up.
            lCanvasGroup.DOFade(1.0f, ShowLoaderTime)
                .OnStart(() =>
                {
                    Loading.SetActive(true);

                    lBar.DOKill(false);
                    lBar.eulerAngles = Vector3.zero;
                    // The bar turns through -360 degrees every 1 second; FastBeyond360 allows a
                    // full turn instead of the shortest path, which would be no rotation at all,
                    // and SetLoops(-1) repeats it without end until HideLoader kills it.
                    lBar.DOLocalRotate(new Vector3(0, 0, -360), 1, RotateMode.FastBeyond360)
                        .SetLoops(-1);
                });
        }

        [ContextMenu("HideLoader")]
        public void HideLoader()
        {
            var lBar = Loading.transform.FindChild("Bar");

            var lCanvasGroup = Loading.GetComponent<CanvasGroup>();
            // This stops a show fade that is still running; unlike ShowLoader, the alpha is not
            // reset, so the fade out starts from whatever opacity was reached.
            lCanvasGroup.DOKill(false);

            // The overlay is deactivated and the endless spin loop is killed only once the fade
            // out completes.
            lCanvasGroup.DOFade(0.0f, ShowLoaderTime)
                .OnComplete(() =>
                {
                    Loading.SetActive(false);

                    lBar.DOKill(false);
                });
        }

        /// <summary>
        /// Any thread may call this; a null action is ignored. Actions run later on the view
        /// thread, in the order they were queued, during the next Update that runs while LockQueue
        /// is false.
        /// </summary>
        public void Run(Action pAction)
        {
            if (pAction != null)
            {
                lock (mRunActions)
                {
                    mRunActions.Enqueue(pAction);
                }
            }
        }

        /// <summary>
        /// On Android the process is also killed straight after Application.Quit is requested.
        /// </summary>
        public void Quit()
        {
            Application.Quit();
            if(Application.platform == RuntimePlatform.Android)
            {
                Process.GetCurrentProcess().Kill();
            }
        }

        /// <summary>
        /// The variant is used only by descriptors built from a selector, for example a Fair whose
        /// Id of 2 selects FairEnter[1]. For descriptors with a fixed prefab it is ignored.
        /// </summary>
        public IView CreateView(Type pType, object pVariant)
        {
            if (ViewThread != Thread.CurrentThread.ManagedThreadId)
            {
                throw new Exception("Create view avalible only in view thread!");
            }

            ViewDesc lDesc;
            if (!mCreators.TryGetValue(pType, out lDesc))
            {
                throw new Exception(pType.Name + " not found");
            }

            var lViewType = lDesc.GetViewType();
            var lPrefabSource = lDesc.GetPrefab(pVariant);

            // Window types must have a prefab; any other view type without one gets an empty
            // GameObject, onto which its component is added below.
            if (lPrefabSource == null && typeof(IWindow).IsAssignableFrom(pType))
            {
                throw new Exception(pType.Name + " not found");
            }

            var lObject = lPrefabSource != null ? Instantiate(lPrefabSource) : new GameObject();
            lObject.name = lViewType.Name;
            // An object whose layer matches InterfaceRoot's layer goes under InterfaceRoot; any
            // other object goes under this controller's own transform.
            var lIsInterface = lObject.layer == InterfaceRoot.layer;
            // With worldPositionStays set to false, the object keeps its local position, rotation
            // and scale relative to the new parent.
            lObject.transform.SetParent(lIsInterface ? InterfaceRoot.transform : transform, false);

            if (lPrefabSource != null)
            {
                // This is done after reparenting, so Apply works on the object once it is under
                // its final parent.
                lObject.transform.Apply(lPrefabSource.transform);
            }

            // A view component already on the prefab is reused; otherwise one is added. The "as
            // View" cast yields null if the type is not a View.
            var lView = (lObject.GetComponent(lViewType) ?? lObject.AddComponent(lViewType)) as View;
            if(lView == null)
            {
                throw new Exception("Create view error");
            }

            // This makes sure the registered component type actually implements the interface the
            // caller asked for, so the caller can cast the result to pType.
            if (!pType.IsAssignableFrom(lView.GetType()))
            {
                throw new Exception("Invalid implementation of "+pType.Name);
            }

            return lView;
        }

        /// <summary>
        /// The thread id is recorded first, before the registry is built. Adding a duplicate
        /// interface key to this dictionary initializer would throw an ArgumentException during
        /// Awake.
        /// </summary>
        private void Awake()
        {
            ViewThread = Thread.CurrentThread.ManagedThreadId;

            mCreators = new Dictionary<Type, ViewDesc>
            {
                { typeof(IConfirmWindow), ViewDesc.Create<ConfirmWindow>(Views.Common.Confirm) },
                { typeof(IInfoWindow), ViewDesc.Create<InfoWindow>(Views.Common.Info) },
                { typeof(IErrorView), ViewDesc.Create<ErrorView>(Views.Common.Error) },
                { typeof(IPreloaderView), ViewDesc.Create<PreloaderView>(Views.Common.Preloader) },
                { typeof(ICheatsView), ViewDesc.Create<CheatsView>(Views.Common.Cheats) },
                { typeof(IDropView), ViewDesc.Create<DropView>(Views.Common.Drop) },

                { typeof(IMenuView), ViewDesc.Create<MenuView>(Views.Game.Menu) },
                { typeof(IBankWindow), ViewDesc.Create<BankWindow>(Views.Game.Bank) },
                { typeof(IBoostAddWindow), ViewDesc.Create<BoostAddWindow>(Views.Game.BoostAdd) },
                { typeof(IBoostOpenWindow), ViewDesc.Create<BoostOpenWindow>(Views.Game.BoostOpen) },
                { typeof(ILivesAddWindow), ViewDesc.Create<LivesAddWindow>(Views.Game.LivesAdd) },
                { typeof(IBossHelpWindow), ViewDesc.Create<BossHelpWindow>(Views.Game.BossHelp) },
                { typeof(ICollectionsWindow), ViewDesc.Create<CollectionsWindow>(Views.Game.Collections) },
                { typeof(IEpisodeLockWindow), ViewDesc.Create<EpisodeLockWindow>(Views.Game.EpisodeLock) },
                { typeof(ITutorialView), ViewDesc.Create<TutorialView>(Views.Game.Tutorial) },
                { typeof(IDailyBonusWindow), ViewDesc.Create<DailyBonusWindow>(Views.Game.DailyBonus) },
                {
                    typeof(IFairEnterWindow),
                    ViewDesc.Create<FairEnterWindow, Fair>(pFair => Views.Game.FairEnter[pFair.Id - 1])
                },
                {
                    typeof(IFairFinishWindow),
                    ViewDesc.Create<FairFinishWindow, Fair>(pFair => Views.Game.FairFinish[pFair.Id - 1])
                },
                {
                    typeof(INotificationGiftWindow),
                    ViewDesc.Create<NotificationGiftWindow, Item>(pItem => Views.Game.NotificationGift[pItem.Id == 3 ? 0 : 1])
                },

                { typeof(IAreaView), ViewDesc.Create<AreaView>(Views.Area.Area) },
                { typeof(IAreaFairView), ViewDesc.Create<AreaFairView>(Views.Area.AreaFair) },
                { typeof(IAreaTopPanelView), ViewDesc.Create<AreaTopPanelView>(Views.Area.TopPanel) },
                { typeof(IAreaBottomPanelView), ViewDesc.Create<AreaBottomPanelView>(Views.Area.BottomPanel) },
                { typeof(IAreaFairsPanelView), ViewDesc.Create<AreaFairsPanelView>(Views.Area.FairsPanel) },

                { typeof(ILevelView), ViewDesc.Create<LevelView>(Views.Level.Level) },
                { typeof(ILevelPausePanelView), ViewDesc.Create<LevelPausePanelView>(Views.Level.PausePanel) },
                { typeof(ILevelTargetsPanelView), ViewDesc.Create<LevelTargetsPanelView>(Views.Level.TargetsPanel) },
                { typeof(ILevelBoostsPanelView), ViewDesc.Create<LevelBoostsPanelView>(Views.Level.BoostsPanel) },
                { typeof(ILevelTargetsRibbon), ViewDesc.Create<LevelTargetsRibbon>(Views.Level.TargetsRibbon) },
                { typeof(ILevelWinRibbon), ViewDesc.Create<LevelWinRibbon>(Views.Level.WinRibbon) },
                { typeof(ILevelTargetsFailWindow), ViewDesc.Create<LevelTargetsFailWindow>(Views.Level.TargetsFail) },
                { typeof(ILevelEnterWindow), ViewDesc.Create<LevelEnterWindow>(Views.Level.Enter) },
                { typeof(ILevelWinWindow), ViewDesc.Create<LevelWinWindow>(Views.Level.Win) },
                { typeof(ILevelLoseWindow), ViewDesc.Create<LevelLoseWindow>(Views.Level.Lose) },
                { typeof(ILevelExitWindow), ViewDesc.Create<LevelExitWindow>(Views.Level.Exit) },

                { typeof(ISelectFriendsWindow), ViewDesc.Create<SelectFriendsWindow>(Views.Viral.SelectFriends) },
                { typeof(IRequestsWindow), ViewDesc.Create<RequestsWindow>(Views.Viral.Requests) },
                { typeof(IViralFriendBeatWindow), ViewDesc.Create<ViralFriendBeatWindow>(Views.Viral.FriendBeat) },
                { typeof(IViralFriendPassWindow), ViewDesc.Create<ViralFriendPassWindow>(Views.Viral.FriendPass) },
                { typeof(IViralNewCollectionWindow), ViewDesc.Create<ViralNewCollectionWindow>(Views.Viral.NewCollection) },
                { typeof(IViralNewRecordWindow), ViewDesc.Create<ViralNewRecordWindow>(Views.Viral.NewRecord) },
                { typeof(IViralEpisodeCompleteWindow), ViewDesc.Create<ViralEpisodeCompleteWindow>(Views.Viral.EpisodeComplete) }
            };

            // This drains any actions queued through Run before the first frame.
            Update();
        }

        private void Update()
        {
            // All queued actions are drained in one pass, including ones queued by actions during
            // the pass. LockQueue is checked before each one, so an action that sets it stops the
            // rest until a later frame.
            while (LockQueue == false)
            {
                Action lAction = null;
                // The lock covers only the dequeue, so the action runs outside it and other
                // threads can keep calling Run while it executes.
                lock (mRunActions)
                {
                    if (mRunActions.Count > 0)
                    {
                        lAction = mRunActions.Dequeue();
                    }
                }

                if (lAction == null)
                {
                    break;
                }

                try
                {
                    lAction();
                }
                catch (Exception ex)
                {
                    // A failing action is logged and the loop goes on with the next one, so one
                    // exception does not block the queue.
                    CyvoVia.Core.Log.Exception("View", ex);
                }
            }
        }

        /// <summary>
        /// Describes how to build one view: the component type plus either a fixed prefab or a
        /// selector that maps a variant to a prefab.
        /// </summary>
        private sealed class ViewDesc
        {
            private Type mViewType;
            private GameObject mPrefab;
            private Func<object, GameObject> mPrefabSelector;

            public Type GetViewType()
            {
                return mViewType;
            }

            /// <summary>
            /// A fixed prefab takes precedence; otherwise the selector is asked; with neither, the
            /// result is null. Unity's overloaded comparison treats an unassigned or destroyed
            /// prefab as null here.
            /// </summary>
            public GameObject GetPrefab(object pVariant)
            {
                if (mPrefab != null)
                {
                    return mPrefab;
                }

                if (mPrefabSelector != null)
                {
                    return mPrefabSelector(pVariant);
                }
                
                return null;
            }

            public static ViewDesc Create<TView>(GameObject pPrefab)
                where TView : View
            {
                return new ViewDesc
                {
                    mViewType = typeof (TView),
                    mPrefab = pPrefab
                };
            }

            /// <summary>
            /// The typed selector is wrapped so it can be stored as Func&lt;object, GameObject&gt;.
            /// The "as TVariant" cast passes null to the selector when the variant is missing or of
            /// another type.
            /// </summary>
            public static ViewDesc Create<TView, TVariant>(Func<TVariant, GameObject> pPrefabSelector)
                where TView : View
                where TVariant : class
            {
                Func<object, GameObject> lPrefabSelector = null;
                if (pPrefabSelector != null)
                {
                    lPrefabSelector = i => pPrefabSelector(i as TVariant);
                }
                return new ViewDesc
                {
                    mViewType = typeof(TView),
                    mPrefabSelector = lPrefabSelector
                };
            }
        }
    }
}
