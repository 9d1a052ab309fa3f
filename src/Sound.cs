/// <summary>
/// Типы звуков, которые проигрывает AudioManager
/// </summary>
public enum Sound
{
    PlayerShoot,
    ShootBroken,
    PlayerDamage,
    PlayerDeath,
    RobotWalk,
    RobotDamage,
    RobotDeath,
    Explosion,
    LevelUp,
}
