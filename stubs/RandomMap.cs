// Stand-in for the game's random-map engine, the host that compiles and runs RMScript. It is not the game:
// it holds what the engine knows once a scenario is loaded (the lobby: players, named areas, external
// objects, map variables, a random generator) and records what the script builds. Nothing is run in a game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

public class Class
{
    public readonly string Name;
    public Class(string name) { Name = name; }
}

public class ClassDistanceConstraint
{
    public ClassDistanceConstraint(string name, Class target, float distance) { }
}

public class ExternalObject
{
    public int mID;
}

public class ExternalObjectSet
{
    public Dictionary<string, ExternalObject> ObjectList = new Dictionary<string, ExternalObject>();
}

public class TerrainData { }

public class AnimalCollective { }

public enum TerrainPickerRegionType { }

public class Trigger
{
    public string Name;
    public bool Active, RunImmediately, Loop;
    public int Priority;
    public List<string> Conditions = new List<string>();
    public List<string> Effects = new List<string>();
}

public class Army
{
    public int Player;
    public string Name;
    public List<int> Units = new List<int>();
}

public abstract class RandomMap
{
    public abstract void Main();

    public int cNumberPlayers = 1;
    public string region = "";

    // The lobby.
    public readonly Dictionary<string, string> Variables = new Dictionary<string, string>();
    private readonly Dictionary<int, (string Civ, int Team, bool Human)> m_Players = new Dictionary<int, (string, int, bool)>();
    private readonly Dictionary<string, (float X, float Z)> m_Areas = new Dictionary<string, (float, float)>();
    private readonly List<string> m_ExternalObjects = new List<string>();
    private Random m_Random = new Random(0);

    // What the script builds.
    public readonly List<Trigger> Triggers = new List<Trigger>();
    public readonly List<Army> Armies = new List<Army>();
    public readonly List<string> Calls = new List<string>();
    public readonly List<string> InfoLines = new List<string>();
    public string StatusText = "";
    private Trigger m_Current;

    // Lines: "player ID CIV TEAM [human]", "area NAME X Z", "object NAME", "region NAME", "seed N"; '#' starts a comment.
    public void LoadLobby(IEnumerable<string> lines)
    {
        foreach (string szLine in lines)
        {
            string[] w = szLine.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            switch (w.Length > 1 ? w[0] : "")
            {
                case "player": m_Players[int.Parse(w[1])] = (w[2], int.Parse(w[3]), w.Length > 4 && w[4] == "human"); break;
                case "area": m_Areas[w[1]] = (float.Parse(w[2], CultureInfo.InvariantCulture), float.Parse(w[3], CultureInfo.InvariantCulture)); break;
                case "object": m_ExternalObjects.Add(w[1]); break;
                case "region": region = w[1]; break;
                case "seed": m_Random = new Random(int.Parse(w[1])); break;
            }
        }
        cNumberPlayers = m_Players.Keys.Max() + 1;
    }

    public T VariableGet<T>(string name, T defaultValue)
    {
        return Variables.TryGetValue(name, out string szValue) ? (T)Convert.ChangeType(szValue, typeof(T), CultureInfo.InvariantCulture) : defaultValue;
    }

    public int GetPlayerTeam(int player) { return m_Players[player].Team; }
    public bool IsPlayerHuman(int player) { return m_Players[player].Human; }
    public string GetPlayerCiv(int player) { return m_Players[player].Civ; }
    public int RandInt(int min, int max) { return m_Random.Next(min, max + 1); }
    public void Info(string text) { InfoLines.Add(text); }
    public void SetStatusText(string text, float progress) { StatusText = text; }

    public TerrainData GetTerrain(string name) { Calls.Add(Text("GetTerrain", name)); return new TerrainData(); }
    public void InitializeFromScenario(string file) { Calls.Add(Text("InitializeFromScenario", file)); }
    public void SetSkipBeautify(bool skip) { Calls.Add(Text("SetSkipBeautify", skip)); }
    public void SetLighting(string name) { Calls.Add(Text("SetLighting", name)); }

