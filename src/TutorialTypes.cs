/// <summary>
/// Kind of a tutorial. The default (0) kind forms the chain that TutorialManager walks through
/// _nextTutorialName; TriggerType tutorials start on their own trigger.
/// </summary>
public enum TutorialTypes
{
    NormalType = 0,
    TriggerType,
}
