/*
 * Base for boosts on the play field: each boost is a play object that picks its targets through
 * Affected or a GetCombination override, and produces a Boost-type Combination with itself as the
 * main object.
 */
using System.Collections.Generic;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public abstract class PlayBoost : PlayObject
  {
    protected PlayBoost() { }

    #region Properties
    public Item Item { get; internal set; }
    public virtual bool IsGlobal { get { return false; } }
    public virtual Vector2i ValidPosition { get { return Position; } }
    /// <summary>
    /// Read from the field matrix at the current Position every time it is accessed.
    /// </summary>
    public PlayObject Object { get { return Field.Matrix[Position]; } }
    public virtual IList<PlayObject> Affected { get { return null; } }
    #endregion

    #region Methods
    public void ChangePosition(Vector2i pPosition)
    {
      Position = pPosition;
    }

    internal override Combination GetCombination(PlayObject pSwap)
    {
      var lAffected = Affected;
      // A null or empty Affected list gives null instead of a combination.
      return (lAffected == null || lAffected.Count == 0) ? null : new Combination(lAffected, this, CombinationType.Boost);
    }
    #endregion
  }
}
