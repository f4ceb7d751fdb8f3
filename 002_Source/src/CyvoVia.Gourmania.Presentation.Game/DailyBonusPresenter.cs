/*
 * Shows the daily bonus for the next bonus day, with awards taken from static drops whose ids
 * start with DropPrefix, and lets the player share it. The reward is granted in OnDestroy, so the
 * player gets it whether the window closes normally or after a successful share. Granting goes
 * through the parent GamePresenter, because this presenter is being torn down at that point.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class DailyBonusPresenter : LoggedChangePresenter<IDailyBonusWindow>
    {
        private const string DropPrefix = "maraphon";

        private int mDay;

        public DailyBonusPresenter()
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            // The day shown is one past the stored bonus day; with BonusDay 2, mDay is 3 and the
            // drop granted on close is DropPrefix followed by 3.
            mDay = UserData.Resources.BonusDay + 1;
        }

        protected override void OnDestroy()
        {
            // Runs before base.OnDestroy while the parent is still reachable; the queued grant
            // checks the parent's Alive, not this window's.
            TakeDailyBonus(Parent<GamePresenter>());

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Day = mDay;
            // Keys each award by the number after the prefix: an id of DropPrefix plus 3 is keyed
            // 3. A non-numeric suffix makes int.Parse throw, and two ids with the same number make
            // ToDictionary throw.
            View.Awards = StaticData.Drops.Values.Where(i => i.Id.StartsWith(DropPrefix)).ToDictionary(i => int.Parse(i.Id.Substring(DropPrefix.Length)));

            View.Share += OnShare;
        }

        private void OnShare()
        {
            if (!Alive)
                return;

            GamePresenter gameContainer = Parent<GamePresenter>();
            if (!gameContainer.CheckInternet())
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    IModel model = Model;
                    if (Game.Viral.Login())
                        model.Run(model.UserData.Login);
                }

                if (!Alive)
                    return;

                // A share needs a logged-in player, so a failed or cancelled login ends here and
                // the window stays open.
                if (!Game.Viral.IsLogged)
                    return;

                Game.Viral.PublishDailyAward(mDay);

                if (!Alive)
                    return;

                // Closing after publishing triggers OnDestroy, which grants the day's reward.
                Dispose();
            });
        }

        private void TakeDailyBonus(GamePresenter pPresenter)
        {
            if (!pPresenter.Alive)
                return;

            pPresenter.Model.Run(() =>
            {
                if (!pPresenter.Alive)
                    return;

                pPresenter.UserData.TakeDailyBonus();

                // StaticData.Drops must hold the key DropPrefix plus mDay for the current day, or
                // this lookup fails inside the queued grant.
                Drop lDrop = pPresenter.StaticData.Drops[DropPrefix + mDay];
                pPresenter.Drop.AddDrop(lDrop);
            });
        }
    }
}
