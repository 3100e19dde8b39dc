// Stand-in for EZ GUI (Above and Beyond Software's Unity UI library): the UIManager that owns input and the UI cameras,
// and EZScreenPlacement. Nothing is drawn and no real input is read; its settings are kept.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIManager : MonoBehaviour
{
    public enum POINTER_TYPE { TOUCHPAD }

    public POINTER_TYPE pointerType;
    /// <summary>While set, controls ignore input (see AutoSpriteControlBase.SendInput).</summary>
    public bool blockInput;
    public float dragThreshold = 8f;
    public float rayDragThreshold = 2f;
    public float rayDepth = Mathf.Infinity;
    public LayerMask rayMask = -1;
    public Camera rayCamera;
    List<Camera> uiCameras = new List<Camera>();
    [NonSerialized] IUIObject focusObject;

    /// <summary>The live, active UIManager in the scene, or null.</summary>
    public static UIManager instance { get { return (UIManager)FindObjectOfType(typeof(UIManager)); } }
    public static bool Exists() { return instance != null; }

    public IUIObject FocusObject { get { return focusObject; } set { focusObject = value; } }

    public void RemoveCamera(int index)
    {
        if (index >= 0 && index < uiCameras.Count) uiCameras.RemoveAt(index);
    }

    public void ReplaceCamera(int index, Camera cam)
    {
        while (uiCameras.Count <= index) uiCameras.Add(null);
        uiCameras[index] = cam;
    }
}

public class EZScreenPlacement : MonoBehaviour
{
    /// <summary>x and y in pixels from the screen's lower-left corner, z the distance in front of the camera.</summary>
    public Vector3 screenPos;

    /// <summary>Moves the object to screenPos through Camera.main; without a camera screenPos is the world position.</summary>
    public void PositionOnScreen()
    {
        Camera cam = Camera.main;
        transform.position = cam != null ? cam.ScreenToWorldPoint(screenPos) : screenPos;
    }
}
