/// <summary>
/// An enemy's own reaction: NormalEnemyAttack calls EAttack on the attack animation and
/// EOnDamanged when the enemy is hit.
/// </summary>
public interface IEnemyAction
{
    void EAttack();
    void EOnDamanged();
}
