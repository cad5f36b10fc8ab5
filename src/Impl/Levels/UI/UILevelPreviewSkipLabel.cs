/*
 * Fades in a hint label ShowDelay seconds after a level preview starts, and fades it out when the
 * preview ends, when the camera depth drops below MaxDepthToHide, or when a double tap skips the
 * preview. On levels with a tutorial these methods neither show nor hide the label.
 */
namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using TMPro;
	using Classes.Core.Utils.Extensions;
	using Classes.Core;
	using Classes.Core.Effects;
	using DG.Tweening;
	using UnityEngine.UI;
	using HedgehogTeam.EasyTouch;
	
	public class UILevelPreviewSkipLabel : MonoBehaviour {
									/// <summary>
									/// Лейбл, который мы показываем/скрываем методами
									/// </summary>
						public TextMeshProUGUI UILabel;
								
								
								
								
								
						public bool IsShown {
							get;
							private set;
						}

						public float MaxDepthToHide = 0.2f;

						public float ShowDelay = 0.3f;

						public void ShowLabel(){
							if (Level.Current != null && Level.Current.Metadata.HasTutorial)
								return;
							
							IsShown = true;
							UILabel.enabled = true;
							UILabel.color = UILabel.color.WithAlpha(0);
							UILabel.DOFade(1, 0.3f);
						}
						
						
						
						public void HideLabel(){
							if (Level.Current != null && Level.Current.Metadata.HasTutorial)
								return;
							IsShown = false;
							// Restarts from full opacity, so a hide during the fade-in jumps to
							// opaque before fading out.
							UILabel.enabled = true;
							UILabel.color = UILabel.color.WithAlpha(1);
							UILabel.DOFade(0, 0.3f).OnComplete(() => {
								UILabel.enabled = false;
							});
						}
						
						
						
						private void UpdateShowHide () {
							var currentLevel = LevelsController.Instance.CurrentLevel;
							
							if (currentLevel == null || currentLevel.Metadata.HasTutorial)
								return;
							
							
							// Once the first check hides the label IsShown is false, so the second
							// check does not hide it again.
							if (IsShown) {							
								if (currentLevel.IsPreviewingLevel) {
									if (currentLevel.CurrentCameraDepth < MaxDepthToHide)
										HideLabel();
								}
							}
							if (IsShown) {
								if (!currentLevel.IsPreviewingLevel)
									HideLabel();
							}
						}
		
						
						private void InitializeShowHide () {
							GameMessenger.AddEventListener(Level.LevelPreviewStartedEN, delegate {
								// The scheduled call is not kept, so it still runs if the preview
								// ended first; the next Update then hides the label, since the
								// level is no longer previewing.
								GameScheduler.Schedule(ShowDelay, ShowLabel);
							});
						}




						
						
						
						private void Awake () {
							InitializeShowHide();

							InitializeLevelInteraction();
						}
						
						
						
						private void Update () {
							UpdateShowHide();
						}

					private void OnDoubleTap (Gesture g) {
						var level = LevelsController.Instance.CurrentLevel;
						if (level == null)
							return;
						
						if (level.Metadata.HasTutorial)
							return;
						
						// Skipping works only while the label is shown, so double taps before
						// ShowDelay has elapsed are ignored.
						if (level.IsPreviewingLevel && IsShown) {
							TapticEffect.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium, false);
							level.SkipPreview();
							HideLabel();
						}
					}

					private void InitializeLevelInteraction () {
						EasyTouch.On_DoubleTap += OnDoubleTap;
					}
					
					/// <summary>
					/// The handler is removed here because the static EasyTouch event would keep
					/// calling it after this object is destroyed.
					/// </summary>
					private void OnDestroy () {
						EasyTouch.On_DoubleTap -= OnDoubleTap;
					}
		
	}
}
