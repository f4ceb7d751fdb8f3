/*
 * Exposes Apply and Close events for a cheats screen. OnApply and OnClose raise them and do
 * nothing when no one is subscribed.
 */
using System;
using CyvoVia.Core.Unit;
using CyvoVia.Core.Unit.View.Unity.UGUI;
using CyvoVia.Gourmania.View;
using CyvoVia.Gourmania.View.Common;
using UnityEngine;
using UnityEngine.UI;

namespace CyvoVia.Gourmania.View.Common
{
    internal sealed class CheatsView : View, ICheatsView {

        public CheatsView() {
        }

		public event Action<string> Apply;

		public event Action Close;

		public void OnApply(string pString) {
			if (Apply != null) {
				Apply(pString);
			}
		}

		public void OnClose() {
			if (Close != null) {
				Close();
			}
		}
	}
}
