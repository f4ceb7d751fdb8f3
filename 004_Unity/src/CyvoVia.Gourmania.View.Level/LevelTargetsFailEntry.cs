/*
 * Drives one row of the offer list shown when level targets are missed; the row's look is chosen
 * from the item id. Setting Item or Friend reruns OnChange, which picks the icon, the title key
 * and which of the ask, ads or buy buttons appear. The Friend setter also reads Item through
 * OnChange, so Item must be set first. A friend picture, when present, loads on its own and fills
 * the avatar when it arrives. The Buy button reports the current item through the Buy callback.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Level
{
    internal sealed class LevelTargetsFailEntry : MonoBehaviour
    {
        /// <summary>
        /// A plain delegate field, not an event, so assigning it replaces any earlier handler.
        /// </summary>
        public  Action< Item >  Buy;

        public  Item  Item
        {
            get
            {
                return mItem;
            }
            set
            {
                mItem = value;
                OnChange();
            }
        }
        private Item mItem;

        public  IProfile  Friend
        {
            get
            {
                return mFriend;
            }
            set
            {
                mFriend = value;
                OnChange();
            }
        }
        private IProfile mFriend;

        public  Image   Icon;
        public  Text    Title;

        public  RawImage Avatar;

        public  GameObject  Boost;
        public  Image       BoostIcon;
        public  Text        BoostCount;

        public  GameObject  AskButton;

        public  GameObject  BuyButton;

        public  GameObject  AdsButton;

        public  Text        BuyButtonText;

        public  void OnBuy()
        {
            if( Buy != null )
            {
                Buy( Item );
            }
        }

        public void OnChange()
        {
            // Ids 13 and 49 take the paid path: the money title, the buy button and the price
            // label.
            var extract = Item.Id == 13 || Item.Id == 49;

            Icon.sprite = ViewUtils.GetBoostSprite( Item.Id );
            // Id 106 gets the ads description; every id outside the paid pair and 106 uses the
            // free title.
            Title.text  = ViewUtils.Translate( extract ? "get_moves_for_money" : Item.Id == 106 ? "get_moves_for_ads_desc" : "get_moves_for_free" );

            // Only id 49 shows the extra boost badge, with the sprite of boost 40 and a count of
            // 1.
            Boost.SetActive( Item.Id == 49 );
            if( Item.Id == 49 )
            {
                BoostIcon.sprite    = ViewUtils.GetBoostSprite( 40 );
                BoostCount.text     = string.Format( "{0}", 1 );
            }

            // At most one of the ask, ads or buy buttons is active, because each matches different
            // ids.
            AskButton.SetActive( Item.Id == 24 );
            AdsButton.SetActive( Item.Id == 106 );
            BuyButton.SetActive( extract );

            if( extract )
            {
                BuyButtonText.text = ViewUtils.TranslateFormat( "play_for", Item.Price.Count );
            }

            // Avatar is optional; when present it shows only if a friend is set.
            if( Avatar != null )
            {
                Avatar.gameObject.SetActive( Friend != null );
                if( Friend != null && !String.IsNullOrEmpty( Friend.Picture ) )
                {
                    // Clears the old picture so a recycled row never shows the previous friend
                    // while loading.
                    Avatar.texture = null;

                    var pic = Friend.Picture;

                    TextureManager.LoadTexture( pic, delegate ( Texture pTexture )
                    {
                        // Unity's overloaded comparison makes this != null false after the
                        // component is destroyed, so a late texture is dropped.
                        if( pTexture != null && this != null )
                        {
                            Avatar.texture = pTexture;
                        }
                    } );
                }
            }
        }
    }
}
