/*
 * Drives the level info panel, a scaled and faded card with two tabs. One tab shows the level
 * number with the attempt count; the other shows the current score with either the best score or a
 * temporary "+N" increment. Show picks a behaviour that sets which tab is visible and whether the
 * tabs alternate on a scheduled loop, and it can schedule its own Hide. Hide scales the card out
 * and broadcasts HidedEN when the 0.4 s motion ends. The pending tab switch, score-context swap
 * and auto-hide each live in a DelayedEvent field so a newer call can cancel them.
 */
using DG.Tweening;
using UnityEngine;
using EasyMobile;
using Classes.Core;
using TMPro;

namespace Classes.Impl.Levels.UI
{
    public class UILevelInfoPanel : SingletonBehaviour<UILevelInfoPanel>
    {
        public enum InfoPanelTab
        {
            CurrentScore,
            LevelInfo
        }
        
        public enum InfoPanelBehavior
        {
            ShowCurrentLevelInfo,
            ShowCurrentScore,
            ShowCurrentScoreWithIncrementAmount,
            ShowBothAnimated,
            ShowBothAnimatedOnce
        }
        
        public CanvasGroup CurrentScoreTab;
        public CanvasGroup LevelInfoTab;
        /// <summary>
        /// Pending tab switch of the animated behaviours; null when no switch is scheduled.
        /// </summary>
        private DelayedEvent currentTabsSwitchDelayedEvent = null;
        
        public TextMeshProUGUI LevelNumber;
        public TextMeshProUGUI TryNumber;
        public TextMeshProUGUI CurrentScore;
        public TextMeshProUGUI CurrentScoreContext;
        /// <summary>
        /// Pending swap of CurrentScoreContext from "+N" back to the best score.
        /// </summary>
        private DelayedEvent currentScoreContextSwitchDelayedEvent = null;
        
        public const string ShownEN = "LevelProgressionPanelShown";
        public const string HidedEN = "LevelProgressionPanelHided";
        
        public CanvasGroup Root;
        
        /// <summary>
        /// With these defaults a switch fades the old tab out over 0.2 s, then fades the new one in
        /// over 0.2 s while the next switch is scheduled 2.3 s later, so switches start 2.5 s
        /// apart.
        /// </summary>
        public float TabsSwitchInterval = 2.3f;
        public float TabsSwitchTime = 0.4f;
        public float CurrentScoreContextSwitchInterval = 1f;
        public float CurrentScoreShowDuration = 3f;
        /// <summary>
        /// Visible time when a level starts without a preview; with a preview the panel stays until
        /// the preview finishes.
        /// </summary>
        public float StartedWithoutPreviewShowDuration = 5f;
        
        public float ShowDelay = 0.12f;
        public float HideDelay = 0.2f;
        
        
        
        
        public InfoPanelTab CurrentTab { get; private set; }
        public CanvasGroup CurrentTabCanvasGroup =>
            CurrentTab == InfoPanelTab.CurrentScore ? CurrentScoreTab : LevelInfoTab;
        
        public InfoPanelBehavior CurrentBehaviour { get; private set; }
        public void ShowTabWithBehaviour(InfoPanelBehavior b, int payload = 0)
        {
            CurrentBehaviour = b;

            // A switch left pending by an earlier animated behaviour would otherwise fire later
            // and flip away from the tab chosen below.
            if (currentTabsSwitchDelayedEvent != null)
            {
                GameScheduler.Cancel(ref currentTabsSwitchDelayedEvent);
            }
            // So does a tab fade of the loop, whose completion would switch the tab and schedule
            // the next switch.
            CurrentScoreTab.DOKill();
            LevelInfoTab.DOKill();
            
            if (b == InfoPanelBehavior.ShowCurrentLevelInfo)
            {
                ShowTab(InfoPanelTab.LevelInfo, false);
            }

            if (b == InfoPanelBehavior.ShowCurrentScore)
            {
                ShowTab(InfoPanelTab.CurrentScore, false);
            }
            
            if (b == InfoPanelBehavior.ShowCurrentScoreWithIncrementAmount)
            {
                ShowTab(InfoPanelTab.CurrentScore, false, payload);
            }
            
            // Both start on the level info tab, and after TabsSwitchInterval the loop swaps to the
            // score tab. Only ShowBothAnimated keeps alternating; ShowBothAnimatedOnce stops on
            // the score tab.
            if (b == InfoPanelBehavior.ShowBothAnimated || b == InfoPanelBehavior.ShowBothAnimatedOnce)
            {
                ShowTab(InfoPanelTab.LevelInfo, false);
                
                currentTabsSwitchDelayedEvent = GameScheduler.Schedule(TabsSwitchInterval, SwitchCurrentTabAndScheduleNextSwitch);
            }
        }
        
