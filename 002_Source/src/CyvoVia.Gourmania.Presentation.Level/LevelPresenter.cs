/*
 * Runs one play session of a level. It builds the play field and applies starting boosts, then
 * turns view input (highlight, back, swap) into field change sequences that the view animates.
 * Each animated change locks input through SetLock and hides the tutorial hint; when the animation
 * ends it unlocks, re-evaluates tutorial steps and checks for a win or loss. Boost use has two
 * steps: OnBoost creates, positions and shows a boost, then OnBoostApply spends one item and
 * applies it, or OnBoostCancel drops it. User data, analytics and achievements are updated inside
 * Model.Run, visual work goes through Game.View.Run, and once IsFinish is true most handlers
 * return early.
 */
namespace CyvoVia.Gourmania.Presentation.Level {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Core;
    using Core.Math;
    using Common;
    using Model.Play.Boosts;
    using Model.Play.Field;
    using Model.Play.Objects;
    using Model.Static.Items;
    using Model.Static.Levels;
    using Model.Static.Levels.Elements;
    using Model.Static.Tutorials;
    using Model.User.Friends;
    using Model.User.Items;
    using Model.User.Levels;
    using Model.User.Stats;
    using Focus;
    using Focus.Toasts;
    using Game;
    using Panels;
    using Ribbons;
    using View.Level;

    /// <summary>
    ///     Представление игрового процесса.
    /// </summary>
    internal sealed class LevelPresenter : ScenePresenter<ILevelView> {
        /// <summary>
        ///     Ускорение получения подсказок Битвы с боссом за серию.
        /// </summary>
        private readonly int mBossHelp;

        /// <summary>
        /// A negative boss help value throws ArgumentException; zero turns off the boss bonus that
        /// OnMoveFinish grants per combination.
        /// </summary>
        public LevelPresenter(UserLevel pLevel, int pBossHelp) {
            if (pBossHelp < 0) throw new ArgumentException();
            Level = pLevel;
            mBossHelp = pBossHelp;
        }

        /// <summary>
        ///     Применяемый усилитель.
        /// </summary>
        public PlayBoost Boost { get; private set; }

        /// <summary>
        ///     Модель уровня пользователя.
        /// </summary>
        public UserLevel Level { get; private set; }

        /// <summary>
        ///     Игровое поле.
        /// </summary>
        public PlayField Field { get; private set; }

        /// <summary>
        ///     Признак завершения уровня.
        /// </summary>
        public bool IsFinish { get; private set; }

        /// <summary>
        ///     Исчерпание возможности применить усилитель (его действие ничего не изменит).
        /// </summary>
        public bool IsBoostEmpty {
            // With no boost selected, the result is true. A cooker boost is empty when no object
            // on the matrix both can be incremented and is needed by the level targets; any other
            // boost is empty when GetCombination(null) finds nothing. OnBoostApply checks this
            // before charging an item.
            get {
                if (Boost == null) return true;
                if (Boost is PlayBoostCooker)
                    return Field.Matrix.Objects.Count(i => i.CanIncrement && Field.Level.Targets.IsNeedObject(i.Type)) == 0;
                return Boost.GetCombination(null) == null;
            }
        }

        /// <summary>
        ///     Поле заблокировано.
        /// </summary>
        public bool IsLock { get; private set; }

        /// <summary>
        ///     Событие блокировки поля (блокировка/наблокировка совершение действий и ходов).
        /// </summary>
        public event Action<bool> Lock;

