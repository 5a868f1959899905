/*
 * Builds a timed challenge map: it loads a scenario, applies difficulty flags read from map
 * variables, ages up and boosts the computer players, sets up waves, and wires quest triggers
 * around a Babylonian general and a transport boat. Main drives everything in order and stores the
 * flags in fields that the boost and unit-picking helpers read. The unit pickers form a chain.
 * Each per-civ method calls one GetRandomUnit overload, which asks
 * Core_GetCivUnitBySubTypeNoAdvisors for one candidate per factory entry and returns one of those
 * candidates at random. Trigger setup relies on call order: condition and effect calls take no
 * trigger id, so they attach to whichever trigger was last created or switched to.
 */
using System;
using System.Collections.Generic;

public partial class RMScript : RandomMap
{
    /// <summary>
    /// Difficulty flags, read once from map variables at the start of Main and passed on to the
    /// lighting, DPS, boost and guardian setup.
    /// </summary>
    private bool _bIsLegendary;
    private bool _bIsRepeat;
    private bool _bIsElite;
    /// <summary>
    /// True only when a CoopPlayerID variable was given and that player is human.
    /// </summary>
    private bool _isMapCoop;
    /// <summary>
    /// Falls back to player 1 when the MainPlayerID variable is missing.
    /// </summary>
    private int _mainPlayerId;
    private int _coopPlayerId;

    /// <summary>
    /// Strengthens every non-human player on team nTeam. Each fortress gets a health boost, and on
    /// legendary the fortresses and guard towers also get ranged DPS changes. Walls and towers are
    /// upgraded, and if requested the AI's ages advance on a timer. Main calls this only on repeat
    /// runs, with team 1 and upgradeTech false.
    /// </summary>
    void AddSpecialEnemyBoosts(bool bIsElite, bool bIsLegendary, int nTeam, bool upgradeTech)
    {
        // Starts at 1, so index 0 is never boosted, and stops before cNumberPlayers.
        for (int iPlayer = 1; iPlayer < cNumberPlayers; iPlayer++)
        {
            // Human players on the same team are skipped, so in co-op only computer allies receive
            // the boosts.
            if (GetPlayerTeam(iPlayer) == nTeam && !IsPlayerHuman(iPlayer))
            {
                // fortress
                UtilsCT_ModifyUnitHealth(iPlayer, UtilsCH_GetFortress(iPlayer), 15000.0f);
                // Only legendary changes fortress damage; elite and normal keep the plain health
                // increase.
                if (bIsLegendary)
                {
                    UtilsCT_ModifyUnitRangedDPS(iPlayer, UtilsCH_GetFortress(iPlayer), 0.0f, 0.5f, 0.5f, 0.5f);
                }

                // guard towers
                if (bIsLegendary)
                {
                    UtilsCT_ModifyUnitHealth(iPlayer, UtilsCH_GetGuardtower(iPlayer), 5000.0f);
                    UtilsCT_ModifyUnitRangedDPS(iPlayer, UtilsCH_GetGuardtower(iPlayer), 0.0f, 0.5f, 0.5f, 0.5f);
                }

                // walls and towers
                if (VariableGet("SetWallsAndTowersToAgeS", false))
                {
                    // When this variable is set it takes precedence, so the elite/legendary age-4
                    // wall path below is not used even on those difficulties.
                    SetWallsAndTowersToAgeS(iPlayer);
                }
                else if (bIsElite || bIsLegendary)
                {
                    // The trigger name includes the player id, so each player gets its own
                    // trigger. The four-age loop then activates both the wall tech and the tower
                    // tech for ages 1 through 4.
                    CreateTrigger("p" + iPlayer + "setWallsAndTowersToAge4", true, true);
                    for (int age = 1; age <= 4; ++age)
                    {
                        TriggerEffect_SetTechStatus(iPlayer, UtilsCH_GetMiscTechByTypeAndAge(iPlayer, MiscTechType.TechWAL, age), m_TechStatusActive);
                        TriggerEffect_SetTechStatus(iPlayer, UtilsCH_GetMiscTechByTypeAndAge(iPlayer, MiscTechType.TechTOW, age), m_TechStatusActive);
                    }
                }

                // The timings below are passed as the delay argument of UtilsCH_UpgradeTech.
                if (upgradeTech)
                {
                    // Each variable's suffix is one age behind the set it feeds. ageUpgradeAI
                    // drives aiAge2Set, and ageUpgradeAIAge4 drives aiAge5Set. On legendary the
                    // schedule is halved, for example 480 becomes 240 and 1800 becomes 900.
                    float ageUpgradeAI = 480.0f; // 8 Min
                    float ageUpgradeAIAge2 = 900.0f; // 15 Min
                    float ageUpgradeAIAge3 = 1200.0f; // 20 Min
                    float ageUpgradeAIAge4 = 1800.0f; // 30 Min
                    if (bIsLegendary)
                    {
                        ageUpgradeAI = 240.0f; // 4 Min
                        ageUpgradeAIAge2 = 450.0f; // 7.5 Min
                        ageUpgradeAIAge3 = 600.0f; // 10 Min
                        ageUpgradeAIAge4 = 900.0f; // 15 Min
                    }

                    // The constructor argument is one less than the age in the variable name.
                    // TechLevelSet(1) is the age-2 set, and so on up to TechLevelSet(4) for age 5.
                    TechLevelSet aiAge2Set = new TechLevelSet(1);
                    TechLevelSet aiAge3Set = new TechLevelSet(2);
                    TechLevelSet aiAge4Set = new TechLevelSet(3);
                    TechLevelSet aiAge5Set = new TechLevelSet(4);

                    UtilsCH_UpgradeTech(iPlayer, aiAge2Set, ageUpgradeAI, true);
                    UtilsCH_UpgradeTech(iPlayer, aiAge3Set, ageUpgradeAIAge2, true);
                    UtilsCH_UpgradeTech(iPlayer, aiAge4Set, ageUpgradeAIAge3, true);
                    UtilsCH_UpgradeTech(iPlayer, aiAge5Set, ageUpgradeAIAge4, true);
                }
            }
        }
    }

