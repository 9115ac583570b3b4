// Stand-in for the Spine runtime (Spine, Spine.Unity, Spine.Unity.Modules), a renderer of skeletal
// animations: it draws nothing, records the current animation per track and finds bones at position zero.
using System.Collections.Generic;
using UnityEngine;

namespace Spine
{
    public class TrackEntry
    {
        readonly string animation;

        internal TrackEntry(string animation)
        {
            this.animation = animation;
        }

        public override string ToString()
        {
            return animation;
        }
    }

    public class AnimationState
    {
        internal object owner;
        readonly Dictionary<int, TrackEntry> tracks = new Dictionary<int, TrackEntry>();
        public float TimeScale = 1f;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return tracks[trackIndex] = new TrackEntry(animationName);
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            TrackEntry entry;
            return tracks.TryGetValue(trackIndex, out entry) ? entry : null;
        }
    }

    public class Bone
    {
        internal Bone()
        {
        }
    }

    public class Skeleton
    {
        public Bone FindBone(string boneName)
        {
            return new Bone();
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonDataAsset : UnityEngine.Object
    {
    }

    /// <summary>What both skeleton components share: the animation state, one per component (copies get their own).</summary>
    public class SkeletonComponent : MonoBehaviour
    {
        Spine.AnimationState state;

        public Spine.AnimationState AnimationState
        {
            get
            {
                if (state == null || state.owner != this)
                {
                    state = new Spine.AnimationState { owner = this };
                }
                return state;
            }
        }
    }

    public class SkeletonRenderer : SkeletonComponent
    {
        public Skeleton skeleton = new Skeleton();
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        public float timeScale = 1f;
    }

    public class SkeletonGraphic : SkeletonComponent
    {
        public bool freeze;
    }

    public static class SkeletonExtensions
    {
        public static Vector2 GetLocalPosition(this Bone bone)
        {
            return Vector2.zero;
        }
    }
}

namespace Spine.Unity.Modules
{
    /// <summary>Only named by a using; the modules hold nothing the scripts call.</summary>
    internal static class Modules
    {
    }
}
