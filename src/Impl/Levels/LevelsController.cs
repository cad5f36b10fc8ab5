namespace Classes.Impl.Levels
{
    #region Using Directives

    using Classes.Core;
    using Classes.Core.External.Ads;
    using Classes.Core.Storage;
    using Classes.Impl.Fluid;
    using Classes.Impl.Levels.Chunks;
    using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
    using Classes.Impl.Levels.Testing;
    using Classes.Impl.Levels.UI;
    using Classes.Impl.Loading;
    using Classes.Impl.VirtualCurrency;
    using DG.Tweening;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using UnityEngine;

    #endregion

    /// <summary>
    /// Owns the level flow: which level is played, creating it behind the loading screen,
    /// completion, failure, retry, skip and resume.
    /// </summary>
    public class LevelsController : SingletonBehaviour<LevelsController>
    {
        #region Fields

        public const string LevelLoadingStartedEN = "LevelLoadingStarted";
        public const string PreviousLevelDeactivatedEN = "PreviousLevelDeactivated";
        public const string LevelCompletedEN = "LevelCompleted";
        public const string LevelFailedEN = "LevelFailed";
        public const string CurrentLevelResumedEN = "CurrentLevelResumed";

        const string LevelsDataResourceName = "Levels";
        const string CurrentLevelNumberKey = "Levels.CurrentLevelNumber";
        const string CurrentLevelAttemptsAmountKey = "Levels.CurrentLevelAttemptsAmount";

        // Data
        public Level LevelPrefab;
        public List<Chunk> ChunksPrefabs;
        public bool SupportsChunksXFlipping = true;
        public int LevelCompletedReward = 10;

        // Loading screen
        public CanvasGroup LoadingScreen;
        public float LoadingScreenFadeInDuration = 0.3f;
        public float LoadingScreenFadeOutDuration = 0.3f;
        bool isLevelLoading;
        bool isFirstLevelStarted;

        // Completion and failure
        public float LevelCompletedPopupDelay = 1f;
        public float FailDelay = 3f;
        public int SkipOfferedFromAttempt = 3;
        float stoppedEmittersTime;
        bool isCurrentLevelFailed;
        bool isCurrentLevelRevived;

        List<LevelMetadata> levelsData;

        #endregion

        #region Progress

        public Level CurrentLevel { get; private set; }

        /// <summary>
        /// Zero-based and saved; the level shown to the player is this plus one.
        /// </summary>
        public int CurrentLevelNumber
        {
            get => GameDatabaseController.Database.GetInt(CurrentLevelNumberKey);
            private set => GameDatabaseController.Database.SetInt(CurrentLevelNumberKey, value);
        }

        /// <summary>
        /// Earlier attempts of the current level, saved, so 0 means the first attempt.
        /// </summary>
        public int CurrentLevelAttemptsAmount
        {
            get => GameDatabaseController.Database.GetInt(CurrentLevelAttemptsAmountKey);
            private set => GameDatabaseController.Database.SetInt(CurrentLevelAttemptsAmountKey, value);
        }

        /// <summary>
        /// Level starts before the current one in this run.
        /// </summary>
        public int TotalAttemptsInThisSession { get; private set; }

        void AdvanceLevel()
        {
            this.CurrentLevelNumber++;
            this.CurrentLevelAttemptsAmount = 0;
        }

        #endregion

        #region Level Data

        /// <summary>
        /// Each line of the data file is "chunk indexes ; upright|upside-down ; tutorial id|none";
        /// empty lines and lines starting with # are skipped.
        /// </summary>
        static List<LevelMetadata> LoadLevelsData()
        {
            TextAsset asset = Resources.Load<TextAsset>(LevelsDataResourceName);
            List<LevelMetadata> levels = new List<LevelMetadata>();

            foreach (string rawLine in asset.text.Split('\n'))
            {
                string line = rawLine.Trim();

                if (line.Length == 0 || line.StartsWith("#")) continue;

                string[] fields = line.Split(';').Select(field => field.Trim()).ToArray();

                if (fields.Length != 3 || (fields[1] != "upright" && fields[1] != "upside-down"))
                    throw new FormatException("Levels data: bad line '" + line + "'");

                levels.Add(new LevelMetadata
                           {
                               ChunksIndexes = fields[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                                                        .Select(index => int.Parse(index, CultureInfo.InvariantCulture))
                                                        .ToList(),
                               IsUpsideDown = fields[1] == "upside-down",
                               TutorialId = fields[2] == "none" ? null : fields[2]
                           });
            }

            return levels;
        }

        int GetOrAddChunkPrefabIndex(Chunk chunk)
        {
            // A testing chunk that is not among the prefabs is added, because the level takes its
            // chunks from ChunksPrefabs by index.
            if (!this.ChunksPrefabs.Contains(chunk)) this.ChunksPrefabs.Add(chunk);

            return this.ChunksPrefabs.IndexOf(chunk);
        }

        /// <summary>
        /// Past the last entry the data repeats from the first; the testing modes replace the
        /// chunks with their own, unflipped, upright and without a tutorial.
        /// </summary>
        LevelMetadata CreateCurrentLevelMetadata()
        {
            if (this.levelsData == null) this.levelsData = LoadLevelsData();

            LevelMetadata entry = this.levelsData[this.CurrentLevelNumber % this.levelsData.Count];
            LevelMetadata metadata = new LevelMetadata
                                     {
                                         Number = this.CurrentLevelNumber + 1,
                                         ChunksIndexes = new List<int>(entry.ChunksIndexes),
                                         IsUpsideDown = entry.IsUpsideDown,
                                         TutorialId = entry.TutorialId
                                     };

            LevelsTestingController testing = LevelsTestingController.Instance;

            if (testing != null && testing.TestMode != LevelTestMode.None)
            {
                List<Chunk> chunks = testing.TestMode == LevelTestMode.SingleChunk ? new List<Chunk> { testing.SingleChunk } : testing.ChunksSequence;

                metadata.ChunksIndexes = chunks.Select(this.GetOrAddChunkPrefabIndex).ToList();
                metadata.IsUpsideDown = false;
                metadata.TutorialId = null;
            }

            return metadata;
        }

        #endregion

        #region Loading Screen

        void ShowLoadingScreen(bool withLoadingScreen, Action onShown)
        {
            if (!withLoadingScreen || this.LoadingScreen == null)
            {
                onShown();
                return;
            }

            if (!this.LoadingScreen.gameObject.activeSelf) this.LoadingScreen.alpha = 0f;

            this.LoadingScreen.gameObject.SetActive(true);
            this.LoadingScreen.blocksRaycasts = true;
            // Unscaled, because a popup has usually paused gameplay when a level is (re)started.
            this.LoadingScreen.DOFade(1f, this.LoadingScreenFadeInDuration).SetUpdate(true).OnComplete(() => onShown());
        }

        void HideLoadingScreen(Action onHidden)
        {
            if (this.LoadingScreen == null || !this.LoadingScreen.gameObject.activeSelf)
            {
                onHidden();
                return;
            }

            this.LoadingScreen.DOFade(0f, this.LoadingScreenFadeOutDuration)
                .SetUpdate(true)
                .OnComplete(() =>
                            {
                                this.LoadingScreen.blocksRaycasts = false;
                                this.LoadingScreen.gameObject.SetActive(false);
                                onHidden();
                            });
        }

        #endregion

        #region Level Creation

        void DestroyCurrentLevel()
        {
            if (this.CurrentLevel == null) return;

            this.CurrentLevel.DeactivateLevel();
            GameMessenger.Broadcast(LevelsController.PreviousLevelDeactivatedEN);

            Destroy(this.CurrentLevel.gameObject);
            this.CurrentLevel = null;
            this.TotalAttemptsInThisSession++;
        }

        /// <summary>
        /// The level is set up while the loading screen covers it and begins once the screen has
        /// faded out.
        /// </summary>
        void CreateAndStartCurrentLevel()
        {
            this.isLevelLoading = true;
            this.isCurrentLevelFailed = false;
            this.isCurrentLevelRevived = false;
            this.stoppedEmittersTime = 0f;

            LevelMetadata metadata = this.CreateCurrentLevelMetadata();

            Level level = Instantiate(this.LevelPrefab, this.transform);
            level.name = "Level " + metadata.Number;
            level.gameObject.SetActive(true);
            this.CurrentLevel = level;

            level.SetupLevel(metadata);

            this.HideLoadingScreen(() =>
                                   {
                                       this.isLevelLoading = false;
                                       level.BeginLevel();
                                   });
        }

        /// <summary>
        /// A retry is one more attempt of the current level; otherwise the current level starts
        /// from its first attempt and without the item states kept for retries.
        /// </summary>
        public void CreateAndStartCurrentLevelWithLoadingScreen(bool withLoadingScreen, Action onLoadingScreenShown, bool isRetry)
        {
            if (this.isLevelLoading) return;

            this.isLevelLoading = true;
            GameMessenger.Broadcast(LevelsController.LevelLoadingStartedEN);

            this.ShowLoadingScreen(withLoadingScreen, () =>
                                                      {
                                                          onLoadingScreenShown?.Invoke();
                                                          this.DestroyCurrentLevel();

                                                          if (isRetry)
                                                          {
                                                              this.CurrentLevelAttemptsAmount++;
                                                          }
                                                          else
                                                          {
                                                              this.CurrentLevelAttemptsAmount = 0;
                                                              Level.ItemsStateData.Clear();
                                                          }

                                                          this.CreateAndStartCurrentLevel();
                                                      });
        }

        /// <summary>
        /// Moves on to the next level without the completion reward or LevelCompleted.
        /// </summary>
        public void SkipCurrentLevel(Action onLoadingScreenShown)
        {
            this.CreateAndStartCurrentLevelWithLoadingScreen(true, () =>
                                                                   {
                                                                       this.AdvanceLevel();
                                                                       onLoadingScreenShown?.Invoke();
                                                                   }, false);
        }

        #endregion

        #region Completion

        void OnEndTubeFilled(EndTube tube)
        {
            Level level = this.CurrentLevel;

            // While a new level loads the old one can no longer complete.
            if (level == null || !level.IsLevelActivated || this.isLevelLoading) return;

            level.DeactivateLevel();
            GameMessenger.Broadcast(LevelsController.LevelCompletedEN);

            VirtualCurrencyController.Instance.Amount += this.LevelCompletedReward;
            this.AdvanceLevel();

            // The popup waits for the tube's fill effects; it shows the completed level's number.
            GameScheduler.Schedule(this.LevelCompletedPopupDelay, () =>
                                                                  {
                                                                      if (this.CurrentLevel == level)
                                                                          UILevelPopupController.Instance.Show(UILevelPopupContentType.LevelCompleted, level.Metadata.Number);
                                                                  });
        }

        #endregion

        #region Failure

        bool IsGodModeEnabled => LevelsTestingController.Instance != null && LevelsTestingController.Instance.IsGodModeEnabled;

        /// <summary>
        /// FluidEmitterBase sets an exhausted emitter's speed to 0; a level without emitters never
        /// counts as stopped.
        /// </summary>
        static bool AreEmittersStopped(Level level)
        {
            FluidEmitterBase[] emitters = level.GetComponentsInChildren<FluidEmitterBase>(true);

            return emitters.Length > 0 && emitters.All(emitter => emitter.ObiEmitter != null && emitter.ObiEmitter.speed <= 0f);
        }

        /// <summary>
        /// Counts scaled time, so the wait stops while gameplay is paused.
        /// </summary>
        void UpdateFailure()
        {
            Level level = this.CurrentLevel;

            if (level == null || !level.IsLevelActivated || this.isLevelLoading || this.IsGodModeEnabled || !AreEmittersStopped(level))
            {
                this.stoppedEmittersTime = 0f;
                return;
            }

            this.stoppedEmittersTime += Time.deltaTime;

            if (this.stoppedEmittersTime >= this.FailDelay) this.FailCurrentLevel();
        }

        void FailCurrentLevel()
        {
            this.stoppedEmittersTime = 0f;
            this.isCurrentLevelFailed = true;

            this.CurrentLevel.DeactivateLevel();
            GameMessenger.Broadcast(LevelsController.LevelFailedEN);

            AdsController.Instance.CurrentGameOverNumber++;
            UILevelPopupController.Instance.Show(UILevelPopupContentType.Menu, UILevelMenuPopup.LevelMenuContext.GameOver);
        }

        /// <summary>
        /// Revive once per attempt after a failure; skip from the SkipOfferedFromAttempt-th attempt
        /// of a level.
        /// </summary>
        public UILevelMenuPopup.RWShowContext GetRWShowContextForCurrentLevel()
        {
            if (this.CurrentLevel == null) return UILevelMenuPopup.RWShowContext.DontShow;

            if (this.isCurrentLevelFailed && !this.isCurrentLevelRevived) return UILevelMenuPopup.RWShowContext.Revive;

            if (this.CurrentLevelAttemptsAmount + 1 >= this.SkipOfferedFromAttempt) return UILevelMenuPopup.RWShowContext.Skip;

            return UILevelMenuPopup.RWShowContext.DontShow;
        }

        /// <summary>
        /// Activates the failed level again without restarting its emitters; the failure wait
        /// starts over.
        /// </summary>
        public void ResumeCurrentLevel()
        {
            if (this.CurrentLevel == null) return;

            this.isCurrentLevelFailed = false;
            this.isCurrentLevelRevived = true;
            this.stoppedEmittersTime = 0f;

            GameMessenger.Broadcast(LevelsController.CurrentLevelResumedEN);
            this.CurrentLevel.ActivateLevel(true);
        }

        #endregion

        #region Unity Callbacks

        void Awake()
        {
            GameMessenger.AddEventListener<EndTube>(EndTube.EndTubeFilledEN, this.OnEndTubeFilled);
        }

        void Start()
        {
            LoadingController.Instance.StartLoadingIfNeeded();
        }

        /// <summary>
        /// The first level is created once every loading component has finished.
        /// </summary>
        void Update()
        {
            if (!this.isFirstLevelStarted && LoadingController.Instance.IsLoadingFinished)
            {
                this.isFirstLevelStarted = true;
                this.CreateAndStartCurrentLevel();
            }

            this.UpdateFailure();
        }

        void OnDestroy()
        {
            GameMessenger.RemoveEventListener<EndTube>(EndTube.EndTubeFilledEN, this.OnEndTubeFilled);
        }

        #endregion
    }
}
