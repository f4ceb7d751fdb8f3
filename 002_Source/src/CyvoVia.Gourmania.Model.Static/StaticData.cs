/*
 * Builds the game's design tables from one deserialized AMF root dictionary, and the order of the
 * steps in Load matters. Elements come first and are also handed to LevelElements for static
 * lookup. Items follow, and their prices are read in a second pass. Drops, levels and episodes
 * then resolve the ids they hold through the tables already built. Fairs come after levels because
 * they mark their levels as fair levels, and the last step gives each remaining main level its
 * episode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyvoVia.Core.Serialization;
using CyvoVia.Gourmania.Model.Static.Drops;
using CyvoVia.Gourmania.Model.Static.Episodes;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;

namespace CyvoVia.Gourmania.Model.Static
{
    /// <summary>
    /// The game's design data: levels, items, episodes, fairs and drops, read from data/data.amf.z.
    /// </summary>
    public sealed class StaticData
    {
        public IDictionary<int, Level> Levels { get; private set; }
        public IDictionary<int, Item> Items { get; private set; }
        public IDictionary<int, Episode> Episodes { get; private set; }
        public IDictionary<int, Fair> Fairs { get; private set; }
        public IDictionary<string, Drop> Drops { get; private set; }

        /// <summary>
        /// Fills everything from the data's root object and links the parts.
        /// </summary>
        public void Load(object pData)
        {
            var lRoot = (IDictionary<string, object>)pData;

            // Elements are read first because level cells and random weights look elements up by
            // id.
            var lElements = ReadMap(lRoot, "elements", (id, d) => new LevelElement
            {
                Id = id,
                Type = ReadEnum<LevelElementType>(d, "type"),
                State = ReadInt(d, "state"),
                MaxState = ReadInt(d, "max"),
                IsDirty = ReadBool(d, "dirty"),
                Boost = ReadInt(d, "boost")
            });
            LevelElements.Set(lElements);

            Items = ReadMap(lRoot, "items", (id, d) => new Item
            {
                Id = id,
                Type = d.ToString("type") ?? "",
                Value = ReadInt(d, "value"),
                Count = ReadInt(d, "count"),
                Level = ReadInt(d, "level"),
                RestTime = ReadInt(d, "rest"),
                ActionTime = ReadInt(d, "action"),
                AdvertisingCount = ReadInt(d, "ads"),
                UseDrop = d.ToDictionary<string, float>("usedrop")
            });
            // Prices are read in a second pass over the raw items because a price can name any
            // item, including one that comes later in the map, and ReadPrice looks it up in the
            // finished Items table.
            foreach (var lPair in ReadObject(lRoot, "items"))
            {
                Items[int.Parse(lPair.Key)].Price = ReadPrice((IDictionary<string, object>)lPair.Value);
            }

            var lDrops = ReadObject(lRoot, "drops");
            // Each drop maps item id keys to counts, converted from string to int, so an entry
            // "3": 100 becomes Items[3] → 100; an id missing from Items throws
            // KeyNotFoundException.
            Drops = lDrops.Keys.ToDictionary(i => i, i => new Drop(i, lDrops.ToDictionary<int, int>(i).ToDictionary(p => Items[p.Key], p => p.Value)));

            var lLegend = ReadObject(lRoot, "cells");
            // The shared "cells" object is the legend for all levels; each level may add its own.
            Levels = ReadMap(lRoot, "levels", (id, d) => ReadLevel(id, d, lLegend, lElements));

            Episodes = ReadMap(lRoot, "episodes", (id, d) => new Episode
            {
                Id = id,
                Level = ReadInt(d, "level"),
                Friends = ReadInt(d, "friends"),
                Time = d.ToLong("time"),
                Price = ReadPrice(d)
            });

            // Runs after Levels is filled, because ReadFair looks up its levels there and rewrites
            // their Fair, FairLevel and ViewId.
            Fairs = ReadMap(lRoot, "fairs", ReadFair);

            // A main level belongs to the episode with the last first level not above it.
            foreach (Level lLevel in Levels.Values.Where(i => i.Fair == null))
            {
                // If episodes start at levels 1, 21 and 41, then level 30 gets the episode that
                // starts at 21, and a level below every first level gets null.
                lLevel.Episode = Episodes.Values.Where(i => i.Level <= lLevel.Id).OrderBy(i => i.Level).LastOrDefault();
            }
        }

        private Level ReadLevel(int pId, IDictionary<string, object> pData, IDictionary<string, object> pLegend, IDictionary<int, LevelElement> pElements)
        {
            var lRows = pData.ToList<string>("cells");
            var lLegend = ReadObject(pData, "legend");
            // The width is the first row's length and the height is the row count, so character x
            // of row y becomes cell [x, y].
            var lCells = new LevelCell[lRows[0].Length, lRows.Count];
            for (int y = 0; y < lRows.Count; y++)
            {
                var lRow = lRows[y];
                for (int x = 0; x < lRow.Length; x++)
                {
                    object lCell;
                    string lKey = lRow[x].ToString();
                    // The level's own legend is checked before the shared one, so it overrides it;
                    // a character found in neither gives an empty cell.
                    if (!lLegend.TryGetValue(lKey, out lCell) && !pLegend.TryGetValue(lKey, out lCell))
                    {
                        lCells[x, y] = new LevelCell { IsEmpty = true };
                        continue;
                    }
                    var lData = (IDictionary<string, object>)lCell;
                    // Without "o" the cell's Object is null, and the start object is generated at
                    // random; an id not among the elements keeps Object set but leaves Element
                    // null.
                    object lObject = lData.ContainsKey("o") ? lData["o"] : null;
                    LevelElement lElement = null;
                    if (lObject != null)
                    {
                        pElements.TryGetValue(CyvoVia.Core.Serialization.Convert.ToInt(lObject), out lElement);
                    }
                    lCells[x, y] = new LevelCell
                    {
                        Object = lObject,
                        Element = lElement,
                        IsObjectGenerator = ReadBool(lData, "g"),
                        IsFrozen = ReadBool(lData, "f"),
                        Increment = ReadInt(lData, "i"),
                        IsDirtGenerator = ReadBool(lData, "d")
                    };
                }
            }

            return new Level
            {
                Id = pId,
                ViewId = pId,
                Type = pData.ContainsKey("type") ? ReadEnum<LevelType>(pData, "type") : LevelType.Normal,
                Moves = ReadInt(pData, "moves"),
                IsMouse = ReadBool(pData, "mouse"),
                Cells = lCells,
                Random = pData.ToDictionary<int, float>("random").ToDictionary(i => pElements[i.Key], i => i.Value),
                Limits = pData.ToDictionary<int, int>("limits") ?? new Dictionary<int, int>(),
                Targets = new LevelTargets
                {
                    NeedObjects = pData.ToDictionary<int, int>("targets"),
                    BossNeedCount = ReadInt(pData, "boss"),
                    Stars = pData.ToList<int>("stars"),
                    CollectionObjects = new HashSet<int>(pData.ToList<int>("collection") ?? new int[0])
                }
            };
        }

        private Fair ReadFair(int pId, IDictionary<string, object> pData)
        {
            var lFair = new Fair { Id = pId, Levels = new Dictionary<int, FairLevel>() };
            var lLevels = pData.ToList<IDictionary<string, object>>("levels");
            for (int i = 0; i < lLevels.Count; i++)
            {
                // A fair's levels are numbered 1 to N in list order, and the level's ViewId
                // becomes that place.
                var lFairLevel = new FairLevel { Id = i + 1, Fair = lFair, Level = Levels[ReadInt(lLevels[i], "level")], Reset = ReadInt(lLevels[i], "reset") };
                lFair.Levels.Add(lFairLevel.Id, lFairLevel);
                lFairLevel.Level.Fair = lFair;
                lFairLevel.Level.FairLevel = lFairLevel;
                lFairLevel.Level.ViewId = lFairLevel.Id;
            }
            return lFair;
        }

        private ItemPrice ReadPrice(IDictionary<string, object> pData)
        {
            var lPrice = pData.ToDictionary("price");
            if (lPrice == null)
            {
                return null;
            }
            // The "price" object holds the item id and the count to pay.
            return new ItemPrice(Items[ReadInt(lPrice, "item")], ReadInt(lPrice, "count"));
        }

        #region Reading

        private static IDictionary<string, object> ReadObject(IDictionary<string, object> pData, string pKey)
        {
            return pData.ToDictionary(pKey) ?? new Dictionary<string, object>();
        }

        /// <summary>
        /// Reads an object of objects keyed by id.
        /// </summary>
        private static IDictionary<int, T> ReadMap<T>(IDictionary<string, object> pData, string pKey, Func<int, IDictionary<string, object>, T> pRead)
        {
            // Keys are decimal ids, and a key that is not a number throws FormatException.
            return ReadObject(pData, pKey).ToDictionary(i => int.Parse(i.Key), i => pRead(int.Parse(i.Key), (IDictionary<string, object>)i.Value));
        }

        private static int ReadInt(IDictionary<string, object> pData, string pKey)
        {
            // A missing key reads as 0, and the long is narrowed to int.
            return (int)pData.ToLong(pKey);
        }

        private static bool ReadBool(IDictionary<string, object> pData, string pKey)
        {
            object lValue;
            // A missing key gives false; any other value goes through System.Convert.ToBoolean, so
            // a non-zero number is true.
            return pData.TryGetValue(pKey, out lValue) && System.Convert.ToBoolean(lValue);
        }

        private static T ReadEnum<T>(IDictionary<string, object> pData, string pKey)
        {
            // Enum.Parse is called without ignoring case, so the text must match the member name,
            // such as "Boss", or its number.
            return (T)Enum.Parse(typeof(T), pData.ToString(pKey));
        }

        #endregion
    }
}
