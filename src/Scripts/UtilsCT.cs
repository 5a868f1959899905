/*
 * Overrides unit data through triggers: each method creates one trigger, named from the shared
 * counter m_CurrentCTTriggerIndex so names stay distinct, and adds its SetUnitData effects to it.
 */
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
    // Each change of a unit type's data is one trigger of its own, run at once.
    private void UtilsCT_ForcePlayerPopCosts(int nPopCost, List<string> units)
    {
        CreateTrigger("UtilsCT_PopCosts_" + m_CurrentCTTriggerIndex++, true, true);
        // Starts at 1, so player 0 keeps its pop costs; every listed unit of each other player
        // gets nPopCost.
        for (int iPlayer = 1; iPlayer < cNumberPlayers; iPlayer++)
        {
            foreach (string szUnit in units)
            {
                TriggerEffect_SetUnitData(iPlayer, szUnit, "PopCost", nPopCost);
            }
        }
    }

    private void UtilsCT_ModifyUnitHealth(int playerId, string szUnit, float fHitpoints)
    {
        CreateTrigger("UtilsCT_Health_" + m_CurrentCTTriggerIndex++, true, true);
        TriggerEffect_SetUnitData(playerId, szUnit, "Hitpoints", fHitpoints);
    }

    // One value a damage type: hack, pierce, crush, divine.
    private void UtilsCT_ModifyUnitRangedDPS(int playerId, string szUnit, float fHack, float fPierce, float fCrush, float fDivine)
    {
        // All four values go on this one trigger, so they apply together.
        CreateTrigger("UtilsCT_RangedDPS_" + m_CurrentCTTriggerIndex++, true, true);
        TriggerEffect_SetUnitData(playerId, szUnit, "RangedDPS Hack", fHack);
        TriggerEffect_SetUnitData(playerId, szUnit, "RangedDPS Pierce", fPierce);
        TriggerEffect_SetUnitData(playerId, szUnit, "RangedDPS Crush", fCrush);
        TriggerEffect_SetUnitData(playerId, szUnit, "RangedDPS Divine", fDivine);
    }
}
