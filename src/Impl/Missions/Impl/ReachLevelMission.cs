/*
 * A mission asset that counts completed levels. While the mission runs, each "LevelCompleted"
 * message adds to its progress through the base class, and ToString shows TargetAmount as the
 * goal.
 */
using Classes.Core;
using UnityEngine;

namespace Classes.Impl.Missions.Impl
{
    [CreateAssetMenu(fileName = "ReachLevelMission", menuName = "WaterCave/Missions/ReachLevel")]
    public class ReachLevelMission : ProgressiveMissionBase
    {
        public override MissionName Name => MissionName.ReachLevel;
        
        public int ReachLevelAdd;

        public override string ToString()
        {
            return $"FINISH {TargetAmount} LEVELS";
        }

        private void OnLevelCompleted()
        {
            this.IncrementCurrentAmountAndCheckIfFinished();
        }
        
        /// <summary>
        /// The listener is added here and removed in FinishMission, so levels completed outside an
        /// active mission are not counted.
        /// </summary>
        public override void StartMission( int previousPassedMissions, bool isNewMission )
        {
            GameMessenger.AddEventListener( "LevelCompleted", this.OnLevelCompleted );
            base.StartMission( previousPassedMissions, isNewMission );
        }

        public override void FinishMission()
        {
            GameMessenger.RemoveEventListener( "LevelCompleted", this.OnLevelCompleted );
            base.FinishMission();
        }
    }
}
