/// <summary>
/// Kinds of weapon, for shots sent without position data.
/// </summary>
public enum WeaponType
{
    Melee,
}
