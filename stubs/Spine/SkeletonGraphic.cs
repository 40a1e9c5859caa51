// Stand-in for Spine's Unity runtime (Spine.Unity.SkeletonGraphic): an animation plays for a set
// time, then its Complete event fires.
using UnityEngine;

namespace Spine
{
    public class TrackEntry { public string Animation; }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public event TrackEntryDelegate Complete;
        internal TrackEntry current;
        internal float left;

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            current = new TrackEntry { Animation = animationName };
            left = Unity.SkeletonGraphic.AnimationSeconds;
            return current;
        }

        internal void Advance(float dt)
        {
            if (current == null) return;
            left -= dt;
            if (left > 0) return;
            TrackEntry done = current;
            current = null;
            Complete?.Invoke(done);
        }
    }
}

namespace Spine.Unity
{
    public class SkeletonGraphic : MonoBehaviour
    {
        /// <summary>How long every animation plays in the stand-in.</summary>
        public static float AnimationSeconds = 1f;
        public AnimationState AnimationState { get; private set; } = new AnimationState();

        /// <summary>A new AnimationState, as Spine builds when it re-initializes.</summary>
        public void Initialize(bool overwrite) { if (overwrite) AnimationState = new AnimationState(); }

        void Update() { AnimationState.Advance(Time.deltaTime); }
    }
}
