// Stands in for the two members that only BepInEx's fork of Harmony has, written as extension
// methods over Lib.Harmony's Harmony class (same namespace, so the plug-in's calls resolve).
using System;

namespace HarmonyLib
{
    public static class HarmonyForkExtensions
    {
        /// <summary>Applies the patches declared by one patch class.</summary>
        public static void PatchAll(this Harmony harmony, Type type)
        {
            harmony.CreateClassProcessor(type).Patch();
        }

        /// <summary>Removes the patches made under this instance's id, and no others.</summary>
        public static void UnpatchSelf(this Harmony harmony)
        {
            harmony.UnpatchAll(harmony.Id);
        }
    }
}