        /// <summary>
        /// Starting boosts come from the tutorial's BoostObject steps for this level and, only when
        /// the level has no tutorial step with Part above zero, from the user's stock of
        /// ItemConst.BoostsOnStart.
        /// </summary>
        protected override void OnCreate() {
            Field = new PlayField(Level.Level);
            var lStartBoosts = new List<Item>();
            var lTutorialBoosts = Tutorial.Steps.Where(i => i.Level == Level.Id && i.Type == TutorialStepType.BoostObject)
                .Select(i => StaticData.Items[i.Boost])
                .ToList();
            lStartBoosts.AddRange(lTutorialBoosts);
            if (!Tutorial.Steps.Any(i => i.Level == Level.Id && i.Part > 0)) {
                // Only owned boosts with a count above zero are taken, with the id filter applied
                // first.
                IEnumerable<Item> lInitialBoosts = ItemConst.BoostsOnStart.Select(i => UserData.Items.All[i])
                    .Where(i => i.Id != 40)
                    .Where(i => i.Count > 0)
                    .Select(i => i.Item);
                lStartBoosts.AddRange(lInitialBoosts);
            }
            // Without Distinct, a boost that is both given by the tutorial and owned by the user
            // would be placed twice.
            lStartBoosts = lStartBoosts.Distinct().ToList(); // в начале усилителей нет повторов
            if (lStartBoosts.Count > 0)
                Field.ApplyStartBoosts(lStartBoosts);
            base.OnCreate();
            Model.Run(() => {
                // Except removes tutorial boosts, so only owned boosts are charged through
                // StartLevel and reported. Example: the tutorial gives A and the user owns A and
                // B; the field gets A and B, but only B is charged.
                List<UserItem> lUseItems = lStartBoosts.Except(lTutorialBoosts).Select(i => UserData[i]).ToList();
                UserData.StartLevel(Level, lUseItems);
                if (Game.Analytics != null) Game.Analytics.OnLevelStart(Level, mBossHelp);
                foreach (UserItem i in lUseItems) {
                    if (Game.Achievements != null) Game.Achievements.UseBoost(i);
                    if (Game.Analytics != null) Game.Analytics.OnBoostUse(Level, i);
                }
            });
        }

        /// <summary>
        /// View.Field is assigned before the handlers are attached, so the view has the field
        /// before any highlight, back or swap event reaches this presenter.
        /// </summary>
        protected override void OnCreateView() {
            base.OnCreateView();
            View.Field = Field;
            View.Highlight += OnHighlight;
            View.Back += OnBack;
            View.Swap += OnSwap;
        }

        /// <summary>
        /// Input stays locked from here until the targets ribbon is destroyed, so no move is
        /// possible while the targets are introduced.
        /// </summary>
        protected override void OnPlay() {
            base.OnPlay();
            Create(new LevelTargetsPanelPresenter());
            Create(new LevelBoostsPanelPresenter());
            Create(new LevelPausePanelPresenter());
            SetLock(true);
            var lTargetsRibbonPresenter = new LevelTargetsRibbonPresenter();
            // The Alive check skips the start when the level presenter is gone before the ribbon
            // closes. Only the animated branch calls CheckFinish after the start drop; an empty
            // drop just unlocks and checks the tutorial.
            lTargetsRibbonPresenter.Destroyed += pPresenter => {
                if (!Alive) return;
                Game.View.Run(() => View.StartGame());
                PlayFieldChangeSequence lDropSequence = Field.ApplyStart();
                if (!lDropSequence.IsEmpty) {
                    View.Change(lDropSequence, () => {
                        SetLock(false);
                        CheckTutorial(false);
                        CheckFinish();
                    });
                } else {
                    SetLock(false);
                    CheckTutorial(false);
                }
            };
            Create(lTargetsRibbonPresenter);
        }

        /// <summary>
        /// No hint is shown after the level ends or while a boost is waiting for placement. A null
        /// candidate list leaves the view unchanged.
        /// </summary>
        private void OnHighlight() {
            if (IsFinish) return;
            if (Boost != null) return;
            IList<PlayObject> lCandidates = Field.GetCandidate();
            if (lCandidates != null) View.HighlightObjects(lCandidates);
        }

        /// <summary>
        /// Back is ignored while input is locked, after the finish, or while any window is queued.
        /// With a boost selected, back cancels that boost instead of leaving the level.
        /// </summary>
        private void OnBack() {
            if (!Alive || IsLock || IsFinish) return;
            if (!Game.WindowQueue.IsEmpty) return;
            if (Boost != null) {
                OnBoostCancel();
                return;
            }
            OnLeave();
        }

        #region Подсказки обучения

