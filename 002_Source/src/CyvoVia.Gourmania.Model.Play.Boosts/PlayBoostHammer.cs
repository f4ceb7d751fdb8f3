/*
 * A global boost that targets every egg on the field, whatever its position, frozen state or egg
 * state. It yields no combination when there are no eggs.
 */
using System.Linq;
using CyvoVia.Gourmania.Model.Play.Combinations;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Play.Boosts
{
  public sealed class PlayBoostHammer : PlayBoost
  {
    public PlayBoostHammer() { }

    #region Properties
    public override bool IsGlobal { get { return true; } }
    #endregion

    #region Methods
    internal override Combination GetCombination(PlayObject pSwap)
    {
      var lCandidates = Field.Matrix.Objects.Where(i=>i.Type == LevelElementType.Egg).ToList();
      return lCandidates.Count > 0 ? new Combination(lCandidates, this, CombinationType.Boost) : null;
    }
    #endregion
  }
}
