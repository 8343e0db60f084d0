/*
 * Draws the harvest progress bar. CorpseWorkSession calls Show when a session starts, SetProgress
 * every frame and Hide when it ends; the state is static, so those calls need no instance. The one
 * component Plugin.Awake adds draws the bar in OnGUI with Unity's immediate-mode GUI while shown.
 */
using UnityEngine;

namespace CorpseHarvest
{
    /// <summary>
    /// Progress bar with a label and a percentage, drawn near the bottom centre of the screen while a
    /// harvest runs; nothing is drawn while hidden.
    /// </summary>
    internal class WorkProgressUI : MonoBehaviour
    {
        private const float Width = 400f;
        private const float Height = 24f;

        private static bool _visible;
        private static string _label = "";
        private static float _fraction;

        /// <summary>Shows the bar with the given label, starting empty.</summary>
        public static void Show(string label)
        {
            _label = label ?? "";
            _fraction = 0f;
            _visible = true;
        }

        /// <summary>Sets the filled fraction, clamped to 0..1.</summary>
        public static void SetProgress(float fraction)
        {
            _fraction = Mathf.Clamp01(fraction);
        }

        public static void Hide()
        {
            _visible = false;
        }

        private void OnGUI()
        {
            if (!_visible) return;

            var back = new Rect((Screen.width - Width) / 2f, Screen.height * 0.75f, Width, Height);
            GUI.Box(back, "");
            GUI.Box(new Rect(back.x, back.y, Width * _fraction, Height), "");
            GUI.Label(back, $"{_label} {_fraction * 100f:0}%");
        }
    }
}
