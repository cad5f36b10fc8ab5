/*
 * Counts gem pickups toward a progressive mission. Once started, each gem-collected message
 * increments the stored progress counter, and the mission finishes when the counter reaches the
 * target. StartMission subscribes before the base class computes the target from the pass count.
 * FinishMission unsubscribes before the base class clears progress and reports completion.
 */
using Classes.Core;
using Classes.Impl.Levels.Chunks.Environment;
using UnityEngine;

namespace Classes.Impl.Missions.Impl
{
    [CreateAssetMenu(fileName = "CollectGemsMission", menuName = "WaterCave/Missions/CollectGems")]
    public class CollectGemsMission : ProgressiveMissionBase
    {
        public override MissionName Name => MissionName.CollectGems;

        private void OnGemCollected(Gem g)
        {
            IncrementCurrentAmountAndCheckIfFinished();
        }

        public override void StartMission(int previousPassedMissions, bool isNewMission)
        {
            // The listener lives only between StartMission and FinishMission, so a finished
            // mission stops counting gems.
            GameMessenger.AddEventListener<Gem>(Gem.CollectedEN, OnGemCollected);
            base.StartMission(previousPassedMissions, isNewMission);
        }

        public override void FinishMission()
        {
            GameMessenger.RemoveEventListener<Gem>(Gem.CollectedEN, OnGemCollected);
            base.FinishMission();
        }

        public override string ToString()
        {
            return "COLLECT " + TargetAmount + " GEMS";
        }
    }
}
