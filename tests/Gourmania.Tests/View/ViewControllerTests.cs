/*
 * Builds a ViewController with a placeholder in every prefab slot, then checks that each mapped
 * interface yields a view implementing it and that an empty slot fails.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Game;
using Gourmania.Tests.Start;
using UnityEngine;
using Xunit;

namespace Gourmania.Tests.View
{
    /// <summary>
    /// ViewController set up as the host does it: a blank placeholder object in each prefab slot (GameHost's).
    /// </summary>
    [Collection("Engine")]
    public class ViewControllerTests
    {
        [Fact]
        public void EveryMappedInterfaceGetsAViewThatImplementsIt()
        {
            var lRoot = new GameObject("Root");
            // The root stays inactive while its fields are assigned, because Unity delays Awake on
            // inactive objects until activation.
            lRoot.SetActive(false);
            var lController = lRoot.AddComponent<ViewController>();
            lController.Views = (ViewController.PrefabViews)GameHost.Fill(typeof(ViewController.PrefabViews), lRoot.transform);
            lController.InterfaceRoot = new GameObject("Interface");
            lRoot.SetActive(true);

            var lKeys = new List<Type>();
            // The private mCreators dictionary is read by reflection; its keys are the interface
            // types, and the count of 42 pins the mapping.
            foreach (var lKey in ((System.Collections.IDictionary)typeof(ViewController)
                         .GetField("mCreators", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lController)).Keys)
                lKeys.Add((Type)lKey);
            Assert.Equal(42, lKeys.Count);

            foreach (var lType in lKeys)
            {
                object lVariant = null;
                // Fair windows need a Fair and the gift notification needs an Item as variant; all
                // other views get null.
                if (lType == typeof(IFairEnterWindow) || lType == typeof(IFairFinishWindow))
                    lVariant = new Fair { Id = 1 };
                if (lType == typeof(INotificationGiftWindow))
                    lVariant = new Item { Id = 3 };

                var lView = lController.CreateView(lType, lVariant);

                Assert.True(lType.IsInstanceOfType(lView), lType.Name);
            }
        }

        [Fact]
        public void AWindowWithoutPrefabIsNotCreated()
        {
            var lRoot = new GameObject("Root");
            lRoot.SetActive(false);
            var lController = lRoot.AddComponent<ViewController>();
            lController.Views = (ViewController.PrefabViews)GameHost.Fill(typeof(ViewController.PrefabViews), lRoot.transform);
            lController.Views.Game.Bank = null;
            lController.Views.Game.Menu = null;
            lController.InterfaceRoot = new GameObject("Interface");
            lRoot.SetActive(true);

            // Assert.Throws requires exactly System.Exception, not a subclass; the menu view is
            // still created with its Menu slot null, so it does not need that slot.
            Assert.Throws<Exception>(() => lController.CreateView(typeof(IBankWindow), null));
            Assert.IsAssignableFrom<IMenuView>(lController.CreateView(typeof(IMenuView), null));
        }
    }
}
