/*
 * Picks, starts and rewards missions across levels, and keeps the rank, the mission number and the
 * per-name pass counts in the game database. At each level setup it starts a mission if none
 * exists or if the current one finished during the previous level. A mission's finish calls
 * OnCurrentMissionFinished, which raises rank and number, pays the reward and broadcasts. Missions
 * are picked from a pre-generated index list, which is filled on Awake when empty, and then at
 * random; an assigned MissionToTest overrides both choices.
 */
using Classes.Core;
using Classes.Core.Storage;
using Classes.Core.Utils.Extensions;
using Classes.Impl.Levels;
using Classes.Impl.VirtualCurrency;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Classes.Impl.Missions
{
    // Only for Progressive missions right now!!
    public class MissionsController : SingletonBehaviour<MissionsController>
    {
        public const string CurrentMissionStartedEN = "CurrentMissionStarted";
        public const string CurrentMissionFinishedEN = "CurrentMissionFinished";

        #region Editor

        public List<MissionBase> AllMissions;
        public MissionBase MissionToTest;
        public List<int> PreGeneratedMissionsIndexes;
        [ContextMenu("PopulatePreGeneratedMissionsIndexes")]
        public void PopulatePreGeneratedMissionsIndexes()
        {
            PreGeneratedMissionsIndexes = new List<int>();
            const int preGeneratedMissionsCount = 200;
            for (int i = 0; i < preGeneratedMissionsCount; i++)
            {
                // The pick is stored as a position in AllMissions, so reordering that list changes
                // which mission each stored index names.
                var nonRecurringRandom = AllMissions.NonRecurringRandom();
                int indexToAdd = AllMissions.IndexOf(nonRecurringRandom);
                PreGeneratedMissionsIndexes.Add(indexToAdd);
            }
        }
        #endregion

        #region Data
        public int MinLevelToStartMission = 2;
        #endregion

        #region Main Properties
        public int CurrentRank
        {
            get
            {
                // A missing key is written as 0 on first read, so the rank starts at 0, which the
                // panel shows as RANK 1.
                if (!GameDatabaseController.Database.ContainsKey("Missions.CurrentRank"))
                {
                    GameDatabaseController.Database.SetInt("Missions.CurrentRank", 0);
                    return 0;
                }
                return GameDatabaseController.Database.GetInt("Missions.CurrentRank");
            }
            set
            {
                GameDatabaseController.Database.SetInt("Missions.CurrentRank", value);
            }
        }
        public MissionBase CurrentMission { get; private set; }
        /// <summary>
        /// Used as the index into PreGeneratedMissionsIndexes, so it decides which scheduled
        /// mission comes next.
        /// </summary>
        public int CurrentMissionNumber
        {
            get
            {
                if (!GameDatabaseController.Database.ContainsKey("Missions.CurrentMissionNumber"))
                {
                    GameDatabaseController.Database.SetInt("Missions.CurrentMissionNumber", 0);
                    return 0;
                }
                return GameDatabaseController.Database.GetInt("Missions.CurrentMissionNumber");
            }
            set
            {
                GameDatabaseController.Database.SetInt("Missions.CurrentMissionNumber", value);
            }
        }
        public bool HasCurrentMission => CurrentMission != null;

        public int MissionCompletedReward = 20;
        #endregion

        #region Gameplay
        /// <summary>
        /// Set when the current mission finishes and cleared at the end of the next level setup.
        /// That is how the setup knows to replace the mission.
        /// </summary>
        public bool IsCurrentMissionWasFinishedInCurrentLevel { get; private set; }

        /// <summary>
        /// Reached through MissionBase.FinishMission. For example, with rank 3, number 3 and reward
        /// 20, it leaves rank 4, number 4 and 20 more currency. The finished mission stays as
        /// CurrentMission until the next level setup replaces it.
        /// </summary>
        public void OnCurrentMissionFinished()
        {
            IsCurrentMissionWasFinishedInCurrentLevel = true;
            CurrentRank++;
            CurrentMissionNumber++;
            VirtualCurrencyController.Instance.Amount += MissionCompletedReward;

            GameMessenger.Broadcast(CurrentMissionFinishedEN);
        }
        #endregion

        public void StartNewMissionIfNeeded(bool isInitialCall = false)
        {
            // Below MinLevelToStartMission (default 2) nothing starts and CurrentMission stays
            // null, so every later level setup tries again.
            if (LevelsController.Instance.CurrentLevelNumber < MinLevelToStartMission)
            {
                return;
            }

            // Uses the pregenerated order while CurrentMissionNumber is within the list. From
            // there on it picks at random.
            MissionBase mission = CurrentMissionNumber < PreGeneratedMissionsIndexes.Count ? AllMissions[PreGeneratedMissionsIndexes[CurrentMissionNumber]] : AllMissions.NonRecurringRandom();
            // A test mission set in the inspector replaces whichever mission was scheduled.
            if (MissionToTest != null)
            {
                mission = MissionToTest;
            }
            if (mission == null)
            {
                Debug.LogError("StartNewMissionIfNeeded(): mission == null");
                return;
            }

            string missionNameString = mission.Name.ToString();
            // This per-name count sets the target. For example, IncreasePerMission 5 with a count
            // of 2 gives Clamp(5 + 2*5, 5, MaxAmount), which is 15.
            int previousPassedMissions = GameDatabaseController.Database.GetInt("Missions." + missionNameString + ".AmountOfPassedMissions");
            mission.StartMission(previousPassedMissions, true);
            CurrentMission = mission;
            // The initial start, made when no mission exists yet, leaves the stored count
            // unchanged. Later starts add one, so the next mission of the same name gets a higher
            // target.
            if (!isInitialCall)
            {
                GameDatabaseController.Database.SetInt("Missions." + missionNameString + ".AmountOfPassedMissions", previousPassedMissions + 1);   // Increment passed missions with the same name
            }
            GameMessenger.Broadcast(CurrentMissionStartedEN);
        }

        private void OnLevelSetupCompleted()
        {
            // An unfinished mission carries over to the next level. A new one is started only
            // after a finish or when none exists.
            if (IsCurrentMissionWasFinishedInCurrentLevel || CurrentMission == null)
            {
                StartNewMissionIfNeeded(isInitialCall: CurrentMission == null);
            }

            IsCurrentMissionWasFinishedInCurrentLevel = false;
        }

        private void OnLevelCompletedOrFailed()
        {
            
        }

        private void InitializeLevelCallbacks()
        {
            GameMessenger.AddEventListener(Level.LevelSetupCompletedEN, OnLevelSetupCompleted);
            GameMessenger.AddEventListener(LevelsController.LevelCompletedEN, OnLevelCompletedOrFailed);
            GameMessenger.AddEventListener(LevelsController.LevelFailedEN, OnLevelCompletedOrFailed);
        }

        private void Awake()
        {
            // An empty inspector list is filled at runtime with 200 picks, so
            // StartNewMissionIfNeeded has an order to index into.
            if (PreGeneratedMissionsIndexes == null || !PreGeneratedMissionsIndexes.Any())
            {
                Debug.LogWarning("Calling PopulatePreGeneratedMissionsIndexes on Awake");
                PopulatePreGeneratedMissionsIndexes();
            }
            InitializeLevelCallbacks();
        }

        private void Update()
        {
            // Missions receive per-frame updates only while a level exists and is activated.
            if (CurrentMission != null && Level.Current != null && Level.Current.IsLevelActivated)
            {
                CurrentMission.UpdateMission();
            }
        }
    }
}
