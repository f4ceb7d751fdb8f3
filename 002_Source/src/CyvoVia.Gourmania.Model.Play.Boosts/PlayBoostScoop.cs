/*
 * Acts only on the object under the boost. Colored objects and eggs that are frozen or below their
 * second-to-last state become the combination's objects. Cats, milk and mice are instead activated
 * when the change is applied.
 */
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public sealed class PlayBoostScoop : PlayBoost
  {
    public PlayBoostScoop() { }

    #region Properties
    public override IList<PlayObject> Affected
    {
      get
      {
        var lObject = Object;

        if (lObject == null)
          return null;

        // Example: with MaxState 3, an unfrozen egg in state 1 qualifies because 1 < 2, but one in
        // state 2 does not.
        if (lObject is PlayObjectColor || (lObject is PlayObjectEgg && (lObject.IsFrozen || lObject.State < lObject.MaxState - 1)) ||
            lObject is PlayObjectCat || lObject is PlayObjectMilk || lObject is PlayObjectMouse)
          return new[] { lObject };

        return null;
      }
    }
    #endregion

    #region Methods
    internal override Combination GetCombination(PlayObject pSwap)
    {
      var lObject = Object;

      if (lObject == null)
        return null;

      if (lObject is PlayObjectColor || (lObject is PlayObjectEgg && (lObject.IsFrozen || lObject.State < lObject.MaxState - 1)))
        return new Combination(new[] { lObject }, this, CombinationType.Boost);

      // Cats, milk and mice get an empty object list here, unlike in Affected, so they are handled
      // through ActivateObjects in GetChange rather than as combination members.
      if (lObject is PlayObjectCat || lObject is PlayObjectMilk || lObject is PlayObjectMouse)
        return new Combination(new PlayObject[0], this, CombinationType.Boost);

      return null;
    }

    internal override PlayFieldChange GetChange(Combination pCombination)
    {
      var lChange = new PlayFieldChange();
      lChange.Animate(new PlayFieldAnimation { Position = pCombination.MainObject.Position, Type = PlayFieldAnimation.AnimationType.BoostScoop });

      var lObject = Object;
      if (lObject is PlayObjectCat || lObject is PlayObjectMilk || lObject is PlayObjectMouse)
        lChange.Merge(Field.ActivateObjects(new[] { lObject }));

      return lChange;
    }
    #endregion
  }
}
