/*
 * Builds a playable level from metadata by instantiating chunk prefabs in order under this object,
 * then drives the camera's height through a normalized depth where 0 is the top of the level and 1
 * the bottom. SetupLevel must run before BeginLevel. BeginLevel can first play a preview tween
 * from depth 1 to 0, then either activates the level at once or shows a tutorial popup whose
 * completion activates it after a delay. During play, Update moves the camera toward the lowest
 * fluid contact or toward the scrollbar value, and turns chunk GameObjects on or off by their
 * overlap with the camera view or with fluid grid cells. Per-item state strings live in a static
 * dictionary keyed by item index, so they carry over to the next Level instance until a
 * level-completed event clears them.
 */
namespace Classes.Impl.Levels
{
    #region Using Directives

    using Classes.Core;
    using Classes.Core.States;
    using Classes.Core.Storage;
    using Classes.Core.Utils.Extensions;
    using Classes.Impl.Fluid;
    using Classes.Impl.Levels.Chunks;
    using Classes.Impl.Levels.Chunks.Environment;
    using Classes.Impl.Levels.Skins;
    using Classes.Impl.Levels.UI;
    using Classes.Impl.Levels.UpsideDown;
    using Classes.Impl.Voxels;
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    #endregion

    public class Level : FluidInteractableBehaviour
    {
        #region Fields

        // Setup
        public const string LevelBecameUpsideDownEN = "LevelBecameUpsideDown";
        /// <summary>
        /// Only bypasses the already-shown database check; ForceNoTutorial still wins, and the
        /// first-attempt and HasTutorial conditions still apply.
        /// </summary>
        public bool ForceShowTutorial = false;
        public const string LevelSetupCompletedEN = "LevelSetupCompleted";
        public const string LevelSetupStartedEN = "LevelSetupStarted";
        public float UpsideDownFlipDelay = 1f;
        public float TutorialShowDelay = 2f;
        public float TutorialHidedActivationDelay = 0.7f;
        /// <summary>
        /// Defaults to true, so ShouldShowTutorial stays false unless this is turned off on the
        /// component.
        /// </summary>
        public bool ForceNoTutorial = true;

        // Depth
        public const string LevelStartedEN = "LevelStarted";
        float _currentCameraDepth;
        public float ManualLevelScrollingSmoothTime = 0.2f;
        float manualScrollingVelocity;
        float previousLevelScrollbarValue;
        /// <summary>
        /// Starts at a large sentinel so the first fluid contact below it is taken as the lowest
        /// point; after that it only decreases for this instance.
        /// </summary>
        float minFluidYPosition = 9999f;
        /// <summary>
        /// Normalized camera depth of minFluidYPosition, used as the base target for
        /// auto-scrolling.
        /// </summary>
        float maxFluidDepth;
        /// <summary>
        /// A contact must be lower than the stored minimum by more than this before the minimum and
        /// target depth are updated, which filters out tiny jitter.
        /// </summary>
        public float AutoScrollingMinThreshold = 0.0002f;
        public float AutoScrollingSmoothTime = 1f;
        float autoScrollingSmoothVelocity;
        /// <summary>
        /// Gap between the camera depth and the fluid depth, captured when fluid syncing starts, so
        /// the camera keeps its relative position instead of jumping to the fluid.
        /// </summary>
        float currentAutoScrollingCameraDepthOffset;

        // Level Preview
        public const string LevelPreviewStartedEN = "LevelPreviewStarted";
        public const string LevelPreviewFinishedEN = "LevelPreviewFinished";
        public Ease LevelPreviewEase;
        public float LevelPreviewSpeed;
        public float LevelPreviewDelay = 0.8f;
        /// <summary>
        /// Applied as the preview tween's timeScale by SkipPreview; 3 plays the rest of the preview
        /// three times faster.
        /// </summary>
        public float LevelPreviewSkipTimeScale = 3f;
        /// <summary>
        /// Defaults to true, which makes ShouldShowLevelPreview true regardless of attempt counts.
        /// </summary>
        public bool ForceShowPreview = true;
        public bool LevelPreviewCullingEnabled;

