/*
 * Tutorial content of the level popup: it shows the page GameObject whose name matches a tutorial
 * id and hides the rest. The model is either the id string or a TutorialPopupModel carrying a
 * callback, which the OK button runs once the popup's hide motion completes.
 */
namespace Classes.Impl.Levels.UI {
	using UnityEngine;
	using System.Collections.Generic;
	using DG.Tweening;
	using System;
	using Classes.Core.Utils.Extensions;
	
	public class UILevelTutorialPopup : UILevelPopupContent {
											/// <summary>
											/// Страницы, которые можно показывать
											/// методом ShowPage
											/// </summary>
							public List<GameObject> Pages;
							
							
							public override UILevelPopupContentType Type {
								get {
									return UILevelPopupContentType.Tutorial;
								}
							}
							
							public override bool ShouldShowUIInfoPanel {
								get {
									return false;
								}
							}
							
							public void OnOkeyClick () {
								UILevelPopupController.Instance.Hide(() => {
									// currentModel is read when the hide motion ends, not when the
									// button is pressed.
									currentModel?.HideCallback?.Invoke();
								});
							}
		
									public class TutorialPopupModel {
										
										public string TutorialId { get; set; }
										
										public System.Action HideCallback { get; set; }
										
										
										
										
										public TutorialPopupModel(){}
										
										public TutorialPopupModel (string tutorialId, System.Action hideCallback) {
											this.TutorialId = tutorialId;
											this.HideCallback = hideCallback;
										}
									}
											
									
											private TutorialPopupModel currentModel;
											
											private void SetupTutorialPage(string pageId){
												// Pages match by GameObject name; an unknown id
												// hides every page, and pages sharing the id all
												// show.
												foreach(var p in Pages){
													if (p.gameObject.name == pageId)
														p.gameObject.SetActive(true);
													else
														p.gameObject.SetActive(false);
												}
											}
											
											public override void SetupModel(object model){
												// Cleared first so a string model does not reuse the
												// callback of an earlier TutorialPopupModel.
												currentModel = null;
												
												if (model is String){
													var tutorialId = model.ToString();
													SetupTutorialPage(tutorialId);
													return;
												}else if (model is TutorialPopupModel){
													currentModel = model as TutorialPopupModel;
													SetupTutorialPage(currentModel.TutorialId);
													return;
												}
												// Any other model, null included, only logs, leaving
												// the pages as they were.
												Debug.LogWarning("UILevelTutorialPopup: unexpected model");
											}
		
	}
}
