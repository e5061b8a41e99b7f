/// <summary>
/// Virtual keys in declaration order, from A = 0 to LJoyRight = 19.
/// </summary>
public enum EVirtualKey
{
    A, B, X, Y, LB, RB, Select, Start,
    DUp, DDown, DLeft, DRight,
    LJoyX, LJoyY, RJoyX, RJoyY,
    LJoyUp, LJoyDown, LJoyLeft, LJoyRight,
}