        /// <summary>
        ///     Показ подсказки обучения.
        /// </summary>
        private bool IsShowTutorial { get; set; }

        /// <summary>
        ///     Показ подсказки, требующей использования усилителя.
        /// </summary>
        private bool IsBoostTutorial => IsShowTutorial && LastTutorialStep.Type == TutorialStepType.Boost;

        /// <summary>
        ///     Подсказка обучения показанная последней.
        /// </summary>
        private TutorialStep LastTutorialStep { get; set; }

        /// <summary>
        ///     Обработка подсказок обучения.
        /// </summary>
        /// <param name="pOnlyHide"> True - только скрытие. </param>
        private void CheckTutorial(bool pOnlyHide) {
            // The step shown is the first one in Tutorial.Steps order that IsStepApproach accepts.
            // If the visible step is still that step, it stays on screen even when pOnlyHide is
            // true.
            TutorialStep lShowStep = Tutorial.Steps.FirstOrDefault(IsStepApproach);
            if (IsShowTutorial) {
                if (LastTutorialStep == lShowStep) return;
                HideTutorial();
                IsShowTutorial = false;
            }
            // Hide-only calls are made before animations and boost selection, so no new hint
            // appears while the field is changing.
            if (pOnlyHide) return;
            if (lShowStep != null) {
                ShowTutorial(lShowStep);
                // LastTutorialStep is not cleared when a hint is hidden, and steps whose Previous
                // points to it become eligible later.
                LastTutorialStep = lShowStep;
                IsShowTutorial = true;
            }
        }

        /// <summary>
        ///     Получение области затемнения для показа подсказки.
        /// </summary>
        /// <param name="pStep"> Шаг подсказки обучения. </param>
        /// <returns> Обрасть затемнения сцены. </returns>
        private LevelMask GetTutorialMask(TutorialStep pStep) {
            // The step mask is returned unchanged for every type except BoostObject, and it may be
            // null. For BoostObject, the mask starts from the step mask or from an empty mask the
            // size of the level. It then opens the first boost object of the step's type that has
            // an unfrozen colour neighbour, together with those neighbours. If no such object
            // exists, the mask stays as it started.
            LevelMask lMask = pStep.Mask;
            if (pStep.Type == TutorialStepType.BoostObject) {
                lMask = lMask != null ? new LevelMask(lMask) : new LevelMask(Field.Level.Size);
                PlayObject lObject = Field.Matrix.Objects.Where(i => i.Type == LevelElements.GetBoostType(pStep.Boost))
                    .FirstOrDefault(i => Field.Matrix.GetNearObjects(i).Any(o => !o.IsFrozen && o is PlayObjectColor));
                if (lObject != null) {
                    lMask[lObject.Position] = true;
                    foreach (PlayObject i in Field.Matrix.GetNearObjects(lObject).Where(o => !o.IsFrozen && o is PlayObjectColor))
                        lMask[i.Position] = true;
                }
            }
            return lMask;
        }

        /// <summary>
        ///     Проверка наступления шага обучения.
        /// </summary>
        /// <param name="pStep"> Шаг обучения. </param>
        /// <returns> True - подсказка обучения созрела. </returns>
        private bool IsStepApproach(TutorialStep pStep) {
            // Because && binds tighter than ||, steps are refused after the finish, or on any
            // level other than level 1 that is not the user's current level.
            if (IsFinish || Level.Id != 1 && Level != UserData.Levels.Current) return false;
            // A step level of -1 matches every level.
            if (pStep.Level != -1 && pStep.Level != Level.Id) return false;
            // Previous chains the steps: a step runs only after its predecessor was the last one
            // shown, unless it is marked Tutorial.Any.
            if (pStep.Previous != Tutorial.Any && pStep.Previous != LastTutorialStep) return false;
            switch (pStep.Type) {
                // Boost steps need the user to own that boost, and BoostObject steps need the
                // matching boost object to be on the field.
                case TutorialStepType.Boost:
                case TutorialStepType.BoostUse:
                    return !UserData.Items.All[pStep.Boost].IsEmpty;
                case TutorialStepType.BoostObject:
                    return Field.Matrix.Objects.Any(i => i.Type == LevelElements.GetBoostType(pStep.Boost));
                default:
                    return true;
            }
        }

