/*
 * Records a pair of objects together with a line of objects. Only the line can be read outside the
 * class, and the pair is stored privately.
 */
using System.Collections.Generic;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Combinations
{
  public sealed class CombinationCandidate
  {
    internal CombinationCandidate(PlayObject pFirst, PlayObject pSecond, IList<PlayObject> pLine)
    {
      First = pFirst;
      Second = pSecond;
      Line = pLine;
    }

    #region Properties
    private PlayObject First { set; get; }
    private PlayObject Second { set; get; }
    public IList<PlayObject> Line { get; private set; }
    #endregion
  }
}