    /// <summary>
    /// Activates a fixed list of wall and tower tech ids for one player under its own per-player
    /// trigger. The tower-upgrade ids depend on whether the civ matches 5.
    /// </summary>
    private void SetWallsAndTowersToAgeS(int playerId)
    {
        // The tech-status effects that follow are issued with no trigger id, so they rely on this
        // trigger being the current one.
        CreateTrigger("p" + playerId + "setWallsAndTowersToAgeS", true, true);

        // wall tech
        TriggerEffect_SetTechStatus(playerId, 53, m_TechStatusActive);
        TriggerEffect_SetTechStatus(playerId, 54, m_TechStatusActive);

        // tower tech
        TriggerEffect_SetTechStatus(playerId, 268, m_TechStatusActive);

        // tower upgrades
        if (UtilsCH_IsCivMatching(playerId, 5 /* Norse */))
        {
            TriggerEffect_SetTechStatus(playerId, 1502, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 1503, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 1504, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 302, m_TechStatusActive); // just to be sure
        }
        else
        {
            TriggerEffect_SetTechStatus(playerId, 57, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 58, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 59, m_TechStatusActive);
            TriggerEffect_SetTechStatus(playerId, 302, m_TechStatusActive); // just to be sure
        }
    }

    /// <summary>
    /// Raises a player to the given age. It can optionally apply the age's tech set immediately
    /// with zero delay, and then activates each age-up tech from age 2 through the target age.
    /// Example: age 4 activates the age techs for 2, 3 and 4. Age 1 creates the trigger but the
    /// loop runs zero times.
    /// </summary>
    private void ForcePlayerAgeUp(int playerId, int age, bool upgradeTech)
    {
        if (upgradeTech)
        {
            TechLevelSet set = new TechLevelSet(age);
            UtilsCH_UpgradeTech(playerId, set, 0.0f);
        }

        // An age below 1 still gets the optional tech upgrade above but no trigger.
        if (age < 1)
        {
            return;
        }

        // Force age up by disabling the age up techs
        CreateTrigger("UtilsCeleste_Force_Age_" + age + "_P" + playerId, true, true, false, 4);

        // A player whose civ matches 2 ends up with only the empty named trigger and no age-tech
        // effects.
        if (UtilsCH_IsCivMatching(playerId, 2))
        {
            return;
        }

        // For civ 5 only age 2 is skipped; higher ages still run the loop.
        if (age == 2 && UtilsCH_IsCivMatching(playerId, 5 /* Norse */))
        {
            return;
        }

        for (int age2 = 2; age2 <= age; ++age2)
        {
            TriggerEffect_SetTechStatus(playerId, UtilsCH_GetAgeTechID(playerId, age2), m_TechStatusActive);
        }
    }