        /// <summary>
        ///     Показ шага обучения.
        /// </summary>
        /// <param name="pStep"> Шаг обучения. </param>
        private void ShowTutorial(TutorialStep pStep) {
            LevelMask lMask = GetTutorialMask(pStep);
            var lTutorial = new TutorialPresenter(pStep, lMask);
            // When the hint presenter is destroyed, IsShowTutorial is cleared unless
            // LastTutorialStep still equals this step.
            lTutorial.Destroyed += pPresenter => {
                if (LastTutorialStep == pStep) return;
                if (!IsShowTutorial) return;
                IsShowTutorial = false;
            };
            Create(lTutorial);
        }

        /// <summary>
        ///     Скрытие шага обучения.
        /// </summary>
        private void HideTutorial() {
            // Disposing the child presenter also raises the Destroyed handler attached in
            // ShowTutorial.
            TutorialPresenter lPresenter = Child<TutorialPresenter>();
            if (lPresenter != null) lPresenter.Dispose();
        }

        #endregion

        #region Использование усилителя

        /// <summary>
        ///     Событие показа усилителя пополнения для выбора положения.
        /// </summary>
        public event Action<PlayBoost> ShowBoost;

        /// <summary>
        ///     Событие скрытия усилителя.
        /// </summary>
        public event Action<bool> HideBoost;

        /// <summary>
        ///     Нажатие на кнопку применения усилителя.
        /// </summary>
        /// <param name="pItem"> Тип усилителя. </param>
        public void OnBoost(UserItem pItem) {
            // Only one boost can be pending at a time; calling again before apply or cancel
            // throws. If the user has none of the item, the purchase presenter opens instead.
            if (IsFinish) return;
            if (Boost != null) throw new PresenterException("Another boost already used");
            if (!pItem.IsEmpty) {
                Boost = PlayBoostFactory.Create(pItem.Item);
                // When the factory knows no boost for the item, the call is logged and Boost stays
                // null, so the next OnBoost call does not throw.
                if (Boost == null) {
                    Log.Warning(LogTag, "Boost not implemented " + pItem.Item);
                    return;
                }
                Boost.Field = Field;
                // During a Boost tutorial step, the boost is placed at the step position and
                // applied at once. No item is spent and no selection is shown.
                if (IsBoostTutorial) {
                    if (!Boost.IsGlobal) Boost.ChangePosition(LastTutorialStep.Position);
                    ApplyBoost();
                    Boost = null;
                    return;
                }
                // A non-global boost needs a position. A BoostUse hint supplies it; otherwise
                // objects are tried from the matrix centre outwards until Affected is not null.
                // Example: MinX 0 and MaxX 8 give centre x (0+8+1)/2 = 4. If no position affects
                // anything, the boost keeps the last one tried.
                if (!Boost.IsGlobal) {
                    if (IsShowTutorial && LastTutorialStep.Type == TutorialStepType.BoostUse) {
                        Boost.ChangePosition(LastTutorialStep.Position);
                    } else {
                        var lCenter = new Vector2i((Field.Matrix.MinX + Field.Matrix.MaxX + 1) / 2, (Field.Matrix.MinY + Field.Matrix.MaxY + 1) / 2);
                        foreach (PlayObject i in Field.Matrix.Objects.OrderBy(i => Vector2i.Sqr(lCenter, i.Position))) {
                            Boost.ChangePosition(i.Position);
                            if (Boost.Affected != null) break;
                        }
                    }
                }
                CheckTutorial(true);
                OnShowBoost(Boost);
            } else {
                Create(new BoostAddPresenter(pItem.Item));
            }
        }

