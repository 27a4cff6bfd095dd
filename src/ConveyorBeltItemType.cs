namespace NordeTix
{
    /// <summary>
    /// What an item on a lane is; the level keeps one pool for each.
    /// </summary>
    public enum ConveyorBeltItemType
    {
        BasicToy,
        HidingToy,
        LaneChangerToy,
        ShootingToy,
        SplitterToy,
        SplitterSmallToy,
        Dummy,
        TankProjectile,
        RainbowBomb,
        RainbowWeapon,
        Slowdown
    }
}
