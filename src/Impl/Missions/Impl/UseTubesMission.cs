/*
 * A mission asset that counts filled input tubes. While the mission runs, each
 * "InputTubeFilledBase" message carrying an InputTube adds to its progress through the base class,
 * and ToString shows TargetAmount as the goal.
 */
using Classes.Core;
using Classes.Impl.Levels.Chunks.Environment;
using Classes.Impl.Levels.Chunks.Environment.TubeSystem;
using UnityEngine;

namespace Classes.Impl.Missions.Impl
{
    [CreateAssetMenu(fileName = "UseTubesMission", menuName = "WaterCave/Missions/UseTubes")]
    public class UseTubesMission : ProgressiveMissionBase
    {
        public override MissionName Name => MissionName.UseTubes;

        /// <summary>
        /// The tube argument is ignored, so every fill counts, including repeated fills of the same
        /// tube.
        /// </summary>
        private void OnTubeFilled( InputTube tube )
        {
            this.IncrementCurrentAmountAndCheckIfFinished();
        }

        /// <summary>
        /// Listening starts with the mission and stops in FinishMission, so fills outside an active
        /// mission are not counted.
        /// </summary>
        public override void StartMission( int previousPassedMissions, bool isNewMission )
        {
            GameMessenger.AddEventListener<InputTube>( "InputTubeFilledBase", this.OnTubeFilled );
            base.StartMission( previousPassedMissions, isNewMission );
        }
        
        public override void FinishMission()
        {
            GameMessenger.RemoveEventListener<InputTube>( "InputTubeFilledBase", this.OnTubeFilled );
            base.FinishMission();
        }

        public override string ToString()
        {
            return $"USE {TargetAmount} TUBES";
        }
    }
}
