/*
 * xUnit tests that load the Tigris lobby on the stub engine, set map variables, run RMScript.Main
 * and check what it records: triggers, armies, engine calls and status text, all compared as the
 * strings the stub writes. Load reads the lobby plus any extra lines. Run adds the variables
 * before Main, so VariableGet sees them. Private RMScript methods are called by reflection, so a
 * test can add triggers after Main and then inspect the newest ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

public class ChallengeMapTests
{
    // The Tigris lobby, with extra lobby lines (later ones win), as the start loads it.
    public static RMScript Load(params string[] lobbyLines)
    {
        var map = new RMScript();
        // Extra lines come after the file's lines, and LoadLobby recomputes cNumberPlayers from
        // the highest player ID, so adding player 9 gives ten player slots.
        map.LoadLobby(File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "stubs", "Tigris.lobby")).Concat(lobbyLines));
        return map;
    }

    static RMScript Run(params string[] variables)
    {
        var map = Load();
        foreach (string szVariable in variables)
        {
            // Splitting at '=' makes "scenarioFile=" an empty string value rather than a missing
            // variable.
            map.Variables[szVariable.Split('=')[0]] = szVariable.Split('=')[1];
        }
        map.Main();
        return map;
    }

    /// <summary>
    /// Single throws unless exactly one trigger has the name, so each Find also checks that the
    /// name is unique.
    /// </summary>
    static Trigger Find(RMScript map, string name) { return map.Triggers.Single(t => t.Name == name); }

    static void CallPrivate(RMScript map, string method, params object[] args)
    {
        // GetMethod matches by name only, and Invoke does not fill in optional parameters, so
        // callers must pass every argument with the parameter's type.
        typeof(RMScript).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(map, args);
    }

    [Fact]
    public void MainBuildsTheWavesTheQuestAndTheGeneralsArmy()
    {
        // QuestID=77 lets the objective effects below be matched by that quest number.
        var map = Run("QuestID=77");

        // Exactly twenty WAVE_ triggers, numbered 1 to 20 in creation order.
        Assert.Equal(Enumerable.Range(1, 20).Select(i => "WAVE_" + i), map.Triggers.Where(t => t.Name.StartsWith("WAVE_")).Select(t => t.Name));
        // 19 * 3 + 2 = 59 triggers create player-5 armies named UtilsWA_Group_...: three groups in
        // nineteen waves and two in one.
        Assert.Equal(19 * 3 + 2, map.Triggers.Count(t => t.Effects.Any(e => e.StartsWith("ArmyCreate(5, UtilsWA_Group_"))));
        // Each group's trigger is named like its army, waits while ATTACK_COMPLETE is 0, and ends
        // by attack-moving (true) that army to 300,330.
        Assert.All(map.Triggers.Where(t => t.Name.StartsWith("UtilsWA_Group_")), t => Assert.True(t.Conditions.Contains("QuestVarCheck(ATTACK_COMPLETE, ==, 0)") && t.Effects.Last() == "ArmyMove(5, " + t.Name + ", 300,330, true)"));
        Assert.Contains("QuestObjectiveComplete(77, TimeChallengeKillGeneral)", Find(map, "TimeChallenge_TRIGGER_Complete").Effects);
        Assert.Contains("QuestObjectiveFail(77, TimeChallengeKillGeneral)", Find(map, "TimeChallenge_TRIGGER_Fail").Effects);
        // The stub's PlaceExternalObjects numbers the lobby's object lines from 1 in order, so the
        // general's army holds IDs 1 to 4.
        Assert.Equal(new[] { 1, 2, 3, 4 }, map.Armies.Single(a => a.Name == "GENERALS_ATTACK").Units);
        Assert.Equal("Done.", map.StatusText);
    }

    [Fact]
    public void AnEmptyScenarioFileStopsBeforeAnythingIsBuilt()
    {
        // An empty scenarioFile stops Main before InitializeFromScenario: the status names the
        // failure, and no trigger and no engine call is recorded.
        var map = Run("scenarioFile=");

        Assert.Equal("Failed to load. Invalid scenarioFile.", map.StatusText);
        Assert.Empty(map.Triggers);
        Assert.Empty(map.Calls);
    }

    [Fact]
    public void CoopAddsAGroupToEveryWaveAndWatchesTheCoopPlayer()
    {
        // Both maps set CoopPlayerID=3, but only the coop map makes player 3 a human Greek on team
        // 0, so that lobby line causes every difference checked below.
        var solo = Run("CoopPlayerID=3");
        var coopMap = Load("player 3 Greek 0 human");
        coopMap.Variables["CoopPlayerID"] = "3";
        coopMap.Main();

        // Counts group triggers whose first condition is the given timer;
        // TriggerCondition_Timer(570) is recorded as Timer(570).
        Func<RMScript, string, int> groupsAt = (map, szTimer) => map.Triggers.Count(t => t.Name.StartsWith("UtilsWA_Group_") && t.Conditions[0] == szTimer);
        Assert.Equal(new[] { 1, 1, 0 }, new[] { "Timer(570)", "Timer(575)", "Timer(580)" }.Select(szTimer => groupsAt(solo, szTimer)));
        // At 580 s only the coop map has a group. In total coop has 19 * 4 + 3 = 79 groups against
        // 59, one more in each wave.
        Assert.Equal(new[] { 1, 1, 1 }, new[] { "Timer(570)", "Timer(575)", "Timer(580)" }.Select(szTimer => groupsAt(coopMap, szTimer)));
        Assert.Equal(19 * 4 + 3, coopMap.Triggers.Count(t => t.Name.StartsWith("UtilsWA_Group_")));
        // Only the coop map also waits for player 3 to have no LogicalTypeNeededForVictory unit
        // left.
        Assert.Contains("PlayerUnitCount(3, LogicalTypeNeededForVictory, ==, 0)", coopMap.Triggers.SelectMany(t => t.Conditions));
        Assert.DoesNotContain("PlayerUnitCount(3, LogicalTypeNeededForVictory, ==, 0)", solo.Triggers.SelectMany(t => t.Conditions));
    }

    [Fact]
    public void AttackCompleteWaitsForItsTimeOnlyWhenAsked()
    {
        // The triggers that set ATTACK_COMPLETE to 1, in creation order.
        var attackComplete = Run().Triggers.Where(t => t.Effects.Contains("QuestVarSet(ATTACK_COMPLETE, 1)")).ToList();

        Assert.Equal(4, attackComplete.Count);
        Assert.Equal(new[] { "PlayerUnitCount(1, LogicalTypeNeededForVictory, ==, 0)" }, attackComplete[0].Conditions);
        Assert.Equal(new[] { "PlayerUnitCount(8, AbstractTownCenter, ==, 0)" }, attackComplete[1].Conditions);
        // UtilsAH_AddTrigger_ATTACK_COMPLETE adds its timer before the caller's conditions, so
        // Timer(1800) comes first; the first two triggers have no timer, as bUseTime was false for
        // them.
        Assert.Equal("Timer(1800)", attackComplete[2].Conditions[0]);
        Assert.Equal(new[] { "Timer(1920)" }, attackComplete[3].Conditions);
    }

    [Fact]
    public void TheBoatLandsItsCargoAtTheUnloadPointAndSendsItToQuestAreaD()
    {
        var map = Run();
        // Exactly one trigger may end in _Landing.
        var landing = map.Triggers.Single(t => t.Name.EndsWith("_Landing"));

        // The landing waits 1800 s and then for any player-7 Ce_Shp_UtilityBoat within radius 10
        // of 255,405, written as X,Z by GetTriggerLocationString.
        Assert.Equal(new[] { "Timer(1800)", "UnitsInAreaOfPosition(255,405, 7, Ce_Shp_UtilityBoat, 10, >, 0)" }, landing.Conditions);
        Assert.Contains(landing.Effects, e => e.EndsWith("BabylonGeneral, 1, 255,405)"));
        Assert.EndsWith(", 300,330, true)", landing.Effects.Last());
        // The boat's army is named like the landing trigger, with _Boat in place of _Landing, and
        // it moves to the unload point without attack-move (false).
        Assert.Contains("ArmyMove(7, " + landing.Name.Replace("_Landing", "_Boat") + ", 255,405, false)", map.Triggers.Single(t => t.Name.StartsWith("UtilsWA_Transport_") && !t.Name.EndsWith("_Landing")).Effects);
    }

    [Fact]
    public void TheEnemyIsBoostedOnlyInTheHarderModes()
    {
        // Legendary without repeat builds no walls-and-towers trigger and no _Bld_ unit data.
        var notRepeat = Run("IsLEGENDARY=true");
        Assert.DoesNotContain(notRepeat.Triggers, t => t.Name.Contains("setWallsAndTowers") || t.Effects.Any(e => e.Contains("_Bld_")));
        // In normal mode the factor is 1.0, so AddDPSHandlers returns before adding any
        // DamageMultiplier.
        Assert.DoesNotContain(Run().Triggers.SelectMany(t => t.Effects), e => e.Contains("DamageMultiplier"));

        // With legendary unset, elite comes before repeat in AddDPSHandlers' chain, giving 1.25.
        var elite = Run("IsREPEAT=true", "bIsELITE=true");
        foreach (int nPlayer in new[] { 2, 5, 6, 7 })
        {
            // Players 2, 5, 6 and 7 share one tech set and player 8 gets another; Techs compares
            // IDs only, sorted and without duplicates.
            Assert.Equal(new[] { 53, 54, 57, 58, 59, 268 }, Techs(Find(elite, "p" + nPlayer + "setWallsAndTowersToAge4")));
        }
        Assert.Equal(new[] { 53, 54, 268, 1502, 1503, 1504 }, Techs(Find(elite, "p8setWallsAndTowersToAge4")));
        Assert.Contains("SetUnitData(2, Pe_Bld_Fortress, Hitpoints, 15000)", elite.Triggers.SelectMany(t => t.Effects));
        // Elite leaves out the GuardTower and pierce ranged-damage effects that legendary adds.
        Assert.DoesNotContain(elite.Triggers.SelectMany(t => t.Effects), e => e.Contains("GuardTower") || e.Contains("RangedDPS Pierce"));
        Assert.Contains("SetUnitData(2, Military, DamageMultiplier, 1.25)", elite.Triggers.SelectMany(t => t.Effects));

        var ageS = Run("IsREPEAT=true", "SetWallsAndTowersToAgeS=true");
        Assert.Equal(new[] { 53, 54, 57, 58, 59, 268, 302 }, Techs(Find(ageS, "p5setWallsAndTowersToAgeS")));
        Assert.Equal(new[] { 53, 54, 268, 302, 1502, 1503, 1504 }, Techs(Find(ageS, "p8setWallsAndTowersToAgeS")));
        // With AgeS no ToAge4 trigger is built, and no trigger for players 1 or 3.
        Assert.DoesNotContain(ageS.Triggers, t => t.Name.Contains("ToAge4") || t.Name.StartsWith("p1") || t.Name.StartsWith("p3"));

        var legendary = Run("IsREPEAT=true", "IsLEGENDARY=true").Triggers.SelectMany(t => t.Effects).ToList();
        Assert.Contains("SetUnitData(8, No_Bld_GuardTower, Hitpoints, 5000)", legendary);
        Assert.Contains("SetUnitData(8, No_Bld_GuardTower, RangedDPS Divine, 0.5)", legendary);
        Assert.Contains("SetUnitData(8, No_Bld_Fortress, RangedDPS Pierce, 0.5)", legendary);
        // Legendary is the first case of the chain, 1.5, whatever the other flags are.
        Assert.Contains("SetUnitData(8, Military, DamageMultiplier, 1.5)", legendary);
    }

    static int[] Techs(Trigger trigger)
    {
        // Takes the second field after splitting at ", ", so SetTechStatus(5, 110, ...) gives 110;
        // an effect of any other shape makes int.Parse throw.
        return trigger.Effects.Select(e => int.Parse(e.Split(", ")[1])).Distinct().OrderBy(n => n).ToArray();
    }

    [Fact]
    public void AgeUpsFollowTheCivAndWaitOnlyWhenTimed()
    {
        var map = Run();
        Assert.Equal(new[] { 110, 111, 112 }, Techs(Find(map, "UtilsCeleste_Force_Age_4_P5")));
        // Player 7's age-4 trigger exists but has no effects.
        Assert.Empty(Find(map, "UtilsCeleste_Force_Age_4_P7").Effects);
        var egyptianUpgrade = map.Triggers.Single(t => t.Name.StartsWith("UtilsCH_UpgradeTech_") && t.Effects.Any(e => e.StartsWith("SetTechStatus(5,")));
        Assert.Equal(new[] { 110, 111, 112, 113, 442, 443, 444 }, Techs(egyptianUpgrade));
        // The civ-wide upgrade runs immediately, with no condition.
        Assert.True(egyptianUpgrade.RunImmediately && egyptianUpgrade.Conditions.Count == 0);

        // For player 8, age 2 adds a trigger with no effects, while age 3 adds techs 1418 and
        // 1483.
        CallPrivate(map, "ForcePlayerAgeUp", 8, 2, false);
        Assert.Empty(map.Triggers.Last().Effects);
        CallPrivate(map, "ForcePlayerAgeUp", 8, 3, false);
        Assert.Equal(new[] { 1418, 1483 }, Techs(map.Triggers.Last()));

        // Triggers built before the call are skipped, so only what AddSpecialEnemyBoosts adds is
        // checked; with these arguments the player-8 upgrades wait on single timers of 240, 450,
        // 600 and 900 s.
        int nBefore = map.Triggers.Count;
        CallPrivate(map, "AddSpecialEnemyBoosts", false, true, 1, true);
        var timed = map.Triggers.Skip(nBefore).Where(t => t.Name.StartsWith("UtilsCH_UpgradeTech_") && t.Effects[0].StartsWith("SetTechStatus(8,")).ToList();
        Assert.Equal(new[] { "Timer(240)", "Timer(450)", "Timer(600)", "Timer(900)" }, timed.Select(t => t.Conditions.Single()));
        Assert.Equal(new[] { 1418, 1419, 1420, 1483, 1484 }, Techs(timed.Last()));
        Assert.DoesNotContain(timed, t => t.RunImmediately);
    }

    [Fact]
    public void ThePlayerTierIsClampedAndSetsTheGuardians()
    {
        // Levels 10, 33 and 50 give tiers 0, 2 and 4 through UtilsGT_PreInit's clamp and division,
        // and ModifyGuardians reads the guardian hit points at that tier.
        foreach (var (szLevel, nTier, szHp) in new[] { ("10", 0, "150"), ("33", 2, "225"), ("50", 4, "700") })
        {
            var effects = Run("PlayerLevel=" + szLevel).Triggers.SelectMany(t => t.Effects).ToList();
            Assert.Contains("QuestVarSet(GT_PlayerTier, " + nTier + ")", effects);
            Assert.Contains("SetUnitData(0, Guardian, Hitpoints, " + szHp + ")", effects);
        }
        // Legendary takes the last entry of the guardian tables, whatever the level.
        Assert.Contains("SetUnitData(0, Guardian, MeleeDPS, 0.7)", Run("IsLEGENDARY=true").Triggers.SelectMany(t => t.Effects));
    }
}
