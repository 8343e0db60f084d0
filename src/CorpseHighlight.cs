/*
 * Tints the corpse under the player's crosshair each frame while it can still be harvested, and
 * removes the tint when aim moves away. Tick checks the config and asks FindHoveredHarvestable for
 * the current target. It does nothing more when that is the corpse already tinted. Otherwise it
 * calls Clear, then Apply, which share _current and _currentRenderers so the next Clear can undo
 * exactly what was tinted.
 */
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// While the player aims at a corpse that is still harvestable, tints all of its
    /// ragdoll renderers so the whole corpse reads as one highlighted unit. Polls
    /// <see cref="Player.m_hovering"/> once per frame and exits early when the
    /// aimed-at corpse has not changed.
    /// </summary>
    internal static class CorpseHighlight
    {
        private static CorpseInteraction? _current;
        private static Renderer[]? _currentRenderers;

        public static void Tick()
        {
            // A missing or false setting also removes any active tint, so turning the option off
            // takes effect on the next frame.
            if (ModConfig.HighlightEnabled == null || !ModConfig.HighlightEnabled.Value)
            {
                if (_current != null) Clear();
                return;
            }

            var target = FindHoveredHarvestable(out string? hoveredBone);

            // Reference comparison: aiming at the same corpse, or at nothing twice in a row, skips
            // all work, so the tint is not rebuilt every frame.
            if (target == _current) return;

            if (_current != null) ModLog.Diag($"aim exit '{_current.gameObject.name}'");
            // Clear runs before Apply so the previous corpse's renderers lose their tint before
            // the new one is stored.
            Clear();
            if (target != null)
            {
                ModLog.Diag($"aim enter '{target.gameObject.name}' bone='{hoveredBone}'");
                Apply(target);
            }
        }

        /// <summary>
        /// Resolves the hovered world object to its owning corpse through its
        /// <see cref="CorpseInteractionProxy"/>, returning the hovered object's name
        /// as the hovered bone in <paramref name="boneName"/>.
        /// </summary>
        private static CorpseInteraction? FindHoveredHarvestable(out string? boneName)
        {
            boneName = null;
            var player = Player.m_localPlayer;
            var hovering = player != null ? player.m_hovering : null;
            if (hovering == null) return null;

            var proxy = hovering.GetComponent<CorpseInteractionProxy>();
            var corpse = proxy != null ? proxy.Target : null;
            if (corpse == null) return null;
            // A corpse is excluded unless its state is Harvestable and SpawnAllowed is false.
            if (corpse.State != CorpseState.Harvestable || corpse.SpawnAllowed) return null;
            boneName = hovering.name;
            return corpse;
        }

        private static void Apply(CorpseInteraction corpse)
        {
            // Returning here leaves _current null, because Clear already ran in Tick.
            if (corpse.Ragdoll == null) return;

            var renderers = corpse.Ragdoll.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0) return;

            var color = ParseColor();

            // Only override the first of _EmissionColor, _Color or _TintColor that the
            // renderer's material exposes. Renderers whose material has none of these
            // are skipped.
            var block = new MaterialPropertyBlock();
            foreach (var r in renderers)
            {
                if (r == null) continue;
                var mat = r.sharedMaterial;
                if (mat == null) continue;

                // Cleared per renderer, so a colour set for an earlier renderer is not applied here too.
                block.Clear();
                string propName;
                if (mat.HasProperty(EmissionId))
                {
                    block.SetColor(EmissionId, color);
                    propName = "_EmissionColor";
                }
                else if (mat.HasProperty(ColorId))
                {
                    block.SetColor(ColorId, color);
                    propName = "_Color";
                }
                else if (mat.HasProperty(TintId))
                {
                    block.SetColor(TintId, color);
                    propName = "_TintColor";
                }
                else continue;

                // A property block overrides values for this renderer only, leaving the shared
                // material and other corpses using it unchanged.
                r.SetPropertyBlock(block);
                ModLog.Diag($"highlight '{corpse.gameObject.name}' renderer='{r.name}' shader='{mat.shader?.name}' prop='{propName}'");
            }

            _current = corpse;
            // The whole renderer array is kept, including those skipped above, so Clear resets all
            // of them.
            _currentRenderers = renderers;
        }

        private static void Clear()
        {
            if (_currentRenderers != null)
            {
                foreach (var r in _currentRenderers)
                {
                    // Passing null drops the per-renderer overrides so the material's own values
                    // show again. The null check skips renderers destroyed while the corpse was
                    // tinted.
                    if (r != null) r.SetPropertyBlock(null);
                }
            }
            _current = null;
            _currentRenderers = null;
        }

        private static Color ParseColor()
        {
            // For example, a setting of FF0000 becomes #FF0000 and parses to red. An unparsable
            // value falls back to a fixed RGB colour close to the FFD24D default.
            var hex = ModConfig.HighlightColorHex?.Value ?? "FFD24D";
            return ColorUtility.TryParseHtmlString("#" + hex, out var c) ? c : new Color(1f, 0.82f, 0.3f);
        }

        /// <summary>
        /// Property IDs are looked up once, when the class is first used, instead of hashing the
        /// names on every Apply.
        /// </summary>
        private static readonly int EmissionId = Shader.PropertyToID("_EmissionColor");
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int TintId = Shader.PropertyToID("_TintColor");
    }
}
