namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using DG.Tweening;
	using UnityEngine.UI;
	using Classes.Core;
	using Classes.Core.Utils.Extensions;

	public class UILevelScrollbar : SingletonBehaviour<UILevelScrollbar> {
		/// <summary>
		/// Disabled hides the bar, SyncWithLevelDepth makes the bar follow the camera each frame,
		/// and ControlLevelDepth lets dragging the bar move the level.
		/// </summary>
		public enum LevelScrollbarBehaviour {
			Disabled,
			SyncWithLevelDepth,
			ControlLevelDepth
		}
		
								/// <summary>
								/// Компонент CanvasGroup для кастомных анимаций типа Fade in/out
								/// </summary>
						public CanvasGroup UICanvasGroup;
						
								/// <summary>
								/// Уже готовый стандартный рядовой скрол бар.
								/// Можно было создать самому, но стандартный имеет некоторые
								/// внешние эффекты и т.п.
								/// </summary>
						public Scrollbar UIScrollbar;
						
						
								/// <summary>
								/// Вернет true если аквариум перевернутый (IsUpsideDownLevel == true)
								/// </summary>
					public bool IsUpsideDown {
						get {
							if (LevelsController.Instance.CurrentLevel == null)
								return false;
								
							return LevelsController.Instance.CurrentLevel.IsUpsideDownLevel;
						}
					}
						
								/// <summary>
								/// Значение "Value" отмечающее положение ручки
								/// скрол бара на лине для НЕ перевернутого
								/// аквариума. Сверху скрол бара - 1.0F,
								/// снизу - 0.0F
								/// </summary>
						
					public float Value {
						get {
							return UIScrollbar.value;
						}
						set {
							UIScrollbar.value = value;
						}
					}
						
								/// <summary>
								/// Возвращает глубину (Depth) аквариума (Level) из value.
								/// В случае перевернутого аквариума вернет ровно то же, что
								/// и value argument
								/// </summary>
						public float GetDepthFromValue(float value){
							// Depth and value use the same 0..1 range. In a normal level they are
							// inverted (depth 0.25 gives value 0.75); in an upside-down level they
							// are equal.
							if (IsUpsideDown)
								return value;
							
							return 1f - value;
						}
						
								/// <summary>
								/// Возвращает value ручки ScrollBar из переданного значения глубины аквариума
								/// </summary>
						public float GetValueFromDepth(float depth){
							if (IsUpsideDown)
								return depth;
							
							return 1f - depth;
						}
						
						bool isValueChangedCallbackDisabled;
						
								/// <summary>
								/// Задает полосе прокрутки Value из глубины аквариума, заставляя
								/// при этом полосу прокрутки работать как обычно, не
								/// заставляя аквариум двигаться при обработке value ScrollBar
								/// </summary>
						public void SetValueFromDepthWithoutCallback(float depth){
							// The flag stays set only during the synchronous value assignment, so
							// the onValueChanged fired here does not push depth back to the level.
							isValueChangedCallbackDisabled = true;
							this.Value = GetValueFromDepth(depth);
							isValueChangedCallbackDisabled = false;
						}
						
								/// <summary>
								/// Текущее значение поведения скрол бара
								/// </summary>
						public LevelScrollbarBehaviour CurrentBehaviour {
							get;
							private set;
						}
						
						public void SetBehaviour(LevelScrollbarBehaviour b){
							this.CurrentBehaviour = b;
							UpdateShowHide();
						}
						
					public void UpdateShowHide(){
						if (CurrentBehaviour == LevelScrollbarBehaviour.Disabled){
							Hide();
							return;
						}
						
						Show();
					}
					
					public void Show(){
						UIScrollbar.interactable = true;
						// Both fades tween CanvasGroup.alpha over 0.3 s and run in scaled time, so
						// the fades stall while gameplay is paused by timeScale.
						DOTween.To(() => UICanvasGroup.alpha, a => UICanvasGroup.alpha = a, 1, 0.3f);
					}
							
					public void Hide(){
						UIScrollbar.interactable = false;
						DOTween.To(() => UICanvasGroup.alpha, a => UICanvasGroup.alpha = a, 0, 0.3f);
					}
					
					
					
																	/// <summary>
																	/// Необходимо выполнить перед началом
																	/// использования скрол бара при работающем
																	/// level, чтобы устанновить текущий Value в
																	/// соответствии с Level.CurrentDepth и 
																	/// размер скрол бара (UIScrollbar.Size) в соответствии
																	/// с размером level
																	/// </summary>
						public void Setup(){
							var level = LevelsController.Instance.CurrentLevel;
							if (level == null){
								Debug.Log("Scrollbar.Setup(): level == null");
								return;
							}
							// The bar is positioned before its size is set; the size is the
							// visible part of the level.
							this.Value = GetValueFromDepth(level.CurrentCameraDepth);
							
							
							float cameraHeight = Camera.main.OrthographicBounds().size.y;
							float levelHeight = Mathf.Abs(level.TopAnchor.position.y - level.BottomAnchor.position.y);
							
							// For example, a camera height of 10 over a level height of 40 gives a
							// handle size of 0.25. Unity clamps the size to 0..1.
							UIScrollbar.size = cameraHeight / levelHeight;
						}
						
						
						
						private void OnUnityScrollbarValueChanged (float v) {
							if (this.isValueChangedCallbackDisabled)
								return;
							
							// In SyncWithLevelDepth mode Update writes the value straight to the
							// bar, which fires this callback; this check keeps that from feeding
							// back into the level.
							if (CurrentBehaviour != LevelScrollbarBehaviour.ControlLevelDepth)
								return;
							
							if (LevelsController.Instance.CurrentLevel == null)
								return;
							
							//применяем изменения глубины к аквариуму:
							LevelsController.Instance.CurrentLevel.OnLevelScrollbarValueChanged(GetDepthFromValue(v));
						}
						
						private void InitializeUnityScrollbarInteraction () {
							UIScrollbar.onValueChanged.AddListener(OnUnityScrollbarValueChanged);
						}
						
						private void Awake(){
							InitializeUnityScrollbarInteraction();

							//по умолчанию скрыт, будет показываться при запуске уровня
							SetBehaviour(LevelScrollbarBehaviour.Disabled);
						}

						private void Update () {
							if (CurrentBehaviour == LevelScrollbarBehaviour.SyncWithLevelDepth) {
								if (LevelsController.Instance.CurrentLevel != null) {
									UIScrollbar.value = GetValueFromDepth(LevelsController.Instance.CurrentLevel.CurrentCameraDepth);
								}
							}
						}

			

		
	}
}
