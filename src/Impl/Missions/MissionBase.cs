/*
 * Defines the contract for mission assets: a name, current and target amounts, and hooks the
 * controller calls to start, update each frame and finish. Only FinishMission has behaviour, which
 * is to report completion to the MissionsController singleton, so overrides must call the base.
 */
using Classes.Core;
using UnityEngine;

namespace Classes.Impl.Missions
{
    public abstract class MissionBase : ScriptableObject
    {
        public abstract MissionName Name { get; }
        public abstract int CurrentAmount { get; set; }
        public abstract int TargetAmount { get; set; }

        public virtual void OnMissionStateChanged()
        {

        }

        public virtual void StartMission(int previousPassedMissions, bool isNewMission)
        {

        }

        public virtual void UpdateMission()
        {

        }

        public virtual void FinishMission()
        {
            MissionsController.Instance.OnCurrentMissionFinished();
        }
    }
}
