/// <summary>
/// Who fired an ExplodingProjectile and its bullet type, which together pick the damage dealt.
/// </summary>
public enum PType
{
    PlayerBullet,
    PoliceBullet,
}

public enum BType
{
    SmallBullet,
    PistolBullet,
    MinigunBullet,
}
