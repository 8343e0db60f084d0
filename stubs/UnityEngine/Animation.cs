// Stand-in for the Unity engine: Animator, Avatar/AvatarBuilder, clips and controllers, and the
// playable graph API (UnityEngine.Playables, UnityEngine.Animations). Playback is not rebuilt: calls
// are accepted and their state kept; humanoid bone look-up works through the avatar's bone names.
using System;
using System.Collections.Generic;
using UnityEngine.Playables;

namespace UnityEngine
{
    public enum HumanBodyBones
    {
        Hips = 0, LeftUpperLeg, RightUpperLeg, LeftLowerLeg, RightLowerLeg, LeftFoot, RightFoot, Spine, Chest, Neck, Head,
        LeftShoulder, RightShoulder, LeftUpperArm, RightUpperArm, LeftLowerArm, RightLowerArm, LeftHand, RightHand,
        LeftToes, RightToes, LeftEye, RightEye, Jaw, UpperChest = 54, LastBone = 55,
    }
    public enum AnimatorCullingMode { AlwaysAnimate = 0, CullUpdateTransforms = 1, CullCompletely = 2 }
    public enum AnimatorUpdateMode { Normal = 0, Fixed = 1, UnscaledTime = 2 }

    public class Motion : Object { }
    public sealed class AnimationClip : Motion
    {
        public float length { get; set; } = 1f;
        public float frameRate { get; set; } = 60f;
        public bool isLooping { get; set; }
        public bool legacy { get; set; }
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
        public float weight { get; internal set; }
    }

    public sealed class Avatar : Object
    {
        internal readonly Dictionary<HumanBodyBones, string> m_bones = new Dictionary<HumanBodyBones, string>();
        public bool isHuman { get; internal set; }
        public bool isValid { get; internal set; }
    }
    public struct HumanLimit { public bool useDefaultValues; public Vector3 min, max, center; public float axisLength; }
    public struct HumanBone { public string boneName, humanName; public HumanLimit limit; }
    public struct SkeletonBone { public string name; public Vector3 position, scale; public Quaternion rotation; }
    public struct HumanDescription
    {
        public HumanBone[] human;
        public SkeletonBone[] skeleton;
        public float upperArmTwist, lowerArmTwist, upperLegTwist, lowerLegTwist, armStretch, legStretch, feetSpacing;
        public bool hasTranslationDoF;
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
            av.isValid = av.isHuman = ok;
            return av;
        }
        public static Avatar BuildGenericAvatar(GameObject go, string rootMotionTransformName) => new Avatar { name = go.name, isValid = true, isHuman = false };
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_params = new Dictionary<int, object>();
        readonly Dictionary<int, AnimationClip> m_playing = new Dictionary<int, AnimationClip>();
        public Avatar avatar { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public bool isHuman => avatar != null && avatar.isHuman;
        public bool hasBoundPlayables { get; internal set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool applyRootMotion { get; set; }
        public bool fireEvents { get; set; } = true;
        public bool keepAnimatorStateOnDisable { get; set; }
        public float speed { get; set; } = 1f;
        public bool isInitialized => runtimeAnimatorController != null || hasBoundPlayables;
        public int layerCount => runtimeAnimatorController != null ? runtimeAnimatorController.layerNames.Length : 0;
        public string GetLayerName(int layerIndex) => runtimeAnimatorController.layerNames[layerIndex];
        public int GetLayerIndex(string layerName) => runtimeAnimatorController != null ? Array.IndexOf(runtimeAnimatorController.layerNames, layerName) : -1;
        public float GetLayerWeight(int layerIndex) => m_params.TryGetValue(-1000 - layerIndex, out var v) ? (float)v : layerIndex == 0 ? 1f : 0f;
        public void SetLayerWeight(int layerIndex, float weight) => m_params[-1000 - layerIndex] = weight;
        public void Rebind() => m_playing.Clear();
        public void Update(float deltaTime) { }

        // Current clips: the one started with Play on that layer, found by name among the controller's clips.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
            => m_playing.TryGetValue(layerIndex, out var c) ? new[] { new AnimatorClipInfo { clip = c, weight = 1f } } : new AnimatorClipInfo[0];
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            var clips = runtimeAnimatorController?.animationClips ?? new AnimationClip[0];
            var clip = Array.Find(clips, c => c != null && c.name == stateName);
            if (clip != null) m_playing[Math.Max(0, layer)] = clip;
        }
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1) => Play(stateName, layer);

