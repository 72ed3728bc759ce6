/// <summary>
/// Every power a skin can list in m_powerA to m_powerC; several share a base name with a numeric
/// suffix.
/// </summary>
public enum PowerType
{
    ExtraJump, ExtraJump2, ExtraJump3, SpeedBoost, SpeedBoost2, Shield, Shield2, Jelly, Jelly2, Jelly3,
    SpiderWeb, SpiderWeb2, SpiderWeb3, Poo, Poo2, Poo3, Mine, Mine2, Mine3, Bomb, Bomb2,
    Fireball, Fireball2, Fireball3, Slime, Slime2, Slime3, MiniThunder, MiniThunder2, Thunder,
    HotChili, Invincibility, SuperSaiyan, DarkSide, BombLauncher, LaserRing, LaserRing2
}
