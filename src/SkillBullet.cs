using System;

/// <summary>
/// One entry of SkillBulletData.skillBullets, indexed by the skill's asidIndex.
/// </summary>
[Serializable]
public class SkillBullet
{
    public BulletData BulletData;
}
