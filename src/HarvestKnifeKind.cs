/*
 * Separates harvesting by bare hand from the Tagged knife kind.
 */
namespace CorpseHarvest;

public enum HarvestKnifeKind
{
    BareHand,
    Tagged
}
