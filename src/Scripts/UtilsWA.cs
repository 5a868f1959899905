/*
 * Builds timed triggers that spawn enemy armies and send them to targets. UnitDataSet pairs a unit
 * name with a count, and WaveDataSet holds the values UtilsWA_SpawnWave takes plus a wave index.
 * Both spawn methods name their armies and triggers from the shared counter m_CurrentGroupIndex,
 * so names from waves and transports stay distinct.
 */
using System.Collections.Generic;

public class UnitDataSet
{
    public readonly string Unit;
    public readonly int Count;
    public UnitDataSet(string unit, int count)
    {
        Unit = unit;
        Count = count;
    }
}

public class WaveDataSet
{
    public readonly int WaveIndex;
    public readonly List<UnitDataSet> UnitData;
    public readonly int GroupCount;
    public readonly float GroupInterval;
    public readonly List<string> SpawnLocList;
    public readonly List<string> TargetLocList;
    public WaveDataSet(int waveIndex, List<UnitDataSet> unitData, int groupCount, float groupInterval, List<string> spawnLocList, List<string> targetLocList)
    {
        WaveIndex = waveIndex;
        UnitData = unitData;
        GroupCount = groupCount;
        GroupInterval = groupInterval;
        SpawnLocList = spawnLocList;
        TargetLocList = targetLocList;
    }
}

public partial class RMScript : RandomMap
{
    // nGroupCount groups, one every fGroupInterval from fTime while the attack is not complete; the groups take the
    // spawn and target locations in turn, and each attack-moves to its target as an army of its own.
    private void UtilsWA_SpawnWave(float fTime, int playerId, List<UnitDataSet> units, int nGroupCount, float fGroupInterval, List<string> spawnLocs, List<string> targetLocs)
    {
        // Groups spawn at fTime + iGroup * fGroupInterval; with 60, 30 and three groups that is
        // 60, 90 and 120, and two spawn locations are used as 0, 1, 0.
        for (int iGroup = 0; iGroup < nGroupCount; iGroup++)
        {
            string szName = "UtilsWA_Group_" + m_CurrentGroupIndex++;
            int nArmy = CreateArmy(playerId, szName);
            CreateTrigger(szName);
            TriggerCondition_Timer(fTime + iGroup * fGroupInterval);
            // A group whose time comes after ATTACK_COMPLETE is set to 1 never spawns.
            TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);
            foreach (var unitData in units)
            {
                // An empty spawnLocs or targetLocs makes the modulo divide by zero once
                // nGroupCount is above 0.
                TriggerEffect_ArmyCreate(playerId, nArmy, unitData.Unit, unitData.Count, spawnLocs[iGroup % spawnLocs.Count]);
            }
            TriggerEffect_ArmyMove(playerId, nArmy, targetLocs[iGroup % targetLocs.Count], "true");
        }
    }

    // At fTime the boat appears and sails to the unload location; once it is there, its cargo lands and attack-moves to the target.
    private void UtilsWA_SpawnTransport(float fTime, int playerId, string szBoat, List<UnitDataSet> cargo, List<string> spawnLocs, List<string> unloadLocs, List<string> targetLocs)
    {
        // Chosen once and shared by both triggers, so the landing check watches the place the boat
        // sails to.
        string szUnloadLoc = unloadLocs[RandInt(0, unloadLocs.Count - 1)];
        string szName = "UtilsWA_Transport_" + m_CurrentGroupIndex++;
        int nBoatArmy = CreateArmy(playerId, szName + "_Boat");
        int nCargoArmy = CreateArmy(playerId, szName + "_Cargo");

        CreateTrigger(szName);
        TriggerCondition_Timer(fTime);
        TriggerEffect_ArmyCreate(playerId, nBoatArmy, szBoat, 1, spawnLocs[RandInt(0, spawnLocs.Count - 1)]);
        TriggerEffect_ArmyMove(playerId, nBoatArmy, szUnloadLoc, "false");

        CreateTrigger(szName + "_Landing");
        // The landing trigger also waits for fTime; its area test counts any szBoat unit of the
        // player within 10 of the spot, not only this army's boat.
        TriggerCondition_Timer(fTime);
        TriggerCondition_UnitsInAreaOfPosition(szUnloadLoc, playerId, szBoat, 10.0f, ">", 0);
        foreach (var unitData in cargo)
        {
            // Cargo is created at the unload location rather than taken out of the boat; neither
            // trigger checks ATTACK_COMPLETE.
            TriggerEffect_ArmyCreate(playerId, nCargoArmy, unitData.Unit, unitData.Count, szUnloadLoc);
        }
        TriggerEffect_ArmyMove(playerId, nCargoArmy, targetLocs[RandInt(0, targetLocs.Count - 1)], "true");
    }
}