    public ExternalObjectSet PlaceExternalObjects(Class objectClass, int count)
    {
        Calls.Add(Text("PlaceExternalObjects", objectClass.Name, count));
        var set = new ExternalObjectSet();
        foreach (string szName in m_ExternalObjects)
        {
            set.ObjectList[szName] = new ExternalObject { mID = set.ObjectList.Count + 1 };
        }
        return set;
    }

    public (float X, float Z) GetAreaLocation(string name) { return m_Areas[name]; }
    public string GetTriggerLocationString(float x, float z) { return string.Format(CultureInfo.InvariantCulture, "{0},{1}", x, z); }

    public int CreateArmy(int player, string name)
    {
        Armies.Add(new Army { Player = player, Name = name });
        return Armies.Count - 1;
    }

    public void AddUnitsToArmy(int player, int army, int unitId) { Armies[army].Units.Add(unitId); }

    public int CreateTrigger(string name, bool active = true, bool runImmediately = false, bool loop = false, int priority = 0)
    {
        m_Current = new Trigger { Name = name, Active = active, RunImmediately = runImmediately, Loop = loop, Priority = priority };
        Triggers.Add(m_Current);
        return Triggers.Count - 1;
    }

    public void SwitchToTrigger(int id) { m_Current = Triggers[id]; }

    public void TriggerCondition_Timer(float seconds) { m_Current.Conditions.Add(Text("Timer", seconds)); }
    public void TriggerCondition_PlayerUnitCount(int player, string unit, string op, int count) { m_Current.Conditions.Add(Text("PlayerUnitCount", player, unit, op, count)); }
    public void TriggerCondition_QuestVarCheck(string name, string op, int value) { m_Current.Conditions.Add(Text("QuestVarCheck", name, op, value)); }
    public void TriggerCondition_UnitsInAreaOfPosition(string location, int player, string unit, float radius, string op, int count) { m_Current.Conditions.Add(Text("UnitsInAreaOfPosition", location, player, unit, radius, op, count)); }

    public void TriggerEffect_SetTechStatus(int player, int tech, int status) { m_Current.Effects.Add(Text("SetTechStatus", player, tech, status)); }
    public void TriggerEffect_FlareMinimap(int player, float duration, string location, string flag) { m_Current.Effects.Add(Text("FlareMinimap", player, duration, location, flag)); }
    public void TriggerEffect_QuestVarSet(string name, int value) { m_Current.Effects.Add(Text("QuestVarSet", name, value)); }
    public void TriggerEffect_UnitCreate(int player, string unit, string location) { m_Current.Effects.Add(Text("UnitCreate", player, unit, location)); }
    public void TriggerEffect_QuestObjectiveComplete(int quest, string objective) { m_Current.Effects.Add(Text("QuestObjectiveComplete", quest, objective)); }
    public void TriggerEffect_QuestObjectiveFail(int quest, string objective) { m_Current.Effects.Add(Text("QuestObjectiveFail", quest, objective)); }
    public void TriggerEffect_ArmyMove(int player, int army, string location, string attackMove) { m_Current.Effects.Add(Text("ArmyMove", player, Armies[army].Name, location, attackMove)); }
    public void TriggerEffect_ArmyCreate(int player, int army, string unit, int count, string location) { m_Current.Effects.Add(Text("ArmyCreate", player, Armies[army].Name, unit, count, location)); }
    public void TriggerEffect_FireEvent(int trigger) { m_Current.Effects.Add(Text("FireEvent", Triggers[trigger].Name)); }
    public void TriggerEffect_SetUnitData(int player, string unit, string field, float value) { m_Current.Effects.Add(Text("SetUnitData", player, unit, field, value)); }
    public void TriggerEffect_SetLighting(string name, float transition) { m_Current.Effects.Add(Text("SetLighting", name, transition)); }

    private static string Text(string name, params object[] args)
    {
        return name + "(" + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture))) + ")";
    }
}
