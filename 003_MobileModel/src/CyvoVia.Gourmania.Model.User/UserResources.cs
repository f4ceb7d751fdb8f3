/*
 * Stores the player's resources as Time/Value records keyed by resource type and derives refill
 * timers from them. Load reads the records from the connection's storage, seeds defaults on first
 * run and charges a life for a level left unfinished; the other mutators write through SetValue.
 * OnLives refills lives from elapsed seconds and keeps one Timer that re-runs it on the model
 * thread. Transactions fold change notifications into a single OnChange.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Data;
using CyvoVia.Gourmania.Model.User.Levels;
using CyvoVia.Gourmania.Model.User.Resources;

namespace CyvoVia.Gourmania.Model.User
{
	internal sealed class UserResources : CyvoVia.Gourmania.Model.User.Resources.UserResources, IDisposable
	{
		public UserResources(UserData pUserData) : base(pUserData)
		{
		}

		enum ResourceType
		{
			Install = 1,
			Payment,
			Lives,
			InfiniteLives,
			CurrentLevel,
			BonusDay
		}

		public MobileUserData UserData
		{
			get { return (MobileUserData)base.UserData; }
		}

		public int LifeFillTime
		{
			// Seconds per refilled life: 300 in test mode, otherwise 1800.
			get { return UserData.Model.IsTest ? 300 : 30 * 60; }
		}

		public override long InstallTime
		{
			get { return GetValue(ResourceType.Install).Time; }
		}

		public override long PaymentTime
		{
			get { return GetValue(ResourceType.Payment).Time; }
		}

		public override int Lives
		{
			get { return GetValue(ResourceType.Lives).Value; }
		}

		/// <summary>
		/// For lives, Time is the refill clock's start and Value the count; at full lives there is
		/// no pending refill, so 0.
		/// </summary>
		public override long LifeTime
		{
			get
			{
				var vResource = GetValue(ResourceType.Lives);
				if (vResource.Value >= MaxLives)
					return 0;

				return vResource.Time + LifeFillTime;
			}
		}

		public override int MaxLives
		{
			get { return 5; }
		}

		public override long MaxLivesTime
		{
			get
			{
				var vResource = GetValue(ResourceType.Lives);
				if (vResource.Value >= MaxLives)
					return 0;

				// Example: 3 lives, Time 1000, fill 1800 gives 1000 + 1800 * 2 = 4600.
				return vResource.Time + LifeFillTime * (MaxLives - Lives);
			}
		}

		public override long InfinityLivesTime
		{
			// Value holds the infinite window's length in seconds, so this is its end time.
			get { var vResource = GetValue(ResourceType.InfiniteLives); return vResource.Time + vResource.Value; }
		}

		public override int CurrentLevel
		{
			get { return GetValue(ResourceType.CurrentLevel).Value; }
		}

		public override int BonusDay
		{
			get 
			{
				var vResource = GetValue(ResourceType.BonusDay);
				// Whole days since the last step: under one day (or on first run) gives -1, more
				// than one resets to 0, exactly one gives Value % 5, e.g. Value 7 yields 2.
				var vDiff = (UserData.Model.Time - vResource.Time) / 86400L;

				if (vDiff < 1 || UserData.IsFirstRun)
					return -1;

				if (vDiff > 1)
					return 0;

				return vResource.Value % 5;
			}
		}

        public void Dispose()
		{
			if (mLivesTimer != null)
			{
				mLivesTimer.Dispose();
				mLivesTimer = null;
			}
		}

		Dictionary<Int32, UserResourceData> mData;

		public override void Load()
		{
			// Only the last record per type survives if ToDictionary sees duplicates? No:
			// ToDictionary throws on a duplicate type.
			mData = UserData.Connection.CreateStorage<UserResourceData>().ToDictionary(pData => pData.Type);
			if (mData != null)
			{
				base.Load();
				var vTime = UserData.Model.Time;
				// Empty storage means a first run: install time is now and lives start full.
				if (mData.Count == 0)
				{
					SetValue(ResourceType.Install, vTime, 0, false);
					SetValue(ResourceType.Payment, 0, 0, false);
					SetValue(ResourceType.Lives, 0, MaxLives, false);
					SetValue(ResourceType.InfiniteLives,0,0, false);
					SetValue(ResourceType.CurrentLevel, 0, 0, false);
					SetValue(ResourceType.BonusDay, 0, 0, false);
				}

                // OnResourceLoad throws for any stored type outside ResourceType.
                foreach (var item in mData)
				    OnResourceLoad(item.Value);

				var vLevelValue = GetValue(ResourceType.CurrentLevel);
				// A nonzero level means the app closed mid-level; it is treated as lost and
				// cleared.
				if (vLevelValue.Value != 0)
				{
					UserLevel vLevel = null;
                    if (UserData.Levels.All.TryGetValue(vLevelValue.Value, out vLevel))
						UserData.Levels.LoseLevelReset(vLevel);
					if (!IsLivesInfinity && UserData.Levels.Current.Id > 1) // hack for 1 level
					{
						var vLivesResource = GetValue(ResourceType.Lives);
						// If lives were full, the refill clock starts at the level's start time
						// rather than now.
						var vLivesTime = vLivesResource.Value < MaxLives ? vLivesResource.Time : vLevelValue.Time;
						SetValue(ResourceType.Lives, vLivesTime, Math.Max(vLivesResource.Value - 1, 0), false);
					}
					SetValue(ResourceType.CurrentLevel, 0, 0, false);
				}

				OnLives ();
				OnChange ();
			}
		}

		internal void GainLives(int pCount)
		{
			if (pCount < 0)
				throw new ModelException("Can not gain negative lives count");
			var vTime = UserData.Model.Time;
			var vResource = GetValue(ResourceType.Lives);
			// Clamped at MaxLives; reaching full resets Time to now, otherwise the running refill
			// clock is kept.
			var vCount = Math.Min(vResource.Value + pCount, MaxLives);
			var vLivesTime = vCount < MaxLives ? vResource.Time : vTime;
			SetValue(ResourceType.Lives, vLivesTime, vCount, true);
			OnLives();
		}

		internal void GainInfiniteLives(int pTime)
		{
			if (pTime < 0)
				throw new ModelException();
			var vTime = UserData.Model.Time;
			// Starting infinite lives also fills lives and restarts their clock.
			SetValue(ResourceType.Lives, vTime, MaxLives, false);
			SetValue(ResourceType.InfiniteLives, vTime, pTime, true);
			OnLives();
		}

		internal void LoseLive()
		{
			if (IsLivesInfinity)
				return;
			var vTime = UserData.Model.Time;
			var vResource = GetValue(ResourceType.Lives);
			// Losing from full starts the refill clock now; e.g. 5 lives at T becomes 4 with the
			// next life due at T + LifeFillTime.
			var vLivesTime = vResource.Value < MaxLives ? vResource.Time : vTime;
			SetValue(ResourceType.Lives, vLivesTime, Math.Max(vResource.Value - 1, 0), true);
			OnLives();
		}

		internal void StartLevel(int pId)
		{
            if (pId <= 0)
                throw new ArgumentOutOfRangeException();
            var vTime = UserData.Model.Time;
			var vResource = GetValue(ResourceType.CurrentLevel);
			// Only one level can be in progress; StopLevel must name that same level.
			if (vResource.Value != 0)
				throw new ModelException("Level already started");
			SetValue(ResourceType.CurrentLevel, vTime, pId, false);
		}

		internal void StopLevel(int pId)
		{
			if (pId <= 0)
				throw new ArgumentOutOfRangeException();
			var vResource = GetValue(ResourceType.CurrentLevel);
			if (vResource.Value != pId)
				throw new ModelException("Wrong level");
			SetValue(ResourceType.CurrentLevel, 0, 0, false);
		}

		internal void StepBonusDay()
		{
			// BonusDay may be -1, so the first step stores 0.
			var vValue = BonusDay;
			SetValue(ResourceType.BonusDay, UserData.Model.Time, vValue + 1, false);
		}

		internal void Payment()
		{
			SetValue(ResourceType.Payment, UserData.Model.Time, 0, true);
		}
			
		bool mInTransaction;
		bool mChanges;


		/// <summary>
		/// While in a transaction, OnChange only sets mChanges; CommitTransaction raises it once if
		/// anything changed.
		/// </summary>
		internal void StartTransaction()
		{
			mInTransaction = true;
			mChanges = false;
		}

		internal void CommitTransaction()
		{
			mInTransaction = false;
			if (mChanges)
				OnChange();
			mChanges = false;
		}

		internal void RollbackTransaction()
		{
			mInTransaction = false;
			mChanges = false;
			// Load rebuilds mData from storage and raises OnChange, since mInTransaction is
			// already false.
			Load();
		}

		UserResourceData GetValue(ResourceType pType)
		{
			UserResourceData vResult = null;
			if (!mData.TryGetValue((Int32)pType, out vResult))
				vResult = new UserResourceData { Type = (Int32)pType };
			return vResult;
		}

		void SetValue(ResourceType pType, Int64 pTime, Int32 pValue, Boolean pChange)
		{
			UserData.Connection.UpdateEntry(mData, (Int32)pType, pData =>
				{
					pData.Type = (Int32)pType;
					pData.Time = pTime;
					pData.Value = pValue;
					OnResourceLoad(pData);
				});
			if (pChange)
				OnChange();
		}

		private void OnResourceLoad(UserResourceData pData)
		{
			switch ((ResourceType)pData.Type)
			{
			case ResourceType.Install:
			case ResourceType.Payment:
			case ResourceType.Lives:
			case ResourceType.InfiniteLives:
			case ResourceType.CurrentLevel:
			case ResourceType.BonusDay:
				break;
			default:
				throw new ArgumentOutOfRangeException();
			}
		}

		protected override void OnChange()
		{
			if (mInTransaction)
				mChanges = true;
			else
				base.OnChange();
		}

		Timer mLivesTimer;

		internal void OnLives()
		{
			if (mData == null)
				return;

			var vTime = UserData.Model.Time;


			var vInfinite = GetValue(ResourceType.InfiniteLives);
			// The else belongs to the inner if: a set record whose window is not current is
			// cleared.
			if (vInfinite.Time != 0 || vInfinite.Value != 0)
				if (vInfinite.Time <= vTime && vInfinite.Time + vInfinite.Value > vTime)
				{
					if (mLivesTimer != null)
						mLivesTimer.Dispose();
					// Timer callbacks are marshalled onto the model thread through Model.Run; a
					// period of -1 makes this a one-shot at the window's end.
					mLivesTimer = new Timer(pState => UserData.Model.Run(OnLives));
					mLivesTimer.Change((vInfinite.Time + vInfinite.Value - vTime) * 1000, -1);
					return;
				}
				else
				{
					SetValue(ResourceType.InfiniteLives, 0, 0, true);
					if (mLivesTimer != null)
					{
						mLivesTimer.Dispose();
						mLivesTimer = null;
					}
				}

			var vLives = GetValue(ResourceType.Lives);
			if (vLives.Value < MaxLives)
			{
				var vFillTime = vLives.Time + LifeFillTime;

				if (vLives.Value < MaxLives && vTime >= vFillTime)
				{
					// Whole periods elapsed are added at once; e.g. Value 2, Time 0, now 4000,
					// fill 1800 gives 2 steps, so Value 4 and Time 3600.
					var vStep = (Int32)(vTime - vLives.Time) / LifeFillTime;
					var vDelta = vLives.Time + vStep * LifeFillTime;
					vStep = Math.Min(vLives.Value + vStep, MaxLives);
					vDelta = Math.Min(vTime, vDelta);
					SetValue(ResourceType.Lives, vDelta, vStep, true);
					vFillTime = vLives.Time + LifeFillTime;
				}
				if (vLives.Value < MaxLives)
				{
					if (mLivesTimer != null)
						mLivesTimer.Dispose();
					mLivesTimer = new Timer(pState => UserData.Model.Run(OnLives));
					// First callback at the next refill, then every LifeFillTime seconds until
					// lives are full.
					mLivesTimer.Change((vFillTime - vTime) * 1000, LifeFillTime * 1000);
				}
			}
			// At full lives no timer is kept.
			if (vLives.Value >= MaxLives)
				if (mLivesTimer != null)
				{
				mLivesTimer.Dispose();
				mLivesTimer = null;
				}
		}
	}
}
