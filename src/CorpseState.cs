/*
 * Names the three states a corpse can hold, ordered Excluded, Pending, Harvestable.
 */
namespace CorpseHarvest;

public enum CorpseState
{
    Excluded,
    Pending,
    Harvestable
}
