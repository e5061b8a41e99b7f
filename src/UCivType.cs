/// <summary>Civilisation of a player slot (teamMap); Infinity/Infinity_Team are special team values.</summary>
public enum UCivType
{
    Alpha, Bravo, Charlie, Delta, Echo, Foxtrot, Golf, Hotel, India, Juliet, Kilo,
    Lima, Mike, November, Oscar, Papa, Quebec, Romeo, Sierra, Tango, Uniform, Victor,
    COUNT,
    Infinity,
    Infinity_Team,
}