        private void ShowTab(InfoPanelTab tab, bool withFade, int payload = 0)
        {
            CurrentTab = tab;

            // Every tab show refreshes both tabs' texts from the live controllers, so a switch
            // picks up a changed score; the loop passes no payload, so the score tab then shows
            // the best score.
            SetupInnerContent(payload);
            
            // Only the chosen tab's object stays active; the other is turned off rather than
            // faded.
            CurrentScoreTab.gameObject.SetActive(tab == InfoPanelTab.CurrentScore);
            LevelInfoTab.gameObject.SetActive(tab == InfoPanelTab.LevelInfo);

            CurrentTabCanvasGroup.alpha = 1f;

            if (withFade)
            {
                // Alpha was just set to 1, but AnimateTab resets it to 0 first, so this fades the
                // tab in.
                AnimateTab(CurrentTabCanvasGroup, 0f, 1f, TabsSwitchTime / 2f);
            }
        }
        
        private void AnimateTab(CanvasGroup tab, float alphaFrom, float alphaTo, float time, System.Action onComplete = null)
        {
            tab.alpha = alphaFrom;
            
            tab.DOFade(alphaTo, time).SetEase(Ease.Linear).OnComplete(() =>
            {
                onComplete?.Invoke();
            });
        }
        
        public void SwitchCurrentTabAndScheduleNextSwitch()
        {
            // Fades the current tab out over half of TabsSwitchTime; the other tab is shown, with
            // its own fade-in, only when that fade completes.
            AnimateTab(CurrentTabCanvasGroup, 1f, 0f, TabsSwitchTime / 2f, () =>
            {
                ShowTab(CurrentTab == InfoPanelTab.CurrentScore ? InfoPanelTab.LevelInfo : InfoPanelTab.CurrentScore, true);
                
                // Rescheduling happens here, at the end of the fade-out, so the interval counts
                // from then and not from the previous switch.
                if (CurrentBehaviour == InfoPanelBehavior.ShowBothAnimated)
                {
                    currentTabsSwitchDelayedEvent = GameScheduler.Schedule(TabsSwitchInterval, SwitchCurrentTabAndScheduleNextSwitch);
                }
            });
        }

        private void SetupInnerContent(int payload = 0)
        {
            // Display values are one-based: CurrentLevelNumber 4 with 0 attempts shows "LEVEL 5"
            // and "ATTEMPT 1".
            SetupInnerContent(LevelsController.Instance.CurrentLevelNumber + 1,
                LevelsController.Instance.CurrentLevelAttemptsAmount + 1,
                ScoreController.Instance.CurrentScore,
                ScoreController.Instance.BestScore,
                payload);
        }
        
        private void SetupInnerContent(int levelNumber,
                                       int tryNumber,
                                       int currentScore,
                                       int bestScore,
                                       int incrementAmount)
        {
            // Cancels a pending "+N" swap so an earlier call's delayed text cannot overwrite the
            // new content.
            if (currentScoreContextSwitchDelayedEvent != null)
            {
                GameScheduler.Cancel(ref currentScoreContextSwitchDelayedEvent);
            }
            
            LevelNumber.text = "LEVEL " + levelNumber;
            TryNumber.text = "ATTEMPT " + tryNumber;
            TryNumber.gameObject.SetActive(tryNumber >= 1);
            
            CurrentScore.text = "SCORE: " + currentScore;
            // A payload of 0 shows the best score at once. Otherwise "+N" shows for
            // CurrentScoreContextSwitchInterval, then fades out over 0.15 s, becomes the best
            // score and fades back in; "+50", for example, stays up for 1 s.
            if (incrementAmount == 0)
            {
                CurrentScoreContext.text = "BEST: " + bestScore;
            }
            else
            {
                CurrentScoreContext.text = "+" + incrementAmount;
                
                currentScoreContextSwitchDelayedEvent =
                    GameScheduler.Schedule(CurrentScoreContextSwitchInterval, () =>
                    {
                        // Cleared once fired, so a later cancel does not target an event that has
                        // already run.
                        currentScoreContextSwitchDelayedEvent = null;
                        // The alpha is saved before fading to 0 so the fade-in restores the
                        // label's own alpha rather than 1.
                        var contextAlpha = CurrentScoreContext.color.a;
                        
                        CurrentScoreContext.DOFade(0f, 0.15f).OnComplete(() =>
                        {
                            CurrentScoreContext.DOFade(contextAlpha, 0.15f);
                            CurrentScoreContext.text = "BEST: " + bestScore;
                        });
                    });
            }
        }
        
        
        
        public bool IsShown { get; private set; } = false;
        