        // Culling
        bool isCullingEnabled;
        /// <summary>
        /// World-unit margin added above and below each chunk's anchors before the overlap tests in
        /// UpdateCullingIfNeeded.
        /// </summary>
        public float CullingCameraThreshold = 0.4f;

        // Activation
        public const string LevelActivatedEN = "LevelActivated";
        public const string LevelDeactivatedEN = "LevelDeactivated";

        #endregion

        #region Static

        public static bool IsCurrentLevelExist => LevelsController.Instance.CurrentLevel != null;

        public static Level Current => LevelsController.Instance.CurrentLevel;

        #endregion

        #region Setup

        public LevelMetadata Metadata { get; private set; }

        public List<Chunk> Chunks { get; private set; }

        #endregion

        #region Upside Down

        public bool IsUpsideDownLevel => this.Metadata.IsUpsideDown;

        /// <summary>
        /// Fixed at false, so StartLevelPreview takes its immediate branch.
        /// </summary>
        public bool ShouldShowUpsideDownGlitchBeforePreview => false;

        /// <summary>
        /// The sign of the orthographic size sets the orientation: the absolute value keeps the
        /// magnitude and a negative value flips the view for upside-down levels.
        /// </summary>
        void PrepareUpsideDownLevelIfNeeded()
        {
            FluidController.Instance.SetFluidRenderMode(FluidController.FluidType.Water);
            GameplayController.Instance.Camera.orthographicSize = Mathf.Abs(GameplayController.Instance.Camera.orthographicSize) * (this.Metadata.IsUpsideDown ? -1 : 1);

            GameScheduler.ScheduleInNextFrame(() =>
                                              {
                                                  // Broadcast only when a preview is shown, because
                                                  // SetupLevelPreview already broadcasts this event
                                                  // when there is no preview.
                                                  if (this.IsUpsideDownLevel && this.ShouldShowLevelPreview) GameMessenger.Broadcast(Level.LevelBecameUpsideDownEN);
                                              }, 3);
        }

        #endregion

        #region Tutorial

        public bool IsFirstAttempt => LevelsController.Instance.CurrentLevelAttemptsAmount == 0;

        public bool IsFirstAttemptInThisSession => LevelsController.Instance.TotalAttemptsInThisSession == 0;

        public bool IsFirstAttemptOrFirstAttemptInThisSession => this.IsFirstAttempt || this.IsFirstAttemptInThisSession;

        /// <summary>
        /// Returns an empty key for levels without a tutorial; ShouldShowTutorial checks
        /// HasTutorial first, so the empty key is never looked up there.
        /// </summary>
        string CurrentTutorialDatabaseKey
        {
            get
            {
                if (!this.Metadata.HasTutorial) return string.Empty;

                return this.Metadata.TutorialId + "HasBeenShown";
            }
        }

        /// <summary>
        /// Example: ForceNoTutorial false, first attempt, TutorialId set and the flag not yet
        /// stored gives true; once OnTutorialCompleted stores the flag it gives false unless
        /// ForceShowTutorial is set.
        /// </summary>
        public bool ShouldShowTutorial => !this.ForceNoTutorial && this.IsFirstAttemptOrFirstAttemptInThisSession && this.Metadata.HasTutorial && (!GameDatabaseController.Database.ContainsKey(this.CurrentTutorialDatabaseKey) || this.ForceShowTutorial);

        /// <summary>
        /// Storing the flag stops the tutorial from showing again; activation then waits
        /// TutorialHidedActivationDelay seconds.
        /// </summary>
        void OnTutorialCompleted()
        {
            GameDatabaseController.Database.AddFlag(this.CurrentTutorialDatabaseKey);

            GameScheduler.Schedule(this.TutorialHidedActivationDelay, () =>
                                                                      {
                                                                          this.ActivateLevel();
                                                                      });
        }

        void ShowTutorial()
        {
            // The popup receives OnTutorialCompleted as its callback, so closing the tutorial is
            // what activates the level on this path.
            UILevelTutorialPopup.TutorialPopupModel tutorialPopupModel = new UILevelTutorialPopup.TutorialPopupModel(this.Metadata.TutorialId, this.OnTutorialCompleted);
            UILevelPopupController.Instance.Show(UILevelPopupContentType.Tutorial, tutorialPopupModel);
        }

