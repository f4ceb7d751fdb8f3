/*
 * Spawns collectable item sprites and pays them out. AddDrop splits a count into at most four
 * entries through GetCounts. Each entry becomes a sprite with a trigger collider and a DropEntry.
 * The entry flies out on a random arc and waits AutoReleaseTime seconds. It is then released
 * unless it was collected first. Either way it flies away, ReleaseDrop reports its item and count,
 * and the object is destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static.Items;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Common
{
	/// <summary>
	/// Группа выпадающих элементов.
	/// </summary>
	internal sealed class DropView : View, IDropView
	{
		#region Constants

		/// <summary>
		/// Cap on the number of entries made from one AddDrop call, however large the count.
		/// </summary>
		private const int MaxEntriesPerDrop = 4;
		private const int MinCountPerEntry = 3;
		/// <summary>
		/// Seconds a landed entry waits before it releases itself.
		/// </summary>
		private const float AutoReleaseTime = 5.0F;

		#endregion

		#region Fields

		/// <summary>
		/// Порядок.
		/// </summary>
		private int mOrder = 0;
		
		/// <summary>
		/// Источник аудио.
		/// </summary>
		[NonSerialized]
		private AudioSource mAudioSource = null;

		/// <summary>
		/// Выпадающие элементы.
		/// </summary>
		private readonly List<DropEntry> mEntries = new List<DropEntry>();

		public AudioClip InSound;

		public AudioClip OutSound;

		#endregion

		#region Events

		public event Action<Item, int> ReleaseDrop;

		#endregion

		#region Properties

		private AudioSource AudioSource
		{
			get
			{
				if (mAudioSource == null)
				{
					mAudioSource = GetComponentInChildren<AudioSource>();
				}

				return mAudioSource;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Добавить выпадение.
		/// </summary>
		public void AddDrop(Item pItem, int pCount)
		{
			// The sorting order restarts only when no entries remain, so sprites from overlapping
			// drops keep stacking in spawn order.
			if (mEntries.Count == 0)
			{
				mOrder = 0;
			}

			//Создаем записи
			var vCounts = GetCounts(pCount);

			foreach (var vCount in vCounts)
			{
				AddDropEntry(pItem, vCount);
			}
		}

			/// <summary>
			/// Добавить запись выпадения.
			/// </summary>
			private void AddDropEntry(Item pItem, int pCount)
			{
				//Создаем элемент
				var vDrop = new GameObject(string.Format("drop_item_{0}", pItem.Id)); 

				UnityUtils.SetLayer(vDrop, UnityUtils.LayerUI);
				vDrop.transform.SetParent(transform, false);
				vDrop.transform.Reset();
				vDrop.transform.localScale = new Vector3(1.5F, 1.5F, 1.5F);

				//Рендерер
				var vRenderer = vDrop.AddComponent<SpriteRenderer>();

				vRenderer.sprite = ViewUtils.GetBoostSprite(pItem.Id);
				// Each new sprite draws above the ones spawned before it since the last reset.
				vRenderer.sortingOrder = 4000 + mOrder++;

				//Элемент
				var vCollider = vDrop.AddComponent<BoxCollider2D>();

				vCollider.isTrigger = true;

				var vEntry = vDrop.AddComponent<DropEntry>();

				vEntry.Count = pCount;
				vEntry.Item = pItem;
				vEntry.Collect += OnDropEntryCollect;

				mEntries.Add(vEntry);

				//Раскрытие
				StartCoroutine(InDropEntry(vEntry));
			}

			/// <summary>
			/// Запись была собрана.
			/// </summary>
			private void OnDropEntryCollect(DropEntry pEntry)
			{
				// Remove succeeds only for whichever comes first, collection or timeout, so an
				// entry is released once.
				if (mEntries.Remove(pEntry))
				{
					StartCoroutine(OutDropEntry(pEntry));
				}
			}

			/// <summary>
			/// Запись раскрыта.
			/// </summary>
			private IEnumerator InDropEntry(DropEntry pEntry)
			{
				// Plays only when a clip is set and an AudioSource is found among the children.
				if (InSound != null)
				{
					var vSource = AudioSource;

					if (vSource != null)
					{
						vSource.PlayOneShot(InSound);
					}
				}

				//Раскрытие
				yield return InDropTween(pEntry.transform).WaitForCompletion();

				//Период
				yield return new WaitForSeconds(AutoReleaseTime);

				//Сбрасываем
				if (mEntries.Remove(pEntry))
				{
					StartCoroutine(OutDropEntry(pEntry));
				}
			}

			/// <summary>
			/// Запись была собрана.
			/// </summary>
			private IEnumerator OutDropEntry(DropEntry pEntry)
			{
				if (OutSound != null)
				{
					var vSource = AudioSource;

					if (vSource != null)
					{
						vSource.PlayOneShot(OutSound);
					}
				}

				//Закрытие
				yield return OutDropTween(pEntry.transform, new Vector3(0, 5, 0)).WaitForCompletion();

				//Награда
				if (ReleaseDrop != null)
				{
					// Reported after the fly-away tween completes, just before the object is
					// destroyed.
					ReleaseDrop(pEntry.Item, pEntry.Count);
				}

				//Уничтожаем
				Destroy(pEntry.gameObject);
			}

			/// <summary>
			/// Получить список количеств.
			/// </summary>
			private IList<int> GetCounts(int pCount)
			{
				// Example: pCount 10 gives 3 plus 1 for the remainder, so 4 entries, each 10/4 =
				// 2, with the first also taking 10%4 = 2, giving 4,2,2,2. pCount 20 gives 7,
				// capped to 4, giving 5,5,5,5.
				var vCount = pCount / MinCountPerEntry;

				vCount += (pCount % MinCountPerEntry > 0) ? 1 : 0;
				vCount = Mathf.Min(vCount, MaxEntriesPerDrop);

				var vCounts = new int[vCount];

				for (int i = 0; i < vCounts.Length; i++)
				{
					vCounts[i] = pCount / vCounts.Length;
				}

				vCounts[0] = vCounts[0] + pCount % vCounts.Length;

				return vCounts;
			}

			/// <summary>
			/// Твин раскрытия.
			/// </summary>
			private Tween InDropTween(Transform pTransform)
			{
				var vTime = UnityEngine.Random.Range(0.8F, 1.2F);
				var vFrom = pTransform.position;
				var vTo = new Vector3(UnityEngine.Random.Range(-1.5F, 1.5F), UnityEngine.Random.Range(-1.0F, 1.0F), 0.0F);
				var vBetween = (vFrom + vTo) / 2.0F;

				// The arc peaks 2 units above the higher of start and end but never above y 5; for
				// example, from y 0 to y -0.5 the middle point sits at y 2.
				vBetween.y = Mathf.Min(Mathf.Max(vFrom.y, vTo.y) + 2.0F, 5.0F);

				var vScale0 = Vector3.zero;
				var vScale1 = pTransform.localScale;

				// Starting from zero scale, the two scale steps pop the sprite to 1.2 times its
				// size and back over half the flight, while the path tween inserted at 0 runs for
				// the whole time.
				pTransform.localScale = vScale0;

				var vSequence = DOTween.Sequence();

				vSequence.SetTarget(pTransform);
				vSequence.Append(pTransform.DOScale(vScale1 * 1.2F, vTime / 4.0F));
				vSequence.Append(pTransform.DOScale(vScale1, vTime / 4.0F));
				vSequence.Insert(0.0F, pTransform.DOPath(new [] { vBetween, vTo }, vTime, PathType.CatmullRom, PathMode.Full3D).SetEase(Ease.OutBounce));

				return vSequence;
			}

			/// <summary>
			/// Закрытие раскрытия.
			/// </summary>
			private Tween OutDropTween(Transform pTransform, Vector3 pTo)
			{
				//Сбилдим tween ( затухание, перемещение  ) 
				var vTime = 0.8F;

				var vSequence = DOTween.Sequence();

				vSequence.SetTarget(pTransform);
				// Join runs the shrink and the world-space move to pTo together over the same 0.8
				// seconds.
				vSequence.Append(pTransform.DOScale(Vector3.zero, vTime));
				vSequence.Join(pTransform.DOMove(pTo, vTime));

				return vSequence;
			}

		#endregion
	}
}