        /// <summary>
        ///     Применение усилителя.
        /// </summary>
        public void OnBoostApply() {
            // If the boost would change nothing, the call returns without charging and the boost
            // stays selected. The item is charged inside Model.Run. The field change and Boost =
            // null follow on the view side, and ApplyBoost must run before the reset because it
            // reads Boost.
            if (IsFinish) return;
            if (Boost == null) throw new PresenterException("Boost not used");
            Model.Run(() => {
                if (IsBoostEmpty) return;
                UserItem lUserItem = UserData[Boost.Item];
                if (lUserItem.IsEmpty) throw new PresenterException("Boost bump ended");
                UserData.Use(lUserItem, 1);
                if (Game.Achievements != null) Game.Achievements.UseBoost(lUserItem);
                if (Game.Analytics != null) Game.Analytics.OnBoostUse(Level, lUserItem);
                Log.Debug(LogTag, "Apply Boost: " + Boost.Item.Id);
                Game.View.Run(() => {
                    ApplyBoost();
                    OnHideBoost(true);
                    Boost = null;
                });
            });
        }

        /// <summary>
        ///     Отмена использования усилителя.
        /// </summary>
        public void OnBoostCancel() {
            // Cancelling spends no item; HideBoost receives false so listeners can tell a cancel
            // from an apply.
            if (IsFinish) return;
            if (Boost == null) throw new PresenterException("Boost not used");
            OnHideBoost(false);
            Boost = null;
        }

        /// <summary>
        ///     Показ усилителя для выбора положения.
        /// </summary>
        /// <param name="pBoost"> Модель усилителя. </param>
        private void OnShowBoost(PlayBoost pBoost) {
            // The view is updated before the ShowBoost event, and HideBoost below uses the same
            // order.
            View.ShowBoost(pBoost);
            if (ShowBoost != null) ShowBoost(pBoost);
        }

        /// <summary>
        ///     Скрытие усилителя.
        /// </summary>
        /// <param name="pApply"> True - усилитель применён. </param>
        private void OnHideBoost(bool pApply) {
            View.HideBoost(pApply);
            if (HideBoost != null) HideBoost(pApply);
        }

        /// <summary>
        ///     Применение эффекта для усилителя.
        /// </summary>
        private void ApplyBoost() {
            // An empty change sequence leaves the lock, the tutorial and the finish check
            // untouched.
            PlayFieldChangeSequence lChangeSequence = Field.ApplyBoost(Boost);
            if (!lChangeSequence.IsEmpty) {
                SetLock(true);
                CheckTutorial(true);
                View.Change(lChangeSequence, () => {
                    SetLock(false);
                    CheckTutorial(false);
                    CheckFinish();
                });
            }
        }

        #endregion

        #region Обработка ходов

        /// <summary>
        ///     Обработка хода.
        /// </summary>
        /// <param name="pFirst"> Первый объект. </param>
        /// <param name="pSecond"> Второй объект. </param>
        private void OnSwap(PlayObject pFirst, PlayObject pSecond) {
            // Both objects must be movable and selectable, otherwise the swap is ignored. A
            // sequence that is not a move is animated without locking, without the tutorial and
            // without the finish check.
            if (pFirst == null || pSecond == null) throw new ArgumentNullException();
            if (IsFinish) return;
            if (!pFirst.IsMovable || !pFirst.IsSelectable) return;
            if (!pSecond.IsMovable || !pSecond.IsSelectable) return;
            PlayFieldChangeSequence lChangeSequence = Field.ApplySwap(pFirst, pSecond);
            if (!lChangeSequence.IsEmpty) {
                if (lChangeSequence.IsMove) {
                    OnMoveStart(lChangeSequence);
                    View.Change(lChangeSequence, () => OnMoveFinish(lChangeSequence));
                } else {
                    View.Change(lChangeSequence, null);
                }
            }
        }

        /// <summary>
        ///     Обработка начала хода.
        /// </summary>
        /// <param name="pChangeSequence"> Результат хода. </param>
        private void OnMoveStart(PlayFieldChangeSequence pChangeSequence) {
            SetLock(true);
            CheckTutorial(true);
        }

