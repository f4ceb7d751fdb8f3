/*
 * Lets the player pick friends to receive a request and sends the checked ones in a single event.
 * UpdateFriends rebuilds the SelectFriendEntry rows keyed by profile, then reapplies the current
 * name filter, which hides rows that do not match and toggles the empty placeholder. Request must
 * be set before OnCreateView runs, since the header icon and description come from its type.
 * OnSend collects only the rows whose Toggle is on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.Model.Viral;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class SelectFriendsWindow : Window, ISelectFriendsWindow
    {
        [Serializable]
        public class IconSprites
        {
            public Sprite Life;
            public Sprite Episode;
        }

        public IconSprites Icons;
        public Image Icon;
        public Text Description;
        public Transform FriendsLayout;
        public GameObject FriendEntryPrefab;
        public GameObject EmptyList;

        public UserRequest Request { get; set; }
        /// <summary>
        /// One row per profile; this dictionary drives filtering and is also the source of the
        /// selected profiles in OnSend.
        /// </summary>
        private readonly IDictionary<IProfile, SelectFriendEntry> mFriends = new Dictionary<IProfile, SelectFriendEntry>();

        /// <summary>
        /// Starts empty, which IsMeetFilter treats as matching every friend.
        /// </summary>
        private string mFilter = string.Empty;

        public event Action<IList<IProfile>> Send;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (Icon != null)
            {
                Icon.sprite = GetIcon();
                Icon.gameObject.SetActive(Icon.sprite != null);
            }

            if (Description != null)
            {
                Description.text = GetDescription();
            }
        }

        public void OnSend()
        {
            // Rows hidden by the filter still count if they were checked earlier, because every
            // row's Toggle is read regardless of visibility.
            var friends = mFriends.Values.Where(i => i.toggle.isOn).Select(i => i.Entry).ToList();
            // With nothing checked no event fires, so listeners never receive an empty list.
            if (friends.Count == 0)
            {
                return;
            }
            if (Send != null)
            {
                Send(friends);
            }
        }

        public void OnFilterChange(string pFilter)
        {
            mFilter = pFilter;
            UpdateFilter();
        }

        public void UpdateFriends(IList<IProfile> pFriends)
        {
            if (FriendsLayout != null && FriendEntryPrefab != null)
            {
                // No per-row callback is passed here; selection is read from the toggles in OnSend
                // instead.
                mFriends.Refresh(pFriends, FriendEntryPrefab, FriendsLayout, null);
            }

            UpdateFilter();
        }

        private void UpdateFilter()
        {
            foreach (var friend in mFriends.Values)
            {
                friend.gameObject.SetActive(IsMeetFilter(friend.Entry));
            }

            if (EmptyList != null)
                EmptyList.SetActive(mFriends.Count(i => IsMeetFilter(i.Key)) == 0);
        }

        private bool IsMeetFilter(IProfile pProfile)
        {
            if (string.IsNullOrEmpty(mFilter))
            {
                return true;
            }
            // Case-insensitive substring match on first name: both sides are lowercased, so the
            // filter "an" matches "Anna" and "Dan".
            return pProfile.FirstName.ToLower().Contains(mFilter.ToLower());
        }

        private Sprite GetIcon()
        {
            switch (Request.Type)
            {
                case UserRequestType.RequestLife:
                    return Icons.Life;

                case UserRequestType.RequestEpisode:
                    return Icons.Episode;

                default:
                    return null;
            }
        }

        /// <summary>
        /// Types without a wish text, such as wakeup or invite requests, get an empty description
        /// instead of throwing.
        /// </summary>
        private string GetDescription()
        {
            switch (Request.Type)
            {
                case UserRequestType.RequestLife:
                    return ViewUtils.Translate("request_life_wish");

                case UserRequestType.RequestEpisode:
                    return ViewUtils.Translate("request_episode_wish");

                case UserRequestType.RequestItem:
                    return ViewUtils.Translate("item_wish_desc");

                case UserRequestType.RequestFair:
                    return ViewUtils.Translate("request_fair_wish");

                default:
                    return string.Empty;
            }
        }
    }
}
