/*
 * Manages local notifications: they are cleared while the game is active and scheduled when it
 * pauses or this presenter is destroyed. mScheduled starts true, so the OnClear in OnCreate really
 * clears anything left over. OnSchedule and OnClear each flip the flag, so repeated pause or
 * resume calls do nothing. Scheduling reads lives, the current episode's open time, first-run
 * status and incoming requests from user data, and each message uses one of three translated text
 * variants picked at random.
 */
using System;
using CyvoVia.Core;
using CyvoVia.Gourmania.Model.User.Episodes;

namespace CyvoVia.Gourmania.Presentation.Common
{
    internal sealed class NotificationsPresenter : BasePresenter
    {
        private bool mScheduled = true;

        public NotificationsPresenter()
        {
        }

        protected override void OnCreate()
        {
            base.OnCreate();

            OnClear();
        }

        protected override void OnDestroy()
        {
            OnSchedule();

            base.OnDestroy();
        }

        public void Pause(bool pPause)
        {
            if (pPause)
            {
                OnSchedule();
            }
            else
            {
                OnClear();
            }
        }

        private void OnSchedule()
        {
            // Already scheduled; scheduling again would add duplicate notifications.
            if (mScheduled)
                return;

            // Without loaded user data nothing is scheduled and the flag stays false, so a later
            // pause tries again.
            if (!UserData.IsLoaded)
                return;

            mScheduled = true;

            var lTime = UserData.Model.Time;

            if (!UserData.Resources.IsLivesFull)
            {
                // Each delay is a difference from the model's current Time, truncated to int.
                Game.Notifications.Schedule(GetMessageLivesMax(), (int)(UserData.Resources.MaxLivesTime - lTime));

                // The single-life notice is added only when at least two lives are missing. With
                // MaxLives 5, Lives 3 schedules both notices, while Lives 4 schedules only the
                // full-lives one.
                if (UserData.Resources.Lives < UserData.Resources.MaxLives - 1)
                {
                    Game.Notifications.Schedule(GetMessageLifeRestored(), (int)(UserData.Resources.LifeTime - lTime));
                }
            }

            var lEpisode = UserData.Levels.Current.Episode;

            if (!lEpisode.IsAvalible && lTime < lEpisode.OpenTime)
            {
                Game.Notifications.Schedule(GetMessageEpisodeUnlock(), (int)(lEpisode.OpenTime - lTime));

                // Three more reminders follow the unlock, offset past it by 3*i*86400 for i = 1,
                // 2, 3, which adds 259200, 518400 and 777600.
                for (var i = 1; i <= 3; i++)
                {
                    Game.Notifications.Schedule(GetMessageEpisodeUnlock(),
                        (int)(lEpisode.OpenTime - lTime + 3 * i * 86400));
                }
            }

            if (UserData.IsFirstRun)
            {
                for (var i = 1; i <= 3; i++)
                {
                    // On first run, three daily-bonus reminders are scheduled at 86400, 172800 and
                    // 259200 from now.
                    Game.Notifications.Schedule(GetMessageDaily(), i * 86400);
                }
            }

            // The badge shows the count of incoming requests whether or not anything else was
            // scheduled.
            Game.Notifications.SetBadgeNumber(UserData.Requests.InRequestsCount);
        }

        private void OnClear()
        {
            if (!mScheduled) return;
            mScheduled = false;
            Game.Notifications.Clear();
        }

        private string GetMessageLivesMax()
        {
            return Translate(string.Format("notification_restore_life_all_{0}", RandomVariant(3)));
        }

        private string GetMessageLifeRestored()
        {
            return Translate(string.Format("notification_restore_life_one_{0}", RandomVariant(3)));
        }

        private string GetMessageEpisodeUnlock()
        {
            return Translate(string.Format("notification_episode_unlocked_{0}", RandomVariant(3)));
        }

        private string GetMessageDaily()
        {
            return Translate(string.Format("notification_daily_bonus_{0}", RandomVariant(3)));
        }

        private string Translate(string pKey)
        {
            return Game.ViewTools.Localization.Translate(pKey);
        }

        private static int RandomVariant(int pCount)
        {
            return Utils.Random.Next(1, 1 + pCount);
        }
    }
}
