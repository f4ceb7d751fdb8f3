/*
 * Fills one row of a friend request list from its UserRequest. It sets an icon chosen by request
 * type, loads the friend's avatar asynchronously, and writes a localized description and a button
 * caption chosen by status and type. OnChange drives every step, and each UI reference is
 * optional, so an unassigned field just skips its part. The description and caption helpers throw
 * ArgumentOutOfRangeException for combinations they do not cover, so the request's status and type
 * must fall within the handled cases.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Requests;
using CyvoVia.Gourmania.View.Core;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Viral
{
    sealed class RequestEntry : ListEntry<UserRequest>
    {
        /// <summary>
        /// Sprite pair assigned in the Inspector; only life and episode requests have an icon.
        /// </summary>
        [Serializable]
        public class IconSprites
        {
            public Sprite Life;
            public Sprite Episode;
        }

        public IconSprites Icons;
        public Image Icon;
        public RawImage Avatar;
        public Text Description;
        public Text ButtonText;

        public override void OnChange()
        {
            // GetIcon returns null for types such as item or invite requests, and the Icon is then
            // hidden rather than left blank.
            if (Icon != null)
            {
                Icon.sprite = GetIcon();
                Icon.gameObject.SetActive(Icon.sprite != null);
            }
            // Requests with no friend or no picture URL skip the load, and the RawImage keeps
            // whatever texture it already has.
            if (Avatar != null && Entry.Friend != null && !string.IsNullOrEmpty(Entry.Friend.Picture))
                TextureManager.LoadTexture(Entry.Friend.Picture, delegate(Texture pTexture)
                {
                    // Unity's overloaded null comparison makes this false once the row has been
                    // destroyed, so a texture that arrives late does not touch a dead RawImage.
                    if (pTexture != null && this != null)
                    {
                        Avatar.texture = pTexture;
                    }
                });
            // Assigning the description requires status Helping or Helped; any other status,
            // including Requested, makes GetDescription throw.
            if (Description != null)
            {
                Description.text = GetDescription();
            }

            if (ButtonText != null)
            {
                ButtonText.text = GetButtonText();
            }
        }

        private Sprite GetIcon()
        {
            switch (Entry.Type)
            {
                case UserRequestType.RequestLife:
                    return Icons.Life;

                case UserRequestType.RequestEpisode:
                    return Icons.Episode;

                default:
                    return null;
            }
        }

        private string GetDescription()
        {
            switch (Entry.Status)
            {
                case UserRequestStatus.Helping:
                    return GetDescriptionIn();

                case UserRequestStatus.Helped:
                    return GetDescriptionHelped();

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Builds the text for a request that is being helped. Each type has its own translation
        /// key formatted with the friend's name, and MoneyFromFriend yields an empty string.
        /// Entry.Friend must be non-null for every other type.
        /// </summary>
        private string GetDescriptionIn()
        {
            switch (Entry.Type)
            {
                case UserRequestType.RequestLife:
                    return ViewUtils.TranslateFormat("request_life_in", Entry.Friend.Name);

                case UserRequestType.RequestEpisode:
                    return ViewUtils.TranslateFormat("request_episode_in", Entry.Friend.Name);

                case UserRequestType.RequestItem:
                    // The item name is itself translated from a key built from Entry.Data. For
                    // example, Data 5 gives the key "item_5", and its translation fills the second
                    // format slot.
                    return ViewUtils.TranslateFormat("request_item_in", Entry.Friend.Name, ViewUtils.Translate(string.Format("item_{0}", Entry.Data)));

                case UserRequestType.RequestWakeUp:
                    return ViewUtils.TranslateFormat("request_wakeup_in", Entry.Friend.Name, 0);

                case UserRequestType.RequestFair:
                    return ViewUtils.TranslateFormat("request_fair_in", Entry.Friend.Name);

                case UserRequestType.Invite:
                    return ViewUtils.TranslateFormat("request_invite_in", Entry.Friend.Name);

                case UserRequestType.MoneyFromFriend:
                    return string.Empty;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private string GetDescriptionHelped()
        {
            switch (Entry.Type)
            {
                case UserRequestType.RequestLife:
                    return ViewUtils.TranslateFormat("request_life_helped", Entry.Friend.Name);

                case UserRequestType.RequestEpisode:
                    return ViewUtils.TranslateFormat("request_episode_helped", Entry.Friend.Name);

                case UserRequestType.RequestItem:
                    return ViewUtils.TranslateFormat("request_item_helped", Entry.Friend.Name, ViewUtils.Translate(string.Format("item_{0}", Entry.Data)));

                case UserRequestType.RequestWakeUp:
                    // The key gets a gender suffix from GetGenderString, so the friend's gender
                    // selects between separately translated wakeup texts.
                    return ViewUtils.TranslateFormat(string.Format("request_wakeup_helped_{0}", ViewUtils.GetGenderString(Entry.Friend.Gender)), Entry.Friend.Name);

                case UserRequestType.RequestFair:
                    return ViewUtils.TranslateFormat("request_fair_helped", Entry.Friend.Name);

                case UserRequestType.Invite:
                    return ViewUtils.TranslateFormat("request_invite_helped", Entry.Friend.Name);

                case UserRequestType.MoneyFromFriend:
                    return ViewUtils.TranslateFormat("request_moneytofriend_helped", Entry.Friend.Name);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Caption rules: Requested always shows "help". Helping shows "help" for episode and fair
        /// requests, "get_marafon" for wakeup requests and "send_gift" for every other type. Helped
        /// shows "get_marafon" for invites and "thanks" otherwise. Any other status throws.
        /// </summary>
        private string GetButtonText()
        {
            switch (Entry.Status)
            {
                case UserRequestStatus.Requested:
                    return ViewUtils.Translate("help");

                case UserRequestStatus.Helping:
                    switch (Entry.Type)
                    {
                        case UserRequestType.RequestEpisode:
                        case UserRequestType.RequestFair:
                            return ViewUtils.Translate("help");
                        case UserRequestType.RequestWakeUp:
                            return ViewUtils.Translate("get_marafon");
                        default:
                            return ViewUtils.Translate("send_gift");
                    }

                case UserRequestStatus.Helped:
                    switch (Entry.Type)
                    {
                        case UserRequestType.Invite:
                            return ViewUtils.Translate("get_marafon");

                        default:
                            return ViewUtils.Translate("thanks");
                    }

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
