// Stand-in for EZ GUI (Above and Beyond Software's Unity UI library): sprites and their animations. Nothing is drawn;
// sprites keep their size, colour, shown or hidden state and current animation.
using System;
using UnityEngine;

public class SpriteRoot : MonoBehaviour
{
    public enum SPRITE_PLANE { XY }
    public enum WINDING_ORDER { CCW, CW }

    public float width;
    public float height;
    public Color color = Color.white;
    public SPRITE_PLANE plane = SPRITE_PLANE.XY;
    public WINDING_ORDER winding = WINDING_ORDER.CW;
    public Vector3 offset;
    Camera renderCamera;
    bool hidden;
    Rect uvRect;

    public Color Color { get { return color; } set { SetColor(value); } }
    public Camera RenderCamera { get { return renderCamera; } set { renderCamera = value; } }

    public void SetSize(float width, float height)
    {
        this.width = width;
        this.height = height;
    }

    public void SetColor(Color c) { color = c; }
    public void Hide(bool tf) { hidden = tf; }
    public bool IsHidden() { return hidden; }
    public void SetPlane(SPRITE_PLANE p) { plane = p; }
    public void SetWindingOrder(WINDING_ORDER order) { winding = order; }
    public void SetOffset(Vector3 o) { offset = o; }
    public void SetUVs(Rect uv) { uvRect = uv; }
    public void UpdateUVs() { }
}

/// <summary>
/// A sprite that plays animations. A played animation ends at the first frame after the one it started in
/// (the frame driver calls Update), unless StopAnim or another PlayAnim comes first; then the
/// AnimCompleteDelegate is called. Frames themselves are not modelled.
/// </summary>
public class SpriteBase : SpriteRoot
{
    public delegate void AnimCompleteDelegate(SpriteBase sprite);

    AnimCompleteDelegate animCompleteDelegate;
    [NonSerialized] int curAnimIndex = -1;
    [NonSerialized] string curAnimName;
    [NonSerialized] bool animating;
    [NonSerialized] int startFrame;

    /// <summary>The index of the animation last played (-1 for none, or a name no animation has).</summary>
    protected int CurAnimIndex { get { return curAnimIndex; } }
    /// <summary>The name of the animation last played, null when it was played by an index without a name.</summary>
    protected string CurAnimName { get { return curAnimName; } }
    protected bool IsAnimating() { return animating; }

    public void SetAnimCompleteDelegate(AnimCompleteDelegate del) { animCompleteDelegate = del; }

    public void PlayAnim(int index) { Play(index, AnimName(index)); }
    public void PlayAnim(string name) { Play(AnimIndex(name), name); }
    public void StopAnim() { animating = false; }

    void Play(int index, string name)
    {
        curAnimIndex = index;
        curAnimName = name;
        animating = true;
        startFrame = Time.frameCount;
    }

    protected virtual string AnimName(int index) { return null; }
    protected virtual int AnimIndex(string name) { return -1; }

    void Update()
    {
        if (!animating || Time.frameCount <= startFrame) return;
        animating = false;
        if (animCompleteDelegate != null) animCompleteDelegate(this);
    }
}

/// <summary>One named animation of a sprite (a struct here, so copies of a sprite do not share it).</summary>
public struct UVAnimation
{
    public string name;
    public bool loopReverse;

    public UVAnimation(string name)
    {
        this.name = name;
        loopReverse = false;
    }
}

public class AutoSpriteBase : SpriteBase
{
    public UVAnimation[] animations = new UVAnimation[0];

    /// <summary>Plays the animation unless it is the one already playing.</summary>
    public void DoAnim(int index)
    {
        if (!IsAnimating() || CurAnimIndex != index) PlayAnim(index);
    }

    public void DoAnim(string name)
    {
        if (!IsAnimating() || CurAnimName != name) PlayAnim(name);
    }

    /// <summary>States are the animations, by name; -1 for a name none has.</summary>
    public int GetStateIndex(string stateName) { return AnimIndex(stateName); }
    public void SetState(int index) { PlayAnim(index); }

    protected override string AnimName(int index)
    {
        return index >= 0 && index < animations.Length ? animations[index].name : null;
    }

    protected override int AnimIndex(string name)
    {
        return Array.FindIndex(animations, a => a.name == name);
    }
}

public class PackedSprite : AutoSpriteBase
{
}

public class SimpleSprite : SpriteRoot
{
    Vector2 pixelDimensions;

    public void SetPixelDimensions(int x, int y) { pixelDimensions = new Vector2(x, y); }
}
