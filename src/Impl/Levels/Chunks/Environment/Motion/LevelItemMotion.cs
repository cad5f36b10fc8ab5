/*
 * Base for level objects that loop a DOTween motion forever. A subclass builds the tween in
 * CreateMotionTween, and StartMotion applies Ease and infinite loops of LoopType. In play mode
 * Start passes StartMotion to the scheduler with an argument of 5. Level completed and failed
 * events pause the tween, and the current-level-resumed event plays it again.
 */
using DG.Tweening;
using UnityEngine;

using Classes.Core.Utils.Extensions;

namespace Classes.Impl.Levels.Chunks.Environment.Motion {

    [ExecuteInEditMode]
    public abstract class LevelItemMotion : MonoBehaviour {
        public float Time = 1.0f;
        public Ease Ease = Ease.Linear;
        public LoopType LoopType = LoopType.Yoyo;
        
        public Tween Tween {
            get; private set;
        }

        public virtual void StartMotion()
        {
            Tween = CreateMotionTween();

            if (Tween != null) {
                Tween.SetEase(Ease)
                    .SetLoops(-1, LoopType);
            }
            
        }

        protected abstract Tween CreateMotionTween();

        private void Awake() {
            // Outside play mode this only prepares the object, as a kinematic Rigidbody2D plus an
            // Obi 2D rigidbody. The event listeners below are added in both modes and removed in
            // OnDestroy.
            if (!Application.isPlaying) {
                gameObject.GetOrAddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                gameObject.GetOrAddComponent<Obi.ObiRigidbody2D>();
            }
            Classes.Core.GameMessenger.AddEventListener(LevelsController.LevelCompletedEN, StopMotion);
            Classes.Core.GameMessenger.AddEventListener(LevelsController.LevelFailedEN, StopMotion);
            Classes.Core.GameMessenger.AddEventListener(LevelsController.CurrentLevelResumedEN, ResumeMotion);
        }

        private void OnDestroy() {
            Classes.Core.GameMessenger.RemoveEventListener(LevelsController.LevelCompletedEN, StopMotion);
            Classes.Core.GameMessenger.RemoveEventListener(LevelsController.LevelFailedEN, StopMotion);
            Classes.Core.GameMessenger.RemoveEventListener(LevelsController.CurrentLevelResumedEN, ResumeMotion);
        }

        /// <summary>
        /// Resume and stop do nothing until StartMotion has created a tween.
        /// </summary>
        public void ResumeMotion() {
            if (Tween != null) {
                Tween.Play();
            }
        }

        public void StopMotion()
        {
            if (Tween != null) {
                
                Tween.Pause();
            }
        }

        protected virtual void Start()
        {
            if (Application.isPlaying) {
                Classes.Core.GameScheduler.ScheduleInNextFrame(StartMotion, 5);
            }
            
        }

    }
}