        void ShowTutorialDelayed()
        {
            GameScheduler.Schedule(this.TutorialShowDelay, this.ShowTutorial);
        }

        #endregion

        #region Level Item Data

        public List<LevelItemBase> LevelItems { get; private set; }

        /// <summary>
        /// Static, so it is shared by every Level instance. Its keys are indices into LevelItems,
        /// which only match across instances if the child hierarchy yields items in the same order.
        /// </summary>
        public static Dictionary<int, string> ItemsStateData = new Dictionary<int, string>();

        /// <summary>
        /// IndexOf gives -1 for an item not in the list, and SetLevelItemState never stores -1, so
        /// such items report no state.
        /// </summary>
        public bool HasStateForItem(LevelItemBase item) => ItemsStateData.ContainsKey(this.LevelItems.IndexOf(item));

        public void SetLevelItemState(LevelItemBase item, string state)
        {
            int key = this.LevelItems.IndexOf(item);

            // Skips items that are not in LevelItems (index -1) instead of storing a key that
            // could never be restored.
            if (key >= 0 && key < this.LevelItems.Count) ItemsStateData[key] = state;
        }

        void ClearLevelItemsStateData()
        {
            ItemsStateData.Clear();
        }

        void SetupLevelItems()
        {
            // The order returned here defines the dictionary keys used by the state methods.
            this.LevelItems = new List<LevelItemBase>(this.GetComponentsInChildren<LevelItemBase>());

            // Removed again in OnDestroy through ShutdownLevelItems.
            GameMessenger.AddEventListener(LevelsController.LevelCompletedEN, this.ClearLevelItemsStateData);

            // Restores saved states by index; keys outside the list and destroyed items are
            // skipped, so stale entries do no harm.
            if (ItemsStateData != null)
                foreach (KeyValuePair<int, string> kvp in ItemsStateData)
                {
                    if (kvp.Key < this.LevelItems.Count && kvp.Key >= 0)
                    {
                        LevelItemBase item = this.LevelItems[kvp.Key];

                        if (item == null)
                        {
                            Debug.Log("restore state item is null");
                            continue;
                        }

                        item.LoadState(kvp.Value);
                    }
                }

            // The current skin is applied after states are restored, to every non-null item.
            LevelSkin currentSkin = LevelSkinsController.Instance.CurrentSkin;

            if (currentSkin != null)
                foreach (LevelItemBase levelItem in this.LevelItems)
                {
                    if (levelItem != null)
                        levelItem.ApplyLevelSkin(currentSkin);
                }
        }

        void ShutdownLevelItems()
        {
            GameMessenger.RemoveEventListener(LevelsController.LevelCompletedEN, this.ClearLevelItemsStateData);
        }

        #endregion

        #region Level Setup

        /// <summary>
        /// The order of steps matters: chunks must exist before SetupInitialDepth, because depth
        /// math reads their top and bottom anchors.
        /// </summary>
        public void SetupLevel(LevelMetadata meta)
        {
            GameMessenger.Broadcast(Level.LevelSetupStartedEN);

            this.Metadata = meta;

            this.Chunks = new List<Chunk>();

            for (int i = 0; i < meta.ChunksIndexes.Count; i++)
            {
                int chunkIndex = meta.ChunksIndexes[i];
                // A negative index marks an X-flipped chunk, and the absolute value selects the
                // prefab. Example: -3 places prefab 3 flipped, or unflipped if the controller does
                // not support flipping. Index 0 can never be flipped.
                bool isXFlipped = chunkIndex < 0;

                if (!LevelsController.Instance.SupportsChunksXFlipping) isXFlipped = false;

                chunkIndex = Mathf.Abs(chunkIndex);

                var chunkPrefab = LevelsController.Instance.ChunksPrefabs[chunkIndex].gameObject;
                var chunkObj = UnityEngine.Object.Instantiate(chunkPrefab);

                Chunk chunk = chunkObj.GetComponent<Chunk>();
                chunk.transform.parent = this.transform;
                // Each chunk is placed relative to the one before it; the first gets null.
                chunk.Positionate(i == 0 ? null : this.Chunks[i - 1], isXFlipped);

                this.Chunks.Add(chunk);
            }

            this.SetupInitialDepth();
            this.SetupLevelItems();
            this.SetupLevelPreview();
            this.PrepareUpsideDownLevelIfNeeded();

            GameMessenger.Broadcast(Level.LevelSetupCompletedEN);
        }

