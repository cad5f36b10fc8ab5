/*
 * Panel that lets the player pick a left or right wind: each choice starts that wind on
 * FluidController and fades the panel out. Any touch start, or the start of level loading, also
 * hides it while shown.
 */
namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using Classes.Impl.Fluid;
	using Classes.Core;
	using Classes.Core.Utils.Extensions;
	using DG.Tweening;
	using UnityEngine.UI;
	using HedgehogTeam.EasyTouch;
	
	public class UILevelWindSelector : SingletonBehaviour<UILevelWindSelector> {
		public CanvasGroup CanvasGroup;
		
		
		public bool IsShown {
			get;
			private set;
		}
		
		
		public void Show () {
			this.IsShown = true;
			
			CanvasGroup.gameObject.SetActive(true);
			
			CanvasGroup.alpha = 0;
			
			CanvasGroup.DOFade(1, 0.4f);
		}
		
		
		
		public void Hide () {
			this.IsShown = false;
			
			// Alpha is forced to 1 first, so a hide during the fade-in jumps to opaque before
			// fading.
			CanvasGroup.alpha = 1;
			
			CanvasGroup.DOFade(0, 0.24f).OnComplete(() => {
				// Deactivated only after the fade; Show reactivates it.
				CanvasGroup.gameObject.SetActive(false);
			});
		}
		
		
		
		public void OnLeftWindClick () {
			FluidController.Instance.StartLeftWind();
			Hide();
		}
		
		
		public void OnRightWindClick () {
			FluidController.Instance.StartRightWind();
			Hide();
		}
		
		private void Awake () {
			EasyTouch.On_TouchStart += delegate (Gesture gesture) {
				if (IsShown)
					Hide();
			};
			
			GameMessenger.AddEventListener(LevelsController.LevelLoadingStartedEN, delegate {
				if (IsShown)
					Hide();
			});
		}
		
		
	}
}