        /// <summary>
        ///     Обработка завершения хода.
        /// </summary>
        /// <param name="pChangeSequence"> Результат хода. </param>
        private void OnMoveFinish(PlayFieldChangeSequence pChangeSequence) {
            // In a boss level, the help counter grows by mBossHelp for each combination in the
            // move. Example: mBossHelp 2 and 3 combinations give 6 to both the statistics and the
            // targets panel created in OnPlay.
            if (Level.Level.Type == LevelType.Boss && mBossHelp > 0 && pChangeSequence.CombinationsCount > 0) {
                int lCount = mBossHelp * pChangeSequence.CombinationsCount;
                Field.Statistics.OnBossHelpUse(lCount);
                Child<LevelTargetsPanelPresenter>().OnBossHelpUse(lCount);
            }
            SetLock(false);
            CheckTutorial(false);
            CheckFinish();
        }

        #endregion

        #region Завершение уровня

        /// <summary>
        /// The win is checked before moves run out, so meeting the targets on the last move counts
        /// as a win. IsFinish is set at once on a win. The win ribbon is followed by the mega boom,
        /// the collect animation and OnFinish(true).
        /// </summary>
        public void CheckFinish() {
            if (IsFinish) return;
            if (Field.Statistics.IsTargetsComplete) {
                CheckTutorial(true);
                IsFinish = true;
                var lRibbonPresenter = new LevelWinRibbonPresenter();
                lRibbonPresenter.Destroyed += pPresenter => {
                    PlayFieldChangeSequence lMegaBoom = Field.ApplyMegaBoom();
                    SetLock(true);
                    View.Change(lMegaBoom, () => View.WinCollect(() => {
                        SetLock(false);
                        OnFinish(true);
                    }));
                };
                Create(lRibbonPresenter);
            } else if (Field.Statistics.MovesLeft <= 0) {
                CheckTutorial(true);
                var lFailPresenter = new LevelTargetsFailPresenter();
                lFailPresenter.Repair += pItem => {
                    Field.Statistics.OnBoost(pItem);
                };
                lFailPresenter.Close += () => Model.Run(() => { OnFinish(false); });
                Create(lFailPresenter);
            }
        }

        /// <summary>
        ///     Выход с уровня.
        /// </summary>
        public void OnLeave() {
            // Alive and the window queue are checked again inside each queued callback, and again
            // after the exit confirmation. Leaving stops the level as a loss with no statistics.
            if (!Alive || !Game.WindowQueue.IsEmpty) return;
            Model.Run(() => {
                if (!Alive || !Game.WindowQueue.IsEmpty) return;
                var lPresenter = new LevelExitPresenter();
                lPresenter.Exit += () => {
                    if (!Alive) return;
                    Model.Run(() => {
                        if (!Alive) return;
                        CheckTutorial(true);
                        IsFinish = true;
                        UserData.StopLevel(Level, null, false);
                        if (Game.Analytics != null) Game.Analytics.OnLevelStop(Level, null, false);
                        Create(new LevelLosePresenter());
                    });
                };
                Create(lPresenter);
            });
        }

        /// <summary>
        /// The next level and the friends' rating are read before StopLevel, so they show the state
        /// from before the level is stopped.
        /// </summary>
        private void OnFinish(bool pWin) {
            if (!Alive) return;
            SetLock(false);
            Model.Run(() => {
                if (!Alive) return;
                UserLevel lNextLevel = pWin ? UserData.Levels.Current : null;
                IList<UserLevelScore> lLevelRating = pWin ? UserData.Friends.GetLevelRating(Level.Id) : null;
                IsFinish = true;
                UserData.StopLevel(Level, Field.Statistics, pWin);
                if (Game.Analytics != null) Game.Analytics.OnLevelStop(Level, Field.Statistics, pWin);
                if (pWin)
                    Create(new LevelWinPresenter(lNextLevel, lLevelRating));
                else
                    Create(new LevelLosePresenter());
            });
        }

        #endregion

        #region Внутренняя логика

        /// <summary>
        ///     Блокировка/наблокировка совершение действий и ходов.
        /// </summary>
        /// <param name="pLock"> Признак блокировки. </param>
        private void SetLock(bool pLock) {
            // IsLock is updated before Lock is raised, so subscribers read the new value.
            IsLock = pLock;
            if (Lock != null) Lock(pLock);
        }

        #endregion
    }
}
