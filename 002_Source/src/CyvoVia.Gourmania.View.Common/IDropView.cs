/*
 * View contract that receives item drops through AddDrop with an item and a count, and raises
 * ReleaseDrop with an item and a count.
 */
using System;
using CyvoVia.Gourmania.Model.Static.Items;

namespace CyvoVia.Gourmania.View.Common
{
    public interface IDropView : IView
    {
        event Action<Item, int> ReleaseDrop;

        void AddDrop(Item pItem, int pCount);
    }
}
