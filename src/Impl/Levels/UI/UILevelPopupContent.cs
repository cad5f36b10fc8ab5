namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using System;
	using Classes.Core.Utils.Extensions;
	using Classes.Core.Sound;
	using UnityEngine.UI;
	using DG.Tweening;
	
		/// <summary>
		/// Базовый класс для всех дочерних окон попапа уровня
		/// Таких как меню, вин, фэйл, побезда, трансфер
		/// </summary>
	public abstract class UILevelPopupContent : MonoBehaviour {
						public abstract UILevelPopupContentType Type { get; }
						
																														/// <summary>
																														/// Модель данных, которая была передана
																														/// при вызове UILevelPopupController.Show()
																														/// </summary>
							public object Model { get; private set;}
							
							
							/// <summary>
							/// Played by UILevelPopupController.Show() through StartMotion;
							/// override to give this content its own sound instead of the shared
							/// ShowMotion one.
							/// </summary>
							public virtual SoundData ShowSound {
								get {
									return UILevelPopupController.Instance.ShowMotion.Sound;
								}
							}
							
							
							/// <summary>
							/// Played by UILevelPopupController.Hide() when this content is the
							/// active child; defaults to the shared HideMotion sound.
							/// </summary>
							public virtual SoundData HideSound {
								get {
									return UILevelPopupController.Instance.HideMotion.Sound;
								}
							}
							
							public virtual bool ShouldShowUIInfoPanel {
								get {
									return true;
								}
							}
							
							
							public virtual UILevelInfoPanel.InfoPanelBehavior UIInfoPanelShowBehaviour {
								get {
									return UILevelInfoPanel.InfoPanelBehavior.ShowBothAnimated;
								}
							}
							
							/// <summary>
							/// Called by SetupContent() before EnableInput() and OnShowStarted(),
							/// so overrides can rely on the model being set when those run.
							/// </summary>
							public virtual void SetupModel(object model){
								this.Model = model;
							}
							
																															/// <summary>
																															/// Флаг, который выставляется методом
																															/// EnableInput(). По умолчанию равен false
																															/// Дочерний класс должен реагируя на этот флаг
																															/// разрешать или запрещать испольовать возникающие
																															/// в Update() или подобных методах события
																															/// </summary>
								public bool IsInputEnabled {
									get;
									private set;
								}
								
								/// <summary>
								/// Nothing in the controller calls this on hide, so a content keeps
								/// IsInputEnabled true after hiding until it disables itself.
								/// </summary>
								public void DisableInput(){
									IsInputEnabled = false;
								}
								
								public void EnableInput(){
									IsInputEnabled = true;
								}
								
																/// <summary>
																/// Этот метод вызывается в начале анимации показа окна
																/// Его имеет смысл переопределить во многих дочерних классах
																/// например для проигрывания звука Popup Whoosh
																/// </summary>
							public virtual void OnShowStarted(){
								
							}
							
							
																/// <summary>
																/// Этот метод вызывается в начале анимации скрытия окна
																/// Его имеет смысл переопределить во многих дочерних классах
																/// например для проигрывания звука Popup Whoosh
																/// </summary>
							public virtual void OnHideStarted(){
								
							}
							
							
							
							
		
	}
}
