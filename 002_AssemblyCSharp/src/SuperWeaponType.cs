/// <summary>
/// Super weapon kinds; NA is first, so it is the default value 0.
/// </summary>
public enum SuperWeaponType
{
    NA ,
    Missile,
    FrostboltRain,
    ChestBoom
}
