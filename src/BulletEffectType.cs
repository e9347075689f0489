/// <summary>
/// The effect on a gun's bullets.
/// </summary>
public enum BulletEffectType
{
    None,
}
