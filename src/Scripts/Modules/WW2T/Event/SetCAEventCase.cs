// why a covered arc is set (WW2TSetCoveredArcEvent.eventCaseID)
public enum SetCAEventCase
{
    Turn,
    FireAttack,
    TARGET_COVERED,
    PushGun
}
