/*
 * Each choice on the window takes its own path, buying, asking a friend or watching an ad, and
 * every path that succeeds ends in OnRepair, which raises Repair with the item and disposes the
 * presenter on the view thread. Work hops between the model thread (Model.Run) and the view thread
 * (Game.View.Run), and each hop checks Alive again because the window may have closed meanwhile.
 * The friend to ask is picked once, when the view is created, so the friend shown is the one
 * asked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Presentation.Game;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;
using CyvoVia.Gourmania.View.Level;

namespace CyvoVia.Gourmania.Presentation.Level
{
    /// <summary>
    ///     Out of moves: more moves for coins (13, 49), from a friend (24) or for an ad (106), or the level is lost.
    /// </summary>
    internal sealed class LevelTargetsFailPresenter : LoggedChangePresenter<ILevelTargetsFailWindow>
    {
        /// <summary>
        /// Null until UpdateAskFriend finds a signed-in player with friends; while null, OnAsk
        /// picks a random friend itself.
        /// </summary>
        private string mAskFriend;

        /// <summary>
        /// Raised only after a purchase, request, invite or ad has gone through.
        /// </summary>
        public event Action<Item> Repair;

        public event Action Close;

        private LevelPresenter Level
        {
            get
            {
                return Base as LevelPresenter;
            }
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // The three items are always offered; 106 is added only when advertising exists, wants
            // a Boost ad and the player is not paying.
            var lItems = new List<int> { 13, 49, 24 };
            if (Game.Advertising != null && Game.Advertising.IsNeedGiftAdvertising(GiftAdvertisingType.Boost) && !UserData.Resources.IsPaying)
                lItems.Add(106);

            // Every id must exist in the static items.
            View.Items = lItems.Select(i => StaticData.Items[i]).ToArray();
            View.Statistics = Level.Field.Statistics;
            View.Buy += OnBuy;

            // Reads the social friends on the model thread.
            Model.Run(UpdateAskFriend);
        }

        protected override void OnClose()
        {
            if (!Alive)
                return;

            // Raised before the base close.
            if (Close != null)
                Close();

            base.OnClose();
        }

        private void OnBuy(Item pItem)
        {
            if (!Alive)
                return;

            // Any id other than 24 and 106 (13 and 49 here) is bought.
            switch (pItem.Id)
            {
                case 24:
                    OnAsk(pItem);
                    break;

                case 106:
                    OnAdvertising(pItem);
                    break;

                default:
                    OnBuyItem(pItem);
                    break;
            }
        }

        private void OnBuyItem(Item pItem)
        {
            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        const int lCount = 1;
                        var lPrice = pItem.Price;
                        // With a price of 10 and 7 of its item, 7 < 10, so the bank opens and no
                        // repair follows.
                        if (!UserData.IsEnoughItems(lPrice, lCount))
                        {
                            OpenBank();
                            return;
                        }

                        UserData.BuyUse(pItem, lPrice, lCount);

                        OnRepair(pItem);
                    });
        }

        private void OnAsk(Item pItem)
        {
            var lGame = Parent<GamePresenter>();
            // Checked before anything is queued, so nothing runs without a connection.
            if (!lGame.CheckInternet())
                return;

            Model.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        if (!Game.Viral.IsLogged)
                        {
                            // Kept before the blocking Login; the player's Login is queued to run
                            // later on the model thread.
                            var lModel = Model;

                            if (Game.Viral.Login())
                                lModel.Run(lModel.UserData.Login);
                        }

                        // Login may have failed or taken long enough for the window to close.
                        if (!Alive || !Game.Viral.IsLogged)
                            return;

                        var lFriends = Game.Viral.Friends;
                        var lMessage = Game.ViewTools.Localization.Translate("get_moves_for_free");
                        if (lFriends != null && lFriends.Count > 0)
                        {
                            // No repair when the request is not sent.
                            if (!Game.Viral.Request(lMessage, new[] { mAskFriend ?? lFriends.Keys.ToList().Random() }))
                                return;
                        }
                        else
                        {
                            // With no friends the invite dialog opens instead; the repair needs at
                            // least one invited friend.
                            if (Game.Viral.Invite(lMessage) <= 0)
                                return;
                        }

                        OnRepair(pItem);
                    });
        }

        private void OnAdvertising(Item pItem)
        {
            if (Game.Advertising == null)
                return;

            // The repair happens only inside the callback passed here, with analytics recorded
            // first when present.
            Game.Advertising.ShowGiftAdvertising(
                GiftAdvertisingType.Boost,
                () =>
                    {
                        if (Game.Analytics != null)
                            Game.Analytics.OnGiftAdvertising(GiftAdvertisingType.Boost, pItem);

                        OnRepair(pItem);
                    });
        }

        private void OnRepair(Item pItem)
        {
            // Listeners get the item before Dispose ends the presenter.
            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        if (Repair != null)
                            Repair(pItem);

                        Dispose();
                    });
        }

        private void OpenBank()
        {
            // The internet check runs on the view thread, and the bank with the Boost referrer is
            // then created as a child on the model thread.
            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        var lGame = Parent<GamePresenter>();
                        if (!lGame.CheckInternet())
                            return;

                        Model.Run(
                            () =>
                                {
                                    if (!Alive)
                                        return;

                                    Create(new BankPresenter(BankReferrer.Boost));
                                });
                    });
        }

        /// <summary>
        ///     The friend asked for moves, shown on the window.
        /// </summary>
        private void UpdateAskFriend()
        {
            // Without sign-in or friends no friend is chosen and mAskFriend stays null.
            if (!Alive || !Game.Viral.IsLogged)
                return;

            var lFriends = Game.Viral.Friends;
            if (lFriends == null || lFriends.Count == 0)
                return;

            mAskFriend = lFriends.Keys.ToList().Random();
            // The profile is read on the model thread, and only the view update goes to the view
            // thread.
            var lFriend = lFriends[mAskFriend];

            Game.View.Run(
                () =>
                    {
                        if (!Alive)
                            return;

                        View.UpdateAskFriend(lFriend);
                    });
        }
    }
}
