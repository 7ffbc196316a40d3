/// <summary>
/// Why the game ended: the time ran out, the player retreated, or the boss was defeated.
/// </summary>
public enum GameOverType
{
    HpLimit,
    Escape,
    DefeatedBoss
}
