/*
 * Lists hand motion kinds: None, plus one per crafting station.
 */
namespace CorpseHarvest;

public enum HarvestHandMotionKind
{
    None,
    Cauldron,
    Workbench,
    Forge,
}
