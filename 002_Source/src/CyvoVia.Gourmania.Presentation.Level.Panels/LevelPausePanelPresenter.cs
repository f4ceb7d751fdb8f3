/*
 * Drives the level's pause panel. Leaving is handed to the level presenter, the bank opens after
 * an internet check, and the add-lives window opens on the model side. Item and resource changes
 * queue UpdateValues on the view side, which shows the full currency, lives and life time.
 */
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.View.Level.Panels;

namespace CyvoVia.Gourmania.Presentation.Level.Panels
{
    /// <summary>
    ///     The level's pause panel: leave, bank, lives.
    /// </summary>
    internal sealed class LevelPausePanelPresenter : LevelPanelPresenter<ILevelPausePanelView>
    {
        #region Methods

        protected override void OnCreate()
        {
            base.OnCreate();

            UserData.Items.Change += OnChange;
            UserData.Resources.Change += OnChange;
        }

        protected override void OnDestroy()
        {
            UserData.Items.Change -= OnChange;
            UserData.Resources.Change -= OnChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // The starting lock state comes from the level, and the base class updates it after
            // that.
            View.SetLock(Level.IsLock);

            View.Leave += OnLeave;
            View.Bank += OnBank;
            View.LivesAdd += OnLivesAdd;

            UpdateValues();
        }

        private void OnLeave()
        {
            if (!Alive)
                return;

            // Whether and how the level is left is decided by the level presenter.
            Level.OnLeave();
        }

        private void OnBank()
        {
            if (!Alive)
                return;

            var lGame = Parent<GamePresenter>();
            if (!lGame.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new BankPresenter(BankReferrer.Panel));
            });
        }

        private void OnLivesAdd()
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                Create(new LivesAddPresenter());
            });
        }

        private void OnChange()
        {
            if (!Alive)
                return;

            // The refresh is passed to Game.View.Run so the view properties are set there.
            Game.View.Run(UpdateValues);
        }

        private void UpdateValues()
        {
            if (!Alive)
                return;

            // Unlike the map's top panel, nothing is subtracted for items still in a drop.
            View.Currency = UserData.Currency;
            View.Lives = UserData.Resources.Lives;
            View.LifeTime = UserData.Resources.LifeTime;

            View.UpdateValues();
        }

        #endregion
    }
}