        /// <summary>
        /// Turns culling on and starts following the fluid; scrollbar input only takes over after
        /// the player moves it, which clears that flag.
        /// </summary>
        void BeginLevelInternal()
        {
            bool shouldShowTutorial = this.ShouldShowTutorial;
            this.IsCullingEnabled = true;
            this.ShouldSyncCurrentDepthWithFluidDepth = true;

            if (!shouldShowTutorial)
                this.ActivateLevel();
            else
                this.ShowTutorialDelayed();

            // From here the scrollbar drives the camera depth instead of mirroring it.
            UILevelScrollbar.Instance.SetBehaviour(UILevelScrollbar.LevelScrollbarBehaviour.ControlLevelDepth);
        }

        /// <summary>
        ///     Starts playing the level.
        /// </summary>
        public void BeginLevel()
        {
            // Digging stays off during the preview; ActivateLevel turns it back on. LevelStartedEN
            // is broadcast at once, before any preview ends, with a flag telling whether a preview
            // runs.
            bool withPreview = false;

            if (this.ShouldShowLevelPreview)
            {
                withPreview = true;
                VoxelMapDiggingController.Instance.IsDiggingEnabled = false;
                this.StartLevelPreview(this.BeginLevelInternal);
            }
            else
            {
                this.BeginLevelInternal();
            }

            GameMessenger.Broadcast(Level.LevelStartedEN, withPreview);
        }

        #endregion

        #region Level Depth

        /// <summary>
        /// Null when there are no chunks; the depth conversions below need SetupLevel to have built
        /// at least one chunk.
        /// </summary>
        public Transform TopAnchor => this.Chunks.FirstOrDefault()?.TopAnchor;

        public Transform BottomAnchor => this.Chunks.LastOrDefault()?.BottomAnchor;

        /// <summary>
        /// Setting the depth moves the camera immediately; SmoothDamp callers and the preview tween
        /// all work through this setter.
        /// </summary>
        public float CurrentCameraDepth
        {
            get => this._currentCameraDepth;

            set
            {
                this._currentCameraDepth = value;
                GameplayController.Instance.Camera.transform.SetPositionY(this.GetCameraYPositionForLevelDepth(this._currentCameraDepth));
            }
        }

        void SetupInitialDepth()
        {
            // A first attempt (overall or in this session) starts at the bottom, depth 1,
            // otherwise at the top, depth 0.
            this.CurrentCameraDepth = this.IsFirstAttemptOrFirstAttemptInThisSession ? 1 : 0;
            this.ShouldSyncCurrentDepthWithFluidDepth = false;

            UILevelScrollbar.Instance.Setup();
        }

        /// <summary>
        /// Example: top anchor y 10, bottom anchor y -30, half view height 5: minY 5, maxY -25,
        /// levelHeight 30, and depth 0.5 gives 5 - 15 = -10.
        /// </summary>
        public float GetCameraYPositionForLevelDepth(float depth01)
        {
            Bounds bounds = GameplayController.Instance.Camera.OrthographicBounds();
            float minY = this.TopAnchor.transform.position.y - bounds.extents.y;
            float maxY = this.BottomAnchor.transform.position.y + bounds.extents.y;
            float levelHeight = minY - maxY;
            float interpolatedHeightCoordinate = levelHeight * depth01;

            return minY - interpolatedHeightCoordinate;
        }

