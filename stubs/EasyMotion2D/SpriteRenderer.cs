// Stand-in for EasyMotion2D's SpriteRenderer and SpriteTransform (a 2D skeletal sprite library): a tint and the
// sprite's bones, kept by index and by path; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace EasyMotion2D
{
    public class SpriteRenderer : MonoBehaviour
    {
        public Color color = Color.white;
        readonly Dictionary<object, SpriteTransform> bones = new Dictionary<object, SpriteTransform>();

        /// <summary>Every bone exists: the first request makes one at the origin, later ones get the same.</summary>
        public SpriteTransform GetSpriteTransform(int index) { return Bone(index); }
        public SpriteTransform GetSpriteTransform(string path) { return Bone(path); }

        SpriteTransform Bone(object key)
        {
            if (!bones.TryGetValue(key, out SpriteTransform bone)) bones[key] = bone = new SpriteTransform();
            return bone;
        }
    }

    public class SpriteTransform
    {
        public Vector2 position;
        public float rotation;
    }
}
