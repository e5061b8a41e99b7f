/// <summary>Native destination type of a move path.</summary>
public enum MoveDestState
{
    noDes,
    desFriendCity,
    desTransportUnit,
    desEnemy,
}
