/// <summary>
/// Two genders; COUNT follows them and equals the number of genders (2).
/// </summary>
public enum UCivGenderType
{
    MALE,
    FEMALE,
    COUNT,
}
