/*
 * Builds the pre-level window from a UserLevel and a list of boost items, and relays player
 * choices through the Enter and Boost events. Level and Boosts must be assigned before
 * OnCreateView runs, because it reads both. OnCreateView picks which header art, target display
 * and rating panel (stars, medals, fair, or fair boss) to show from the level type and its Fair.
 * It then fills the targets and boost placers and starts a coroutine that wakes the earned stars
 * one by one. Each boost placer is kept in Entries by item id, so UpdateBoosts can refresh them
 * all later.
 */
using System;
using System.Linq;
using System.Collections;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.User.Items;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Payments;
using CyvoVia.Gourmania.View.Level.Panels;
using CyvoVia.Gourmania.Model.Static.Payments;
using CyvoVia.Gourmania.View.Viral;
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Level
{
    internal sealed class LevelEnterWindow : Window, ILevelEnterWindow
    {
        public  Text            Title;

        public  GameObject[]    Stars;
        public  GameObject[]    Medals;

        public  GameObject[]    Fairs;
        public  GameObject[]    FairsBoss;

        public  GameObject      Normal;
        public  GameObject      Fox;

        public  Transform                   TargetsLayout;
        public  Transform                   SingleTarget;
        public  GameObject                  TargetPlacerPrefab;

        public  Transform                   BoostsLayout;
        public  GameObject                  BoostPlacerPrefab;


        /// <summary>
        /// Read throughout OnCreateView and OnLocalize, so it must be set before the view is
        /// created.
        /// </summary>
        public  UserLevel                   Level { get; set; }
        public  IList< UserItem >           Boosts { get; set; }

        /// <summary>
        /// GetComponent on each read; this can be null if no ViralRatingView is attached.
        /// </summary>
        public  IViralRatingView            RatingView              { get { return GetComponent<ViralRatingView>(); } }

        public  event Action                Enter;
        public  event Action< UserItem >    Boost;

        /// <summary>
        /// Filled by CreateBoosts, keyed by boost item id; Dictionary.Add throws if two boosts
        /// share an id.
        /// </summary>
        private readonly IDictionary< Int32, LevelBoostEntry > mEntries = new Dictionary<Int32, LevelBoostEntry>();
        public  IDictionary<Int32, LevelBoostEntry> Entries { get { return mEntries; } }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            // True only for boss levels that belong to a fair; these show the fair-boss panel.
            Boolean isFair  = Level.Fair != null && Level.Level.Type == LevelType.Boss;
            // A single drop-down target counts only when the level has a fair; without one the
            // normal target list is used.
            Boolean isSingle = Level.Fair != null && Level.Level.Targets.IsSingleDropDown;

            if( Normal != null )
            {
                // The normal header shows for every non-boss level; Fox covers bosses with no
                // fair.
                Normal.SetActive( Level.Level.Type != LevelType.Boss );
            }

            if( Fox != null )
            {
                Fox.SetActive( Level.Fair == null && Level.Level.Type == LevelType.Boss );
            }

            if( Level.Fair != null )
            {
                // Fair ids start at 1, so fair 2 uses index 1 of Fairs and of FairsBoss.
                var fair = Fairs[ Level.Fair.Id - 1 ];
                if( fair != null )
                {
                    fair.SetActive( true );
                }

                var boss = FairsBoss[ Level.Fair.Id - 1 ];
                if( boss != null )
                {
                    boss.SetActive( true );
                }
            }

            // Boss levels list no targets at all; only their header and boosts are built.
            if( Level.Level.Type != LevelType.Boss )
            {
                if( isSingle )
                    CreateSingleTarget();
                else
                    CreateTargets();
            }

            // Boosts are built for every level type.
            CreateBoosts();

            // Each branch toggles whole groups through the parent of the first element, so all
            // entries of an array must share one parent. The branches are checked in order, so a
            // fair boss level never reaches the collection or star cases.
            if( isFair )
            {
                Stars[ 0 ].GetParent().SetActive( true );
                Medals[ 0 ].GetParent().SetActive( false );

                Fairs[ 0 ].GetParent().SetActive( false );
                FairsBoss[ 0 ].GetParent().SetActive( true );
            }
            else
            if( isSingle )
            {
                Stars[ 0 ].GetParent().SetActive( false );
                Medals[ 0 ].GetParent().SetActive( false );

                Fairs[ 0 ].GetParent().SetActive( true );
                FairsBoss[ 0 ].GetParent().SetActive( false );
            }
            else
            if( Level.Level.Type == LevelType.Collection )
            {
                Stars[ 0 ].GetParent().SetActive( false );
                Medals[ 0 ].GetParent().SetActive( true );

                Fairs[ 0 ].GetParent().SetActive( false );
                FairsBoss[ 0 ].GetParent().SetActive( false );

                // Collection levels light their best result on the medals instead of the stars.
                StartCoroutine( WakeStars( Medals, Level.BestStars ) );
            }
            else
            {
                Stars[ 0 ].GetParent().SetActive( true );
                Medals[ 0 ].GetParent().SetActive( false );

                Fairs[ 0 ].GetParent().SetActive( false );
                FairsBoss[ 0 ].GetParent().SetActive( false );

                StartCoroutine( WakeStars( Stars, Level.BestStars ) );
            }
        }

        protected override void OnLocalize()
        {
            base.OnLocalize();

            // Uses ViewId rather than Id as the number shown in the title.
            Title.text  = ViewUtils.TranslateFormat( "level_name", Level.Level.ViewId );
        }

        protected override void OnOpenedEvent()
        {
            base.OnOpenedEvent();

            // The rating panel is shown only after the window has finished opening.
            var viral = GetComponent<ViralRatingView>();
            if( viral != null )
            {
                viral.Show();
            }
        }

        /// <summary>
        /// Asks each boost entry to refresh itself, for example after the player's item counts
        /// change.
        /// </summary>
        public void UpdateBoosts()
        {
            foreach( var entry in mEntries )
            {
                entry.Value.OnChange();
            }
        }

        public  void OnEnter()
        {
            if( Enter != null )
            {
                Enter();
            }
        }

        private void OnBoost( UserItem pItem )
        {
            if( Boost != null )
            {
                Boost( pItem );
            }
        }

        /// <summary>
        /// Hides the normal targets list and shows only the first needed object with its count.
        /// </summary>
        private void CreateSingleTarget()
        {
            TargetsLayout.gameObject.SetActive( false );

            SingleTarget.gameObject.SetActive( true );

            var target = Level.Level.Targets.NeedObjects.First();

            // Uses the first Image and the first Text found under SingleTarget, inactive ones
            // included.
            var image  = SingleTarget.GetComponentsInChildren<Image>( includeInactive: true )[ 0 ];
            image.sprite = ViewUtils.GetObjectSprite( target.Key );

            var count  = SingleTarget.GetComponentsInChildren<Text>( includeInactive: true )[ 0 ];
            count.text   = string.Format( "x {0}", target.Value );
        }

        private void CreateTargets()
        {
            // Counts only placers actually created, because a missing sprite skips the loop before
            // index is incremented.
            int index = 0;

            foreach( var target in Level.Level.Targets.NeedObjects )
            {
                Boolean isCollection = Level.Level.Type == LevelType.Collection && Level.Level.Targets.IsCollectionObject( (LevelElementType)target.Key );

                // A collection object uses the level's collection sprite; any other target uses
                // its object sprite.
                var sprite = isCollection ? ViewUtils.GetCollectionSprite( Level.Level.Id ) : ViewUtils.GetObjectSprite( target.Key );
                if( sprite == null )
                {
                    Log.Warning( "LevelTargets", "Sprite for " + target.Key + " not found" );
                    continue;
                }

                var placer = Instantiate( TargetPlacerPrefab );
                placer.name = string.Format( "Object {0}", target.Key );

                var image  = placer.GetComponentsInChildren<Image>( includeInactive: true )[ 0 ];
                image.sprite = sprite;

                if( isCollection )
                {
                    // Collection targets get a larger icon and reveal the prefab's "New Recipe"
                    // child, which must exist.
                    image.transform.localScale = Vector3.one * 1.5f;
                    placer.transform.Find( "New Recipe" ).gameObject.SetActive( true );
                }

                // Show each placer with delay
                var canvas = placer.GetComponent<CanvasGroup>();
                canvas.alpha = 0.0f;
                // Staggered fade-in: the first placer starts at 0.5 s, the third at 0.7 s, each
                // fading over 0.4 s.
                canvas.DOFade( 1.0f, 0.4f ).SetDelay( 0.5f + ( 0.1f * index++ ) );

                // worldPositionStays false keeps the prefab's local layout under the layout group.
                placer.transform.SetParent( TargetsLayout, worldPositionStays: false );

                var count  = placer.GetComponentsInChildren<Text>( includeInactive: true )[ 0 ];
                // The count is the required amount only, with no progress shown.
                count.text   = string.Format( "{0}", target.Value );
            }
        }

        private void CreateBoosts()
        {
            foreach( var boost in Boosts )
            {
                // The placer's name ends with the item id, such as "Prefab 7", which keeps placers
                // apart in the hierarchy.
                var entry = Instantiate( BoostPlacerPrefab );
                entry.name = BoostPlacerPrefab.name + " " + boost.Id;

                // The first LevelBoostEntry in the placer, inactive ones included, is the one that
                // gets stored and wired.
                var script = entry.GetComponentsInChildren<LevelBoostEntry>( includeInactive: true )[ 0 ];

                UpdateBoost( script, boost );
                mEntries.Add( boost.Id, script );

                entry.transform.SetParent( BoostsLayout, worldPositionStays: false );
            }
        }

        private void UpdateBoost( LevelBoostEntry pEntry, UserItem pBoost )
        {
            pEntry.Avalible = pBoost.IsAvalible;
            // Entries start with MayUse false whatever their availability.
            pEntry.MayUse   = false;

            pEntry.Entry    = pBoost;
            // A click on the entry is passed on through OnBoost to the Boost event.
            pEntry.Click   += OnBoost;
        }

        /// <summary>
        /// Waits 0.5 s, then wakes one star every 0.3 s: with pCount 3 the stars wake at about 0.8,
        /// 1.1 and 1.4 s.
        /// </summary>
        internal static IEnumerator WakeStars( GameObject[] pStars, int pCount )
        {
            yield return new WaitForSeconds( 0.5f );

            for( var i = 0; i < pCount; ++i )
            {
                yield return new WaitForSeconds( 0.3f );

                WakeStar( pStars, i );
            }
        }

        private static void WakeStar( GameObject[] pStars, int pIndex )
        {
            // Out-of-range indexes are ignored, so a count larger than the array wakes only the
            // stars that exist.
            if( pStars == null || pIndex < 0 || pIndex >= pStars.Length )
            {
                return;
            }

            // Sets the "Wake" flag on the first Animator under that star, inactive ones included.
            var animator = pStars[ pIndex ].GetComponentsInChildren<Animator>( includeInactive: true )[ 0 ];
            animator.SetBool( "Wake", true );
        }
    }
}
