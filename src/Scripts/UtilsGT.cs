using System;

public partial class RMScript : RandomMap
{
    private int _gtTier;

    // The player tier from the player's level, clamped to the levels this map knows.
    private void UtilsGT_PreInit()
    {
        // A missing PlayerLevel counts as 20. Levels outside 20 to 40 are pulled in, so 10 becomes
        // 20 and 50 becomes 40.
        int nPlayerLevel = Math.Clamp(VariableGet("PlayerLevel", _gtStartingPlayerLevel), _gtStartingPlayerLevel, _gtMaxPlayerLevel);
        // With integer division, level 33 gives (33 − 20) / 5 = 2.
        _gtTier = (nPlayerLevel - _gtStartingPlayerLevel) / _gtLevelsPerTier;
        Info("UtilsGT PreInit: PlayerLevel[" + nPlayerLevel + "] Tier[" + _gtTier + "]");
    }

    private void UtilsGT_Init()
    {
        CreateTrigger("UtilsGT_Init_" + _gtCurrentTrackingIndex++, true, true);
        TriggerEffect_QuestVarSet(_gtPlayerTier, _gtTier);
    }

    // Gaia's guardians get the stats of the player's tier, the top tier when legendary.
    private void ModifyGuardians(bool bIsLegendary)
    {
        // Legendary takes the last HP index, so the three stat arrays must keep the same length.
        int nTier = bIsLegendary ? _gtNuggetHp.Length - 1 : _gtTier;
        CreateTrigger("UtilsGT_Guardians_" + _gtCurrentTrackingIndex++, true, true);
        TriggerEffect_SetUnitData(0, "Guardian", "Hitpoints", _gtNuggetHp[nTier]);
        TriggerEffect_SetUnitData(0, "Guardian", "MeleeDPS", _gtNuggetMeleeDps[nTier]);
        TriggerEffect_SetUnitData(0, "Guardian", "RangedDPS", _gtNuggetRangedDps[nTier]);
    }

    private void SetMapLighting(bool bIsRepeat)
    {
        SetLighting(bIsRepeat ? "Dusk" : "Day");
    }

    // Day and night in turn, each for 300 s: each trigger, once its time is up, sets its lighting and starts the other.
    private void SetDayNightCycle(bool bIsRepeat)
    {
        SetMapLighting(bIsRepeat);
        // Only the night trigger starts active. The day trigger, created last, is current, so the
        // next three lines go to it.
        int nNightTrigger = CreateTrigger("UtilsGT_Night", true, false);
        int nDayTrigger = CreateTrigger("UtilsGT_Day", false, false);
        TriggerCondition_Timer(300.0f);
        TriggerEffect_SetLighting(bIsRepeat ? "Dusk" : "Day", 30.0f);
        TriggerEffect_FireEvent(nNightTrigger);
        // From here the lines go to the night trigger. After 300 s it turns to night and fires the
        // day trigger.
        SwitchToTrigger(nNightTrigger);
        TriggerCondition_Timer(300.0f);
        TriggerEffect_SetLighting(bIsRepeat ? "DarkNight" : "Night", 30.0f);
        TriggerEffect_FireEvent(nDayTrigger);
    }

    // The AI players of the team deal more damage the harder the mode; nothing changes in the normal mode.
    private void AddDPSHandlers(bool bIsRepeat, bool bIsElite, bool bIsLegendary, int nTeam)
    {
        // Legendary wins over elite, and elite wins over repeat.
        float fDamage = bIsLegendary ? 1.5f : bIsElite ? 1.25f : bIsRepeat ? 1.1f : 1.0f;
        if (fDamage == 1.0f)
        {
            return;
        }

        // The loop starts at 1, so player 0 is skipped.
        for (int iPlayer = 1; iPlayer < cNumberPlayers; iPlayer++)
        {
            if (GetPlayerTeam(iPlayer) == nTeam && !IsPlayerHuman(iPlayer))
            {
                CreateTrigger("UtilsGT_DPS_P" + iPlayer, true, true);
                TriggerEffect_SetUnitData(iPlayer, "Military", "DamageMultiplier", fDamage);
            }
        }
    }
}
