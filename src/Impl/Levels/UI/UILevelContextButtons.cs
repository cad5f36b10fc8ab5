/*
 * Keeps the in-level context buttons (menu, restart, wind) visible only while a level is being
 * played. Level and popup events, registered once in Awake, drive the private Show and Hide. The
 * buttons pop in shortly after a level activates. They vanish when setup completes, when an end
 * tube fills or when a popup opens, and they return after the popup hides if the current level is
 * still activated.
 */
using System.Collections.Generic;
using Classes.Core;
using UnityEngine;
using DG.Tweening;
using Classes.Core.Effects;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;

namespace Classes.Impl.Levels.UI
{
    public class UILevelContextButtons : MonoBehaviour
    {
        public List<CanvasGroup> Buttons;

        public bool IsShown { get; private set; } = false;
        
        private void Show()
        {
            // The IsShown guard stops a repeated event from restarting the pop-in tweens or from
            // hiding twice.
            if (IsShown)
            {
                return;
            }
            IsShown = true;

            foreach (var b in Buttons)
            {
                b.gameObject.SetActive(true);
                // Each button starts invisible at zero scale and grows to full size over 0.25 s;
                // OutBack overshoots slightly past 1 before settling.
                b.alpha = 0f;
                b.transform.localScale = Vector3.zero;
                    
                b.DOFade(1f, 0.25f);
                    
                b.transform.DOScale(1f, 0.25f).SetEase(Ease.OutBack);
            }
        }

        private void Hide()
        {
            if (!IsShown)
            {
                return;
            }
            IsShown = false;
            
            foreach (var b in Buttons)
            {
                // Hiding is instant, with no reverse animation.
                b.gameObject.SetActive(false);
            }
        }


        private void InitializeShowHide()
        {
            GameMessenger.AddEventListener(Level.LevelSetupCompletedEN, Hide);
            GameMessenger.AddEventListener(Level.LevelActivatedEN, () =>
            {
                GameScheduler.Schedule(0.15f, Show);
            });

            GameMessenger.AddEventListener<EndTube>(EndTube.EndTubeFilledEN, (tube) =>
            {
                // Waits as long as the tube's blink fade-in before hiding.
                GameScheduler.Schedule(tube.FillEffects.Blink.FadeIn.Time, Hide);
            });
            
            GameMessenger.AddEventListener(UILevelPopupController.ShowEN, Hide);
            
            GameMessenger.AddEventListener(UILevelPopupController.HideEN, () =>
            {
                if (LevelsController.Instance.CurrentLevel != null &&
                    LevelsController.Instance.CurrentLevel.IsLevelActivated)
                {
                    Show();
                }
            });
        }

        public void OnMenuClick()
        {
            UILevelPopupController.Instance.Show(UILevelPopupContentType.Menu, UILevelMenuPopup.LevelMenuContext.Pause);
        }

        public void OnRestartClick()
        {
            LevelsController.Instance.CreateAndStartCurrentLevelWithLoadingScreen(true, () =>
            {
                // The callback submits and resets the current score as part of the restart.
                ScoreController.Instance.SubmitAndResetCurrentScore();
            }, true);
        }

        public void OnWindClick()
        {
            UILevelWindSelector.Instance.Show();
        }
        
        
        
        // Unity callbacks
        void Awake()
        {
            InitializeShowHide();
        }
    }
}
