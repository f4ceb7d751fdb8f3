/*
 * Fills a layout with one entry per friend's score and keeps the entries, so the next UpdateRating
 * destroys them before it builds anew; the panel stays as it is until Show. Each entry is a copy
 * of the prefab named with its place. It carries the place in its first Text, the best score in
 * its second, and the profile picture in its first RawImage once the texture has loaded.
 */
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Friends;
using CyvoVia.Gourmania.Model.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    /// <summary>
    /// The friends' rating of a level, on the window that shows it.
    /// </summary>
    sealed class ViralRatingView : View, IViralRatingView
    {
        public GameObject Panel;
        public Transform RatingLayout;
        public GameObject RatingEntryPrefab;

        private readonly IList<GameObject> mEntries = new List<GameObject>();

        public void Show()
        {
            if (Panel != null)
            {
                Panel.SetActive(true);
            }
        }

        public void UpdateRating(IList<UserLevelScore> pRating)
        {
            foreach (var lEntry in mEntries)
            {
                Destroy(lEntry);
            }
            mEntries.Clear();

            // The old entries are destroyed even without a layout or prefab, so the view then ends
            // empty.
            if (RatingLayout == null || RatingEntryPrefab == null)
            {
                return;
            }

            foreach (var lScore in pRating)
            {
                var lEntry = Instantiate(RatingEntryPrefab);
                lEntry.name = RatingEntryPrefab.name + " " + lScore.Place;
                lEntry.transform.SetParent(RatingLayout, false);
                mEntries.Add(lEntry);

                var lTexts = lEntry.GetComponentsInChildren<Text>(true);
                // Texts come in hierarchy order, inactive ones included; an entry with fewer than
                // two gets neither value.
                if (lTexts.Length > 1)
                {
                    lTexts[0].text = string.Format("{0}", lScore.Place);
                    lTexts[1].text = string.Format("{0}", lScore.BestScore);
                }

                SetAvatar(lEntry.GetComponentInChildren<RawImage>(), lScore.Profile);
            }
        }

        internal static void SetAvatar(RawImage pAvatar, IProfile pProfile)
        {
            if (pAvatar != null && pProfile != null && !string.IsNullOrEmpty(pProfile.Picture))
                TextureManager.LoadTexture(pProfile.Picture, delegate(Texture pTexture)
                {
                    if (pTexture != null && pAvatar != null)
                    {
                        pAvatar.texture = pTexture;
                    }
                });
        }
    }
}
