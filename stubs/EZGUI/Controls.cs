// Stand-in for EZ GUI (Above and Beyond Software's Unity UI library): controls (buttons, bars, toggles, text fields),
// their input events and drag and drop, and scroll lists. Controls keep their state; a tap is raised through Tap.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>What the library hands out as the control a pointer event or a drag concerns.</summary>
public interface IUIObject
{
    GameObject gameObject { get; }
    Transform transform { get; }
    string name { get; }
    bool DropHandled { get; set; }
}

public struct POINTER_INFO
{
    public enum INPUT_EVENT { PRESS, TAP, DRAG }

    public INPUT_EVENT evt;
    public IUIObject targetObj;
}

public delegate void EZInputDelegate(ref POINTER_INFO ptr);

public enum EZDragDropEvent { DragStart, Drag, DragEnd }

/// <summary>What OnEZDragDrop receives; nothing in the stand-in drags, a test sends it by name.</summary>
public struct EZDragDropParams
{
    public EZDragDropEvent evt;
    public IUIObject dragObj;
}

public class AutoSpriteControlBase : AutoSpriteBase, IUIObject
{
    string text = "";
    bool isEnabled = true;
    [NonSerialized] bool dropHandled;
    EZInputDelegate inputDelegate;

    public string Text { get { return text; } set { text = value; } }
    public bool controlIsEnabled { get { return isEnabled; } set { isEnabled = value; } }
    public bool DropHandled { get { return dropHandled; } set { dropHandled = value; } }

    public void AddInputDelegate(EZInputDelegate del) { inputDelegate += del; }
    public void RemoveInputDelegate(EZInputDelegate del) { inputDelegate -= del; }

    public void Tap() { SendInput(POINTER_INFO.INPUT_EVENT.TAP); }

    /// <summary>
    /// Raises an input event as a touch on the control would. Ignored while the control is disabled, hidden or
    /// inactive, or while UIManager.blockInput is set; otherwise each input delegate gets it, then the control
    /// reacts (a button invokes its method on TAP). Exceptions are logged to Engine.Errors as Unity logs them.
    /// </summary>
    void SendInput(POINTER_INFO.INPUT_EVENT evt)
    {
        if (!isEnabled || IsHidden() || !gameObject.active) return;
        if (UIManager.Exists() && UIManager.instance.blockInput) return;
        POINTER_INFO ptr = new POINTER_INFO { evt = evt, targetObj = this };
        if (inputDelegate != null)
        {
            foreach (EZInputDelegate del in inputDelegate.GetInvocationList())
            {
                try { del(ref ptr); }
                catch (Exception ex) { Engine.Report(ex); }
            }
        }
        OnInput(ptr);
    }

    protected virtual void OnInput(POINTER_INFO ptr) { }
}

public class UIButton : AutoSpriteControlBase
{
    public string methodToInvoke = "";
    public MonoBehaviour scriptWithMethodToInvoke;

    public UIButton()
    {
        animations = new[] { new UVAnimation("Normal"), new UVAnimation("Over"), new UVAnimation("Active"), new UVAnimation("Disabled") };
    }

    /// <summary>On a tap, calls methodToInvoke by name on scriptWithMethodToInvoke (private methods too), at once.</summary>
    protected override void OnInput(POINTER_INFO ptr)
    {
        if (ptr.evt != POINTER_INFO.INPUT_EVENT.TAP || scriptWithMethodToInvoke == null || string.IsNullOrEmpty(methodToInvoke)) return;
        if (!Engine.Call(scriptWithMethodToInvoke, methodToInvoke, null))
            Debug.LogError("Trying to invoke method: " + methodToInvoke + " couldn't be called.");
    }
}

public class UIListItem : UIButton
{
}

public class UIProgressBar : AutoSpriteControlBase
{
    float value;

    /// <summary>From 0 (empty) to 1 (full); other values are clamped.</summary>
    public float Value { get { return value; } set { this.value = Mathf.Clamp01(value); } }
}

public class UIRadioBtn : AutoSpriteControlBase
{
    bool value;

    public bool Value { get { return value; } set { this.value = value; } }
}

public class UISlider : AutoSpriteControlBase
{
    public Vector2 knobSize = new Vector2(1f, 1f);
    public float stopKnobFromEdge;
}

public class UIStateToggleBtn : AutoSpriteControlBase
{
    string stateName = "";

    public void SetToggleState(string s) { stateName = s; }
}

public class UITextField : AutoSpriteControlBase
{
}

public class UIListItemContainer : MonoBehaviour
{
}

/// <summary>A list of item objects; items are parented under the list and stacked downward, itemSpacing apart.</summary>
public class UIScrollList : MonoBehaviour
{
    public Vector2 viewableArea;
    public float itemSpacing;
    [NonSerialized] readonly List<GameObject> items = new List<GameObject>();

    public int Count { get { return items.Count; } }

    public void AddItem(GameObject item)
    {
        item.transform.parent = transform;
        items.Add(item);
        RepositionItems();
    }

    /// <summary>Destroys the items, or else takes them out from under the list and deactivates them.</summary>
    public void ClearList(bool destroy)
    {
        foreach (GameObject item in items)
        {
            if (item == null) continue;
            if (destroy)
            {
                Destroy(item);
            }
            else
            {
                item.transform.parent = null;
                item.SetActiveRecursively(false);
            }
        }
        items.Clear();
    }

    /// <summary>Each item's height is that of its SpriteRoot, if it has one, else zero.</summary>
    public void RepositionItems()
    {
        float y = 0f;
        foreach (GameObject item in items)
        {
            if (item == null) continue;
            Vector3 pos = item.transform.localPosition;
            item.transform.localPosition = new Vector3(0f, y, pos.z);
            SpriteRoot sprite = item.GetComponent<SpriteRoot>();
            y -= (sprite != null ? sprite.height : 0f) + itemSpacing;
        }
    }

    /// <summary>Sets viewableArea in world units from a size in pixels, through the camera's orthographic size.</summary>
    public void SetViewableAreaPixelDimensions(Camera cam, int width, int height)
    {
        float unit = cam != null ? 2f * cam.orthographicSize / Screen.height : 1f;
        viewableArea = new Vector2(width * unit, height * unit);
    }
}
