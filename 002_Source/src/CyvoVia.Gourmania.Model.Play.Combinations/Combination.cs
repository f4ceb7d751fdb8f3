/*
 * Holds the objects a combination affects, the object that triggered it, and its type.
 */
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Combinations
{
  public sealed class Combination
  {
    internal Combination(IList<PlayObject> pObjects, PlayObject pMainObject, CombinationType pType)
    {
      Objects = pObjects;
      MainObject = pMainObject;
      Type = pType;
    }

    #region Properties
    public IList<PlayObject> Objects { get; internal set; }
    public PlayObject MainObject { get; private set; }
    public CombinationType Type { get; private set; }
    public int State { get; set; }
    /// <summary>
    /// True if any member object is dirty. It is recomputed on every read and is false for an empty
    /// list.
    /// </summary>
    public bool IsDirty { get { return Objects.Any(i => i.IsDirty); } }
    #endregion
  }
}
