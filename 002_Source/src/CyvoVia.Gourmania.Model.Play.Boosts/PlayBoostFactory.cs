/*
 * Maps an item's Id to a constructor for the matching boost subclass, then sets up the new boost
 * as a Boost-type element with its Item attached.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  internal static class PlayBoostFactory
  {
    /// <summary>
    /// Keys are item Ids, and each value builds a fresh instance on every call.
    /// </summary>
    private static readonly IDictionary<int, Func<PlayBoost>> Creators = new Dictionary<int, Func<PlayBoost>>
    {
      { 40, Create<PlayBoostScoop> },
      { 41, Create<PlayBoostSplinter> },
      { 35, Create<PlayBoostCooker> },
      { 34, Create<PlayBoostBucket> },
      { 47, Create<PlayBoostWaferMaker> },
      { 38, Create<PlayBoostPrimus> },
      { 46, Create<PlayBoostHammer> }
    };

    #region Methods
    private static PlayBoost Create<T>() where T : PlayBoost, new()
    {
      return new T();
    }

    public static PlayBoost Create(Item pItem)
    {
      Func<PlayBoost> lCreator;
      PlayBoost lResult = null;
      // An Id with no creator returns null, so callers must handle a missing boost.
      if (Creators.TryGetValue(pItem.Id, out lCreator))
      {
        lResult = lCreator();
        lResult.Type = LevelElementType.Boost;
        // Starts at (-1, -1) until it is placed, for example with ChangePosition.
        lResult.Position = new Vector2i(-1, -1);
        lResult.Item = pItem;
      }
      return lResult;
    }
    #endregion
  }
}
