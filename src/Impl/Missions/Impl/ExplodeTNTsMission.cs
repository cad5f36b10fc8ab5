/*
 * Counts TNT explosions toward a progressive mission. While started, it receives every
 * explosive-exploded message but advances the stored progress counter only for TNT, and it
 * finishes once the target amount is reached. Listening begins in StartMission before the base
 * computes the target, and ends in FinishMission before the base clears progress and notifies the
 * controller.
 */
using Classes.Core;
using Classes.Impl.Levels.Chunks.Environment;
using UnityEngine;

namespace Classes.Impl.Missions.Impl
{
    [CreateAssetMenu(fileName = "ExplodeTNTsMission", menuName = "WaterCave/Missions/ExplodeTNTs")]
    public class ExplodeTNTsMission : ProgressiveMissionBase
    {
        public override MissionName Name => MissionName.ExplodeTNTs;

        private void OnExplosiveExploded(Explosive e)
        {
            // Other explosive types are ignored: they neither advance progress nor finish the
            // mission.
            if (e.Type == Explosive.ExplosiveType.Tnt)
            {
                IncrementCurrentAmountAndCheckIfFinished();
            }
        }

        public override void StartMission(int previousPassedMissions, bool isNewMission)
        {
            GameMessenger.AddEventListener<Explosive>(Explosive.ExplodedEN, OnExplosiveExploded);
            base.StartMission(previousPassedMissions, isNewMission);
        }

        public override void FinishMission()
        {
            GameMessenger.RemoveEventListener<Explosive>(Explosive.ExplodedEN, OnExplosiveExploded);
            base.FinishMission();
        }

        public override string ToString()
        {
            return "EXPLODE " + TargetAmount + " BOMBS";
        }
    }
}
