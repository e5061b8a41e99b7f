/// <summary>Player slot kind (HUMAN is slot 0); COUNT is also the number of civ avatar sets.</summary>
public enum UCivCivType
{
    HUMAN,
    AI_1,
    AI_2,
    AI_3,
    AI_4,
    BARBARIAN,
    COUNT,
}
