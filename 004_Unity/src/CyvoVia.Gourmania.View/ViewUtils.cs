/*
 * Static helpers shared by views, backed by a single component whose inspector arrays map ids to
 * sprites and whose AudioSource plays sounds. Tools is the service object, written through
 * ViewController.Tools, that supplies localization and the current time; while it is unset, the
 * translation helpers return the raw key and Time returns 0. The time formatters turn a TimeSpan
 * into a clock string or into translated unit parts built with TranslateFormat.
 */
namespace CyvoVia.Gourmania.View
{
    using CyvoVia.Core;
    using CyvoVia.Gourmania.Model.Viral;
    using CyvoVia.Gourmania.View.Localization;
    using CyvoVia.Gourmania.View.Tools;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    public sealed class ViewUtils : Singleton<ViewUtils>
    {
        public static IViewTools Tools { get; set; }

        /// <summary>
        /// Unlike Time and the Translate helpers, this has no null check, so reading it before
        /// Tools is set throws a NullReferenceException.
        /// </summary>
        public static ILocalization Localization
        {
            get
            {
                return Tools.Localization;
            }
        }

        public static long Time
        {
            get
            {
                if (Tools == null) return 0;
                return Tools.Time;
            }
        }

        [Serializable]
        public class ObjectSprite
        {
            public int Id;
            public Sprite Sprite;
        }

        public ObjectSprite[] ObjectSprites;
        public ObjectSprite[] CollectionSprites;
        public ObjectSprite[] BoostSprites;
        public ObjectSprite[] FairSprites;

        /// <summary>
        /// Returns the sprite of the first entry whose Id matches, so with duplicate ids the
        /// earlier entry wins; an id with no entry gives null. The three getters below work the
        /// same way on their own arrays.
        /// </summary>
        public static Sprite GetObjectSprite(int pId)
        {
            var lObjectSprite = Instance.ObjectSprites.FirstOrDefault(i => i.Id == pId);
            if (lObjectSprite == null)
            {
                return null;
            }

            return lObjectSprite.Sprite;
        }
        public static Sprite GetCollectionSprite(int pId)
        {
            var lObjectSprite = Instance.CollectionSprites.FirstOrDefault(i => i.Id == pId);
            if (lObjectSprite == null)
            {
                return null;
            }

            return lObjectSprite.Sprite;
        }
        public static Sprite GetBoostSprite(int pId)
        {
            var lObjectSprite = Instance.BoostSprites.FirstOrDefault(i => i.Id == pId);
            if (lObjectSprite == null)
            {
                return null;
            }

            return lObjectSprite.Sprite;
        }
        public static Sprite GetFairSprite(int pId)
        {
            var lObjectSprite = Instance.FairSprites.FirstOrDefault(i => i.Id == pId);
            if (lObjectSprite == null)
            {
                return null;
            }

            return lObjectSprite.Sprite;
        }

        /// <summary>
        /// A null clip is ignored. The first AudioSource found on the singleton or its children
        /// plays the clip with PlayOneShot, so overlapping sounds do not cut each other off.
        /// </summary>
        public static void PlaySound(AudioClip pClip)
        {
            if (pClip != null)
            {
                var lSource = Instance.GetComponentInChildren<AudioSource>();
                if (lSource != null)
                {
                    lSource.PlayOneShot(pClip);
                }
            }
        }

        /// <summary>
        /// Spans of a day or more use the localized unit form instead. Otherwise TimeSpan.ToString
        /// gives "hh:mm:ss", and below one hour the leading "hh:" is cut, so 5 min 30 s becomes
        /// "05:30" while 1 h 5 min 30 s stays "01:05:30".
        /// </summary>
        public static string GetTimeString(TimeSpan pTimeSpan)
        {
            if (pTimeSpan.Days > 0)
            {
                return GetTimeStringLocalized(pTimeSpan);
            }

            var lResult = pTimeSpan.ToString();
            if (pTimeSpan.TotalHours < 1)
            {
                lResult = lResult.Substring(3);
            }

            return lResult;
        }

        /// <summary>
        /// Only non-zero units are added, and only the first two are kept. For example, 1 day, 0
        /// hours, 5 minutes and 3 seconds gives the "d" part and the "m" part; a zero span gives an
        /// empty string.
        /// </summary>
        public static string GetTimeStringLocalized(TimeSpan pTimeSpan)
        {
            var parts = new List<string>();
            if (pTimeSpan.Days > 0)
            {
                parts.Add(TranslateFormat("d", pTimeSpan.Days));
            }
            if (pTimeSpan.Hours > 0)
            {
                parts.Add(TranslateFormat("h", pTimeSpan.Hours));
            }
            if (pTimeSpan.Minutes > 0)
            {
                parts.Add(TranslateFormat("m", pTimeSpan.Minutes));
            }
            if (pTimeSpan.Seconds > 0)
            {
                parts.Add(TranslateFormat("s", pTimeSpan.Seconds));
            }
            return string.Join(" ", parts.Take(2).ToArray());
        }
        
        /// <summary>
        /// Same as GetTimeStringLocalized but keeps every non-zero unit, so 1 d 2 h 3 m 4 s yields
        /// four parts.
        /// </summary>
        public static string GetTimeStringLocalizedFull(TimeSpan pTimeSpan)
        {
            var parts = new List<string>();
            if (pTimeSpan.Days > 0)
            {
                parts.Add(TranslateFormat("d", pTimeSpan.Days));
            }
            if (pTimeSpan.Hours > 0)
            {
                parts.Add(TranslateFormat("h", pTimeSpan.Hours));
            }
            if (pTimeSpan.Minutes > 0)
            {
                parts.Add(TranslateFormat("m", pTimeSpan.Minutes));
            }
            if (pTimeSpan.Seconds > 0)
            {
                parts.Add(TranslateFormat("s", pTimeSpan.Seconds));
            }
            return string.Join(" ", parts.ToArray());
        }

        public static string Translate(string pKey)
        {
            if (Tools == null)
            {
                return pKey;
            }
            return Tools.Localization.Translate(pKey);
        }

        public static string TranslateFormat(string pKey, params object[] pArgs)
        {
            if (Tools == null)
            {
                return pKey;
            }
            return Tools.Localization.TranslateFormat(pKey, pArgs);
        }

        /// <summary>
        /// The key is returned as is while Tools is unset, ignoring the count.
        /// </summary>
        public static string TranslatePlural(string pKey, int pCount)
        {
            if (Tools == null)
            {
                return pKey;
            }
            return Tools.Localization.TranslatePlural(pKey, pCount);
        }

        /// <summary>
        /// Any value other than Female, including unknown ones, maps to "m".
        /// </summary>
        public static string GetGenderString(ProfileGender pGender)
        {
            switch (pGender)
            {
                case ProfileGender.Male:
                    return "m";
                case ProfileGender.Female:
                    return "f";
                default:
                    return "m";
            }
        }
    }
}
