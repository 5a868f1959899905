/*
 * Sets up a wave-defense scenario through the map's trigger helpers. SetupWaves flares the final
 * quest area on the minimap and adds two ATTACK_COMPLETE triggers: one for the players losing
 * their victory-relevant units, one for player 8 losing all town centers. It then builds one timed
 * WAVE_ trigger per wave and hands a table of 20 wave compositions to UtilsWA_SpawnWave. Both
 * steps use the same schedule, StartDelay plus (index − 1) × WaveInterval, so each WAVE_ trigger
 * fires at the same moment as its spawned wave. The remaining fields hold tech tables, trigger
 * counters and tier settings for other parts of the partial class.
 */
using System.Collections.Generic;

public partial class RMScript : RandomMap {
   public void SetupWaves()
   {
  // Each named map area is turned into the string form that the trigger calls below take as a
  // location.
  string szMainPlayerArea = UtilsAH_ConvertAreaToTriggerString("Player1");
  string szCoopPlayerArea = UtilsAH_ConvertAreaToTriggerString("Player2");
  string szOtherArea1 = UtilsAH_ConvertAreaToTriggerString("Player3");
  string szOtherArea2 = UtilsAH_ConvertAreaToTriggerString("Player4");
  string szQuestAreaA = UtilsAH_ConvertAreaToTriggerString("Quest_Area_A");
  string szQuestAreaD = UtilsAH_ConvertAreaToTriggerString("Quest_Area_D");
  // Waves start from all four player areas and all head to the single target, Quest_Area_D.
  List<string> szEndingLocationList = new List<string>(){ szQuestAreaD };
  List<string> szStartingLocationList = new List<string>(){ szMainPlayerArea, szCoopPlayerArea, szOtherArea1, szOtherArea2 };
  // These twelve unit types are exactly the ones the wave table below uses.
  List<string> unitList = new List<string>() {
   "Ba_Inf_Spearman",
   "Ba_Inf_ShieldBearer",
   "Ba_Arc_Slinger",
   "Ba_Arc_Bowman",
   "Ba_Cav_Lancer",
   "Ba_Inf_Sapper",
   "Ba_Arc_ChariotArcher",
   "Ba_Arc_MountedArcher",
   "Ba_Spc_Priest",
   "Ba_Sie_SiegeTower",
   "Ba_Inf_RoyalGuard",
   "Ba_Arc_WarChariot" };
  UtilsCT_ForcePlayerPopCosts(5, unitList);
  // Conditions and effects added after CreateTrigger or SwitchToTrigger go to that trigger, so
  // call order decides which trigger they belong to. This one flares Quest_Area_D on the minimap
  // for the main player, and also for the coop player when the map is coop.
  CreateTrigger("FlareMiniMapTrigger", true, true);
  TriggerEffect_FlareMinimap(_mainPlayerId, 10.0f, szQuestAreaD, "true");
  if (_isMapCoop) {
    TriggerEffect_FlareMinimap(_coopPlayerId, 10.0f, szQuestAreaD, "true");
  }
  
   
  // The first ATTACK_COMPLETE trigger checks that the main player has no units of
  // LogicalTypeNeededForVictory left. In coop, the same zero-count check is added for the coop
  // player.
  SwitchToTrigger(UtilsAH_AddTrigger_ATTACK_COMPLETE());
  TriggerCondition_PlayerUnitCount(_mainPlayerId, "LogicalTypeNeededForVictory", "==", 0);
  if (_isMapCoop)
  {
   TriggerCondition_PlayerUnitCount(_coopPlayerId, "LogicalTypeNeededForVictory", "==", 0);
  }
   
  // The second ATTACK_COMPLETE trigger only checks that player 8 has no AbstractTownCenter units
  // left.
  SwitchToTrigger(UtilsAH_AddTrigger_ATTACK_COMPLETE());
  TriggerCondition_PlayerUnitCount(8, "AbstractTownCenter", "==", 0);
  
  // Wave numbering is 1-based, so the first wave has no added interval.
  for (int iWaveIndex=1; iWaveIndex <= AmountOfWaves; iWaveIndex++) {
   
   CreateTrigger("WAVE_" + iWaveIndex);
   // For example, wave 1 fires at 120 s, wave 3 at 120 + 2 × 90 = 300 s, and wave 20 at 120 + 19 ×
   // 90 = 1830 s.
   float spawnDelay = StartDelay + ((iWaveIndex-1) * WaveInterval);
   TriggerCondition_Timer(spawnDelay);
   // The wave trigger fires only while quest variable ATTACK_COMPLETE is still 0.
   TriggerCondition_QuestVarCheck("ATTACK_COMPLETE", "==", 0);
   TriggerEffect_QuestVarSet("WAVECOUNT", iWaveIndex);
   // Records the current wave number in WAVECOUNT, then creates an AIStart unit for the main
   // player in Quest_Area_A.
   TriggerEffect_UnitCreate(_mainPlayerId, "AIStart", szQuestAreaA);
      
  }

  // WAVE SPAWNING SETUP
  var waveData = new List<WaveDataSet>
  {
   new WaveDataSet(1,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_Spearman",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(2,new List<UnitDataSet>{new UnitDataSet("Ba_Arc_Slinger",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(3,new List<UnitDataSet>{new UnitDataSet("Ba_Cav_Lancer",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(4,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(5,new List<UnitDataSet>{new UnitDataSet("Ba_Arc_Bowman",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(6,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",1),new UnitDataSet("Ba_Sie_SiegeTower",1),new UnitDataSet("Ba_Inf_Sapper",2),new UnitDataSet("Ba_Spc_Priest",1)},_isMapCoop ? 3 : 2,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(7,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_Spearman",3),new UnitDataSet("Ba_Arc_Slinger",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(8,new List<UnitDataSet>{new UnitDataSet("Ba_Arc_Bowman",3),new UnitDataSet("Ba_Inf_ShieldBearer",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(9,new List<UnitDataSet>{new UnitDataSet("Ba_Cav_Lancer",3),new UnitDataSet("Ba_Arc_MountedArcher",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(10,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_RoyalGuard",3),new UnitDataSet("Ba_Arc_ChariotArcher",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(11,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",1),new UnitDataSet("Ba_Sie_SiegeTower",1),new UnitDataSet("Ba_Inf_Sapper",2),new UnitDataSet("Ba_Spc_Priest",1)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(12,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_RoyalGuard",3),new UnitDataSet("Ba_Arc_Bowman",3),new UnitDataSet("Ba_Cav_Lancer",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(13,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",3),new UnitDataSet("Ba_Arc_Slinger",3),new UnitDataSet("Ba_Arc_ChariotArcher",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(14,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_Spearman",3),new UnitDataSet("Ba_Arc_MountedArcher",3),new UnitDataSet("Ba_Arc_WarChariot",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(15,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_RoyalGuard",3),new UnitDataSet("Ba_Arc_ChariotArcher",3),new UnitDataSet("Ba_Spc_Priest",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(16,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",4),new UnitDataSet("Ba_Cav_Lancer",4),new UnitDataSet("Ba_Arc_MountedArcher",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(17,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_RoyalGuard",4),new UnitDataSet("Ba_Inf_Sapper",4),new UnitDataSet("Ba_Inf_Spearman",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(18,new List<UnitDataSet>{new UnitDataSet("Ba_Arc_WarChariot",4),new UnitDataSet("Ba_Arc_ChariotArcher",3),new UnitDataSet("Ba_Arc_Bowman",4)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(19,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_ShieldBearer",5),new UnitDataSet("Ba_Sie_SiegeTower",1),new UnitDataSet("Ba_Arc_Slinger",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
   new WaveDataSet(20,new List<UnitDataSet>{new UnitDataSet("Ba_Inf_RoyalGuard",4),new UnitDataSet("Ba_Arc_WarChariot",4),new UnitDataSet("Ba_Spc_Priest",3)},_isMapCoop ? 4 : 3,5.0f,szStartingLocationList,szEndingLocationList),
  };

  // Each table entry is spawned on the same schedule as its WAVE_ trigger, keyed by its WaveIndex
  // rather than its position in the list. Group count is 4 in coop and 3 otherwise, except wave 6,
  // which uses 3 and 2.
  foreach (var waveSet in waveData)
  {
   // The second argument, 5, is passed unchanged for every wave, separately from each entry's own
   // 5.0 group interval.
   UtilsWA_SpawnWave(
    StartDelay + ((waveSet.WaveIndex-1) * WaveInterval),
    5,
    waveSet.UnitData,
    waveSet.GroupCount,
    waveSet.GroupInterval,
    waveSet.SpawnLocList,
    waveSet.TargetLocList);
  }

   }
   
   /// <summary>
   /// Both dictionaries start empty here and are public, so any filling happens outside this
   /// method.
   /// </summary>
   public Dictionary<string, TerrainData> terrainList = new Dictionary<string, TerrainData>();
   public Dictionary<TerrainPickerRegionType, AnimalCollective> animalList = new Dictionary<TerrainPickerRegionType, AnimalCollective>();

   private Class playerGroupingClass = new Class("player Grouping");
   private string m_PopupTextResourceBonus = "{61954}";
   /// <summary>
   /// These trigger counters start at 1001, while the object, area and force-complete counters
   /// further down start at 1.
   /// </summary>
   private int m_CurrentCTTriggerIndex = 1001;
   private int m_CurrentCHTriggerIndex = 1001;
   private int m_TechStatusActive = 2;
   private int m_TechStatusObtainable = 1;
   /// <summary>
   /// Each tech table has eight rows. The three age tables each hold three values per row.
   /// </summary>
   private int[] m_TechData_Start = new int[8]{74,113,780,833,1916,1420,1576,2364};
   private int[,] m_TechData_Age = new int[8,3]{{0,1,2},{110,111,112},{773,774,775},{830,831,832},{1917,1918,1919},{1483,1418,1419},{1573,1574,1575},{2365,2366,2367}};
   private int[,] m_TechData_ChampionAge = new int[8,3]{{0,1498,1179},{110,111,112},{1777,1499,1181},{1757,1500,1180},{1917,1992,1993},{1483,1501,1505},{1744,1646,1648},{2365,2467,2468}};
   /// <summary>
   /// Most entries in this table are -1; only rows 1 and 5 hold any other values.
   /// </summary>
   private int[,] m_TechData_DummyAge = new int[8,3]{{-1,-1,-1},{442,443,444},{-1,-1,-1},{-1,-1,-1},{-1,-1,-1},{1484,-1,-1},{-1,-1,-1},{-1,-1,-1}};

    private int _gtCurrentTrackingIndex = 1001;
    /// <summary>
    /// The player levels run from a start of 20 to a maximum of 40, grouped five levels to a tier.
    /// </summary>
    private readonly int _gtLevelsPerTier = 5;
    private readonly int _gtMaxPlayerLevel = 40;
    /// <summary>
    /// The nugget hit-point and damage arrays each hold five values.
    /// </summary>
    private readonly float[] _gtNuggetHp = new float[]{150.0f,180.0f,225.0f,450.0f,700.0f};
    private readonly float[] _gtNuggetMeleeDps = new float[]{0.18f,0.18f,0.27f,0.55f,0.7f};
    private readonly float[] _gtNuggetRangedDps = new float[]{0.15f,0.15f,0.27f,0.55f,0.7f};
    private readonly string _gtPlayerTier = "GT_PlayerTier";
    private readonly int _gtStartingPlayerLevel = 20;

   private int m_CurrentCampIndex = 1001;
   private int m_CurrentGroupIndex = 1001;
   private int m_CurrentForceCompleteIndex = 1;
   private int m_CurrentObjectIndex = 1;
   private int m_CurrentAreaIndex = 1;
   private int m_MaxPopAllowed = 180;

   // the 20 waves of SetupWaves, all started before the generals attack at 2000 s
   private int AmountOfWaves = 20;
   /// <summary>
   /// StartDelay and WaveInterval drive both the WAVE_ trigger timers and the UtilsWA_SpawnWave
   /// calls, so changing either one moves both together.
   /// </summary>
   private float StartDelay = 120.0f;
   private float WaveInterval = 90.0f;
}
