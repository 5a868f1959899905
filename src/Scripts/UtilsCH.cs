/*
 * Keeps per-civ tables of military buildings and units, and turns a player's civ into unit names,
 * tech ids and building names for the triggers. The player's civ name is looked up in
 * m_CivNameArray, and that index selects the row in every other per-civ table and the name prefix.
 * Core_GetCivUnitBySubType maps a FactorySubType to the civ's building through
 * m_MILITARY_FACTORIES, then picks a unit trained there within an age range, widening the range
 * when nothing matches. UtilsCH_UpgradeTech builds one trigger that activates the age techs up to
 * a given age, read through UtilsCH_GetAgeTechID.
 */
using System;
using System.Collections.Generic;

// The order is the one of m_MILITARY_FACTORIES' entries.
public enum FactorySubType { ARC01, CAV01, CAV02, INF01, INF02, FORT, SIE01, PALI, SPC01, SPC02 }

public enum EnumGameOfUnit { Early, Mid, Late }

public enum MiscTechType { TechWAL, TechTOW }

public class RandomInfo
{
    public int MinAge;
    public int MaxAge;
    public FactorySubType ThisFactory;
}

public class TechLevelSet
{
    /// <summary>
    /// Highest age UtilsCH_UpgradeTech brings the civ to; every age from 1 up to this one is
    /// activated.
    /// </summary>
    public readonly int Age;
    public TechLevelSet(int age) { Age = age; }
}

public class CivUnitInfo
{
    public readonly string UnitType;
    /// <summary>
    /// Must equal a UnitProductionType in the civ's row of m_MILITARY_FACTORIES for
    /// Core_GetCivUnitBySubType to find the unit.
    /// </summary>
    public readonly string SubType;
    /// <summary>
    /// Ages run 1 to 4 in the tables; a unit is picked only when this lies inside the requested
    /// range.
    /// </summary>
    public readonly int MinAge;
    public readonly bool IsAdvisor;
    public CivUnitInfo(string unitType, string subType, int minAge, bool isAdvisor = false)
    {
        UnitType = unitType;
        SubType = subType;
        MinAge = minAge;
        IsAdvisor = isAdvisor;
    }
}

public class CivFactoryInfo
{
    public string UnitProductionType;
}

public partial class RMScript : RandomMap
{
    /// <summary>
    /// Index-aligned with m_CivPrefixArray and with the rows of m_MILITARY_FACTORIES and
    /// m_MILITARY_UNITS; index 5, Norse, is the one UtilsCH_GetMiscTechByTypeAndAge tests for.
    /// </summary>
    private string[] m_CivNameArray = new string[] { "Greek", "Egyptian", "Celtic", "Persian", "Babylonian", "Norse" };
    /// <summary>
    /// Prepended to unit and building names, so the Greek "Inf_Hoplite" becomes "Gr_Inf_Hoplite".
    /// </summary>
    private string[] m_CivPrefixArray = new string[] { "Gr_", "Eg_", "Ce_", "Pe_", "Ba_", "No_" };

    // Per civ, the unit production type of each FactorySubType: the building that trains its units.
    private CivFactoryInfo[][] m_MILITARY_FACTORIES = new CivFactoryInfo[][]
    {
        UtilsCH_Factories("Range Stable Stable Barracks Barracks Fortress SiegeWorks Fortress Temple Temple"),
        UtilsCH_Factories("Range Stable Stable Barracks Barracks Migdol SiegeWorks Migdol Temple Temple"),
        UtilsCH_Factories("Range Stable Stable Barracks Barracks Fortress SiegeWorks Fortress Grove Grove"),
        UtilsCH_Factories("Range Stable Stable Barracks RoyalBarracks Fortress SiegeWorks Palace Temple Temple"),
        UtilsCH_Factories("Range Stable Stable Barracks Barracks Fortress SiegeWorks SiegeWorks Temple Temple"),
        UtilsCH_Factories("Range Stable GreatHall Longhouse Longhouse HillFort SiegeWorks HillFort Temple Temple"),
    };

