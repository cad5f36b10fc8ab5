/*
 * Plays the level's background music and reacts to level and popup events. Awake subscribes the
 * handlers and picks CurrentClip, which StartWithFade loads into MusicsAudioSource, so a clip
 * picked on level completion is heard only from the next start. A level start schedules a delayed
 * fade-in, failure and completion fade out, and the pause menu fades out and stops the source
 * until that menu hides. Volume and pitch tweens run with SetUpdate(true), so they do not depend
 * on Time.timeScale.
 */
using System.Collections.Generic;
using Classes.Core;
using Classes.Core.Utils.Extensions;
using DG.Tweening;
using UnityEngine;

namespace Classes.Impl.Levels.Musics {
    public class LevelMusicsController : SingletonBehaviour<LevelMusicsController> {
        [System.Serializable]
        public class LevelMusicClip {
            public AudioClip Clip;
            public float Volume;
            public float Pitch = 1;
        }

        public List<LevelMusicClip> Clips;

        public LevelMusicClip CurrentClip { get; private set; }

        /// <summary>
        /// Handle of the pending delayed start; Stop and the pause-menu handler cancel it so the
        /// music cannot begin after a stop.
        /// </summary>
        private DelayedEvent delayedStart;

        public AudioSource MusicsAudioSource;

        public float StartFadeDuration = 0.4f;
        public float StopFadeDuration = 0.9f;
        public float StartDelay = 1f;
        public float PauseFadeInDuration = 0.3f;
        public float PauseFadeOutDuration = 0.3f;

        public void ApplyCurrentClip () {
            var selectedMusic = Customization.CustomizationController.Instance.GetSelectedItemOfType<Customization.MusicsCustomizationItem>();
            
            // The customization item is used only when its inner AudioClip is set; otherwise a
            // clip is taken from Clips by NonRecurringRandom.
            if (selectedMusic != null && selectedMusic.Clip.Clip != null) {
                CurrentClip = selectedMusic.Clip;
            }
            else {
                CurrentClip = Clips.NonRecurringRandom();
            }    
        }

        public void StartWithFade () {
            // Kills tweens still running on the source, such as a stop fade whose OnComplete would
            // stop this new playback.
            MusicsAudioSource.DOKill();
            MusicsAudioSource.clip = CurrentClip.Clip;
            // Pitch is reset on each start, undoing the drop to 0 made by StopWithFadeAndPitch.
            MusicsAudioSource.pitch = CurrentClip.Pitch;
            // Playback begins silent and fades up to the clip's own Volume, e.g. from 0 to 0.6
            // over 0.4 seconds with the default StartFadeDuration.
            MusicsAudioSource.volume = 0;
            MusicsAudioSource.Play();
            MusicsAudioSource.DOFade(CurrentClip.Volume, StartFadeDuration).SetUpdate(true);
        }

        public void StartWithFadeDelayed () {
            delayedStart = GameScheduler.Schedule(StartDelay, StartWithFade);
        }

        public void Stop () {
            GameScheduler.Cancel(ref delayedStart);
            MusicsAudioSource.Stop();
        }

        public void StopWithFade () {
            MusicsAudioSource.DOFade(0, StopFadeDuration).SetUpdate(true).OnComplete(Stop);
        }

        public void StopWithFadeAndPitch () {
            // Pitch and volume fall to 0 together over StopFadeDuration; only the volume fade
            // calls Stop at its end.
            DOTween.To(() => MusicsAudioSource.pitch, pitch => MusicsAudioSource.pitch = pitch, 0, StopFadeDuration).SetUpdate(true);
            StopWithFade();
        }

        private void InitializeEvents() {
            GameMessenger.AddEventListener<bool>(Level.LevelStartedEN, delegate(bool withPreview) {
                StartWithFadeDelayed();
            });
            GameMessenger.AddEventListener(LevelsController.LevelFailedEN, delegate {
                StopWithFadeAndPitch();
            });
            GameMessenger.AddEventListener(LevelsController.PreviousLevelDeactivatedEN, delegate {
                Stop();
            });
            GameMessenger.AddEventListener(LevelsController.LevelCompletedEN, delegate {
                // The next clip is picked before fading out; the source keeps playing the old clip
                // until StartWithFade swaps it in.
                ApplyCurrentClip();
				StopWithFade();
            });
            GameMessenger.AddEventListener(UI.UILevelPopupController.ShowEN, delegate {
                var content = UI.UILevelPopupController.Instance.CurrentActiveContent;
                if (MusicsAudioSource != null && content != null) {
                    // Music pauses only for the menu in the Pause context. The cast assumes
                    // every Menu content is a UILevelMenuPopup.
                    if (content.Type == UI.UILevelPopupContentType.Menu
                        && ((UI.UILevelMenuPopup) content).CurrentContext == UI.UILevelMenuPopup.LevelMenuContext.Pause) {
                        // Cancels a start still waiting on its delay, even when nothing is playing
                        // yet.
                        GameScheduler.Cancel(ref delayedStart);
                    }
                    if (content.Type == UI.UILevelPopupContentType.Menu
                        && ((UI.UILevelMenuPopup) content).CurrentContext == UI.UILevelMenuPopup.LevelMenuContext.Pause
                        && MusicsAudioSource.isPlaying) {
                        // Stops the source directly rather than through Stop, since the delayed
                        // start was already cancelled above.
                        MusicsAudioSource.DOFade(0, PauseFadeInDuration)
                            .SetUpdate(true)
                            .OnComplete(MusicsAudioSource.Stop);
                    }
                }
            });
            GameMessenger.AddEventListener(UI.UILevelPopupController.HideEN, delegate {
                var lastShownContent = UI.UILevelPopupController.Instance.LastShownContent;
                if (MusicsAudioSource != null
                    && lastShownContent != null
                    && lastShownContent.Type == UI.UILevelPopupContentType.Menu
                    && ((UI.UILevelMenuPopup) lastShownContent).CurrentContext == UI.UILevelMenuPopup.LevelMenuContext.Pause) {
                    // Resumes with a fresh fade-in; the DOKill in StartWithFade also cancels a
                    // pause fade still running, so its Stop callback cannot silence the resumed
                    // music.
                    StartWithFade();
                }
            });
        }

        private void Awake() {
            InitializeEvents();
            ApplyCurrentClip();
        }
    }
}