        /// <summary>
        /// Inverse of GetCameraYPositionForLevelDepth. With the numbers above, y -10 gives (5 + 10)
        /// / 30 = 0.5; extraBounds 0.2 widens the clamp to -0.2..1.2.
        /// </summary>
        public float GetCameraDepthForYPosition(float yPosition, float extraBounds = 0f)
        {
            Bounds bounds = GameplayController.Instance.Camera.OrthographicBounds();
            float topEdge = this.TopAnchor.transform.position.y - bounds.extents.y;
            float bottomEdge = this.BottomAnchor.transform.position.y + bounds.extents.y;
            float levelHeight = topEdge - bottomEdge;

            return Mathf.Clamp((topEdge - yPosition) / levelHeight, -extraBounds, 1f + extraBounds);
        }

        /// <summary>
        /// Ignored unless the level is previewing or active. The value is stored as the scroll
        /// target, and fluid syncing stops so the two movers do not fight.
        /// </summary>
        public void OnLevelScrollbarValueChanged(float newValue)
        {
            if (!this.IsPreviewingLevel && !this.IsLevelActivated) return;

            if (UILevelScrollbar.Instance.CurrentBehaviour == UILevelScrollbar.LevelScrollbarBehaviour.ControlLevelDepth)
            {
                this.ShouldSyncCurrentDepthWithFluidDepth = false;
                this.previousLevelScrollbarValue = newValue;
                this.MoveToLevelScrollbarDepthIfNeeded();
            }
        }

        void MoveToLevelScrollbarDepthIfNeeded()
        {
            if (UILevelScrollbar.Instance.CurrentBehaviour != UILevelScrollbar.LevelScrollbarBehaviour.ControlLevelDepth) return;

            // The two per-frame movers exclude each other through this flag.
            if (this.ShouldSyncCurrentDepthWithFluidDepth) return;

            if (!this.IsLevelActivated) return;

            // SmoothDamp eases toward the stored scrollbar value, and because Update calls this
            // every frame the camera keeps moving after input stops.
            float result = Mathf.SmoothDamp(this.CurrentCameraDepth, this.previousLevelScrollbarValue, ref this.manualScrollingVelocity, this.ManualLevelScrollingSmoothTime);
            this.CurrentCameraDepth = Mathf.Clamp(result, 0f, 1f);
        }

        #endregion

        #region Unity Callbacks

        public override bool IsCollisionDetectionEnabled => true;

        public bool ShouldSyncCurrentDepthWithFluidDepth { get; private set; }

        void MoveToMaxFluidDepthIfNeeded()
        {
            if (this.IsLevelActivated && this.ShouldSyncCurrentDepthWithFluidDepth)
            {
                // Target is the fluid depth plus the captured offset, so a camera that was above
                // the fluid stays the same distance above it.
                float result = Mathf.SmoothDamp(this.CurrentCameraDepth, (this.maxFluidDepth + this.currentAutoScrollingCameraDepthOffset), ref this.autoScrollingSmoothVelocity, this.AutoScrollingSmoothTime);

                this.CurrentCameraDepth = Mathf.Clamp(result, 0f, 1f);
                // Mirrors the camera depth on the scrollbar; if this raised
                // OnLevelScrollbarValueChanged, that handler would turn fluid syncing off again.
                UILevelScrollbar.Instance.SetValueFromDepthWithoutCallback(this.CurrentCameraDepth);
            }
        }

        /// <summary>
        /// Tracks the lowest fluid contact. The depth clamp is widened by the offset's size so
        /// fluid depth plus offset can still reach 0 or 1.
        /// </summary>
        public override bool HandleFluidGlobalContact(Oni.Contact c)
        {
            if (c.point.y < this.minFluidYPosition - this.AutoScrollingMinThreshold)
            {
                this.minFluidYPosition = c.point.y;
                this.maxFluidDepth = this.GetCameraDepthForYPosition(this.minFluidYPosition, Mathf.Abs(this.currentAutoScrollingCameraDepthOffset));

                // The offset is only captured when syncing begins. Example: camera at 0.2 after
                // manual scrolling, fluid at 0.5 gives offset -0.3, so the target stays at 0.2 and
                // then follows the fluid down.
                if (!this.ShouldSyncCurrentDepthWithFluidDepth) this.currentAutoScrollingCameraDepthOffset = this.CurrentCameraDepth - this.maxFluidDepth;

                this.ShouldSyncCurrentDepthWithFluidDepth = true;
            }

            return false;
        }

