/*
 * Finds runs of three or more matching objects on a play field matrix, sorts them into typed
 * combinations, and looks for swaps that would create a run. GetAllLines scans each object for
 * runs going Right or along -Down. GetCombinations then takes those runs in a fixed order:
 * five-long lines, then crossing pairs, then three- and four-long lines, and puts whatever is left
 * into one Unknown group. Find adds destroyed objects and bottom drop-downs to the result.
 * GetCandidate tests a swap by swapping two objects in the shared matrix, scanning, and swapping
 * them back, so the matrix is changed for the length of each test.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core;
using CyvoVia.Core.Math;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Play.Objects;

namespace CyvoVia.Gourmania.Model.Play.Combinations
{
    internal sealed class CombinationFinder
    {
        #region Fields

        private readonly PlayFieldMatrix mMatrix;

        /// <summary>
        /// Left and Right come first and -Up then -Down after them, and IsCombination relies on
        /// this order: it resets its count when it reaches -Up, so horizontal and vertical runs are
        /// counted apart.
        /// </summary>
        internal static readonly Vector2i[] AllDirections =
        {
            Vector2i.Left,
            Vector2i.Right,
            -Vector2i.Up,
            -Vector2i.Down
        };

        /// <summary>
        /// Testing only Right and -Down from every object still covers each neighbouring pair once,
        /// because the pair's other object is reached from the opposite side.
        /// </summary>
        internal static readonly Vector2i[] HalfDirections =
        {
            Vector2i.Right,
            -Vector2i.Down
        };

        #endregion

        #region Constructor

        internal CombinationFinder(PlayFieldMatrix pMatrix)
        {
            mMatrix = pMatrix;
        }

        #endregion

        #region Methods

        /// <summary>
        /// pFirst and pSecond are the two objects just swapped, if any. Whichever of them is in the
        /// first found line becomes the preferred main object for the combinations, which is
        /// pSecond when the first line lacks pFirst.
        /// </summary>
        public IList<Combination> Find(PlayObject pFirst = null, PlayObject pSecond = null)
        {
            var lResult = new List<Combination>();
            PlayObject lMainObject = null;
            // Every line is collected here, not just the first, because all of them are turned
            // into combinations.
            IList<IList<PlayObject>> lLines = GetAllLines(false);
            if (lLines.Count > 0 && pFirst != null && pSecond != null)
            {
                lMainObject = lLines[0].Contains(pFirst) ? pFirst : pSecond;
            }
            lResult.AddRange(GetCombinations(lLines, lMainObject));
            // Each object already marked destroyed becomes its own single-object Unknown
            // combination.
            lResult.AddRange(
                mMatrix.Objects.Where(
                    delegate(PlayObject pObject)
                    {
                        return pObject.IsDestroyed;
                    }
                ).Select(
                    delegate(PlayObject pObject)
                    {
                        return new Combination(new[] { pObject }, pObject, CombinationType.Unknown);
                    }
                )
            );
            // The count is taken before drop-downs are added, so the drop-down filter sees only
            // matches and destroyed objects.
            int lResultCount = lResult.Count;
            lResult.AddRange(
                mMatrix.Objects.Where(delegate(PlayObject pObject)
                    {
                        // A drop-down on the bottom row is collected. When nothing else was found,
                        // the two swapped objects are left out, so moving a drop-down down without
                        // a match does not collect it.
                        return pObject is PlayObjectDropDown && (lResultCount > 0 || (pObject != pFirst && pObject != pSecond));
                    }).Where(delegate(PlayObject pObject)
                    {
                        return mMatrix.IsBottomPosition(pObject.Position);
                    }).Select(delegate(PlayObject pObject)
                    {
                        return new Combination(new[] { pObject }, pObject, CombinationType.Unknown);
                    }));
            return lResult;
        }

        /// <summary>
        /// The count starts at 1 for the object itself and adds matching neighbours from both
        /// sides. For example, with two matches to the Left and none to the Right the count reaches
        /// 3 and this returns true.
        /// </summary>
        public bool IsCombination(PlayObject pObject)
        {
            int lCount = 1;
            foreach (Vector2i lDirection in AllDirections)
            {
                // This starts the vertical axis over, so horizontal neighbours are not added to
                // vertical ones.
                if (lDirection == -Vector2i.Up)
                    lCount = 1;
                lCount += EnumerateDirection(pObject, lDirection).Count();
                if (lCount >= 3)
                    return true;
            }
            return false;
        }

        public bool IsExistCandidate()
        {
            return mMatrix.Objects.Select(delegate(PlayObject pObject)
            {
                return GetCandidate(pObject, HalfDirections);
            }).Any(lCandidate => lCandidate != null);
        }

        /// <summary>
        /// Builds the full list of non-null candidates before Random picks one of them.
        /// </summary>
        public CombinationCandidate GetRandomCandidate()
        {
            return mMatrix.Objects.Select(delegate(PlayObject pObject)
            {
                return GetCandidate(pObject, HalfDirections);
            }).Where(lCandidate => lCandidate != null).ToList().Random();
        }

        /// <summary>
        /// Returns the first tried direction whose swap produces a run. Both objects must be
        /// movable and unfrozen.
        /// </summary>
        public CombinationCandidate GetCandidate(PlayObject pObject, params Vector2i[] pDirections)
        {
            if (pObject.IsMovable && !pObject.IsFrozen)
            {
                foreach (Vector2i lDirection in pDirections)
                {
                    Vector2i lPosition = pObject.Position + lDirection;
                    if (mMatrix.IsValidPosition(lPosition))
                    {
                        PlayObject lObject = mMatrix[lPosition];
                        if (lObject != null && lObject.IsMovable && !lObject.IsFrozen)
                        {
                            // The second Swap undoes the first, so the matrix is back to its
                            // earlier layout before this method returns.
                            mMatrix.Swap(pObject, lObject);
                            var lLines = GetAllLines(true);
                            mMatrix.Swap(pObject, lObject);
                            if (lLines.Count > 0)
                            {
                                return new CombinationCandidate(pObject, lObject, lLines.First());
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Each object is checked as the start of a horizontal and of a vertical run. A run is kept
        /// only if it holds at least one object not in an earlier kept run. For example, once the
        /// run of four starting at its leftmost object is kept, the three-long tail starting at its
        /// second object is skipped. When pOnlyFirst is true, the method returns as soon as the
        /// first run is kept.
        /// </summary>
        private IList<IList<PlayObject>> GetAllLines(bool pOnlyFirst)
        {
            var lAffected = new HashSet<PlayObject>();
            var lLines = new List<IList<PlayObject>>();
            foreach (PlayObject lObject in mMatrix.Objects)
            {
                foreach (bool lIsVertical in Utils.EnumerateBool())
                {
                    IList<PlayObject> lLine = Check(lObject, lIsVertical);
                    if (lLine != null)
                    {
                        bool lAdd = false;
                        foreach (PlayObject lLineObject in lLine)
                        {
                            lAdd |= lAffected.Add(lLineObject);
                        }
                        if (lAdd)
                        {
                            lLines.Add(lLine);
                            if (pOnlyFirst)
                            {
                                return lLines;
                            }
                        }
                    }
                }
            }
            return lLines;
        }

        /// <summary>
        /// lAffected gathers objects already used by a combination. Intersections and three- or
        /// four-long matches skip any line that touches one of them, so each object goes into at
        /// most one typed combination.
        /// </summary>
        private IList<Combination> GetCombinations(IList<IList<PlayObject>> pLines, PlayObject pMainObject)
        {
            var lResult = new List<Combination>();
            var lAffected = new HashSet<PlayObject>();
            Func<IList<PlayObject>, bool> lAffectedPredicate = delegate(IList<PlayObject> pLine)
            {
                return pLine.Any(lAffected.Contains);
            };
            // Each loop adds a yielded combination's objects to lAffected before the iterator
            // moves on. Because the iterators are lazy, the next predicate check already sees
            // those objects.
            foreach (Combination lCombination in GetCombinationsMatch5(pLines, pMainObject))
            {
                lResult.Add(lCombination);
                lAffected.UnionWith(lCombination.Objects);
            }

            foreach (Combination lCombination in GetCombinationsIntersection(pLines, lAffectedPredicate))
            {
                lResult.Add(lCombination);
                lAffected.UnionWith(lCombination.Objects);
            }

            foreach (Combination lCombination in GetCombinationsMatch34(pLines, pMainObject, lAffectedPredicate))
            {
                lResult.Add(lCombination);
                lAffected.UnionWith(lCombination.Objects);
            }
            
            if (pLines.Count > 0)
            {
                // Objects from the remaining lines that no combination has used are gathered into
                // one Unknown combination, led by the main object if it is among them.
                List<PlayObject> lObjects = pLines.SelectMany(Utils.Identity<IList<PlayObject>>).Where(delegate(PlayObject pObject)
                {
                    return !lAffected.Contains(pObject);
                }).ToList();
                if (lObjects.Count > 0)
                {
                    PlayObject lFirst = lObjects.Contains(pMainObject) ? pMainObject : lObjects[0];
                    lResult.Add(new Combination(lObjects, lFirst, CombinationType.Unknown));
                }
            }
            return lResult;
        }

        /// <summary>
        /// Only counts forward from pObject, so an object in the middle of a run yields a shorter
        /// line or null. For example, in a row a,b,c, the check from a gives [a,b,c] and the check
        /// from b gives null.
        /// </summary>
        private IList<PlayObject> Check(PlayObject pObject, bool pVertical)
        {
            var lResult = new List<PlayObject> {pObject};

            lResult.AddRange(EnumerateDirection(pObject, (pVertical ? -Vector2i.Down : Vector2i.Right)));
            if (lResult.Count >= 3)
            {
                return lResult;
            }
            return null;
        }

        /// <summary>
        /// Lazily walks from the neighbour in pStep. It stops at the first invalid position, empty
        /// cell, or object that pObject cannot match. Each cell is compared with the starting
        /// object, not with the cell before it.
        /// </summary>
        private IEnumerable<PlayObject> EnumerateDirection(PlayObject pObject, Vector2i pStep)
        {
            Vector2i lPosition = pObject.Position + pStep;
            while (mMatrix.IsValidPosition(lPosition))
            {
                PlayObject lObject = mMatrix[lPosition];
                if (lObject != null && pObject.CanMatchWith(lObject))
                {
                    yield return lObject;
                }
                else
                {
                    break;
                }
                lPosition += pStep;
            }
        }

        private IEnumerable<Combination> GetCombinationsMatch5(IList<IList<PlayObject>> pLines, PlayObject pMainObject)
        {
            var lCurrent = pLines.RemoveWhere(delegate(IList<PlayObject> pLine)
            {
                return pLine.Count >= 5;
            });
            foreach (IList<PlayObject> lLine in lCurrent)
            {
                // Without the main object, lLine[2], the middle cell of a five-long line, is
                // chosen.
                var lMainObject = lLine.Contains(pMainObject) ? pMainObject : lLine[2];
                yield return new Combination(lLine, lMainObject, CombinationType.Match5);
            }
        }

        /// <summary>
        /// Pairs of untouched lines that share an object become one combination around that shared
        /// object.
        /// </summary>
        private IEnumerable<Combination> GetCombinationsIntersection(IList<IList<PlayObject>> pLines, Func<IList<PlayObject>, bool> pAffected)
        {
            for (var lIndex1 = 0; lIndex1 < pLines.Count; lIndex1++)
            {
                var lIndex2 = lIndex1 + 1;
                while (lIndex2 < pLines.Count)
                {
                    if (!pAffected(pLines[lIndex1]) && !pAffected(pLines[lIndex2]))
                    {
                        PlayObject lIntersect = GetIntersectObject(pLines[lIndex1], pLines[lIndex2]);
                        if (lIntersect != null)
                        {
                            var lObjects = pLines[lIndex1].Concat(pLines[lIndex2]).Distinct().ToList();
                            yield return new Combination(lObjects, lIntersect, GetIntersectType(lIntersect));
                            // lIndex2 is removed first because it is greater than lIndex1, so
                            // removing it first does not shift lIndex1. The inner scan then
                            // restarts, because a different line now sits at lIndex1.
                            pLines.RemoveAt(lIndex2);
                            pLines.RemoveAt(lIndex1);
                            lIndex2 = lIndex1 + 1;
                            continue;
                        }
                    }
                    lIndex2++;
                }
            }
        }

        private IEnumerable<Combination> GetCombinationsMatch34(IList<IList<PlayObject>> pLines, PlayObject pMainObject, Func<IList<PlayObject>, bool> pAffected)
        {
            Func<IList<PlayObject>, bool> lPredicate = delegate(IList<PlayObject> pLine)
            {
                return pLine.Count >= 3 && !pAffected(pLine);
            };
            foreach (IList<PlayObject> lLine in pLines.RemoveWhere(lPredicate))
            {
                // A line of exactly 3 is Match3. Anything longer is Match4, since five-long lines
                // were already taken by GetCombinationsMatch5.
                PlayObject lMainObject = lLine.Contains(pMainObject) ? pMainObject : lLine[0];
                yield return
                    new Combination(lLine, lMainObject, lLine.Count == 3 ? CombinationType.Match3 : CombinationType.Match4);
            }
        }

        private PlayObject GetIntersectObject(IList<PlayObject> pFirst, IList<PlayObject> pSecond)
        {
            return pFirst.Intersect(pSecond).FirstOrDefault();
        }

        /// <summary>
        /// Checks which of the four neighbours match the shared object. All four give Cross. Both
        /// vertical neighbours plus one horizontal, or both horizontal plus one vertical, give
        /// TType. Anything else, such as only Right and -Down when two runs meet at their ends,
        /// gives LType.
        /// </summary>
        private CombinationType GetIntersectType(PlayObject pObject)
        {
            PlayObject lLeft = mMatrix[pObject.Position + Vector2i.Left];
            PlayObject lRight = mMatrix[pObject.Position + Vector2i.Right];
            PlayObject lTop = mMatrix[pObject.Position - Vector2i.Up];
            PlayObject lBottom = mMatrix[pObject.Position - Vector2i.Down];
            bool lIsLeft = lLeft != null && pObject.CanMatchWith(lLeft);
            bool lIsRight = lRight != null && pObject.CanMatchWith(lRight);
            bool lIsTop = lTop != null && pObject.CanMatchWith(lTop);
            bool lIsBottom = lBottom != null && pObject.CanMatchWith(lBottom);
            if (lIsLeft && lIsRight && lIsTop && lIsBottom)
                return CombinationType.Cross;
            if ((lIsLeft || lIsRight) && lIsTop && lIsBottom)
                return CombinationType.TType;
            if (lIsLeft && lIsRight && (lIsTop || lIsBottom))
                return CombinationType.TType;
            return CombinationType.LType;
        }

        #endregion
    }
}
