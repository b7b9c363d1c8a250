/// <summary>
/// Builds a tutorial as a fixed sequence of stages, all registered in the constructor through
/// AddStage. Each call passes a stage object, a name string and a third string that is empty for
/// most entries. The calls run in source order, so any dependence between stages comes purely from
/// their position in this list. Stage classes recur with different arguments, so an entry is told
/// apart by its place and name rather than by its type. GetName supplies the constant "FTUE", and
/// ShouldStart answers true with no condition.
/// </summary>
public class FTUE : Tutorial.ITutorial
{
    public FTUE()
    {
        // Besides this first entry, only the Resume_Campaign and Resume_Home entries get a
        // non-empty third string, each a different value; every other entry passes an empty
        // string.
        AddStage(new FTUE_Intro(), "FTUE_Intro", "intro");
        AddStage(new FTUE_TapPlayer(0, 300), "FTUE_Tap_Player1", "");
        AddStage(new HUD_TapMove(2, 1), "FTUE_Tap_Move1", "");
        AddStage(new Wait_PlayerDoneWait(), "FTUE_Wait_PlayerDone1", "");
        AddStage(new HUD_TapEndTurn(), "FTUE_Tap_EndTurn1", "");
        AddStage(new Wait_EnemyTurn(), "FTUE_Wait_EnemyEnd1", "");
        // FTUE_TapPlayer is built again with the same first argument 0 but 570 in place of the
        // earlier 300.
        AddStage(new FTUE_TapPlayer(0, 570), "FTUE_Tap_Player2", "");
        // HUD_TapPlayerAttack is created here with true and again after FTUE_M1_End with false,
        // keeping 2 and 3 both times.
        AddStage(new HUD_TapPlayerAttack(2, 3, true), "FTUE_Tap_PlayerAttack1", "");
        AddStage(new Wait_PlayerDoneWait(), "FTUE_Wait_PlayerDone2", "");
        AddStage(new HUD_TapEndTurn(), "FTUE_Tap_EndTurn2", "");
        AddStage(new Wait_EnemyTurn(), "FTUE_Wait_EnemyTurn2", "");
        AddStage(new M1_DefeatWarning(), "FTUE_M1_DefeatWarning", "");
        AddStage(new FTUE_M1_End(2, 2), "FTUE_M1_End", "");
        AddStage(new HUD_TapPlayerAttack(2, 3, false), "FTUE_Tap_PlayerAttack2", "");
        // A Wait_Saga entry directly followed by a Resume_Campaign or Resume_Home entry recurs
        // four more times below.
        AddStage(new Wait_Saga(), "FTUE_Saga_Wait1", "");
        AddStage(new Resume_Campaign(), "FTUE_Resume_M2", "ftue_m2");
        // The same string "FTUE02" goes to Saga_TapEncounter, Wait_MissionStart and later
        // Wait_VictoryScreen. Forest02 and Forest09 follow the same three-stage pattern, whereas
        // Forest10 has no Wait_VictoryScreen entry.
        AddStage(new Saga_TapEncounter("FTUE02", true), "FTUE_Saga_TapEncounter1", "");
        AddStage(new Wait_MissionStart("FTUE02"), "FTUE_M2_MissionStart_Wait", "");
        AddStage(new Wait_DialogueEnd(), "FTUE_Wait_DialogueEnd1", "");
        AddStage(new M2_TapBunny(-20f, 300f), "FTUE_M2_TapBunny", "");
        AddStage(new M2_BunnyInfo(), "FTUE_M2_BunnyInfo", "");
        AddStage(new FTUE_DragIntro(), "FTUE_DragIntro", "");
        AddStage(new FTUE_Drag(2, 2, 3, 1), "FTUE_Drag", "");
        AddStage(new Wait_PlayerDoneWait(), "FTUE_M2_WaitPlayerDone", "");
        AddStage(new FTUE_DragOutro(), "FTUE_DragOutro", "");
        AddStage(new HUD_TapEndTurn(), "FTUE_M2_TapEndTurn1", "");
        AddStage(new Wait_EnemyTurn(), "FTUE_M2_WaitEnemy1", "");
        AddStage(new M2_DefeatBunnies(), "FTUE_M2_DefeatBunnies", "");
        AddStage(new Wait_VictoryScreen("FTUE02"), "FTUE_M2_Reward", "");
        AddStage(new Wait_Saga(), "FTUE_UnlockFairy_Saga_Wait", "");
        AddStage(new Resume_Campaign(), "FTUE_Resume_UnlockFairy", "ftue_m2_end");
        // Here the dialogue is followed by AskName. After "unlock_fairy2" and "unlock_wolf" it is
        // followed by a Wait_DialogueEnd, and after other sequences by the next action stage.
        AddStage(new TriggerDialogueSequence("unlock_fairy"), "FTUE_Unlock_Fairy", "");
        AddStage(new AskName(), "FTUE_AskName", "");
        AddStage(new Resume_Home(), "FTUE_After_Name", "ftue_name");
        AddStage(new TriggerDialogueSequence("unlock_fairy2"), "FTUE_Unlock_Fairy2", "");
        AddStage(new Wait_DialogueEnd(), "FTUE_M2_WaitDialogueEnd2", "");
        AddStage(new Saga_Tap_Home(true), "FTUE_M2_TapHome", "");
        AddStage(new Resume_Home(), "FTUE_Resume_M2_Tent", "ftue_tent1");
        AddStage(new Home_Tap_Tent(true), "FTUE_M2_TapTent", "");
        AddStage(new CreatureTent_Tap_Unit(), "FTUE_CreatureTent_Tap_Fairy", "");
        AddStage(new CreatureTent_StatsInfo(), "FTUE_CreatureTent_StatsInfo", "");
        AddStage(new CreatureTent_SkillInfo(), "FTUE_CreatureTent_SkillInfo", "");
        AddStage(new CreatureTent_Tap_Home(true), "FTUE_CreatureTent_TapHome", "");
        AddStage(new Resume_Home(), "FTUE_Resume_M3", "ftue_m3");
        AddStage(new Wait_Home(), "FTUE_M3_Home_Wait", "");
        AddStage(new Home_Tap_Saga(true), "FTUE_M3_Tap_Saga", "");
        AddStage(new Saga_TapEncounter("Forest02", true), "FTUE_M3_Saga_TapEncounter", "");
        AddStage(new Wait_MissionStart("Forest02"), "FTUE_M3_MissionStart_Wait", "");
        AddStage(new HUD_TapSummon(true), "FTUE_M3_TapSummon", "");
        AddStage(new M3_TapSummonFairy(true), "FTUE_M3_TapSummonFairy", "");
        AddStage(new M3_TapSummonSquare(0f, 30f, true), "FTUE_M3_TapSummonSquare1", "");
        AddStage(new M3_TapSummonSquare2(0f, 30f, true), "FTUE_M3_TapSummonSquare2", "");
        AddStage(new TriggerDialogueSequence("Forest02_player_spawn"), "FTUE_M3_Dialogue", "");
        AddStage(new HUD_TapStartGame(true), "FTUE_M3_TapStartGame", "");
        AddStage(new M3_TapFairy(0f, 0f), "FTUE_M3_TapFairy", "");
        // The name string given here is given again to the M3_FlyerInfo entry two stages later, so
        // a name does not single out one entry.
        AddStage(new M3_FairyInfo(), "FTUE_M3_FairyInfo", "");
        AddStage(new HUD_TapSelectedAttack(), "FTUE_M3_TapAttack1", "");
        AddStage(new Wait_SelectedDone(), "FTUE_M3_Wait_SelectedDone2", "");
        AddStage(new M3_FlyerInfo(), "FTUE_M3_FairyInfo", "");
        AddStage(new M3_DefeatMission(), "FTUE_M3_DefeatMission", "");
        AddStage(new Wait_VictoryScreen("Forest02"), "FTUE_M3_Reward", "");
        AddStage(new Wait_Saga(), "FTUE_M4_Saga_Wait", "");
        AddStage(new Resume_Campaign(), "FTUE_Resume_M3_UnlockGolem", "ftue_m3_end");
        AddStage(new TriggerDialogueSequence("unlock_golem1"), "FTUE_Unlock_Golem_Dialogue", "");
        AddStage(new UnlockGolem(), "FTUE_Unlock_Golem", "");
        AddStage(new Resume_Campaign(), "FTUE_Resume_M4", "ftue_m4");
        AddStage(new Saga_TapEncounter("Forest10", true), "FTUE_M4_Saga_TapEncounter", "");
        AddStage(new Wait_MissionStart("Forest10"), "FTUE_M4_MissionStart_Wait", "");
        // The M3_ stage classes are reused for the Forest10 entries, with M3_TapSummonSquare now
        // given 0f, 0f instead of 0f, 30f. The name strings on the start-game and tap-fairy
        // entries repeat names already used for the Forest02 entries.
        AddStage(new HUD_TapSummon(true), "FTUE_M4_TapSummon", "");
        AddStage(new M3_TapSummonFairy(true), "FTUE_M4_TapSummonFairy", "");
        AddStage(new M3_TapSummonSquare(0f, 0f, true), "FTUE_M4_TapSummonSquare", "");
        AddStage(new HUD_TapStartGame(true), "FTUE_M3_TapStartGame", "");
        AddStage(new M3_TapFairy(0f, 0f), "FTUE_M3_TapFairy", "");
        AddStage(new M4_MoveToEmbersource(), "FTUE_M4_MoveToEmbersource", "");
        AddStage(new M4_EmbersourceInfo(), "FTUE_M4_EmbersourceInfo", "");
        AddStage(new HUD_TapAttackOffset(0, 2), "FTUE_M4_TapAttack", "");
        AddStage(new M4_ContinueEncounter(), "FTUE_M4_ContinueEncounter", "");
        AddStage(new Wait_PlayerCanSpawn(), "FTUE_M4_Wait_PlayerCanSpawn", "");
        AddStage(new HUD_TapBattleSummon(), "FTUE_M4_TapBattleSummon2", "");
        // Unlike the earlier summon steps, this M3_TapSummonFairy gets false, and it follows
        // HUD_TapBattleSummon rather than HUD_TapSummon.
        AddStage(new M3_TapSummonFairy(false), "FTUE_M4_TapSummonFairy2", "");
        AddStage(new M3_TapSummonSquare(0f, 0f, true), "FTUE_M4_TapSummonSquare2", "");
        AddStage(new M4_WaitForHurt(), "FTUE_M4_WaitForHurt", "");
        AddStage(new M4_TapFairyForHeal(), "FTUE_M4_TapFairyForHeal", "");
        AddStage(new M4_FairyHealInfo(), "FTUE_M4_FairyHealInfo", "");
        AddStage(new M4_HealHurt(), "FTUE_M4_HealHurt", "");
        AddStage(new M4_CooldownInfo(), "FTUE_M4_CooldownInfo", "");
        AddStage(new Wait_Saga(), "FTUE_M5_Saga_Wait", "");
        AddStage(new Resume_Campaign(), "FTUE_Resume_M5", "ftue_m5");
        // Forest09 is the only encounter passed false to Saga_TapEncounter, and its HUD_TapSummon
        // also gets false.
        AddStage(new Saga_TapEncounter("Forest09", false), "FTUE_M5_Saga_TapEncounter2", "");
        AddStage(new Wait_MissionStart("Forest09"), "FTUE_M5_MissionStart_Wait", "");
        AddStage(new HUD_TapSummon(false), "FTUE_M5_TapSummon", "");
        AddStage(new M5_WaitForBleed(), "FTUE_M5_WaitForBleed", "");
        AddStage(new M5_TapBleeding(), "FTUE_M5_TapBleeding", "");
        AddStage(new M5_BleedInfo(), "FTUE_M5_BleedInfo", "");
        AddStage(new Wait_VictoryScreen("Forest09"), "FTUE_M5_Reward", "");
        AddStage(new Wait_Saga(), "FTUE_M5_end_Saga_Wait", "");
        AddStage(new Resume_Home(), "FTUE_Resume_M5_end", "ftue_m5_end");
        AddStage(new TriggerDialogueSequence("unlock_wolf"), "FTUE_Unlock_Wolf_Dialogue", "");
        AddStage(new Wait_DialogueEnd(), "FTUE_M5_WaitDialogueEnd2", "");
    }

    /// <summary>
    /// Returns a constant, so every instance reports the same name.
    /// </summary>
    public override string GetName()
    {
        return "FTUE";
    }

    /// <summary>
    /// Reads no state: every instance answers true.
    /// </summary>
    public override bool ShouldStart()
    {
        return true;
    }
}
