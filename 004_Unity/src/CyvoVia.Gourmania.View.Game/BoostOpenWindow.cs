using System;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    /// <summary>
    /// Login-aware Unity window for an opened boost item. Creation sets the icon from Item's id and
    /// the count text from ItemCount, and localization sets the title from the item_ key. OnShare
    /// raises Share.
    /// </summary>
    sealed class BoostOpenWindow : LoggedChangeWindow, IBoostOpenWindow
    {
        public Text Title;
        public Image Icon;
        public Text CountText;

        public Item Item { get; set; }
        public int ItemCount { get; set; }

        public event Action Share;

        protected override void OnCreateView()
        {
            // Item must be assigned before creation, because its Id is read here and in
            // OnLocalize.
            base.OnCreateView();

            if (Icon != null)
            {
                Icon.sprite = ViewUtils.GetBoostSprite(Item.Id);
            }
            if (CountText != null)
            {
                CountText.text = string.Format("{0}", ItemCount);
            }
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            if (Title != null)
            {
                Title.text = ViewUtils.Translate(string.Format("item_{0}", Item.Id));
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
