/*
 * Keeps one UserLevel per static level and tracks the current level. Load creates missing entries,
 * resets each through OnLevelLoad, recomputes Current and raises Change. OnLevelChange raises
 * Change first and then refreshes the owning fair. It moves Current forward only when the changed
 * level is the current one and is now finished.
 */
using System;
using System.Collections.Generic;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.Static;

namespace CyvoVia.Gourmania.Model.User.Levels {
	public abstract class UserLevels
	{
		readonly UserData mUserData;
		readonly IDictionary<Int32, UserLevel> mAll = new Dictionary<Int32, UserLevel>();
		UserLevel mCurrent;

		protected UserLevels(UserData pUserData)
		{
			mUserData = pUserData;
		}

		public UserData UserData {
			get { return mUserData; }
		}

		public StaticData StaticData {
			get { return UserData.Model.StaticData; }
		}

		public IDictionary<Int32, UserLevel> All {
			get { return mAll.AsReadOnly(); }
		}

		public UserLevel Current {
			get { return mCurrent; }
		}

		public event Action Change;

		protected virtual void OnChange() {
			if (Change != null) {
				Change();
			}
		}

		public virtual void Load() {
			foreach (var i in StaticData.Levels.Values) {
			    UserLevel lLevel = null;
				if (!mAll.TryGetValue(i.Id, out lLevel)) {
					mAll.Add(i.Id, lLevel = new UserLevel(UserData) {
						Level = i
					});
				}
				OnLevelLoad(lLevel);
			}
			UpdateCurrent();
			OnChange();
		}

		protected virtual void OnLevelLoad(UserLevel pLevel) {
			pLevel.BestScore = 0;
		}

		protected virtual void OnLevelChange(UserLevel pLevel) {
			OnChange();
			if (pLevel.Fair != null) {
                pLevel.Fair.UpdateCurrent();
			}
			if (ReferenceEquals(pLevel, mCurrent)) {
                if (pLevel.IsFinished) {
                    UpdateCurrent();
                }
			}
		}

		/// <summary>
		/// Opens each finished level from id 1 upward and makes the first unfinished level, or id
		/// 235, current and open; later levels stay closed. Ids must run 1..Count without gaps. For
		/// example, with 1 and 2 finished and 3 not, levels 1 to 3 are open and 3 is current.
		/// </summary>
		protected void UpdateCurrent()
		{
			mCurrent = null;
			foreach (var i in mAll) {
				i.Value.IsOpen = false;
			}
			for (var i = 0; i < mAll.Count; i++) {
			    UserLevel lLevel = mAll[i + 1];
			    if (!lLevel.IsFinished || lLevel.Id >= 235) {
				    mCurrent = lLevel;
                    mCurrent.IsOpen = true;
					break;
				}
				lLevel.IsOpen = true;
			}
            if (mCurrent == null) {
                mCurrent = mAll[235];
            }
		}
	}
}
