/*
 * A global boost that always yields a combination. When applied, it raises the Increment of each
 * incrementable object whose type the level targets still need, and records each new value in the
 * change.
 */
using System;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public sealed class PlayBoostCooker : PlayBoost
  {
    public PlayBoostCooker() { }

    #region Properties
    public override bool IsGlobal { get { return true; } }
    #endregion

    #region Methods
    internal override Combination GetCombination(PlayObject pSwap)
    {
      // The object list is empty but the combination is not null, so it is produced even when
      // nothing on the field qualifies.
      return new Combination(new PlayObject[0], this, CombinationType.Boost);
    }

    internal override PlayFieldChange GetChange(Combination pCombination)
    {
      var lChange = new PlayFieldChange();
      lChange.Animate(new PlayFieldAnimation { Type = PlayFieldAnimation.AnimationType.BoostCooker });

      foreach (var i in Field.Matrix.Objects)
      {
        if (i.CanIncrement && Field.Level.Targets.IsNeedObject(i.Type))
        {
          i.Increment++;
          lChange.Increment(i, i.Increment);
        }
      }
      return lChange;
    }
    #endregion
  }
}
