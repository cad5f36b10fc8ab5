/*
 * Checks the order in which MissionsController hands out missions, using four progressive missions
 * built in code and a saved level number set before the controller starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Classes.Core.Storage;
using Classes.Impl.Levels;
using Classes.Impl.Missions;
using Classes.Impl.Missions.Impl;
using Classes.Impl.VirtualCurrency;
using UnityEngine;
using Xunit;

/// <summary>The order missions come in.</summary>
public class MissionTests
{
    // levelNumber: LevelsController's saved, zero-based level (its Start never runs here).
    static MissionsController BuildMissions(int levelNumber, List<int> order, params MissionBase[] missions)
    {
        GameDatabaseController.Database.SetInt("Levels.CurrentLevelNumber", levelNumber);
        var go = new GameObject("Missions", typeof(LevelsController), typeof(VirtualCurrencyController));
        // Deactivating first delays the added controller's Awake until SetActive(true), so the
        // mission list and the pregenerated order are in place when it starts.
        go.SetActive(false);
        var controller = go.AddComponent<MissionsController>();
        controller.AllMissions = missions.ToList();
        controller.PreGeneratedMissionsIndexes = order;
        go.SetActive(true);
        return controller;
    }

    static T Mission<T>() where T : ProgressiveMissionBase
    {
        var mission = ScriptableObject.CreateInstance<T>();
        // Each mission asks for 5 more per mission, capped at 12.
        mission.IncreasePerMission = 5;
        mission.MaxAmount = 12;
        return mission;
    }

    [Fact]
    public void MissionsStartFromTheirLevelInTheirOrder() => Isolated.Run(nameof(OrderBody));

    static void OrderBody()
    {
        MissionBase[] all = { Mission<CollectGemsMission>(), Mission<ExplodeTNTsMission>(), Mission<ReachLevelMission>(), Mission<UseTubesMission>() };
        MissionsController missions = BuildMissions(1, new List<int> { 2, 0, 3 }, all);
        missions.StartNewMissionIfNeeded();
        Assert.Null(missions.CurrentMission); // below MinLevelToStartMission (2)

        GameDatabaseController.Database.SetInt("Levels.CurrentLevelNumber", 2);
        var picks = new List<int>();
        // Eight picks: three from the pregenerated list, then five after it runs out.
        for (int i = 0; i < 8; i++)
        {
            missions.StartNewMissionIfNeeded();
            // Records which entry of all was picked, then finishes it so the next call starts a
            // new one.
            picks.Add(Array.IndexOf(all, missions.CurrentMission));
            missions.CurrentMission.FinishMission();
        }
        Assert.Equal(new[] { 2, 0, 3 }, picks.Take(3)); // the pregenerated order, its last entry too
        Assert.True(picks.Skip(3).Distinct().Count() > 1, "then random missions: " + string.Join(",", picks));
    }
}
