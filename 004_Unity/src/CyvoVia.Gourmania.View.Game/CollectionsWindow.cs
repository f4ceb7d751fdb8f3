/*
 * Unity collections window. At creation it shows the player's profile and builds one recipe tile
 * per level, each with a picture, a best-star text and a click that raises Level. UpdateRating
 * rebuilds the rating rows, tracking them in mRating so each call removes the previous set first.
 * A missing layout or prefab reference skips the matching build, and OnLogin raises Login.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class CollectionsWindow : LoggedChangeWindow, ICollectionsWindow
    {
        public Transform RecipesLayout;
        public GameObject RecipePrefab;
        public Transform RatingLayout;
        public GameObject RatingEntryPrefab;
        public RawImage MeAvatar;
        public Text MeName;

        /// <summary>
        /// Rating rows this window created, kept so that UpdateRating can destroy them before
        /// building the next list.
        /// </summary>
        private readonly IList<GameObject> mRating = new List<GameObject>();

        public IList<UserLevel> Levels { get; set; }
        public IProfile Me { get; set; }
        public int OpenRecipe { get; set; }

        public event Action Login;
        public event Action<UserLevel> Level;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Me is optional; when it is null, the name and avatar keep their prefab content.
            if (Me != null)
            {
                SetProfile(MeName, MeAvatar, Me);
            }

            // Recipes are built only at creation; past this check Levels must be non-null.
            if (RecipesLayout == null || RecipePrefab == null)
            {
                return;
            }

            foreach (var lLevel in Levels)
            {
                var lRecipe = Instantiate(RecipePrefab);
                lRecipe.name = string.Format("Recipe {0}", lLevel.Id);
                lRecipe.transform.SetParent(RecipesLayout, false);

                var lImage = lRecipe.GetComponentInChildren<Image>();
                if (lImage != null)
                {
                    lImage.sprite = ViewUtils.GetCollectionSprite(lLevel.Id);
                    // The picture shows for finished levels and for the level whose id equals
                    // OpenRecipe, so with OpenRecipe 7 an unfinished recipe 7 is still revealed.
                    lImage.gameObject.SetActive(lLevel.IsFinished || lLevel.Id == OpenRecipe);
                }

                var lText = lRecipe.GetComponentInChildren<Text>();
                if (lText != null)
                {
                    lText.text = string.Format("{0}", lLevel.BestStars);
                }

                var lClicked = lLevel;
                lRecipe.AddClickListener(() => OnLevel(lClicked));
            }
        }

        public void UpdateRating(IList<UserCollectionsScore> pRating)
        {
            foreach (var lEntry in mRating)
            {
                // Unity delays Destroy until the end of the frame, so old rows can still sit in
                // the layout during this frame.
                Destroy(lEntry);
            }
            // Cleared before the reference check, so old rows are removed even when no new ones
            // can be built.
            mRating.Clear();

            if (RatingLayout == null || RatingEntryPrefab == null)
            {
                return;
            }

            foreach (var lScore in pRating)
            {
                var lEntry = Instantiate(RatingEntryPrefab);
                lEntry.name = RatingEntryPrefab.name + " " + lScore.Place;
                lEntry.transform.SetParent(RatingLayout, false);
                mRating.Add(lEntry);

                var lTexts = lEntry.GetComponentsInChildren<Text>(true);
                if (lTexts.Length > 1)
                {
                    lTexts[0].text = string.Format("{0}", lScore.Place);
                    // The second Text takes the name and the first active RawImage takes the
                    // avatar; the profile must not be null.
                    SetProfile(lTexts[1], lEntry.GetComponentInChildren<RawImage>(), lScore.Profile);
                }
            }
        }

        public void OnLogin()
        {
            if (Login != null)
            {
                Login();
            }
        }

        private void OnLevel(UserLevel pLevel)
        {
            if (Level != null)
            {
                Level(pLevel);
            }
        }

        private void SetProfile(Text pName, RawImage pAvatar, IProfile pProfile)
        {
            // The avatar is always passed to ViralRatingView.SetAvatar, while the name is written
            // only when a Text exists.
            ViralRatingView.SetAvatar(pAvatar, pProfile);
            if (pName != null)
            {
                pName.text = pProfile.Name;
            }
        }
    }
}
