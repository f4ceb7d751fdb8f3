/*
 * Shows a calendar of daily bonuses. When the view is created, each award, keyed by its day
 * number, is drawn into the matching slot of Days with the sprite and count of its first drop.
 * Days before the current Day get their Complete child shown. OnShare only forwards to the Share
 * event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class DailyBonusWindow : LoggedChangeWindow, IDailyBonusWindow
    {
        // one place per day, in the order of the days
        public Transform[] Days;

        public int Day { get; set; }
        public IDictionary<int, Drop> Awards { get; set; }

        public event Action Share;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (Days == null)
            {
                return;
            }

            foreach (var lAward in Awards)
            {
                // Keys are 1-based days, so key 3 lands in Days[2]. Keys outside 1..Days.Length,
                // and slots left empty, are skipped.
                if (lAward.Key < 1 || lAward.Key > Days.Length || Days[lAward.Key - 1] == null)
                {
                    continue;
                }

                var lPlace = Days[lAward.Key - 1];
                // With no drop, FirstOrDefault gives the default pair, and its null Key skips the
                // sprite below.
                var lItem = lAward.Value.GetDrop().FirstOrDefault();

                var lImage = lPlace.GetComponentInChildren<Image>();
                if (lImage != null && lItem.Key != null)
                {
                    lImage.sprite = ViewUtils.GetBoostSprite(lItem.Key.Id);
                }

                var lText = lPlace.GetComponentInChildren<Text>();
                if (lText != null)
                {
                    lText.text = string.Format("{0}", lItem.Value);
                }

                var lComplete = lPlace.Find("Complete");
                if (lComplete != null)
                {
                    // Only days strictly before Day count as done: with Day 3, days 1 and 2 are
                    // marked and day 3 is not.
                    lComplete.gameObject.SetActive(lAward.Key < Day);
                }
            }
        }

        public void OnShare()
        {
            if (Share != null)
            {
                Share();
            }
        }
    }
}