    /// <summary>
    /// Per civ, each unit with the building that trains it and the first age it can be picked in; a
    /// subtype whose building no entry names yields nothing, as the Greek "Temple".
    /// </summary>
    private CivUnitInfo[][] m_MILITARY_UNITS = new CivUnitInfo[][]
    {
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Hoplite", "Barracks", 1), new CivUnitInfo("Inf_Hypaspist", "Barracks", 2), new CivUnitInfo("Inf_Phalangite", "Barracks", 3),
            new CivUnitInfo("Arc_Toxotes", "Range", 1), new CivUnitInfo("Arc_Peltast", "Range", 2), new CivUnitInfo("Arc_Gastraphetes", "Range", 4),
            new CivUnitInfo("Cav_Hippeus", "Stable", 1), new CivUnitInfo("Cav_Prodromos", "Stable", 3), new CivUnitInfo("Cav_Hetairoi", "Stable", 3, true), new CivUnitInfo("Cav_Cataphract", "Stable", 4),
            new CivUnitInfo("Sie_Lithobolos", "SiegeWorks", 3), new CivUnitInfo("Sie_Helepolis", "SiegeWorks", 4), new CivUnitInfo("Inf_Myrmidon", "Fortress", 3),
        },
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Spearman", "Barracks", 1), new CivUnitInfo("Inf_Axeman", "Barracks", 2),
            new CivUnitInfo("Arc_Slinger", "Range", 1), new CivUnitInfo("Arc_Archer", "Range", 2),
            new CivUnitInfo("Cav_Camel", "Stable", 1), new CivUnitInfo("Cav_Chariot", "Stable", 3), new CivUnitInfo("Cav_WarElephant", "Stable", 4),
            new CivUnitInfo("Inf_Khopesh", "Migdol", 3), new CivUnitInfo("Cav_Medjay", "Migdol", 4),
            new CivUnitInfo("Spc_Priest", "Temple", 3), new CivUnitInfo("Spc_HighPriest", "Temple", 3, true),
            new CivUnitInfo("Sie_SiegeTower", "SiegeWorks", 3), new CivUnitInfo("Sie_Catapult", "SiegeWorks", 4),
        },
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Swordsman", "Barracks", 1), new CivUnitInfo("Inf_Spearman", "Barracks", 2), new CivUnitInfo("Inf_Champion", "Barracks", 4),
            new CivUnitInfo("Arc_Slinger", "Range", 1), new CivUnitInfo("Arc_Skirmisher", "Range", 2),
            new CivUnitInfo("Cav_Horseman", "Stable", 2), new CivUnitInfo("Cav_Chariot", "Stable", 3), new CivUnitInfo("Cav_Chieftain", "Stable", 3, true),
            new CivUnitInfo("Spc_Druid", "Grove", 1), new CivUnitInfo("Spc_Bard", "Grove", 2),
            new CivUnitInfo("Sie_Ram", "SiegeWorks", 3), new CivUnitInfo("Sie_Catapult", "SiegeWorks", 4), new CivUnitInfo("Inf_Fianna", "Fortress", 4),
        },
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Spearman", "Barracks", 1), new CivUnitInfo("Inf_Sparabara", "Barracks", 2), new CivUnitInfo("Inf_Immortal", "RoyalBarracks", 3),
            new CivUnitInfo("Arc_Archer", "Range", 1), new CivUnitInfo("Arc_Slinger", "Range", 3),
            new CivUnitInfo("Cav_Scout", "Stable", 1), new CivUnitInfo("Cav_Lancer", "Stable", 2), new CivUnitInfo("Cav_CamelArcher", "Stable", 3, true), new CivUnitInfo("Cav_Cataphract", "Stable", 4),
            new CivUnitInfo("Sie_Ram", "SiegeWorks", 3), new CivUnitInfo("Sie_Catapult", "SiegeWorks", 4), new CivUnitInfo("Cav_WarElephant", "Palace", 4),
        },
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Spearman", "Barracks", 1), new CivUnitInfo("Inf_ShieldBearer", "Barracks", 2), new CivUnitInfo("Inf_Sapper", "Barracks", 3), new CivUnitInfo("Inf_RoyalGuard", "Barracks", 4),
            new CivUnitInfo("Arc_Slinger", "Range", 1), new CivUnitInfo("Arc_Bowman", "Range", 2),
            new CivUnitInfo("Cav_Lancer", "Stable", 1), new CivUnitInfo("Arc_MountedArcher", "Stable", 2), new CivUnitInfo("Arc_ChariotArcher", "Stable", 3), new CivUnitInfo("Arc_WarChariot", "Stable", 4),
            new CivUnitInfo("Spc_Priest", "Temple", 2), new CivUnitInfo("Sie_SiegeTower", "SiegeWorks", 3),
        },
        new CivUnitInfo[]
        {
            new CivUnitInfo("Inf_Spearman", "Longhouse", 1), new CivUnitInfo("Inf_Axeman", "Longhouse", 2), new CivUnitInfo("Inf_Huscarl", "Longhouse", 3),
            new CivUnitInfo("Inf_Hirdman", "Longhouse", 4), new CivUnitInfo("Inf_Berserker", "Longhouse", 4, true),
            new CivUnitInfo("Arc_Bowman", "Range", 1), new CivUnitInfo("Arc_Skirmisher", "Range", 2),
            new CivUnitInfo("Cav_Raider", "Stable", 1), new CivUnitInfo("Cav_Jarl", "Stable", 3), new CivUnitInfo("Cav_Scout", "GreatHall", 1),
            new CivUnitInfo("Sie_Ballista", "SiegeWorks", 3), new CivUnitInfo("Sie_Ram", "SiegeWorks", 4), new CivUnitInfo("Inf_Hersir", "HillFort", 3),
        },
    };

    /// <summary>
    /// Static because a field initializer cannot call instance methods; names are split on single
    /// spaces and taken by position, so the n-th name belongs to the n-th FactorySubType.
    /// </summary>
    private static CivFactoryInfo[] UtilsCH_Factories(string szProductionTypes)
    {
        return Array.ConvertAll(szProductionTypes.Split(' '), szType => new CivFactoryInfo { UnitProductionType = szType });
    }

    // Unknown civs fall back to the first one, as Core_GetCivUnitBySubTypeNoAdvisors does.
    private int UtilsCH_GetCivIndex(int playerId)
    {
        // Array.LastIndexOf gives -1 for a civ not in m_CivNameArray, which Math.Max turns into 0.
        return Math.Max(0, Array.LastIndexOf(m_CivNameArray, GetPlayerCiv(playerId)));
    }

    // The pick of Core_GetCivUnitBySubTypeNoAdvisors, advisors included.
    private string Core_GetCivUnitBySubType(int playerId, FactorySubType subType, int nMinAge, int nMaxAge)
    {
        // Clamps the lower bound to at least 1 and at most nMaxAge, so 0 to 3 searches 1 to 3 and
        // 3 to 2 searches 2 to 2.
        nMinAge = Math.Min(Math.Max(nMinAge, 1), nMaxAge);
        int nCivIndex = UtilsCH_GetCivIndex(playerId);
        // The enum value indexes the civ's factory row; SIE01 (6) gives "SiegeWorks" for every
        // civ.
        string szProductionType = m_MILITARY_FACTORIES[nCivIndex][(int)subType].UnitProductionType;
        var validUnitTypes = new List<string>();
        foreach (var unit in m_MILITARY_UNITS[nCivIndex])
        {
            if (unit.SubType == szProductionType && unit.MinAge >= nMinAge && unit.MinAge <= nMaxAge)
            {
                validUnitTypes.Add(m_CivPrefixArray[nCivIndex] + unit.UnitType);
            }
        }

        if (validUnitTypes.Count > 0)
        {
            return validUnitTypes[RandInt(0, validUnitTypes.Count - 1)];
        }
        // For an exact age, step down one age at a time: Greek SIE01 at 2 to 2 finds nothing, so 1
        // to 1 is tried.
        if (nMinAge == nMaxAge && nMinAge > 1)
        {
            return Core_GetCivUnitBySubType(playerId, subType, nMinAge - 1, nMinAge - 1);
        }
        // Widens to every age; continuing the example, 1 to 1 is exact but not above 1, so 1 to 4
        // is searched and gives Gr_Sie_Lithobolos or Gr_Sie_Helepolis.
        if (nMinAge != 1 || nMaxAge != 4)
        {
            return Core_GetCivUnitBySubType(playerId, subType, 1, 4);
        }
        // Reached only when the full range 1 to 4 has no unit for the building, as for Greek
        // SPC01, whose "Temple" no Greek entry names.
        return "INVALID";
    }

    private bool UtilsCH_IsCivMatching(int playerId, int nCivIndex)
    {
        // Unlike UtilsCH_GetCivIndex there is no fallback: an unknown civ gives -1 and matches no
        // index.
        return Array.LastIndexOf(m_CivNameArray, GetPlayerCiv(playerId)) == nCivIndex;
    }

    // Age 1 is the civ's start tech, ages 2 to 4 its age-up techs.
    private int UtilsCH_GetAgeTechID(int playerId, int nAge)
    {
        int nCivIndex = UtilsCH_GetCivIndex(playerId);
        // Age-up columns start at age 2, so age 3 reads column 1.
        return nAge == 1 ? m_TechData_Start[nCivIndex] : m_TechData_Age[nCivIndex, nAge - 2];
    }

    private int UtilsCH_GetMiscTechByTypeAndAge(int playerId, MiscTechType type, int nAge)
    {
        // One id per age from 1 to 4; TechWAL ignores the civ, and for TechTOW the Norse row
        // differs from every other civ's.
        int[] techs = type == MiscTechType.TechWAL ? new int[] { 53, 53, 54, 54 }
            : UtilsCH_IsCivMatching(playerId, 5 /* Norse */) ? new int[] { 268, 1502, 1503, 1504 } : new int[] { 268, 57, 58, 59 };
        // nAge outside 1 to 4 indexes past the array and throws.
        return techs[nAge - 1];
    }

    // One trigger that brings the player's civ to the set's age; with bUseTime it waits for fTime.
    private void UtilsCH_UpgradeTech(int playerId, TechLevelSet set, float fTime, bool bUseTime = false)
    {
        int nCivIndex = UtilsCH_GetCivIndex(playerId);
        // The timer condition and every tech effect below attach to this trigger, so they must
        // follow its creation.
        CreateTrigger("UtilsCH_UpgradeTech_" + m_CurrentCHTriggerIndex++, true, !bUseTime);
        if (bUseTime)
        {
            TriggerCondition_Timer(fTime);
        }

        // Activates each age up to the target, not only the last: Age 3 sets the start tech and
        // the age 2 and 3 techs.
        for (int iAge = 1; iAge <= set.Age; iAge++)
        {
            TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, iAge), m_TechStatusActive);
            // -1 in m_TechData_DummyAge means the civ has no extra tech for that age.
            if (iAge > 1 && m_TechData_DummyAge[nCivIndex, iAge - 2] != -1)
            {
                TriggerEffect_SetTechStatus(playerId, m_TechData_DummyAge[nCivIndex, iAge - 2], m_TechStatusActive);
            }
        }
        // Logged when this method builds the trigger, not when the trigger fires after fTime.
        Info("UtilsCH UpgradeTech: Player[" + playerId + "] Age[" + set.Age + "]");
    }

    private string UtilsCH_GetFortress(int playerId)
    {
        // Unknown civs get the Greek prefix through UtilsCH_GetCivIndex, giving "Gr_Bld_Fortress".
        return m_CivPrefixArray[UtilsCH_GetCivIndex(playerId)] + "Bld_Fortress";
    }

    private string UtilsCH_GetGuardtower(int playerId)
    {
        return m_CivPrefixArray[UtilsCH_GetCivIndex(playerId)] + "Bld_GuardTower";
    }

    private string UtilsCH_GetUtilityBoat(int playerId)
    {
        return m_CivPrefixArray[UtilsCH_GetCivIndex(playerId)] + "Shp_UtilityBoat";
    }
}