        #endregion

        #region Level Preview

        public bool ShouldShowLevelPreview => this.IsFirstAttemptOrFirstAttemptInThisSession || this.ForceShowPreview;

        public bool IsPreviewingLevel { get; private set; }

        public Tween CurrentPreviewingTween { get; private set; }

        /// <summary>
        /// Without a preview, orientation and the upside-down event apply at once; with a preview
        /// the camera is set upright here.
        /// </summary>
        void SetupLevelPreview()
        {
            if (!this.ShouldShowLevelPreview)
            {
                int mod = this.IsUpsideDownLevel ? -1 : 1;
                Camera.main.orthographicSize = Mathf.Abs(Camera.main.orthographicSize) * mod;

                if (this.IsUpsideDownLevel) GameMessenger.Broadcast(Level.LevelBecameUpsideDownEN);

                return;
            }

            Camera.main.orthographicSize = Mathf.Abs(Camera.main.orthographicSize);
        }

        /// <summary>
        /// Speeds up the running tween rather than stopping it, so its OnComplete chain still runs.
        /// </summary>
        public void SkipPreview()
        {
            if (!this.IsPreviewingLevel) return;

            if (this.CurrentPreviewingTween == null) return;

            this.CurrentPreviewingTween.timeScale = this.LevelPreviewSkipTimeScale;
        }

        public void StartLevelPreview() => this.StartLevelPreview(null);

        private void DoStartLevelPreview(Action onComplete)
        {
            this.IsPreviewingLevel = true;
            // If preview culling is off, the setter reactivates every chunk so the whole level is
            // visible.
            this.IsCullingEnabled = this.LevelPreviewCullingEnabled;

            UILevelScrollbar.Instance.SetBehaviour(UILevelScrollbar.LevelScrollbarBehaviour.SyncWithLevelDepth);

            this.CurrentCameraDepth = 1f;
            // Speed-based, so LevelPreviewSpeed is depth units per second and longer levels do not
            // take longer to traverse. SetUpdate(true) makes the tween ignore Time.timeScale.
            this.CurrentPreviewingTween = DOTween.To(() => this.CurrentCameraDepth,
                                                     value => { this.CurrentCameraDepth = value; }, 0f, this.LevelPreviewSpeed)
                                                 .SetSpeedBased()
                                                 .SetDelay(this.LevelPreviewDelay)
                                                 .SetEase(this.LevelPreviewEase)
                                                 .SetUpdate(true)
                                                 .OnComplete(() =>
                                                             {
                                                                 this.IsCullingEnabled = true;

                                                                 this.CurrentPreviewingTween = null;
                                                                 this.IsPreviewingLevel = false;
                                                                 // The completion callback (BeginLevelInternal from
                                                                 // BeginLevel) runs before LevelPreviewFinishedEN is
                                                                 // broadcast.
                                                                 onComplete?.Invoke();
                                                                 GameMessenger.Broadcast(Level.LevelPreviewFinishedEN);
                                                             });

            GameMessenger.Broadcast(Level.LevelPreviewStartedEN);
        }

        public void StartLevelPreview(Action onComplete)
        {
            // Puts the camera at the bottom right away, so it is already in place during the
            // tween's start delay.
            this.CurrentCameraDepth = 1f;

            if (!this.ShouldShowUpsideDownGlitchBeforePreview)
            {
                this.DoStartLevelPreview(onComplete);
                return;
            }

            GameScheduler.Schedule(this.UpsideDownFlipDelay, () =>
                                                             {
                                                                 UpsideDownGlitchEffect.Instance.StartGlitchEffectWithCameraFlipping(() =>
                                                                                                                                     {
                                                                                                                                         GameMessenger.Broadcast(Level.LevelBecameUpsideDownEN);
                                                                                                                                     },
                                                                                                                                     () =>
                                                                                                                                     {
                                                                                                                                         this.DoStartLevelPreview(onComplete);
                                                                                                                                     });
                                                             });
        }

