/*
 * Plays the level-win ribbon: it picks the normal or boss layout and the fox or fair portrait,
 * opens after a 1s delay and schedules its close 2s after creation. When destroyed it switches the
 * level music to the win clip.
 */
using CyvoVia.Gourmania.Model.Static.Levels;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Level.Ribbons
{
    internal sealed class LevelWinRibbon : Window, ILevelWinRibbon
    {
        public GameObject ContainerNormal;
        public GameObject ContainerFox;
        public Transform BossFox;
        public Transform[] BossFairs;

        public AudioClip WinCollectMusic;

        public CyvoVia.Gourmania.Model.Static.Levels.Level Level { get; set; }

        protected override void OnCreateView()
        {
            base.OnCreateView();

            ContainerNormal.SetActive(Level.Type != LevelType.Boss);
            ContainerFox.SetActive(Level.Type == LevelType.Boss);
            if (Level.Type == LevelType.Boss)
            {
                if (Level.Fair != null)
                {
                    BossFox.gameObject.SetActive(false);
                    BossFairs[0].parent.gameObject.SetActive(true);
                    BossFairs[Level.Fair.Id - 1].gameObject.SetActive(true);
                }
                else
                {
                    BossFox.gameObject.SetActive(true);
                }
            }

            Invoke("OnClose", 2);
        }

        public override void Open()
        {
            Invoke("BaseOpen", 1f);
        }

        private void BaseOpen()
        {
            base.Open();
        }

        /// <summary>
        /// Music is changed while the view is being destroyed, before base teardown.
        /// </summary>
        protected override void OnDestroyView()
        {
            ChangeMusic(WinCollectMusic);

            base.OnDestroyView();
        }

        /// <summary>
        /// Finds the music object by absolute scene path; if it or its AudioSource is missing,
        /// nothing happens. Otherwise it replaces the clip and restarts playback.
        /// </summary>
        private void ChangeMusic(AudioClip pClip)
        {
            GameObject lMusic = GameObject.Find("/Level Camera/Music");
            if (lMusic == null) return;

            AudioSource lSource = lMusic.GetComponent<AudioSource>();
            if (lSource == null) return;

            lSource.clip = pClip;
            lSource.Play();
        }
    }
}
