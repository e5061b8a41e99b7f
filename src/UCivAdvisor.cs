/// <summary>Advisors first, then one leader per UCivType at civ + 4.</summary>
public enum UCivAdvisor
{
    DomesticAdvisor, MilitaryAdvisor, ScienceAdvisor, BronzeAdvisor,
    AlphaLeader, BravoLeader, CharlieLeader, DeltaLeader, EchoLeader, FoxtrotLeader, GolfLeader, HotelLeader,
    IndiaLeader, JulietLeader, KiloLeader, LimaLeader, MikeLeader, NovemberLeader, OscarLeader, PapaLeader,
    QuebecLeader, RomeoLeader, SierraLeader, TangoLeader, UniformLeader, VictorLeader,
    COUNT,
}
