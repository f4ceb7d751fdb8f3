/*
 * Hits every unfrozen colored object in the horizontal line of the boost's row, Position.y, and
 * plays a splinter animation at the main object's position.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public sealed class PlayBoostSplinter : PlayBoost
  {
    public PlayBoostSplinter() { }

    #region Properties
    public override IList<PlayObject> Affected
    {
      get
      {
        var lResult = Field.Matrix.GetHorizontalLine(Position.y).Where(i =>
            i is PlayObjectColor && !i.IsFrozen
        ).ToList();

        // A row with no unfrozen colored objects yields null, so no combination is formed.
        return lResult.Count > 0 ? lResult : null;
      }
    }
    #endregion

    #region Methods
    internal override PlayFieldChange GetChange(Combination pCombination)
    {
      var lChange = new PlayFieldChange();
      lChange.Animate(new PlayFieldAnimation { Position = pCombination.MainObject.Position, Type = PlayFieldAnimation.AnimationType.BoostSplinter });
      return lChange;
    }
    #endregion
  }
}
