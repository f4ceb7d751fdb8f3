using System;
using System.Collections.Generic;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  internal static class PlayBoostFactory
  {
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

    #region Methods
    public static PlayBoost Create(Item pItem)
    {
      Func<PlayBoost> lCreator;
      PlayBoost pResult = null;
      if (Creators.TryGetValue(pItem.Id, out lCreator))
      {
        pResult = lCreator();
        pResult.Type = LevelElementType.Boost;
        pResult.Position = new Vector2i(-1, -1);
        pResult.Item = pItem;
      }
      return pResult;
    }
    #endregion
    #endregion
  }
}
