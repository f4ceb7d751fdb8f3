/*
 * Builds the level-failed window from a PlayFieldStatistics that must be set before OnCreateView,
 * and raises Retry through OnRetry. Non-boss levels get one placer per needed object showing
 * collected against required, with a complete or fail mark. Boss levels instead show the fox, or
 * the boss of the level's fair when a Fair is set. The rating panel is shown once the window has
 * finished opening.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.View.Viral;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace CyvoVia.Gourmania.View.Level
{
    internal sealed class LevelLoseWindow : Window, ILevelLoseWindow
    {
        public  Text        Title;

        public  GameObject[]        Normal;
        public  GameObject[]        Fox;

        public  Transform           BossFox;
        public  Transform[]         BossFairs;

        /// <summary>
        /// Supplies the level, its targets and the Collected counts read by OnCreateView,
        /// OnLocalize and CreateTargets.
        /// </summary>
        public  PlayFieldStatistics Statistics { get; set; }

        public  Transform           TargetsLayout;
        public  GameObject          TargetPlacerPrefab;

        public IViralRatingView RatingView { get { return GetComponent<ViralRatingView>(); } }
        public  event Action      Retry;

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // Every object in Normal shows for non-boss levels and every object in Fox for bosses;
            // a null array is skipped.
            SetActive( Normal, Statistics.Level.Type != LevelType.Boss );
            SetActive( Fox, Statistics.Level.Type == LevelType.Boss );

            if( Statistics.Level.Type != LevelType.Boss )
            {
                CreateTargets();
            }
            else
            {
                // For a fair boss the fox is hidden, the parent of the BossFairs group is shown,
                // and then the entry for the fair itself is shown.
                if( Statistics.Level.Fair != null )
                {
                    BossFox.gameObject.SetActive( false );
                    BossFairs[ 0 ].parent.gameObject.SetActive( true );
                    // Fair ids start at 1, so fair 1 maps to BossFairs[0].
                    BossFairs[ Statistics.Level.Fair.Id - 1 ].gameObject.SetActive( true );
                }
                else
                {
                    BossFox.gameObject.SetActive( true );
                }
            }
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            Title.text  = ViewUtils.TranslateFormat( "level_name", Statistics.Level.ViewId );
        }

        public void OnRetry()
        {
            if( Retry != null )
            {
                Retry();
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

        /// <summary>
        /// Unlike the enter window, placers appear at once with no fade, and each one carries the
        /// player's progress.
        /// </summary>
        private void CreateTargets()
        {
            foreach( var target in Statistics.Level.Targets.NeedObjects )
            {
                Boolean isCollection = Statistics.Level.Type == LevelType.Collection && Statistics.Level.Targets.IsCollectionObject( (LevelElementType)target.Key );

                var sprite = isCollection ? ViewUtils.GetCollectionSprite( Statistics.Level.Id ) : ViewUtils.GetObjectSprite( target.Key );
                if( sprite == null )
                {
                    Log.Warning( "LevelTargets", "Sprite for " + target.Key + " not found" );
                    continue;
                }

                var placer = Instantiate( TargetPlacerPrefab );
                placer.name = string.Format( "Object {0}", target.Key );

                var image  = placer.GetComponentsInChildren<Image>( includeInactive: true )[ 0 ];
                image.sprite = sprite;
                placer.transform.SetParent( TargetsLayout, worldPositionStays: false );

                // Collected must contain every needed key, because the indexer is used with no
                // check.
                var collected = Statistics.Collected[ target.Key ];
                // Example: 7 collected of 5 needed is complete, so the count text is hidden and
                // "Complete" is shown; 3 of 5 shows "3/5" and "Fail".
                var complete  = collected >= target.Value;

                var count     = placer.GetComponentsInChildren<Text>( includeInactive: true )[ 0 ];
                count.text    = string.Format( "{0}/{1}", collected, target.Value );
                count.gameObject.SetActive( !complete );

                // The placer prefab must have children named "Complete" and "Fail".
                placer.transform.Find( "Complete" ).gameObject.SetActive( complete  );
                placer.transform.Find( "Fail" ).gameObject.SetActive( !complete );
            }
        }

        /// <summary>
        /// Treats a null array as nothing to change; the elements themselves must not be null.
        /// </summary>
        private static void SetActive( GameObject[] pObjects, Boolean pActive )
        {
            if( pObjects != null )
            {
                foreach( var obj in pObjects )
                {
                    obj.SetActive( pActive );
                }
            }
        }
    }
}
