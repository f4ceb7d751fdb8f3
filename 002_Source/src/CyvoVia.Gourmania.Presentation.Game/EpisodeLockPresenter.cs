/*
 * Shows a locked episode and offers these ways past the lock: ask friends, watch a gift ad, pay
 * the episode price, or open it through the EpisodeOpen event. Changes to friends or episodes
 * redraw the window and recompute whether the ad offer is shown. Both opening paths open the
 * episode in user data, run the view's success callback on the view side, send the area presenter
 * to the episode's level and close the window. A shortfall in funds sends the player to the bank
 * instead.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.User.Episodes;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.Model;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class EpisodeLockPresenter : LoggedChangePresenter<IEpisodeLockWindow>
    {
        private readonly UserEpisode mEpisode;

        public EpisodeLockPresenter(UserEpisode pEpisode)
        {
            mEpisode = pEpisode;
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            UserData.Friends.Change += OnFriendsChange;
            UserData.Episodes.Change += OnEpisodeChange;
        }

        protected override void OnDestroy()
        {
            UserData.Friends.Change -= OnFriendsChange;
            UserData.Episodes.Change -= OnEpisodeChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            View.Episode = mEpisode;
            // The ad offer is shown only when an advertising service exists, it wants an episode
            // gift ad and the player is not marked as paying; UpdateEpisode recomputes the same
            // flag.
            View.IsNeedAdvertising = Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Episode) && !UserData.Resources.IsPaying;

            View.Ask += OnAsk;
            View.Advertising += OnAdvertising;

            View.Buy += OnBuy;
            View.EpisodeOpen += OnEpisodeOpen;

            UpdateEpisode();
        }

        private void OnAsk()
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

                if (!Game.Viral.IsLogged)
                    return;

                // The friend picker is created on Base rather than on this window, so it is not a
                // child of the lock window.
                Base.Create(new SelectFriendsPresenter(UserRequest.CreateEpisode(mEpisode.Id)));
            });
        }

        private void OnAdvertising()
        {
            if (!Alive)
                return;

            GamePresenter gameContainer = Parent<GamePresenter>();
            if (Game.Advertising != null)
            {
                // The callback uses the captured game presenter instead of this window, so the
                // gift is still credited if the lock window is closed while the ad plays.
                Game.Advertising.ShowGiftAdvertising(GiftAdvertisingType.Episode, delegate
                {
                    if (gameContainer.Game.Analytics != null)
                        gameContainer.Game.Analytics.OnGiftAdvertising(GiftAdvertisingType.Episode, mEpisode);

                    gameContainer.Model.Run(() =>
                    {
                        if (!gameContainer.Alive)
                            return;

                        gameContainer.UserData.TakeAdvertisingGift(GiftAdvertisingType.Episode, mEpisode);
                    });
                });
            }
        }

        private void OnBuy(Action pSuccess)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                int lCount = 1;
                ItemPrice lPrice = mEpisode.Price;
                // Checks the price for exactly one episode; if the player cannot afford it, the
                // bank opens and the episode stays locked.
                if (!UserData.IsEnoughItems(lPrice, lCount))
                {
                    OpenBank();
                    return;
                }

                // The buy path passes true here and the EpisodeOpen path passes false; apart from
                // this flag and the price check the two paths match.
                UserData.OpenEpisode(mEpisode, true);

                Game.View.Run(pSuccess);

                var areaPresenter = Base as AreaPresenter;
                if (areaPresenter != null)
                    areaPresenter.OnLevel(mEpisode.Level);

                Dispose();
            });
        }

        private void OpenBank()
        {
            if (!Alive)
                return;

            // The bank opens only after an internet check done on the view side; its creation is
            // then queued back through Model.Run.
            Game.View.Run(() =>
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

                    Create(new BankPresenter(BankReferrer.EpisodeLock));
                });
            });
        }

        private void OnEpisodeOpen(Action pSuccess)
        {
            if (!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                // No price check is made on this path, unlike OnBuy.
                UserData.OpenEpisode(mEpisode, false);

                Game.View.Run(pSuccess);

                var areaPresenter = Base as AreaPresenter;
                if (areaPresenter != null)
                    areaPresenter.OnLevel(mEpisode.Level);

                Dispose();
            });
        }

        private void OnFriendsChange()
        {
            UpdateEpisode();
        }

        private void OnEpisodeChange()
        {
            UpdateEpisode();
        }

        /// <summary>
        /// Friend and episode changes both refresh the ad flag and the episode view.
        /// </summary>
        private void UpdateEpisode()
        {
            if (!Alive)
                return;

            Game.View.Run(() =>
            {
                if (!Alive) return;

                View.IsNeedAdvertising = Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Episode) && !UserData.Resources.IsPaying;

                View.UpdateEpisode();
            });
        }
    }
}
