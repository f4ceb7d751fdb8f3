using System;
using System.Collections.Generic;
using System.Reflection;
using CyvoVia.Gourmania.Model.Static.Fairs;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Game;
using UnityEngine;
using Xunit;

namespace Gourmania.Tests.View
{
    /// <summary>
    /// ViewController set up as the host does it: a blank placeholder object in each prefab slot.
    /// </summary>
    [Collection("Engine")]
    public class ViewControllerTests
    {
        [Fact]
        public void EveryMappedInterfaceGetsAViewThatImplementsIt()
        {
            var lRoot = new GameObject("Root");
            lRoot.SetActive(false);
            var lController = lRoot.AddComponent<ViewController>();
            lController.Views = (ViewController.PrefabViews)Fill(typeof(ViewController.PrefabViews));
            lController.InterfaceRoot = new GameObject("Interface");
            lRoot.SetActive(true);

            var lKeys = new List<Type>();
            foreach (var lKey in ((System.Collections.IDictionary)typeof(ViewController)
                         .GetField("mCreators", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(lController)).Keys)
                lKeys.Add((Type)lKey);
            Assert.Equal(42, lKeys.Count);

            foreach (var lType in lKeys)
            {
                object lVariant = null;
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
            lController.Views = (ViewController.PrefabViews)Fill(typeof(ViewController.PrefabViews));
            lController.Views.Game.Bank = null;
            lController.Views.Game.Menu = null;
            lController.InterfaceRoot = new GameObject("Interface");
            lRoot.SetActive(true);

            Assert.Throws<Exception>(() => lController.CreateView(typeof(IBankWindow), null));
            Assert.IsAssignableFrom<IMenuView>(lController.CreateView(typeof(IMenuView), null));
        }

        // Each GameObject slot gets a blank object, each array two of them.
        private static object Fill(Type pType)
        {
            var lResult = Activator.CreateInstance(pType);
            foreach (var lField in pType.GetFields())
            {
                if (lField.FieldType == typeof(GameObject))
                    lField.SetValue(lResult, new GameObject(lField.Name));
                else if (lField.FieldType == typeof(GameObject[]))
                    lField.SetValue(lResult, new[] { new GameObject(lField.Name + " 1"), new GameObject(lField.Name + " 2") });
                else
                    lField.SetValue(lResult, Fill(lField.FieldType));
            }
            return lResult;
        }
    }
}