    /// <summary>
    /// Returns a civ-prefixed name of one non-advisor unit, drawn at random from the player's civ
    /// table, whose MinAge lies in [nMinAge, nMaxAge] and whose SubType matches the factory's
    /// production type. If nothing matches it retries through Core_GetCivUnitBySubType with a wider
    /// or lower range. If that also fails it returns "INVALID".
    /// </summary>
    private string Core_GetCivUnitBySubTypeNoAdvisors(int playerId, FactorySubType subType, int nMinAge, int nMaxAge)
    {
        // Clamps the range before searching. Example: (0, 3) becomes (1, 3), and (4, 2) becomes
        // (2, 2).
        if (nMinAge < 1)
        {
            Info("UtilsCH Core_GetCivUnitBySubType: Invalid nMinAge... Forcing to Value 1");
            nMinAge = 1;
        }

        if (nMinAge > nMaxAge)
        {
            Info("UtilsCH Core_GetCivUnitBySubType: Invalid nMinAge... Forcing to Value nMaxAge");
            nMinAge = nMaxAge;
        }

        var civ = GetPlayerCiv(playerId);
        // LastIndexOf returns -1 for an unknown civ. That civ is then served from row 0 of the
        // unit and factory tables.
        var civArrayIndex = Array.LastIndexOf(m_CivNameArray, civ);
        if (civArrayIndex < 0)
        {
            Info("UtilsCH Core_GetCivUnitBySubType: Invalid CivArrayIndex... Forcing to Value 0");
            civArrayIndex = 0;
        }

        // This sentinel is what callers receive when a table row is null or when all fallbacks
        // find nothing.
        string result = "INVALID";

        var civUnits = m_MILITARY_UNITS[civArrayIndex];
        if (civUnits == null)
        {
            Info("UtilsCH Core_GetCivUnitBySubType: m_MILITARY_UNITS has no valid entry for CivArrayIndex[" + civArrayIndex + "]");
            return result; // "INVALID"
        }

        var civFactories = m_MILITARY_FACTORIES[civArrayIndex];
        if (civFactories == null)
        {
            Info("UtilsCH Core_GetCivUnitBySubType: m_MILITARY_FACTORIES has no valid entry for CivArrayIndex[" + civArrayIndex + "]");
            return result; // "INVALID"
        }

        var validUnitTypes = new List<string>();

        // The subtype value is used directly as an index into the civ's factory row. The factory's
        // UnitProductionType, not the subtype itself, is compared with each unit.
        var subTypeProductionType = civFactories[(int)subType].UnitProductionType;

        foreach (var unit in civUnits)
        {
            // Only a unit's MinAge is tested against the range, so a unit qualifies by the age it
            // first appears in.
            if (unit.SubType == subTypeProductionType && unit.IsAdvisor == false && unit.MinAge >= nMinAge && unit.MinAge <= nMaxAge)
            {
                string unitType = m_CivPrefixArray[civArrayIndex] + unit.UnitType;
                validUnitTypes.Add(unitType);
            }
        }

        var possibilities = validUnitTypes.Count;
        if (possibilities > 0)
        {
            // Every matching unit has the same chance. RandInt's upper bound is treated as a valid
            // index.
            result = validUnitTypes[RandInt(0, possibilities - 1)];
        }
        else if (nMinAge == nMaxAge && nMinAge > 1)
        {
            // A single-age request with no match steps one age down. Example: (3, 3) retries as
            // (2, 2).
            result = Core_GetCivUnitBySubType(playerId, subType, nMinAge - 1, nMinAge - 1);
        }
        else if (nMinAge != 1 || nMaxAge != 4)
        {
            // Any other empty result retries over the full 1–4 range. A failed (1, 4) search is
            // not retried and stays "INVALID".
            result = Core_GetCivUnitBySubType(playerId, subType, 1, 4);
        }

        Info("UtilsCH Core_GetCivUnitBySubType: CIV["+ civ + "]SubType[" + subTypeProductionType + "] UnitType[" + result + "]");

        return result;
    }

