/*
 * Unity view for the achievements screen. It creates its presenter during initialization, and on
 * start it wires the return button and starts the background track. A click becomes the OnReturned
 * event that the presenter listens to.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using PrivaNia.Audio;

namespace PrivaNia.Presentation
{
	public class AchievementsView : View<AchievementsPresenter, AchievementsScreen, AchievementsEndMessage>
	{
		[Header("Common")]
		[SerializeField] private Button returnButton;

        [Header("Music")]
        [SerializeField] private string musicName = "amb_introflutes";

        public event Action OnReturned;

		#region View Implementation

		protected override void OnInitialize()
		{
			presenter = new AchievementsPresenter(this);
		}

		protected override void OnStart()
		{
			returnButton.onClick.AddListener(OnReturn);
			BGMusicSceneManager.sceneInstance.PlayTrack(musicName, false);
		}

		protected override void OnDestruction()
		{
			// Removes the handler added in OnStart, so the button stops calling into a destroyed
			// view.
			returnButton.onClick.RemoveListener(OnReturn);
		}

		private void OnReturn()
		{
			OnReturned?.Invoke();
		}

		#endregion
	}
}