        public Transform GetBoneTransform(HumanBodyBones humanBoneId)
            => isHuman && avatar.m_bones.TryGetValue(humanBoneId, out var n) ? FindByName(transform, n) : null;
        internal static Transform FindByName(Transform t, string n)
        {
            foreach (Transform c in t) { if (c.name == n) return c; var f = FindByName(c, n); if (f != null) return f; }
            return null;
        }

        public static int StringToHash(string name)
        {
            unchecked { uint h = 2166136261; foreach (char ch in name) h = (h ^ ch) * 16777619; return (int)h; }
        }
        T Get<T>(int id) => m_params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => m_params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => m_params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_params[id] = value;
        public float GetFloat(string name) => Get<float>(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => m_params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_params[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetTrigger(string name) => m_params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_params[id] = true;
        public void ResetTrigger(string name) => m_params.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_params.Remove(id);
    }
}

namespace UnityEngine.Playables
{
    public enum DirectorUpdateMode { DSPClock = 0, GameTime = 1, UnscaledGameTime = 2, Manual = 3 }

    internal sealed class GraphData
    {
        public string name; public bool valid = true, playing; public DirectorUpdateMode mode = DirectorUpdateMode.GameTime;
        public double evaluated; public readonly List<PlayableData> playables = new List<PlayableData>();
    }
    internal sealed class PlayableData { public GraphData graph; public bool valid = true; public double time, speed = 1; public object payload; }

    public struct PlayableHandle
    {
        internal PlayableData data;
        public bool IsValid() => data != null && data.valid && data.graph.valid;
    }
    public interface IPlayable { PlayableHandle GetHandle(); }

    public struct PlayableGraph
    {
        internal GraphData data;
        public static PlayableGraph Create() => Create("PlayableGraph");
        public static PlayableGraph Create(string name) => new PlayableGraph { data = new GraphData { name = name } };
        public bool IsValid() => data != null && data.valid;
        public void Destroy() { if (data != null) { data.valid = false; data.playing = false; } }
        public void Play() { if (IsValid()) data.playing = true; }
        public void Stop() { if (IsValid()) data.playing = false; }
        public bool IsPlaying() => IsValid() && data.playing;
        public void Evaluate() => Evaluate(0f);
        public void Evaluate(float deltaTime) { if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid."); data.evaluated += deltaTime; }
        public void SetTimeUpdateMode(DirectorUpdateMode value) { if (IsValid()) data.mode = value; }
        public DirectorUpdateMode GetTimeUpdateMode() => IsValid() ? data.mode : DirectorUpdateMode.GameTime;
        public string GetEditorName() => data?.name;
        public int GetPlayableCount() => IsValid() ? data.playables.FindAll(p => p.valid).Count : 0;
        public void DestroyPlayable<U>(U playable) where U : struct, IPlayable
        {
            var h = playable.GetHandle();
            if (!h.IsValid()) throw new InvalidOperationException("Cannot destroy an invalid playable.");
            h.data.valid = false;
        }
        internal PlayableData Add(object payload)
        {
            if (!IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            var p = new PlayableData { graph = data, payload = payload };
            data.playables.Add(p);
            return p;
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
            => new AnimationClipPlayable { m_Handle = new PlayableHandle { data = graph.Add(clip) } };
        public PlayableHandle GetHandle() => m_Handle;
        public bool IsValid() => m_Handle.IsValid();
        public AnimationClip GetAnimationClip() => m_Handle.data?.payload as AnimationClip;
        public void SetTime(double value) { if (IsValid()) m_Handle.data.time = value; }
        public double GetTime() => IsValid() ? m_Handle.data.time : 0;
        public void SetSpeed(double value) { if (IsValid()) m_Handle.data.speed = value; }
        public double GetSpeed() => IsValid() ? m_Handle.data.speed : 0;
    }

    public struct AnimationPlayableOutput
    {
        GraphData m_Graph; Animator m_Target; PlayableHandle m_Source; string m_Name;
        public static AnimationPlayableOutput Create(PlayableGraph graph, string name, Animator target)
        {
            if (!graph.IsValid()) throw new InvalidOperationException("The PlayableGraph is invalid.");
            if (target != null) target.hasBoundPlayables = true;
            return new AnimationPlayableOutput { m_Graph = graph.data, m_Target = target, m_Name = name };
        }
        public bool IsOutputValid() => m_Graph != null && m_Graph.valid;
        public Animator GetTarget() => m_Target;
        public void SetTarget(Animator value) => m_Target = value;
        public string GetName() => m_Name;
        public void SetSourcePlayable<U>(U value) where U : struct, IPlayable => m_Source = value.GetHandle();
    }
}
