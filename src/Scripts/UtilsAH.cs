public partial class RMScript : RandomMap
{
    private string UtilsAH_ConvertAreaToTriggerString(string szArea)
    {
        var location = GetAreaLocation(szArea);
        return GetTriggerLocationString(location.X, location.Z);
    }

    // A trigger that ends the waves (ATTACK_COMPLETE, which every WAVE_ trigger checks); with bUseTime it waits for fTime.
    // The caller adds its own conditions to the returned trigger.
    private int UtilsAH_AddTrigger_ATTACK_COMPLETE(float fTime = 0.0f, bool bUseTime = false)
    {
        int nTrigger = CreateTrigger("UtilsAH_ATTACK_COMPLETE_" + m_CurrentForceCompleteIndex++);
        if (bUseTime)
        {
            TriggerCondition_Timer(fTime);
        }
        TriggerEffect_QuestVarSet("ATTACK_COMPLETE", 1);
        return nTrigger;
    }
}