        #endregion

        #region Level Activation

        public bool IsLevelActivated { get; private set; }

        public void ActivateLevel(bool isResuming = false)
        {
            VoxelMapDiggingController.Instance.IsDiggingEnabled = true;
            this.IsLevelActivated = true;

            // Every chunk receives the same resuming flag.
            foreach (Chunk chunk in this.Chunks)
                chunk.Activate(isResuming);

            GameMessenger.Broadcast(Level.LevelActivatedEN);
        }

        public void DeactivateLevel()
        {
            this.IsLevelActivated = false;
            GameMessenger.Broadcast(Level.LevelDeactivatedEN);
        }

        #endregion

        #region Culling

        public bool IsCullingEnabled
        {
            get => this.isCullingEnabled;

            set
            {
                this.isCullingEnabled = value;

                // Turning culling off reactivates every chunk so none stay hidden. Turning it on
                // changes nothing until the next UpdateCullingIfNeeded. Assigning false before
                // SetupLevel has built Chunks fails.
                if (!this.isCullingEnabled)
                {
                    foreach (Chunk chunk in this.Chunks)
                    {
                        chunk.gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// A chunk stays active if its padded band overlaps the camera's vertical range or any
        /// fluid grid cell. SetActive is only called when the state actually changes.
        /// </summary>
        void UpdateCullingIfNeeded()
        {
            if (!this.IsCullingEnabled) return;

            if (this.Chunks == null)
            {
                Debug.Log("UpdateCulling(): Chunks == null");
                return;
            }

            Bounds cameraBounds = GameplayController.Instance.Camera.OrthographicBounds();
            Oni.GridCell[] fluidGridCells = FluidController.Instance.CurrentFluidGridCells;

            for (int i = 0; i < this.Chunks.Count; i++)
            {
                Chunk chunk = this.Chunks[i];

                bool previousStateActive = chunk.gameObject.activeSelf;
                bool currentStateActive = false;
                float chunkBottomEdgeY = chunk.BottomAnchor.position.y - this.CullingCameraThreshold;
                float chunkTopEdgeY = chunk.TopAnchor.position.y + this.CullingCameraThreshold;

                // Put chunk next to a camera
                if (cameraBounds.center.y - cameraBounds.extents.y < chunkTopEdgeY && cameraBounds.center.y + cameraBounds.extents.y > chunkBottomEdgeY)
                    currentStateActive = true;

                // Or put chunk next to the fluid
                if (!currentStateActive && fluidGridCells != null)
                    for (int j = 0; j < fluidGridCells.Length; j++)
                    {
                        Oni.GridCell fluidCell = fluidGridCells[j];

                        // Each fluid cell's band extends size / 1.5 from its center, wider than
                        // the cell itself; a cell of height 0.3 covers center ± 0.2.
                        float fluidCellBottom = fluidCell.center.y - fluidCell.size.y / 1.5f;
                        float fluidCellTop = fluidCell.center.y + fluidCell.size.y / 1.5f;

                        if (fluidCellBottom < chunkTopEdgeY && fluidCellTop > chunkBottomEdgeY)
                        {
                            currentStateActive = true;
                            break;
                        }
                    }

                if (previousStateActive && !currentStateActive)
                    chunk.gameObject.SetActive(false);

                else if (!previousStateActive && currentStateActive)
                    chunk.gameObject.SetActive(true);
            }
        }
  
        #endregion

        #region Unity Callbacks

        /// <summary>
        /// Camera movement runs before culling, so culling tests the camera position for this
        /// frame.
        /// </summary>
        void Update()
        {
            this.MoveToMaxFluidDepthIfNeeded();
            this.MoveToLevelScrollbarDepthIfNeeded();
            this.UpdateCullingIfNeeded();
        }

        /// <summary>
        /// Unsubscribes the level-completed listener added in SetupLevelItems.
        /// </summary>
        void OnDestroy()
        {
            this.ShutdownLevelItems();
        }

        #endregion
    }
}
