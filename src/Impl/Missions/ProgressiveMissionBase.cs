using Classes.Core;
using Classes.Core.Storage;
using UnityEngine;

namespace Classes.Impl.Missions
{
    // For missions which can have a lot of difficulty 'rounds', for example, collect 5 gems, collect 10 gems, collect 15 gems
    public abstract class ProgressiveMissionBase : MissionBase
    {
        /// <summary>
        /// Targets grow by IncreasePerMission per earlier pass and are capped at MaxAmount.
        /// </summary>
        public int IncreasePerMission;   // each N of passedMissions are giving bonus to target amounts
        public int MaxAmount;

        /// <summary>
        /// All progressive missions share one stored counter, so switching missions carries over
        /// progress unless it was removed first.
        /// </summary>
        public override int CurrentAmount
        {
            get
            {
                return GameDatabaseController.Database.GetInt("Missions.Progressive.CurrentAmount");
            }
            set
            {
                GameDatabaseController.Database.SetInt("Missions.Progressive.CurrentAmount", value);
            }
        }
        public override int TargetAmount { get; set; }

        protected virtual int CalculateTargetAmount(int previousPassedMissions)
        {
            // Result is (passes + 1) * IncreasePerMission, clamped. With increase 5 and max 20,
            // passes 0 through 5 give 5, 10, 15, 20, 20, 20.
            return Mathf.Clamp(IncreasePerMission + previousPassedMissions * IncreasePerMission, IncreasePerMission, MaxAmount);
        }

        protected void IncrementCurrentAmountAndCheckIfFinished()
        {
            CurrentAmount++;

            // Uses >= so a counter restored above a lower target still finishes. Any further
            // increments after finishing call FinishMission again, which pays again.
            if (CurrentAmount >= TargetAmount)
            {
                FinishMission();
            }
            OnMissionStateChanged();
        }

        public override void StartMission(int previousPassedMissions, bool isNewMission)
        {
            // The target must be set before subclasses and listeners read it. It is not stored, so
            // it is recomputed on every start.
            TargetAmount = CalculateTargetAmount(previousPassedMissions);
            base.StartMission(previousPassedMissions, isNewMission);
        }

        public override void FinishMission()
        {
            GameDatabaseController.Database.RemoveKey("Missions.Progressive.CurrentAmount");    // Removing current missions progress amount every 'mission finished' is pretty ok for now, because there is no 'saving unfinished (partially-done) missions' contracts right now.
            base.FinishMission();
        }
    }
}
