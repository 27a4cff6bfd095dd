namespace NordeTix
{
    /// <summary>
    /// What dealt the damage; the paint projectile's value comes first, so it is the default.
    /// </summary>
    public enum DamageSourceType
    {
        PaintballProjectile,
        RainbowBombPowerUp
    }
}
