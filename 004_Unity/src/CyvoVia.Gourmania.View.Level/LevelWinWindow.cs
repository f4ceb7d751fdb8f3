/*
 * Shows a won level's score, stars and localized title from Statistics, which both view creation
 * and localization read without a null check, so it must be set first. It also shows the friends'
 * rating panel once the window has opened.
 */
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Level
{
    internal sealed class LevelWinWindow : Window, ILevelWinWindow
    {
        public  Text                Title;
        public  Text                ScoreText;
        public  GameObject[]        Stars;

        public  PlayFieldStatistics Statistics { get; set; }

        /// <summary>
        /// This is looked up on every read, and is null when the object has no ViralRatingView.
        /// </summary>
        public IViralRatingView RatingView { get { return GetComponent<ViralRatingView>(); } }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            if( ScoreText != null )
            {
                ScoreText.text = string.Format( "{0}", Statistics.Score );
            }

            StartCoroutine( LevelEnterWindow.WakeStars( Stars, Statistics.Stars ) );
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            if( Title != null )
            {
                Title.text = ViewUtils.TranslateFormat( "level_name", Statistics.Level.ViewId );
            }
        }

        protected override void OnOpenedEvent()
        {
            base.OnOpenedEvent();

            var viral = GetComponent<ViralRatingView>();
            if( viral != null )
            {
                viral.Show();
            }
        }
    }
}