    /// <summary>
    /// Each list entry contributes exactly one candidate, possibly "INVALID". One candidate is then
    /// picked at random, so every entry carries equal weight regardless of how many units its
    /// factory offers.
    /// </summary>
    public string GetRandomUnit(int playerId, List<RandomInfo> randomList)
    {
        if (randomList.Count < 1)
        {
            throw new Exception("Invalid randomList");
        }

        var units = new List<string>();
        foreach (var info in randomList)
        {
            var unit = Core_GetCivUnitBySubTypeNoAdvisors(playerId, info.ThisFactory, info.MinAge, info.MaxAge);
            units.Add(unit);
        }

        // Repeating an entry in a caller's list doubles its weight. Example: INF01 listed twice
        // among four entries fills two of the four slots.
        return units[RandInt(0, units.Count - 1)];
    }

    public string GetRandomUnit(int playerId, int minAge, int maxAge, List<FactorySubType> factorySubTypes)
    {
        if (factorySubTypes.Count < 1)
        {
            throw new Exception("Invalid factorySubTypes");
        }

        var units = new List<string>();
        foreach (var factory in factorySubTypes)
        {
            var unit = Core_GetCivUnitBySubTypeNoAdvisors(playerId, factory, minAge, maxAge);
            units.Add(unit);
        }

        return units[RandInt(0, units.Count - 1)];
    }

    /// <summary>
    /// Starts with archer, cavalry and infantry factories and adds civ-specific factories for
    /// Egyptian and Persian from minAge 3 up. When alsoSiege is set it adds a siege factory, chosen
    /// by the exact minAge.
    /// </summary>
    public string GetRandomUnit(int playerId, int minAge, int maxAge, bool alsoSiege)
    {
        var factorySubTypes = new List<FactorySubType> { FactorySubType.ARC01, FactorySubType.CAV01, FactorySubType.INF01 };

        var civ = GetPlayerCiv(playerId);
        switch (civ)
        {
            case "Egyptian":
                if (minAge >= 3)
                {
                    factorySubTypes.Add(FactorySubType.FORT);
                }
                break;
            case "Persian":
                if (minAge >= 3)
                {
                    factorySubTypes.Add(FactorySubType.INF02);
                }
                break;
        }

        if (alsoSiege)
        {
            // Only minAge 3 or 4 adds siege; any other minAge adds none, even with alsoSiege set.
            switch (minAge)
            {
                case 3:
                    factorySubTypes.Add(FactorySubType.SIE01);
                    break;
                case 4:
                    factorySubTypes.Add(FactorySubType.PALI);
                    break;
            }
        }

        return GetRandomUnit(playerId, minAge, maxAge, factorySubTypes);
    }

