// Stand-in for spine-unity's components (Spine.Unity): skeleton data and animated skeletons; animation time runs on Update, nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace Spine.Unity
{
    /// <summary>The exported skeleton and its animations (an asset).</summary>
    public class SkeletonDataAsset : ScriptableObject
    {
    }

    /// <summary>A skeleton in the scene.</summary>
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        internal float timeScale = 1f;

        [System.NonSerialized] AnimationState state;
        [System.NonSerialized] SkeletonRenderer stateOwner;
        [System.NonSerialized] internal bool initialized;

        /// <summary>Made on first use, so handlers can subscribe in Awake; a clone gets its own.</summary>
        public AnimationState AnimationState
        {
            get
            {
                if (state == null || stateOwner != this) { state = new AnimationState(); stateOwner = this; }
                return state;
            }
        }

        /// <summary>Sets the skeleton up again (after a new skeletonDataAsset): a new AnimationState, with no tracks and none of the old handlers, plays the starting animation.</summary>
        public virtual void Initialize(bool overwrite)
        {
            if (initialized && !overwrite) return;
            initialized = true;
            state = null;
            PlayStartingAnimation();
        }

        /// <summary>What Awake would have played: the starting animation, unless one is already playing.</summary>
        internal virtual void PlayStartingAnimation()
        {
        }

        void Update()
        {
            if (!initialized) { initialized = true; PlayStartingAnimation(); }
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    public class SkeletonAnimation : SkeletonRenderer
    {
        [SerializeField] string _animationName;
        internal bool loop = true;

        /// <summary>The animation on track 0. Setting another name plays it (looping when loop is set) on track 0.</summary>
        public string AnimationName
        {
            get
            {
                TrackEntry entry = AnimationState.GetCurrent(0);
                return entry == null ? null : entry.Animation.Name;
            }
            set
            {
                if (value == AnimationName) return;
                _animationName = value;
                if (string.IsNullOrEmpty(value)) AnimationState.ClearTrack(0);
                else AnimationState.SetAnimation(0, value, loop);
            }
        }

        internal override void PlayStartingAnimation()
        {
            if (!string.IsNullOrEmpty(_animationName) && AnimationState.GetCurrent(0) == null) AnimationState.SetAnimation(0, _animationName, loop);
        }
    }

    /// <summary>A skeleton drawn as a UI graphic.</summary>
    public class SkeletonGraphic : MaskableGraphic
    {
        public SkeletonDataAsset skeletonDataAsset;
        public string startingAnimation;
        public bool startingLoop;
        public bool freeze;
        internal float timeScale = 1f;

        [System.NonSerialized] AnimationState state;
        [System.NonSerialized] SkeletonGraphic stateOwner;
        [System.NonSerialized] bool initialized;

        public AnimationState AnimationState
        {
            get
            {
                if (state == null || stateOwner != this) { state = new AnimationState(); stateOwner = this; }
                return state;
            }
        }

        /// <summary>Clears the tracks and plays startingAnimation (with startingLoop) on track 0.</summary>
        public void Initialize(bool overwrite)
        {
            if (initialized && !overwrite) return;
            initialized = true;
            AnimationState.ClearTracks();
            PlayStartingAnimation();
        }

        void PlayStartingAnimation()
        {
            if (!string.IsNullOrEmpty(startingAnimation) && AnimationState.GetCurrent(0) == null) AnimationState.SetAnimation(0, startingAnimation, startingLoop);
        }

        void Update()
        {
            if (!initialized) { initialized = true; PlayStartingAnimation(); }
            if (freeze) return;
            AnimationState.Update(Time.deltaTime * timeScale);
        }
    }

    /// <summary>A SkeletonGraphic whose parts above a slot are drawn by a second graphic (skeletonPartsGraphic).</summary>
    public class SkeletonGraphicSeparator : SkeletonGraphic
    {
        [SerializeField] SkeletonPartsGraphic _skeletonPartsGraphic;

        /// <summary>The parts graphic the prefab linked; a placeholder links none, so the one beside it (or its own blank child).</summary>
        public SkeletonPartsGraphic skeletonPartsGraphic
        {
            get
            {
                if (_skeletonPartsGraphic == null && transform.parent != null) _skeletonPartsGraphic = transform.parent.GetComponentInChildren<SkeletonPartsGraphic>(true);
                if (_skeletonPartsGraphic == null)
                {
                    GameObject parts = new GameObject("Parts");
                    parts.transform.SetParent(transform, false);
                    _skeletonPartsGraphic = parts.AddComponent<SkeletonPartsGraphic>();
                }
                return _skeletonPartsGraphic;
            }
            set { _skeletonPartsGraphic = value; }
        }
    }

    /// <summary>The separated parts of a SkeletonGraphicSeparator.</summary>
    public class SkeletonPartsGraphic : MaskableGraphic
    {
    }

    /// <summary>Keeps a UI object on a bone of a SkeletonGraphic. Nothing is drawn, so there is no bone to follow.</summary>
    public class UIBoneFollower : MonoBehaviour
    {
        public string boneName;

        public void Reset()
        {
        }
    }
}

namespace Spine.Unity.Modules
{
    /// <summary>Draws a part of a skeleton with its own renderer (for sorting).</summary>
    public class SkeletonPartsRenderer : MonoBehaviour
    {
        public MeshRenderer MeshRenderer
        {
            get
            {
                MeshRenderer r = GetComponent<MeshRenderer>();
                return r != null ? r : gameObject.AddComponent<MeshRenderer>();
            }
        }
    }
}
