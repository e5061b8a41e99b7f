/// <summary>Game language ids passed to native SwitchLanguage/SetLanguage.</summary>
public enum UCivLanguage
{
    ENU, FRA, DEU, ITA, ESP, JPN, KOR, CHS, CHT, RUS,
    COUNT,
}
