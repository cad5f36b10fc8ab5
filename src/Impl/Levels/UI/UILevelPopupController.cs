namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using System.Collections.Generic;
	using System.Linq;
	using System;
	using DG.Tweening;
	using Classes.Core.Utils.Extensions;
	using Classes.Core.Sound;
	using Classes.Core;
	using Classes.Core.Effects;
	using Classes.Core.States;
	using UnityEngine.UI;
	
	public class UILevelPopupController : SingletonBehaviour<UILevelPopupController> {
								/// <summary>
								/// Имя для глобального временного события, которое
								/// рассылается при показе попапа уровня
								/// </summary>
						public const string ShowEN = "LevelPopupShown";
						
						
								/// <summary>
								/// Имя для глобального временного события, которое
								/// рассылается при скрытии попапа уровня
								/// </summary>
						public const string HideEN = "LevelPopupHide";
						
						
												/// <summary>
												/// Все дочерние классы, наследуемые от UILevelPopupContent
												/// Должны быть в дочерних объектах этого объекта
												/// Например классы UILevelMenuPopup,
												/// UILevelWinPopup и т.п.
												/// </summary>
							public List<UILevelPopupContent> Contents {
								get;
								private set;
							}
							
																														/// <summary>
																														/// Дочерний класс наследуемый
																														/// от UILevelPopupContent, который
																														/// в данный момент показан
																														/// либо null, если попап скрыт
																														/// </summary>
								public UILevelPopupContent CurrentActiveContent {
									get;
									private set;
								}
								
								
																			/// <summary>
																			/// Возвращает дочерний класс наследуемый
																			/// от UILevelPopupContent попапа уровня по типу. 
																			/// Например, GetContentByType(Type.Menu)
																			/// вернет класс UILevelMenuPopup, если он
																			/// задан в дочерних объектах
																			/// </summary>
								public UILevelPopupContent GetContentByType(UILevelPopupContentType t){
									// Returns the first match, so only one child per type is ever
									// reachable; returns null when none is found.
									return Contents.FirstOrDefault(content => content.Type == t);
								}
								
																	/// <summary>
																	/// Находит UILevelPopupContent по типу, включает только его
																	/// и подготавливает к показу
																	/// </summary>
								public UILevelPopupContent SetupContent(UILevelPopupContentType contentType, object contentModel){
									//находим класс дочерний UILevelPopupContent с типом contentType (например Menu) и назначаем model:
									var matchedContent = GetContentByType(contentType);
										// When the type is missing, the other contents stay as
										// they were and the caller gets null; Show() then animates
										// without a sound.
										if (matchedContent == null) {
											Debug.LogWarning("SetupContent(): " + contentType + " not found");
											return null;
										}
										
										//отключаем все дочерние UILevelPopupContent кроме контента с типом contentType (например Menu)
										Contents.ForEach(content => content.gameObject.SetActive(content == matchedContent));
									
									
									// Order matters: the model is set before input is enabled and
									// before OnShowStarted(), so both see the new model.
									matchedContent.SetupModel(contentModel);
									matchedContent.EnableInput();
									matchedContent.OnShowStarted();
									
									return matchedContent;
								}
								
																/// <summary>
																/// Дочерний класс наследуемый
																/// от UILevelPopupContent, который
																/// был показан в последний раз. 
																/// Может использоваться при hide
																/// </summary>
							public UILevelPopupContent LastShownContent { get; private set; }

								/// <summary>
								/// Runs once in Awake with inactive children included, because
								/// every content but the shown one is kept disabled.
								/// </summary>
								private void InitializeContent(){
									//находим все дочерние компоненты UILevelPopupContent, включая неактивные
									Contents = new List<UILevelPopupContent>(GetComponentsInChildren<UILevelPopupContent>(true));
								}
						
							public bool IsShown {
								get;
								private set;
							}
							
							
							
							public void StartMotion(float scaleFrom, float scaleTo, float alphaFrom, float alphaTo, MotionInfo motionInfo, SoundData sound, bool hideOnComplete, System.Action onComplete = null){
								StartMotion(scaleFrom, scaleTo, motionInfo.Ease, alphaFrom, alphaTo, motionInfo.Time, sound, hideOnComplete, onComplete);
							}
							
							
							
							/// <summary>
							/// Both tweens use SetUpdate(true) to run on unscaled time, since
							/// Show() pauses gameplay and they must still play while paused.
							/// </summary>
							public void StartMotion(float scaleFrom, float scaleTo, Ease scaleEase, float alphaFrom, float alphaTo, float time, SoundData motionSound, bool hideOnComplete, System.Action onComplete = null){
								// A motion still running from an earlier Show or Hide stops here, so
								// its completion cannot hide this one's background.
								Background.DOKill();
								Popup.transform.DOKill();
								
								//Show background:
								Background.gameObject.SetActive(true);
								
								//Set background alpha to alphaFrom and animate it to alphaTo
								Background.color = Background.color.WithAlpha(alphaFrom);
								Background.DOFade(alphaTo, time).SetUpdate(true);
								
								SoundController.Instance.Play(motionSound);
								
								
								//Scale popup to scaleFrom and animate it to scaleTo:
								Popup.transform.localScale = new Vector3(scaleFrom, scaleFrom, scaleFrom);
									Popup.transform.DOScale(scaleTo, time)
														.SetEase(scaleEase)
														.SetUpdate(true)
														.OnComplete(() => {
															//Если hideOnComplete, то скрываем бэкграунд:
															if (hideOnComplete)
																Background.gameObject.SetActive(false);
															
															// With hideOnComplete the background is disabled
															// before onComplete runs, so the callback sees the
															// popup fully hidden.
															onComplete?.Invoke();
														});
							}
							
							
							public void Show(UILevelPopupContentType contentType, object contentModel){
								this.IsShown = true;
								
								var c =
								SetupContent(contentType, contentModel);
								
								// Scale goes from 0 to the scale captured in Awake, and alpha goes
								// from 0 to the background's authored alpha.
								StartMotion(0, defaultPopupScale, 0, defaultBackgroundAlpha, ShowMotion, c == null ? null : c.ShowSound, false);
								
								this.CurrentActiveContent = c;
								// Unlike CurrentActiveContent, this is not cleared on hide, so
								// HideEN listeners can still see which content was shown.
								this.LastShownContent = c;
								GemsAmountLabel.gameObject.SetActive(true);
								GemsAmountLabel.transform.localScale = Vector3.zero;
								GemsAmountLabel.transform.DOScale(1, 0.3f).SetEase(Ease.OutBack).SetUpdate(true);
								// Gameplay is paused before the ShowEN broadcast, so listeners
								// already see the game paused.
								GameplayController.Instance.PauseGameplay();
								TapticEffect.Trigger(iOSHapticFeedback.iOSFeedbackType.ImpactMedium, false);
								
								GameMessenger.Broadcast(ShowEN);
							}
							
							public void HideWithoutAnimation(){
								this.IsShown = false;
								
								// The active child is looked up by activeSelf rather than
								// CurrentActiveContent, so OnHideStarted still runs when Show()
								// got null back.
								UILevelPopupContent c = Contents.FirstOrDefault((content) => {
									return content.gameObject.activeSelf;
								});
								
								if (c != null)
									c.OnHideStarted();
								
								GemsAmountLabel.gameObject.SetActive(false);
								
								Background.gameObject.SetActive(false);
								
								CurrentActiveContent = null;
								GameplayController.Instance.ResumeGameplay();
								
								GameMessenger.Broadcast(HideEN);
							}
							
							public void Hide(){
								Hide(null);
							}
							
							/// <summary>
							/// Gameplay resumes and HideEN is broadcast right away, not when the
							/// hide animation ends; only onComplete waits for the tween.
							/// </summary>
							public void Hide(System.Action onComplete){
								this.IsShown = false;
								
								UILevelPopupContent c = Contents.FirstOrDefault((content) => {
									return content.gameObject.activeSelf;
								});
								
								if (c != null)
									c.OnHideStarted();
								GemsAmountLabel.gameObject.SetActive(false);
								StartMotion(defaultPopupScale, 0, defaultBackgroundAlpha, 0, HideMotion, c == null ? null : c.HideSound, true, onComplete);
								
								CurrentActiveContent = null;
								GameplayController.Instance.ResumeGameplay();
								
								GameMessenger.Broadcast(HideEN);
							}
							
							
							
							/// <summary>
							/// The authored background alpha and popup scale are read before
							/// anything is animated; Awake runs this first for that reason.
							/// </summary>
							private void InitializeShowHide(){
								this.defaultBackgroundAlpha = Background.color.a;
								this.defaultPopupScale = Popup.transform.localScale.x;
							}
		
				[System.Serializable]
				public class MotionInfo {
					public float Time;
					public Ease Ease;
					public SoundData Sound;
				}
				
				public GameObject GemsAmountLabel;
				
				public MotionInfo ShowMotion;
				public MotionInfo HideMotion;
				
				public Image Background;
				public GameObject Popup;
				
				private float defaultBackgroundAlpha;
				private float defaultPopupScale;
				
				/// <summary>
				/// InitializeShowHide must run before any Show/Hide call changes the popup scale or
				/// background alpha.
				/// </summary>
				private void Awake(){
					InitializeShowHide();

					InitializeContent();
				}
		
	}
}
