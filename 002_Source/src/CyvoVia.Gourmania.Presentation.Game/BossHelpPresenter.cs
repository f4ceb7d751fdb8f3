/*
 * Window offering three ways to get boss help: free, asking a friend through the social service,
 * or buying the shown item. Each path ends by raising BossHelp with its own code (0, 1 or 3) for
 * the subscriber to act on; the window never disposes itself. Asking logs in if needed, refreshes
 * the player's own profile, then sends a request to one random friend or, if there are no friends,
 * an invite, and raises the event on the view thread only when that succeeds. Buying spends the
 * item's price on the model thread and opens the bank when the user cannot afford it.
 */
using System;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class BossHelpPresenter : LoggedChangePresenter<IBossHelpWindow>
    {
        #region Events

        public event Action<int> BossHelp;

        #endregion

        #region Constructors

        public BossHelpPresenter()
        {
        }

        #endregion

        #region Methods

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // The view shows static item 50, the same item that OnBuy buys.
            View.Item = StaticData.Items[50];
            View.Free += OnFree;
            View.Ask += OnAsk;
            View.Buy += OnBuy;
        }

        private void OnFree()
        {
            // The free path raises the event at once, with no Alive or other checks.
            if (BossHelp != null)
                BossHelp(0);
        }

        private void OnAsk()
        {
            var lGame = Parent<GamePresenter>();
            // Internet is checked before Alive on this path.
            if(!lGame.CheckInternet())
                return;

            if(!Alive)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                if (!Game.Viral.IsLogged)
                {
                    var lModel = Model;

                    if (Game.Viral.Login())
                    {
                        lModel.Run(lModel.UserData.Login);
                    }
                }

                if (!Alive || !Game.Viral.IsLogged)
                    return;

                // Queued after the user-data login queued above.
                Model.Run(() =>
                {
                    if (!Alive)
                        return;

                    // Locking on Me allows only one caller at a time to refresh the profile while
                    // its Id is still empty.
                    lock (Game.Viral.Me)
                    {
                        if (string.IsNullOrEmpty(Game.Viral.Me.Id))
                            Game.Viral.InfoUpdate();
                    }

                    if (!Alive)
                        return;

                    // If the refresh leaves the user logged out, the user-data login is undone and
                    // nothing is sent.
                    if (!Game.Viral.IsLogged)
                    {
                        Model.Run(Model.UserData.Logout);
                        return;
                    }

                    var lFriends = Game.Viral.Friends;
                    var lMessage = Game.ViewTools.Localization.Translate("request_help_for_level");
                    if (lFriends != null && lFriends.Count > 0)
                    {
                        // One friend id is picked at random from the friend list.
                        var lFriendId = lFriends.Keys.ToList().Random();

                        if (!Game.Viral.Request(lMessage, new[] { lFriendId }))
                            return;
                    }
                    else
                    {
                        // Invite returns a count; zero or less means nobody was invited, so no
                        // event is raised.
                        if (Game.Viral.Invite(lMessage) <= 0)
                            return;
                    }

                    if (!Alive)
                        return;

                    Game.View.Run(() =>
                    {
                        if (!Alive)
                            return;

                        if (BossHelp != null)
                            BossHelp(1);
                    });
                });
            });
        }

        private void OnBuy()
        {
            if(!Alive)
                return;

            Model.Run(() =>
                {
                    if(!Alive)
                        return;

                    const int lCount = 1;
                    var lItem = StaticData.Items[50];
                    var lPrice = lItem.Price;
                    if (!UserData.IsEnoughItems(lPrice, lCount))
                    {
                        OpenBank();
                        return;
                    }

                    // BuyUse spends the price for one unit of the item, and BossHelp(3) is then
                    // raised on the model thread, unlike the Ask path, which uses the view thread.
                    UserData.BuyUse(lItem, lPrice, lCount);

                    if (BossHelp!=null)
                        BossHelp(3);
                });
        }

        /// <summary>
        /// Same pattern as the boost window: internet check on the view thread, bank creation on
        /// the model thread, with referrer BossHelp.
        /// </summary>
        private void OpenBank()
        {
            if (!Alive)
                return;

            Game.View.Run(() =>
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

                    Create(new BankPresenter(BankReferrer.BossHelp));
                });
            });
        }

        #endregion
    }
}
