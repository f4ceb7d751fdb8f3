/*
 * A global boost that always yields a combination. When applied, it clears the dirty flag of every
 * unfrozen object on a cell that is not a dirt generator, and reports each cleared object in the
 * change.
 */
using System.Linq;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public sealed class PlayBoostPrimus : PlayBoost
  {
    public PlayBoostPrimus() { }

    #region Properties
    public override bool IsGlobal { get { return true; } }
    #endregion

    #region Methods
    internal override Combination GetCombination(PlayObject pSwap)
    {
      return new Combination(new PlayObject[0], this, CombinationType.Boost);
    }

    internal override PlayFieldChange GetChange(Combination pCombination)
    {
      var lChange = new PlayFieldChange();
      lChange.Animate(new PlayFieldAnimation { Type = PlayFieldAnimation.AnimationType.BoostPrimus });

      // Dirt generator cells are skipped, so their objects stay dirty.
      foreach (var i in Field.Matrix.Cells.Where(i => !i.IsDirtGenerator))
      {
        var lObject = Field.Matrix[i.Position];
        // Empty cells, frozen objects and objects that are already clean are left untouched and
        // not reported.
        if (lObject != null && lObject.IsDirty && !lObject.IsFrozen)
        {
          lObject.IsDirty = false;
          lChange.DirtyChange(lObject, lObject.IsDirty);
        }
      }
      return lChange;
    }
    #endregion
  }
}
