/*
 * Holds Crouch plus five None values, each named for a condition.
 */
namespace CorpseHarvest;

public enum HarvestPose
{
    Crouch,
    NoneSwimming,
    NoneShip,
    NoneInLiquid,
    NoneAttached,
    NoneCrouchBlocked
}
