/*
 * Shows one boost item in a list: OnChange draws the icon from the item's id, the count, a lock
 * when the item is not available, and a use mark only when it is both available and usable.
 * OnClick passes a click on only for an available entry.
 */
namespace CyvoVia.Gourmania.View.Level.Panels
{
    using CyvoVia.Gourmania.Model.User.Items;
    using CyvoVia.Gourmania.View.Core;

    using UnityEngine;
    using UnityEngine.UI;

    #region Type: LevelBoostEntry

    internal sealed class LevelBoostEntry : ListEntry<UserItem>
    {
        #region Public Fields

        public Image Icon;
        public Text CountText;
        public GameObject Lock;
        public GameObject UseMark;

        #endregion

        #region Instance Fields

        /// <summary>
        /// These are set through the write-only properties below and read only by OnChange, so a
        /// new value shows only after the next OnChange.
        /// </summary>
        private bool mAvalible;
        private bool mMayUse;

        #endregion

        #region Public Properties

        public bool Avalible
        {
            set { mAvalible = value; }
        }

        public bool MayUse
        {
            set { mMayUse = value; }
        }

        #endregion

        #region Public Methods and Operators

        public override void OnChange()
        {
            if (Icon != null)
            {
                Icon.sprite = ViewUtils.GetBoostSprite(Entry.Id);
            }

            if (CountText != null)
            {
                CountText.text = string.Format("{0}", Entry.Count);
            }

            if (Lock != null)
            {
                Lock.SetActive(!mAvalible);
            }

            if (UseMark != null)
            {
                UseMark.SetActive(mMayUse && mAvalible);
            }
        }

        public override void OnClick()
        {
            // An unavailable entry swallows the click, so the base handling is never reached.
            if (mAvalible)
            {
                base.OnClick();
            }
        }

        #endregion
    }

    #endregion
}
