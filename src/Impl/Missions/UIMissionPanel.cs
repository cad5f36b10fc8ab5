/*
 * Shows the current mission in a panel that slides in from a hidden anchor, scales a progress bar
 * every frame and switches to a completed view when the mission-finished message arrives. Level
 * messages drive its visibility. A level activation on a first attempt, or a start without
 * preview, schedules a delayed show. A pause menu popup shrinks a shown panel and closing a popup
 * restores it. Deactivating the previous level cancels any pending show and hides the panel at
 * once. All content is read from the MissionsController singleton, so nothing shows while there is
 * no current mission.
 */
using Classes.Core;
using Classes.Core.Sound;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Levels;
using Classes.Impl.Levels.UI;
using DG.Tweening;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Classes.Impl.Missions
{
    public class UIMissionPanel : SingletonBehaviour<UIMissionPanel>
    {
        public Text HeaderText;
        public Text MissionInfoText;
        public Image ProgressionImage;
        public GameObject MissionActiveRoot;
        public GameObject MissionCompletedRoot;
        public SoundData CompletedRootShowSound;

        public float ShowDelay;
        public float ShowDelayEx;
        public float ShowHideTime = .4f;
        public float HideDelay;

        public RectTransform ShownAnchor;
        public RectTransform HidedAnchor;

        public RectTransform Root;

		public float iPhoneXAdditionalYOffset;

        private void ShowCompletedRoot()
        {
            // The completed view stays until the next Show calls SetupInnerContent, which switches
            // the views back.
            MissionActiveRoot.gameObject.SetActive(false);
            MissionCompletedRoot.gameObject.SetActive(true);
            SoundController.Instance.Play(CompletedRootShowSound);
        }

        private void SetupInnerContent()
        {
            if (MissionsController.Instance.CurrentMission == null)
            {
                Debug.LogError("SetupInnerContent(): currentMission == null");
                return;
            }
            // The stored rank starts at zero, so rank 0 shows as RANK 1.
            HeaderText.text = "RANK " + (MissionsController.Instance.CurrentRank + 1);
            MissionInfoText.text = MissionsController.Instance.CurrentMission.ToString();
            MissionActiveRoot.gameObject.SetActive(true);
            MissionCompletedRoot.gameObject.SetActive(false);
        }

        private void UpdateInnerContentIfNeeded()
        {
            if (MissionsController.Instance.CurrentMission == null)
            {
                return;
            }
            MissionBase currentMission = MissionsController.Instance.CurrentMission;
            int currentAmount = currentMission.CurrentAmount;
            int target = currentMission.TargetAmount;

            // A zero target would divide by zero, so in that case the bar keeps its last scale.
            if (target == 0)
            {
                Debug.LogError("target == null");
                return;
            }

            // For example, 3 collected of a target of 10 gives 0.3, which becomes the bar's X
            // scale.
            float progression = (float)currentAmount / target;
            ProgressionImage.transform.SetScaleX(progression);
        }


        private void InitializeInnerContent()
        {
            GameMessenger.AddEventListener(MissionsController.CurrentMissionFinishedEN, ()=> {
                ShowCompletedRoot();
            });
        }

        public bool IsShown
        {
            get;
            private set;
        }

        private void AnimateYPosition(float from, float to, Ease ease, bool disableOnComplete)
        {
            Root.gameObject.SetActive(true);
            Root.transform.SetPositionY(from);
            // SetUpdate(true) runs the slide on unscaled time, so it still moves while the game is
            // paused. The root is disabled on completion only for hides.
            Root.transform.DOMoveY(to, ShowHideTime, false).SetUpdate(true).SetEase(ease).OnComplete(() =>
            {
                if (disableOnComplete)
                {
                    Root.gameObject.SetActive(false);
                }
            });
        }

        /// <summary>
        /// The scale methods leave IsShown untouched, so the popup handlers can shrink a panel and
        /// later restore one that is still logically shown.
        /// </summary>
        public void ScaleShow()
        {
            Root.transform.SetPositionY(ShownAnchor.transform.position.y);
            Root.transform.DOScale(1f, .4f).SetDelay(.2f).SetEase(Ease.OutBack);
        }

        public void ScaleHide()
        {
            Root.transform.DOScale(0f, .2f).SetUpdate(true);
        }

        private DelayedEvent showDelayedEvent;

        public void ShowDelayed(float delay)
        {
            // Only one handle is kept, so a show still pending is cancelled before it is
            // overwritten.
            CancelShowDelayed();
            showDelayedEvent = GameScheduler.Schedule(delay, () => { Show(); });
        }

        public void CancelShowDelayed()
        {
            if (showDelayedEvent != null)
            {
                GameScheduler.Cancel(ref showDelayedEvent);
            }
        }

        public void Show()
        {
            if (MissionsController.Instance.CurrentMission == null)
            {
                return;
            }
            // Clearing the handle marks the delayed show as done, so a later CancelShowDelayed has
            // nothing to cancel.
            showDelayedEvent = null;
            IsShown = true;
            SetupInnerContent();
            AnimateYPosition(HidedAnchor.transform.position.y, ShownAnchor.transform.position.y, Ease.OutBack, false);
        }

        public void Hide(bool hideNow = false)
        {
            // IsShown is cleared before the slide-out ends, so popup messages that arrive during
            // the animation leave the panel alone.
            IsShown = false;

            if (!hideNow)
            {
                AnimateYPosition(ShownAnchor.transform.position.y, HidedAnchor.transform.position.y, Ease.InBack, true);
            }
            else
            {
                Root.gameObject.SetActive(false);
            }
        }

        private void InitializeShowHide()
        {
            GameMessenger.AddEventListener(Level.LevelActivatedEN, () => {
                // Only a first attempt, at all or in this session, shows the panel after
                // ShowDelay. Retries do not.
                if (Level.Current.IsFirstAttemptOrFirstAttemptInThisSession)
                {
                    ShowDelayed(ShowDelay);
                }
            });
            // A start without preview uses the separate ShowDelayEx delay.
            GameMessenger.AddEventListener<bool>(Level.LevelStartedEN, (withPreview)=> {
                if (!withPreview)
                {
                    ShowDelayed(ShowDelayEx);
                }
            });
            GameMessenger.AddEventListener(UILevelPopupController.ShowEN, () => {
                if (IsShown)
                {
                    var content = UILevelPopupController.Instance.CurrentActiveContent;
                    if (content != null)
                    {
                        if (content.Type == UILevelPopupContentType.Menu)
                        {
                            // Shrinks the panel only when the menu popup opens in its Pause
                            // context.
                            if (((UILevelMenuPopup)content).CurrentContext == UILevelMenuPopup.LevelMenuContext.Pause)
                            {
                                ScaleHide();
                            }
                        }
                    }
                }
            });
            GameMessenger.AddEventListener(UILevelPopupController.HideEN, () => {
                // A popup can close while no level is loaded, so Level.Current is checked before
                // it is used.
                if (Level.Current != null)
                {
                    if (Level.Current.IsLevelActivated && IsShown)
                    {
                        ScaleShow();
                    }
                }
            });
            // Both the pending show and the visible panel are cleared, so the old level's panel
            // cannot appear over the next level.
            GameMessenger.AddEventListener(LevelsController.PreviousLevelDeactivatedEN, ()=> {
                CancelShowDelayed();
                Hide(hideNow: true);
            });
        }

        #region MonoBehaviour
        private void Awake()
        {
            InitializeShowHide();
            InitializeInnerContent();
            
        }
        private void Update()
        {
            UpdateInnerContentIfNeeded();
        }
        #endregion
    }
}
