// Stand-in for the Unity engine: Animator, Avatar/AvatarBuilder, clips and controllers, and the
// playable graph API (UnityEngine.Playables, UnityEngine.Animations). Playback is not rebuilt: calls
// are accepted and only graph and playable validity is kept; humanoid bone look-up works through the
// avatar's bone names.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        /// <summary>
        /// The finger bones, 24 to 53 in Unity, are left out, while Jaw, UpperChest and LastBone
        /// keep Unity's values.
        /// </summary>
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55,
    }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, Fixed = 1, UnscaledTime = 2 }

    public sealed class AnimationClip : Object
    {
        /// <summary>
        /// Every clip reports one second unless set; in Unity the length is read-only and comes
        /// from the clip's own curves.
        /// </summary>
        public float length { get; set; } = 1f;
    }
    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
        // Stand-in: layer names of the controller (the engine reads them from the asset).
        public string[] layerNames { get; set; } = { "Base Layer" };
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public sealed class Avatar : Object
    {
        internal readonly Dictionary<HumanBodyBones, string> m_bones = new Dictionary<HumanBodyBones, string>();
        public bool isHuman { get; internal set; }
    }
    public struct HumanBone { public string boneName, humanName; }
    public struct HumanDescription
    {
        public HumanBone[] human;
    }
    public static class AvatarBuilder
    {
        // Human when every mapped bone name is found in go's hierarchy.
        public static Avatar BuildHumanAvatar(GameObject go, HumanDescription humanDescription)
        {
            var av = new Avatar { name = go.name };
            bool ok = humanDescription.human != null && humanDescription.human.Length > 0;
            foreach (var hb in humanDescription.human ?? new HumanBone[0])
            {
                if (Enum.TryParse(hb.humanName, out HumanBodyBones b) && Animator.FindByName(go.transform, hb.boneName) != null) av.m_bones[b] = hb.boneName;
                else ok = false;
            }
            av.isHuman = ok;
            return av;
        }
        public static Avatar BuildGenericAvatar(GameObject go, string rootMotionTransformName) => new Avatar { name = go.name, isHuman = false };
    }

    public class Animator : Behaviour
    {
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool fireEvents { get; set; } = true;
        public int layerCount => runtimeAnimatorController != null ? runtimeAnimatorController.layerNames.Length : 0;
        public string GetLayerName(int layerIndex) => runtimeAnimatorController.layerNames[layerIndex];
        /// <summary>
        /// Does nothing here; Unity rebinds the animated properties and transforms and resets the
        /// state machine.
        /// </summary>
        public void Rebind() { }

        // Current clips: none, as nothing is played.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
            => isHuman && avatar.m_bones.TryGetValue(humanBoneId, out var n) ? FindByName(transform, n) : null;
        internal static Transform FindByName(Transform t, string n)
        {
            foreach (Transform c in t) { if (c.name == n) return c; var f = FindByName(c, n); if (f != null) return f; }
            return null;
        }
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    internal sealed class GraphData
    {
        public bool valid = true;
    }
    internal sealed class PlayableData { public GraphData graph; public bool valid = true; }

    public struct PlayableHandle
    {
        internal PlayableData data;
        public bool IsValid() => data != null && data.valid && data.graph.valid;
    }
    public interface IPlayable { PlayableHandle GetHandle(); }

    public struct PlayableGraph
    {
        internal GraphData data;
        public static PlayableGraph Create(string name) => new PlayableGraph { data = new GraphData() };
        public bool IsValid() => data != null && data.valid;
        public void Destroy() { if (data != null) { data.valid = false; } }
        public void Play() { }
        public void Evaluate(float deltaTime) { if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid."); }
        public void SetTimeUpdateMode(DirectorUpdateMode value) { }
        public void DestroyPlayable<U>(U playable) where U : struct, IPlayable
        {
            var h = playable.GetHandle();
            if (!h.IsValid()) throw new InvalidOperationException("Cannot destroy an invalid playable.");
            h.data.valid = false;
        }
        internal PlayableData Add()
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            return new PlayableData { graph = data };
        }
    }
}

namespace UnityEngine.Animations
{
    using UnityEngine.Playables;

    public struct AnimationClipPlayable : IPlayable
    {
        PlayableHandle m_Handle;
        public static AnimationClipPlayable Create(PlayableGraph graph, AnimationClip clip)
            => new AnimationClipPlayable { m_Handle = new PlayableHandle { data = graph.Add() } };
        public PlayableHandle GetHandle() => m_Handle;
        public void SetTime(double value) { }
    }

    public struct AnimationPlayableOutput
    {
        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            if (!graph.IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            return new AnimationPlayableOutput();
        }
        public void SetSourcePlayable<U>(U value) where U : struct, IPlayable { }
    }
}
