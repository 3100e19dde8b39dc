// Stand-in for EasyMotion2D's SpriteAnimation (a 2D skeletal sprite library): which clip plays and each clip's
// settings. Clips never end by themselves and raise no animation events; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteAnimation : MonoBehaviour
    {
        readonly Dictionary<string, SpriteAnimationState> states = new Dictionary<string, SpriteAnimationState>();
        string playing;

        /// <summary>Any clip name has a state, made on first use.</summary>
        public SpriteAnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out SpriteAnimationState state)) states[name] = state = new SpriteAnimationState();
                return state;
            }
        }

        /// <summary>One layer: either mode replaces the clip that plays, which then plays until replaced or stopped.</summary>
        public void Play(string name) { Play(name, PlayMode.StopSameLayer); }
        public void Play(string name, PlayMode mode) { playing = name; }
        public bool IsPlaying(string name) { return playing == name; }
        public void StopAll() { playing = null; }
    }

    public class SpriteAnimationState
    {
        public float speed = 1f;
        public float normalizedTime;
        public WrapMode wrapMode;
    }

    /// <summary>The parameter of the game's animation-event methods; the stand-in never raises them.</summary>
    public class SpriteAnimationEvent { }
}
