/*
 * Shows the level field's statistics and redraws them on the view side whenever they change. In
 * test mode the view offers two cheats. One applies StaticData.Items[13] to the statistics as a
 * boost. The other records one collected element of a given type and asks the level to check
 * whether it has ended.
 */
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.View.Level.Panels;

namespace CyvoVia.Gourmania.Presentation.Level.Panels
{
    /// <summary>
    ///     The level's moves, score and targets; in test mode a move and a target for free.
    /// </summary>
    internal sealed class LevelTargetsPanelPresenter : LevelPanelPresenter<ILevelTargetsPanelView>
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            Level.Field.Statistics.Change += OnStatisticsChange;
        }

        protected override void OnDestroy()
        {
            Level.Field.Statistics.Change -= OnStatisticsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.IsTest = Model.IsTest;
            View.Statistics = Level.Field.Statistics;
            View.SetLock(Level.IsLock);

            View.MoveCheat += OnMoveCheat;
            View.TargetCheat += OnTargetCheat;
        }

        /// <summary>
        ///     Hits of the boss help.
        /// </summary>
        public void OnBossHelpUse(int pHelp)
        {
            // Only passes pHelp on to the view, on the view side.
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.OnBossHelpUse(pHelp);
            });
        }

        private void OnMoveCheat()
        {
            // IsTest is checked again here, so the cheats do nothing outside test mode even if the
            // view raises them.
            if (!Alive || !Model.IsTest)
                return;

            Level.Field.Statistics.OnBoost(StaticData.Items[13]);
        }

        private void OnTargetCheat(int pType)
        {
            if (!Alive || !Model.IsTest)
                return;

            // pType is cast directly to LevelElementType, and CheckFinish follows so that one
            // collected target can end the level.
            Level.Field.Statistics.OnCollect((LevelElementType)pType, 1);
            Level.CheckFinish();
        }

        private void OnStatisticsChange()
        {
            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                View.UpdateStatistics();
            });
        }

        #endregion
    }
}