    /// <summary>
    /// Dispatches to a per-civ table of stage-based choices. Civs other than the six listed throw.
    /// </summary>
    public string GetRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        var civ = GetPlayerCiv(playerId);
        switch (civ)
        {
            case "Greek":
                return GreekRandomUnit(playerId, stage, autoBuildings);
            case "Egyptian":
                return EgyptianRandomUnit(playerId, stage, autoBuildings);
            case "Celtic":
                return CelticsRandomUnit(playerId, stage, autoBuildings);
            case "Persian":
                return PersianRandomUnit(playerId, stage, autoBuildings);
            case "Babylonian":
                return BabylonianRandomUnit(playerId, stage, autoBuildings);
            case "Norse":
                return NorseRandomUnit(playerId, stage, autoBuildings);
                
            default:
                throw new Exception("Civ Not Supported");
        }
    }

    public string GetRandomUnit(int playerId, EnumGameOfUnit stage)
    {
        return GetRandomUnit(playerId, stage, false);
    }

    /// <summary>
    /// Each stage maps to a fixed age window and factory list. Late with autoBuildings swaps the
    /// siege factory for a 50% GetRandomSiege draw.
    /// </summary>
    string GreekRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                // INF01 appears twice, so infantry fills half of the four candidate slots.
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, new List<RandomInfo>(){ new RandomInfo(){ MinAge = 2, MaxAge = 2, ThisFactory = FactorySubType.INF01}, new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.INF01 }, new RandomInfo() { MinAge = 2, MaxAge = 3, ThisFactory = FactorySubType.ARC01}, new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.CAV01}});
            case EnumGameOfUnit.Late:
                // Here RandInt is called only when autoBuildings is true, since the check is
                // nested.
                if (autoBuildings)
                {
                    if (RandInt(1, 2) == 2)
                    {
                        return GetRandomSiege(playerId);
                    }
                    return GetRandomUnit(playerId, 4, 4, new List<FactorySubType>() {FactorySubType.CAV01, FactorySubType.ARC01});
                }
                return GetRandomUnit(playerId, 4, 4, new List<FactorySubType>() {FactorySubType.SIE01, FactorySubType.CAV01, FactorySubType.ARC01});
            default:
                throw  new Exception("No stage found");
        }
    }

    string EgyptianRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, 3, 3, new List<FactorySubType>(){ FactorySubType.CAV01, FactorySubType.CAV01, FactorySubType.CAV01, FactorySubType.FORT, FactorySubType.SPC02});
            case EnumGameOfUnit.Late:
                if (autoBuildings)
                {
                    if (RandInt(1, 2) == 2)
                    {
                        return GetRandomSiege(playerId);
                    }
                    return GetRandomUnit(playerId, new List<RandomInfo> {new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.FORT}, new RandomInfo() {MinAge = 4, MaxAge = 4, ThisFactory = FactorySubType.FORT}});
                }
                return GetRandomUnit(playerId, new List<RandomInfo> {new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.FORT}, new RandomInfo() {MinAge = 4, MaxAge = 4, ThisFactory = FactorySubType.FORT}, new RandomInfo() {MinAge = 4, MaxAge = 4, ThisFactory = FactorySubType.SIE01}});
            default:
                throw  new Exception("No Stage Found");
        }
    }

    string CelticsRandomUnit(int playerId,EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.SPC01});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, 2, 3, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01,FactorySubType.ARC01, FactorySubType.SPC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Late:
                // The && short-circuits, so no random number is drawn when autoBuildings is false.
                // When it is true, siege comes up when RandInt returns 3 from 1..3.
                if (autoBuildings && RandInt(1, 3) == 3)
                {
                    return GetRandomSiege(playerId);
                }
                return GetRandomUnit(playerId, 3, 4, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.CAV01});
            default:
                throw  new Exception("No Stage Found");
        }
    }

    string PersianRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, new List<RandomInfo> {new RandomInfo() {MinAge = 1, MaxAge = 1, ThisFactory = FactorySubType.INF01}, new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.INF02}, new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.ARC01}, new RandomInfo() {MinAge = 2, MaxAge = 3, ThisFactory = FactorySubType.CAV01}});
            case EnumGameOfUnit.Late:
                // Unlike the other civs, Persian siege here uses SIE01 at ages 3 and 4 instead of
                // GetRandomSiege, so PALI is never offered.
                if (autoBuildings && RandInt(1, 3) == 3)
                {
                    return GetRandomUnit(playerId, new List<RandomInfo>() {new RandomInfo() {MinAge = 3, MaxAge = 3, ThisFactory = FactorySubType.SIE01}, new RandomInfo() {MinAge = 4, MaxAge = 4, ThisFactory = FactorySubType.SIE01}});
                }
                return  GetRandomUnit(playerId, 4, 4, new List<FactorySubType>(){ FactorySubType.CAV01, FactorySubType.SIE01});
            default:
                throw  new Exception("No Stage Found");
        }
    }

    string BabylonianRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, 2, 3, new List<FactorySubType>(){ FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Late:
                if (autoBuildings && RandInt(1, 3) == 3)
                {
                    return GetRandomSiege(playerId);
                }
                return GetRandomUnit(playerId, 4, 4, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.CAV01});
            default:
                throw  new Exception("No Stage Found");
        }
    }

    string NorseRandomUnit(int playerId, EnumGameOfUnit stage, bool autoBuildings)
    {
        switch (stage)
        {
            case EnumGameOfUnit.Early:
                return GetRandomUnit(playerId, 1, 2, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01, FactorySubType.CAV02});
            case EnumGameOfUnit.Mid:
                return GetRandomUnit(playerId, 2, 3, new List<FactorySubType>(){ FactorySubType.INF01, FactorySubType.INF01, FactorySubType.INF01, FactorySubType.ARC01, FactorySubType.CAV01});
            case EnumGameOfUnit.Late:
                // Two draws in sequence. First, with autoBuildings, a 4 from 1..4 picks siege.
                // Otherwise a 3 from 1..3 returns the fixed unit name without consulting the civ
                // tables.
                if (autoBuildings && RandInt(1, 4) == 4)
                {
                    return GetRandomSiege(playerId);
                }
                if (RandInt(1, 3) == 3)
                {
                    return "No_Inf_Berserker";
                }
                return GetRandomUnit(playerId, 4, 4, new List<FactorySubType>(){ FactorySubType.INF01});
            default:
                throw  new Exception("No Stage Found");
        }
    }

    /// <summary>
    /// Builds one candidate from each of SIE01 and PALI over ages 3–4 and picks between the two.
    /// </summary>
    private string GetRandomSiege(int playerId)
    {
        var factories = new List<FactorySubType> {FactorySubType.SIE01, FactorySubType.PALI};
        return GetRandomUnit(playerId, 3, 4, factories);
    }

    /// <summary>
    /// Sets up the map in a fixed order. The scenario is loaded before external objects are placed,
    /// and the difficulty flags are read before lighting, DPS, boosts and waves use them. The quest
    /// triggers are created last, so the attack trigger can fire the finish and fail triggers by
    /// id.
    /// </summary>
    public override void Main()
    {
        UtilsGT_PreInit();

        SetStatusText("", 0.01f);

        _bIsLegendary = VariableGet("IsLEGENDARY", false);
        _bIsRepeat = VariableGet("IsREPEAT", false);
        _bIsElite = VariableGet("bIsELITE", false);

        // A default path is supplied; only an explicitly empty value aborts the load.
        string scenarioFile = VariableGet("scenarioFile", "Celeste/GeneralZusGloryDays/Tigris.age4scn");
        if (string.IsNullOrEmpty(scenarioFile))
        {
            SetStatusText("Failed to load. Invalid scenarioFile.", 1.0f);
            return;
        }

        GetTerrain("Greek Inland");
        InitializeFromScenario(scenarioFile);

        SetSkipBeautify(true);

        Class questTargets = new Class("questTargets");
        new ClassDistanceConstraint("quest target constraint", questTargets, 30);
        // The quest-target objects are placed with the 30-unit class distance constraint. The
        // returned set is searched by name later to build the generals' army.
        ExternalObjectSet questExternals = PlaceExternalObjects(questTargets, 5);

        UtilsGT_Init();

        _mainPlayerId = VariableGet("MainPlayerID", -1);
        if (_mainPlayerId == -1)
        {
            Info("No MainPlayerID specified, defaulting to 1");
            _mainPlayerId = 1;
        }

        _coopPlayerId = VariableGet("CoopPlayerID", -1);
        // An id of -1 means no co-op partner, and IsPlayerHuman is then never called with it.
        _isMapCoop = _coopPlayerId != -1 && IsPlayerHuman(_coopPlayerId);

        if (_isMapCoop)
        {
            Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat + "], bIsELITE:[" + _bIsElite + "], bIsLEGENDARY:[" + _bIsLegendary + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId + "], CoopPlayerID:[" + _coopPlayerId + "]");
        }
        else
        {
            Info("MAP SETTINGS: bIsREPEAT:[" + _bIsRepeat + "], bIsELITE:[" + _bIsElite + "], bIsLEGENDARY:[" + _bIsLegendary + "], region:[" + region + "], MainPlayerID:[" + _mainPlayerId + "]");
        }

        if (VariableGet("UseDayNigthCycle", false))
        {
            SetDayNightCycle(_bIsRepeat);
        }
        else
        {
            SetMapLighting(_bIsRepeat);
        }

        AddDPSHandlers(_bIsRepeat, _bIsElite, _bIsLegendary, 1);

        // Enemy boosts apply only on repeat runs, and only to AI players on team 1, without the
        // timed age upgrades.
        if (_bIsRepeat)
        {
            AddSpecialEnemyBoosts(_bIsElite, _bIsLegendary, 1, false);
        }

        // Each existing comment names the civ expected in that player slot. Player 8 is given age
        // 1, so only the optional tech upgrade and the trigger apply, with no age techs.
        ForcePlayerAgeUp(2, 4 /* Persians */, true);
        ForcePlayerAgeUp(6, 4 /* Babylonians */, true);
        ForcePlayerAgeUp(5, 4 /* Egyptians */, true);
        ForcePlayerAgeUp(8, 1 /* Norse */, true);
        ForcePlayerAgeUp(7, 4 /* Celts */, true);

        ModifyGuardians(_bIsLegendary);

        SetupWaves();

        // QuestID defaults to 0 when the variable is missing.
        int questID = VariableGet("QuestID", 0);

        // create the succes trigger
        int finishTrigger = CreateTrigger("TimeChallenge_TRIGGER_Complete", false, false);
        // The finish and fail conditions are exact opposites on the same count, so only one of the
        // two can hold whenever both are evaluated.
        TriggerCondition_PlayerUnitCount(6, "BabylonGeneral", "==", 0);
        TriggerEffect_QuestObjectiveComplete(questID, "TimeChallengeKillGeneral");

        // create the fail trigger
        int failTrigger = CreateTrigger("TimeChallenge_TRIGGER_Fail", false, false);
        TriggerCondition_PlayerUnitCount(6, "BabylonGeneral", ">", 0);
        TriggerEffect_QuestObjectiveFail(questID, "TimeChallengeKillGeneral");

        // create the army to use for generals
        int generalArmy = CreateArmy(6, "GENERALS_ATTACK");
        // Matching ignores case. The exact name BabylonGeneral01 and any name starting with
        // GeneralArmy_ join the same army.
        foreach (var valuePair in questExternals.ObjectList)
        {
            if (string.Equals(valuePair.Key, "BabylonGeneral01", StringComparison.OrdinalIgnoreCase))
            {
                AddUnitsToArmy(6, generalArmy, valuePair.Value.mID);
            }
            else if (valuePair.Key.StartsWith("GeneralArmy_", StringComparison.OrdinalIgnoreCase))
            {
                AddUnitsToArmy(6, generalArmy, valuePair.Value.mID);
            }
        }

        // Generals attack when the timer runs out.
        CreateTrigger("GENERALS_ATTACK_MOVE");
        // The timer, army move, quest variable and both FireEvent effects all belong to
        // GENERALS_ATTACK_MOVE. The finish and fail checks therefore run only once this trigger
        // fires.
        TriggerCondition_Timer(2000.0f);
        TriggerEffect_ArmyMove(6, generalArmy, UtilsAH_ConvertAreaToTriggerString("Quest_Area_D"), "true");
        TriggerEffect_QuestVarSet("GENERALS_ATTACK_STARTED", 1);
        TriggerEffect_FireEvent(finishTrigger);
        TriggerEffect_FireEvent(failTrigger);

        // destroy wall to let player in again when the general is dead and all waves are done
        CreateTrigger("SCN_DESTROYWALL_TRIGGER");
        // The wall opens only when all three conditions hold together: the timer has passed,
        // player 6 has no BabylonGeneral left, and WAVECOUNT has reached AmountOfWaves.
        TriggerCondition_Timer(2000.0f);
        TriggerCondition_PlayerUnitCount(6, "BabylonGeneral", "==", 0);
        TriggerCondition_QuestVarCheck("WAVECOUNT", ">=", AmountOfWaves);
        TriggerEffect_QuestVarSet("SCN_DESTROYWALL", 1);

        // spawn babylon boat full of units
        string szBabylonBoat = UtilsCH_GetUtilityBoat(7);
        // Player 7's utility boat gets a large health boost before it is used as the transport
        // below.
        UtilsCT_ModifyUnitHealth(7, szBabylonBoat, 90000.0f);

        // At 1800 the boat carries 17 units (3 + 5 + 3 + 3 + 2 + 1), including one BabylonGeneral.
        // The path lists give an area, a fixed location and a destination at Quest_Area_D.
        UtilsWA_SpawnTransport(1800.0f, 7, szBabylonBoat, new List<UnitDataSet> { new UnitDataSet("Ba_Arc_Bowman", 3), new UnitDataSet("Ba_Inf_RoyalGuard", 5), new UnitDataSet("Ba_Inf_ShieldBearer", 3), new UnitDataSet("Ba_Arc_WarChariot", 3), new UnitDataSet("Ba_Cav_Lancer", 2), new UnitDataSet("BabylonGeneral", 1)}, new List<string> { UtilsAH_ConvertAreaToTriggerString("Quest_Area_E") }, new List<string> { GetTriggerLocationString(255, 405) }, new List<string> { UtilsAH_ConvertAreaToTriggerString("Quest_Area_D") });

        // SwitchToTrigger makes the returned trigger current, so the next condition and effect
        // attach to it.
        SwitchToTrigger(UtilsAH_AddTrigger_ATTACK_COMPLETE(1800.0f, true));
        // The spawn point is created only if player 7 has more than zero BabylonGeneral units
        // within 25 of Quest_Area_D.
        TriggerCondition_UnitsInAreaOfPosition(UtilsAH_ConvertAreaToTriggerString("Quest_Area_D"), 7, "BabylonGeneral", 25.0f, ">", 0);
        TriggerEffect_UnitCreate(_mainPlayerId, "Qst_SpawnPoint1", UtilsAH_ConvertAreaToTriggerString("Quest_Area_A"));

        // The second trigger at 1920 has no condition, so the main player gets another spawn point
        // regardless of where the general is.
        SwitchToTrigger(UtilsAH_AddTrigger_ATTACK_COMPLETE(1920.0f, true));
        TriggerEffect_UnitCreate(_mainPlayerId, "Qst_SpawnPoint1", UtilsAH_ConvertAreaToTriggerString("Quest_Area_A"));

        SetStatusText("Done.", 1.0f);
    }
}
