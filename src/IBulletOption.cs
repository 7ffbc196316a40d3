/// <summary>
/// Extra per-frame behaviour of a bullet, run from BulletMove (and ElfkoAttack's timing bar).
/// </summary>
public interface IBulletOption
{
    void BulletOption();
}