        /// <summary>
        /// Root's configured scale, read in Awake; showing scales up to it and hiding scales down
        /// from it.
        /// </summary>
        private float defaultScale = 0f;
        DelayedEvent currentHideDelayedEvent;
        private Tween currentMotionTween;
        
        private void StartMotion(float scaleFrom, float scaleTo, Ease scaleEase,
            float alphaFrom, float alphaTo,
            float time,
            bool hideOnComplete)
        {
            Root.gameObject.SetActive(true);
            
            Root.transform.localScale = new Vector3(scaleFrom, scaleFrom, scaleFrom);

            // SetUpdate(true) runs these tweens on unscaled time, so the panel animates even when
            // Time.timeScale is 0.
            Root.transform.DOScale(scaleTo, time).SetUpdate(true).SetEase(scaleEase);

            // Killing the previous fade drops its OnComplete, so a Show made during a hide's fade
            // is not deactivated when that old fade would have finished.
            if (currentMotionTween != null)
            {
                currentMotionTween.Kill();
                currentMotionTween = null;
            }
            
            Root.alpha = alphaFrom;

            currentMotionTween = Root.DOFade(alphaTo, time).SetUpdate(true).OnComplete(() =>
            {
                if (hideOnComplete)
                {
                    Root.gameObject.SetActive(false);
                }
            });
        }
        
        float previousShowTime = 0f;
        public void Show(InfoPanelBehavior b = InfoPanelBehavior.ShowCurrentLevelInfo, float showDuration = -1f, int payload = 0)
        {
            previousShowTime = Time.realtimeSinceStartup;
            
            ShowTabWithBehaviour(b, payload);
            
            if (currentHideDelayedEvent != null)
            {
                GameScheduler.Cancel(ref currentHideDelayedEvent);
            }

            // Only a hidden panel animates in; calling Show while visible just changes the tab
            // behaviour and the timeout.
            if (!IsShown)
            {
                StartMotion(0f, defaultScale, Ease.OutBack, 0f, 1f, 0.4f, false);
            }
            
            IsShown = true;

            // A non-positive duration, such as the default -1, leaves the panel up until Hide is
            // called.
            if (showDuration > 0f)
            {
                currentHideDelayedEvent = GameScheduler.Schedule(showDuration, () => Hide());
            }
            
            GameMessenger.Broadcast(ShownEN);
        }

        public void Hide()
        {
            // Hiding an already hidden panel does nothing, so HidedEN is not broadcast twice.
            if (!IsShown)
            {
                return;
            }
            
            if (currentHideDelayedEvent != null)
            {
                GameScheduler.Cancel(ref currentHideDelayedEvent);
            }
            
            IsShown = false;
            
            StartMotion(defaultScale, 0f, Ease.InBack, 1f, 0f, 0.4f, true);

            if (currentTabsSwitchDelayedEvent != null)
            {
                GameScheduler.Cancel(ref currentTabsSwitchDelayedEvent);
            }
            
            // HidedEN is broadcast after the same 0.4 s that the hide motion takes.
            GameScheduler.Schedule(0.4f, () =>
            {
                GameMessenger.Broadcast(HidedEN);
            });
        }

        private void InitializeShowHide()
        {
            // Only the x component is read and applied to all three axes, so Root is expected to
            // be uniformly scaled.
            defaultScale = Root.transform.localScale.x;
        }
        
        // Unity callbacks.

        void Awake()
        {
            InitializeShowHide();

            GameMessenger.AddEventListener(UILevelPopupController.ShowEN, () =>
            {
                // The panel shows for popups whose content asks for it, using the content's
                // behaviour and no timeout; the menu popup asks only in its Pause context.
                var popupContent = UILevelPopupController.Instance.CurrentActiveContent;
                
                if (popupContent != null && popupContent.ShouldShowUIInfoPanel)
                {
                    Show(popupContent.UIInfoPanelShowBehaviour, -1f);
                }
            });
            
            GameMessenger.AddEventListener(UILevelPopupController.HideEN, () =>
            {
                Hide();
            });
            
            GameMessenger.AddEventListener<bool>(Level.LevelStartedEN, (withPreview) =>
            {
                GameScheduler.Schedule(ShowDelay, () =>
                {
                    // Without a preview the panel hides itself after
                    // StartedWithoutPreviewShowDuration; with one it stays until the
                    // preview-finished listener below hides it.
                    Show(InfoPanelBehavior.ShowCurrentLevelInfo, !withPreview ? StartedWithoutPreviewShowDuration : -1f);
                });
            });
            
            GameMessenger.AddEventListener(Level.LevelPreviewFinishedEN, () =>
            {
                GameScheduler.Schedule(HideDelay, () =>
                {
                    Hide();
                });
            });
        }
    }
}
