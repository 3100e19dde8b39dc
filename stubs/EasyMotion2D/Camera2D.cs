// Stand-in for EasyMotion2D's Camera2D (a 2D skeletal sprite library's camera): holds its settings; nothing is drawn.
using UnityEngine;

namespace EasyMotion2D
{
    public class Camera2D : MonoBehaviour
    {
        public float orthographicSize;
        public bool autoAdjustAspect;
        public int screenWidth;
        public Camera2DStretchMode stretchMode;
    }

    public enum Camera2DStretchMode { Stretch, Horizontal }
}
