/// <summary>Native unit type ids; the great people are last, before COUNT.</summary>
public enum UCivUnitType
{
    /// <summary>
    /// Each id is its declaration position, so Settler is 0 and Spy 5; inserting or reordering
    /// members shifts every later id.
    /// </summary>
    Settler, FSettler, CSettler, Worker, Caravan, Spy,
    Barbarian_Temp, Barbarian_Cold, Barbarian_Hot,
    Swordsman, Legion, Phalanx, Archer, Bowman, Horseman, Knight, Cataphract, Catapult, Cannon, Cannon_France,
    Artillery, Rifleman, Modern_Soldier, SpecOps, Armor, Panzer_Germany,
    Galley, Galleon, Cruiser, Battleship, Submarine, Supertanker, Aircraft_Carrier,
    Fighter, Jet_Fighter, Bomber, Stealth_Bomber, Bomber_B52, Transport_Aircraft, Icbm,
    /// <summary>
    /// The seven great people take ids 40 to 46.
    /// </summary>
    Great_Scientist, Great_Artist, Great_Leader, Great_General, Great_Prophet, Great_Tycoon, Great_Engineer,
    /// <summary>
    /// COUNT is 47, the number of unit types, not a unit itself.
    /// </summary>
    COUNT,
}
