/*
 * Builds the window shown when a level's targets are not met. For normal levels it lists each
 * target with its collected count and a complete or fail marker. For boss levels it shows a health
 * bar of objects left and either the fox or a fair figure. In both cases it puts one product entry
 * per item into a fixed set of slots and passes each entry's Buy event outward. Items and
 * Statistics must be set before OnCreateView runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using CyvoVia.Gourmania.Model.Static.Levels;
using CyvoVia.Gourmania.Model.Static.Levels.Elements;
using CyvoVia.Gourmania.Model.Play.Field;
using CyvoVia.Gourmania.Model.Viral;

namespace CyvoVia.Gourmania.View.Level
{
	internal sealed class LevelTargetsFailWindow : CyvoVia.Gourmania.View.Viral.LoggedChangeWindow, ILevelTargetsFailWindow
	{
		public Item[] Items { get; set; }
		public PlayFieldStatistics Statistics { get; set; }

		public Transform TargetsLayout;
		public GameObject TargetPlacerPrefab;
		public GameObject ProductPrefab;

		public Slider HealthBar;
		public Text HealthBarText;
		public GameObject ContainerNormal;
		public GameObject ContainerFox;
		public Transform BossFox;
		public Transform[] BossFairs;

		public RectTransform[] ProductsNormal;
		public RectTransform[] ProductsFox;

		/// <summary>
		/// Filled by CreateProducts, so a friend passed to UpdateAskFriend before the view is built
		/// reaches no entry until OnCreateView passes it in again.
		/// </summary>
		private readonly IList<LevelTargetsFailEntry> mEntries = new List<LevelTargetsFailEntry>();
		private IProfile mAskFriend;

		public event Action<Item> Buy;

		protected override void OnCreateView()
		{
			base.OnCreateView ();

			bool isBoss = Statistics.Level.Type == LevelType.Boss;
			
			ContainerNormal.SetActive (!isBoss);
			ContainerFox.SetActive (isBoss);
			
			if (!isBoss)
			{
				CreateTargets ();
			}
			else
			{
				HealthBar.minValue = 0;
				HealthBar.maxValue = Statistics.NeededObjects;
				HealthBar.value = Statistics.ObjectsLeft;
				// Invoked explicitly so listeners run even when the assigned value equals the
				// slider's current value.
				HealthBar.onValueChanged.Invoke(HealthBar.value);

				HealthBarText.text = string.Format("{0}", Statistics.ObjectsLeft);

				if (Statistics.Level.Fair != null)
				{
					BossFox.gameObject.SetActive(false);

					BossFairs[0].parent.gameObject.SetActive(true);
					// Fair Id counts from one: Id 1 selects BossFairs[0].
					BossFairs[Statistics.Level.Fair.Id - 1].gameObject.SetActive(true);
				}
				else
				{
					BossFox.gameObject.SetActive(true);
				}
			}

			CreateProducts (isBoss ? ProductsFox : ProductsNormal);

			if (mAskFriend != null)
			{
				UpdateAskFriend(mAskFriend);
			}
		}

		public void UpdateAskFriend(IProfile pFriend)
		{
			mAskFriend = pFriend;

			// Only the entry whose item Id is 24 receives the friend; if there is none, the friend
			// is still stored for later.
			var entry = mEntries.FirstOrDefault(i => i.Item.Id == 24);
			if (entry != null)
			{
				entry.Friend = pFriend;
			}
		}
		
		private void CreateTargets()
		{
			foreach (var target in Statistics.Level.Targets.NeedObjects)
			{
				bool isCollection = Statistics.Level.Type == LevelType.Collection && Statistics.Level.Targets.IsCollectionObject((LevelElementType)target.Key);
				Sprite objectSprite = isCollection ? ViewUtils.GetCollectionSprite(Statistics.Level.Id) : ViewUtils.GetObjectSprite(target.Key);
				if (objectSprite == null)
				{
					Log.Warning("LevelTargets", "Sprite for " + target.Key + " not found");
					continue;
				}

				GameObject go = Instantiate(TargetPlacerPrefab);
				go.name = string.Format("Object {0}", target.Key);

				Image image = go.GetComponentsInChildren<Image> (true)[0];
				image.sprite = objectSprite;

				go.transform.SetParent (TargetsLayout, false);

				int collected = Statistics.Collected[target.Key];
				// Example: 7 collected of a target of 10 shows "7/10" with the Fail marker; 10 or
				// more hides the score and shows Complete.
				bool completed = collected >= target.Value;

				Text textScore = go.GetComponentsInChildren<Text>(true)[0];
				textScore.text = string.Format ("{0}/{1}", collected, target.Value);
				
				textScore.gameObject.SetActive (!completed);
				
				go.transform.Find ("Complete").gameObject.SetActive (completed);
				go.transform.Find ("Fail").gameObject.SetActive (!completed);
			}
		}

		private void CreateProducts(RectTransform[] pPlaces)
		{
			var loggedObjects = new List<GameObject>();
			var notLoggedObjects = new List<GameObject>();

			int i = 0;
			// Fills slots up to the smaller of the Items and pPlaces counts. With 3 items and 5
			// slots, slots 0–2 get products and the loop below hides slots 3 and 4. Items beyond
			// the slot count get no entry.
			for (; i < Items.Length && i < pPlaces.Length; ++i)
			{
				pPlaces [i].gameObject.SetActive (true);

				GameObject go = Instantiate(ProductPrefab);
				go.transform.SetParent (pPlaces[i], false);
				
				var entry = go.GetComponent<LevelTargetsFailEntry> ();
				entry.Item = Items [i];
				
				entry.Buy += OnBuy;
				
				mEntries.Add(entry);

				loggedObjects.Add(entry.AskButton.transform.Find("Logged").gameObject);
				notLoggedObjects.Add(entry.AskButton.transform.Find("Not Logged").gameObject);
			}

			for (; i < pPlaces.Length; ++i)
			{
				pPlaces [i].gameObject.SetActive (false);
			}

			LoggedObjects = loggedObjects.ToArray();
			NotLoggedObjects = notLoggedObjects.ToArray();
			
			UpdateLogged (mLogged);
		}

		private void OnBuy(Item pItem)
		{
			// Passes an entry's purchase on to the window's subscribers; with none attached, the
			// purchase is dropped.
			if (Buy != null)
			{
				Buy (pItem);
			}
		}
	}	
}
