/*
 * Gift notification window that, once created, shows the boost sprite for Item's Id and Count as
 * text. Both properties must be set before creation, as they are read only then.
 */
using CyvoVia.Gourmania.Model.Static.Items;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Game
{
    sealed class NotificationGiftWindow : Window, INotificationGiftWindow
    {
        public Image Icon;
        public Text CountText;

        public Item Item { get; set; }
        public int Count { get; set; }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if (Icon != null)
            {
                Icon.sprite = ViewUtils.GetBoostSprite(Item.Id);
            }
            if (CountText != null)
            {
                CountText.text = string.Format("{0}", Count);
            }
        }
    }
}
