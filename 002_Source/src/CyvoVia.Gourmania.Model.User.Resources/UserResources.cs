/*
 * Derives flags from life and payment timers that subclasses supply. Lives are full when LifeTime
 * is 0, infinite lives are on while InfinityLivesTime is non-zero, and the player counts as paying
 * once PaymentTime is non-zero. Change and the empty Load hook work as in the other user
 * collections.
 */
using System;

namespace CyvoVia.Gourmania.Model.User.Resources {
    public abstract class UserResources {
        private readonly UserData mUserData;

        protected UserResources(UserData pUserData)
        {
            mUserData = pUserData;
        }

        public UserData UserData
        {
            get { return mUserData; }
        }

        public bool IsLivesFull {
            get { return LifeTime == 0L; }
        }

        public bool IsLivesInfinity
        {
            get { return InfinityLivesTime != 0L; }
        }

        public bool IsPaying
        {
            get { return PaymentTime != 0L; }
        }

        public abstract Int64 InstallTime { get; }

        public abstract Int64 PaymentTime { get; }

        public abstract Int32 Lives { get; }

        public abstract Int64 LifeTime { get; }

        public abstract Int32 MaxLives { get; }

        public abstract Int64 MaxLivesTime { get; }

        public abstract Int64 InfinityLivesTime { get; }

        public abstract Int32 CurrentLevel { get; }

        public abstract Int32 BonusDay { get; }

        public event Action Change;

        protected virtual void OnChange() {
            if (Change != null) {
                Change();
            }
        }

        public virtual void Load() {
        }
    }
}
