/// <summary>
/// Animation ids, Idle = 0 through Attack = 9, with Unknown = 10 last.
/// </summary>
public enum UCivAnimationId
{
    Idle,
    IdleFortify,
    Run,
    Death,
    FoundCity,
    Promotion,
    Surrender,
    Florish,
    Heal,
    Attack,
    Unknown,
}
