/*
 * Keeps music and sound volumes as values from 0 to 1, stores them in PlayerPrefs and applies them
 * to mixer parameters. OnEnable loads the saved values and pushes them to the mixer. Each setter
 * that changes a value pushes it and saves again through SetDirty. Mixer changes are tweened over
 * TransitionTime.
 */
using System;
using CyvoVia.Core;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Audio;

namespace CyvoVia.Gourmania.View.Core
{
	/// <summary>
	/// Менеджер аудио.
	/// </summary>
	public sealed class AudioManager : Singleton<AudioManager>
	{
		#region Constants

		#endregion

		#region Fields

		/// <summary>
		/// Names of the exposed AudioMixer parameters that receive the volumes in decibels.
		/// </summary>
		public string MusicVolumeParameter;
		public string SoundVolumeParameter;

		public AudioMixer Mixer;

		public float TransitionTime = 0.5F;

		#endregion

		#region Override Fields

		/// <summary>
		/// Громкость музыки.
		/// </summary>
		[NonSerialized]
		private float m_MusicVolume = 1.0F;

		/// <summary>
		/// Громкость звуков.
		/// </summary>
		[NonSerialized]
		private float m_SoundVolume = 1.0F;

		#endregion

		#region Properties

		/// <summary>
		/// Громкость музыки.
		/// </summary>
		public float musicVolume
		{
			get { return m_MusicVolume; }
			set
			{
				// Only when SetStruct returns true is the mixer retweened and the value saved.
				if (SetPropertyUtility.SetStruct(ref m_MusicVolume, value))
				{
					SetDirty();
				}
			}
		}

		/// <summary>
		/// Громкость звуков.
		/// </summary>
		public float soundVolume
		{
			get { return m_SoundVolume; }
			set
			{
				if (SetPropertyUtility.SetStruct(ref m_SoundVolume, value))
				{
					SetDirty();
				}
			}
		}

		#endregion

		#region Methods

		private void OnEnable()
		{
			LoadValues();
			UpdateValues();
		}
			
			/// <summary>
			/// Загрузить значения.
			/// </summary>
			private void LoadValues()
			{
				m_MusicVolume = PlayerPrefs.GetFloat("music_volume", 1.0F);
				m_SoundVolume = PlayerPrefs.GetFloat("sound_volume", 1.0F);
			}

			/// <summary>
			/// Сохранить значения.
			/// </summary>
			private void SaveValues()
			{
				PlayerPrefs.SetFloat("music_volume", m_MusicVolume);
				PlayerPrefs.SetFloat("sound_volume", m_SoundVolume);
			}

			/// <summary>
			/// Обновить.
			/// </summary>
			private void UpdateValues()
			{
				// Running mixer tweens are killed first, so a fast change does not fight an
				// earlier fade.
				Mixer.DOKill();

				// Maps 0..1 linearly to -80..0 dB, so 0.5 becomes -40 dB; Lerp clamps, so values
				// outside 0..1 end at the limits.
				Mixer.DOSetFloat(MusicVolumeParameter, Mathf.Lerp(-80.0F, 0.0F, musicVolume), TransitionTime);
				Mixer.DOSetFloat(SoundVolumeParameter, Mathf.Lerp(-80.0F, 0.0F, soundVolume), TransitionTime);
			}
			
			/// <summary>
			/// Сделать данные грязными.
			/// </summary>
			private void SetDirty()
			{
				UpdateValues();
				SaveValues();
			}

		#endregion
	}
}
