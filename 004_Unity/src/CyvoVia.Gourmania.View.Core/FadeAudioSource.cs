/*
 * Fades its audio in on Awake and keeps its object alive across scene loads. When a scene other
 * than the one it started in loads, it fades out and destroys itself once the same Time has
 * passed.
 */
using DG.Tweening;
using UnityEngine;

namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Источник аудио, который затухает.
	/// </summary>
	[RequireComponent (typeof(AudioSource))]
	public sealed class FadeAudioSource : MonoBehaviour
	{
		#region Fields

		/// <summary>
		/// Время затухания/появления.
		/// </summary>
		public float Time = 1.0F;

		/// <summary>
		/// Уровень.
		/// </summary>
		[System.NonSerialized]
		private int m_CurrentLevel;
			
		/// <summary>
		/// Источник аудио.
		/// </summary>
		[System.NonSerialized]
		private AudioSource m_AudioSource;

		#endregion

		#region Properties

		/// <summary>
		/// Источник аудио.
		/// </summary>
		public AudioSource audioSource
		{
			get
			{
				if (m_AudioSource == null)
				{
					m_AudioSource = GetComponent<AudioSource>();
				}

				return m_AudioSource;
			}
		}

		#endregion
		
		#region Methods

		private void Awake()
		{
			m_CurrentLevel = Application.loadedLevel;
			audioSource.volume = 0.0F;
			audioSource.DOFade(1.0F, Time);

			DontDestroyOnLoad(gameObject);
		}

		private void OnLevelWasLoaded()
		{
			// Reloading the starting scene has the same level index, so the sound keeps playing.
			if (m_CurrentLevel == Application.loadedLevel)
			{
				return;
			}

			audioSource.DOFade(0.0F, Time);
			Destroy(gameObject, Time);
		}

		#endregion
	}
}
