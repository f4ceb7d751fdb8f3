/*
 * Shows the collection levels and a friends rating for them, and lets the player log in to the
 * social service or pick a level. Once the view is built, the rating is filled and then rebuilt
 * whenever a login completes or the friends list changes. Each refresh queries the rating through
 * Model.Run and pushes it to the view through Game.View.Run. Handlers re-check Alive at each hop,
 * because the window may have been disposed before a queued delegate runs.
 */
using System;
using System.Linq;
using CyvoVia.Gourmania.Model;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.User;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Presentation.Area;
using CyvoVia.Gourmania.Presentation.Viral;
using CyvoVia.Gourmania.View.Game;

namespace CyvoVia.Gourmania.Presentation.Game
{
    internal sealed class CollectionsPresenter : Presenter<ICollectionsWindow>
    {
        public CollectionsPresenter()
        {
        }

        /// <summary>
        /// Copied to the view when it is built; any nonzero value makes OnLevel ignore level picks,
        /// so a window opened with it set never navigates away.
        /// </summary>
        public int OpenRecipe { get; set; }

        protected override void OnCreate()
        {
            base.OnCreate();

            Game.Viral.Logged += OnLogged;

            UserData.Friends.Change += OnFriendsChange;
        }

        protected override void OnDestroy()
        {
            Game.Viral.Logged -= OnLogged;

            UserData.Friends.Change -= OnFriendsChange;

            base.OnDestroy();
        }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Only levels whose static level has type Collection and whose id is at most 235 are
            // listed; other collection levels are left out.
            View.Levels = UserData.Levels.All.Values.Where(i => i.Level.Type == LevelType.Collection && i.Id <= 235).ToList();
            View.Me = Game.Viral.Me;
            View.OpenRecipe = OpenRecipe;

            View.Login += OnLogin;

            View.Level += OnLevel;

            View.UpdateLogged(Game.Viral.IsLogged);

            // Fills the rating once at startup; later refreshes come from OnLogged and
            // OnFriendsChange.
            Model.Run(UpdateRating);
        }

        private void OnLogin()
        {
            if (!Alive)
                return;

            // An already logged-in player gets nothing from the button, and no internet check or
            // login attempt is made.
            if (Game.Viral.IsLogged)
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
                    // UserData.Login is queued only when the social login call returns true, so a
                    // failed or cancelled login leaves user data untouched.
                    if (Game.Viral.Login())
                        model.Run(model.UserData.Login);
                }
            });
        }

        private void OnLogged()
        {
            if (!Alive)
                return;

            Model.Run(UpdateRating);
        }

        private void OnFriendsChange()
        {
            if (!Alive)
                return;

            Model.Run(UpdateRating);
        }

        private void OnLevel(UserLevel pLevel)
        {
            if (!Alive)
                return;
            if (OpenRecipe != 0)
                return;

            Model.Run(() =>
            {
                if (!Alive)
                    return;

                var areaPresenter = Base as AreaPresenter;
                if (areaPresenter != null)
                    areaPresenter.OnLevel(pLevel);

                // The area presenter gets the level before this window is disposed, so the
                // selection is handed over even though the window then closes.
                Dispose();
            });
        }

        private void UpdateRating()
        {
            if (!Alive)
                return;

            var rating = UserData.Friends.GetCollectionsRating();

            // Checked again after the rating query, so a window closed in the meantime neither
            // queues nor touches a view update.
            if (!Alive)
                return;

            Game.View.Run(() =>
            {
                if (!Alive)
                    return;

                // The logged-in state is pushed together with the rating, so the login button and
                // the rating list change together.
                View.UpdateLogged(Game.Viral.IsLogged);
                View.UpdateRating(rating);
            });
        }
    }
}
