// Stand-in for EZ GUI (Above and Beyond Software's Unity UI library): panels, their transitions and the panel manager.
// Nothing animates: a transition calls its end delegates as soon as it starts.
using System;
using System.Collections.Generic;
using UnityEngine;

public class EZTransition
{
    public delegate void OnTransitionEndDelegate(EZTransition transition);

    readonly GameObject subject;
    OnTransitionEndDelegate endDelegates;

    internal EZTransition(GameObject subject) { this.subject = subject; }

    public GameObject MainSubject { get { return subject; } }

    public void AddTransitionEndDelegate(OnTransitionEndDelegate del) { endDelegates += del; }

    /// <summary>Runs the transition, which ends at once; an end delegate's exception is logged to Engine.Errors.</summary>
    internal void Run()
    {
        if (endDelegates == null) return;
        foreach (OnTransitionEndDelegate del in endDelegates.GetInvocationList())
        {
            try { del(this); }
            catch (Exception ex) { Engine.Report(ex); }
        }
    }
}

public class UIPanelBase : MonoBehaviour
{
    [NonSerialized] EZTransition[] transitions;

    /// <summary>One transition for each SHOW_MODE, by its number (0 is BringInForward).</summary>
    public EZTransition GetTransition(int index)
    {
        if (transitions == null)
        {
            transitions = new EZTransition[Enum.GetValues(typeof(UIPanelManager.SHOW_MODE)).Length];
            for (int i = 0; i < transitions.Length; i++) transitions[i] = new EZTransition(gameObject);
        }
        return transitions[index];
    }

    /// <summary>The panel with everything under it ends inactive when dismissed and is activated when brought in.</summary>
    public bool deactivateAllOnDismiss;

    public void StartTransition(UIPanelManager.SHOW_MODE mode)
    {
        bool bringIn = mode == UIPanelManager.SHOW_MODE.BringInForward || mode == UIPanelManager.SHOW_MODE.BringInBack;
        if (deactivateAllOnDismiss && bringIn) gameObject.SetActiveRecursively(true);
        GetTransition((int)mode).Run();
        if (deactivateAllOnDismiss && !bringIn) gameObject.SetActiveRecursively(false);
    }
}

public class UIPanel : UIPanelBase
{
}

/// <summary>
/// Brings in its panels by name: the UIPanelBase objects directly under it and those given to AddChild, less
/// those given to RemoveChild. breadcrumbs is the history of panels brought in, the current one last.
/// </summary>
public class UIPanelManager : MonoBehaviour
{
    public enum SHOW_MODE { BringInForward, BringInBack, DismissForward, DismissBack }
    public enum MENU_DIRECTION { Forwards }

    [NonSerialized] public List<UIPanelBase> breadcrumbs = new List<UIPanelBase>();
    [NonSerialized] UIPanelBase curPanel;
    [NonSerialized] readonly List<UIPanelBase> added = new List<UIPanelBase>();
    [NonSerialized] readonly List<UIPanelBase> removed = new List<UIPanelBase>();

    public UIPanelBase CurrentPanel { get { return curPanel; } }

    public void BringIn(string panelName) { BringIn(panelName, MENU_DIRECTION.Forwards); }

    /// <summary>Dismisses the current panel and brings the named one in; nothing happens if it is already current.</summary>
    public void BringIn(string panelName, MENU_DIRECTION direction)
    {
        UIPanelBase panel = FindPanel(panelName);
        if (panel == null)
        {
            Debug.LogWarning("UIPanelManager " + name + " has no panel named " + panelName);
            return;
        }
        if (panel == curPanel) return;
        UIPanelBase old = curPanel;
        curPanel = panel;
        breadcrumbs.Add(panel);
        if (old != null) old.StartTransition(SHOW_MODE.DismissForward);
        panel.StartTransition(SHOW_MODE.BringInForward);
    }

    /// <summary>Goes back to the previous panel in breadcrumbs; nothing happens with fewer than two.</summary>
    public void MoveBack()
    {
        if (breadcrumbs.Count < 2) return;
        breadcrumbs.RemoveAt(breadcrumbs.Count - 1);
        UIPanelBase old = curPanel;
        curPanel = breadcrumbs[breadcrumbs.Count - 1];
        if (old != null) old.StartTransition(SHOW_MODE.DismissBack);
        curPanel.StartTransition(SHOW_MODE.BringInBack);
    }

    public void AddChild(GameObject panelObj)
    {
        UIPanelBase panel = panelObj.GetComponent<UIPanelBase>();
        if (panel == null) return;
        removed.Remove(panel);
        if (!added.Contains(panel)) added.Add(panel);
    }

    /// <summary>The panel can no longer be brought in and leaves breadcrumbs; if it is current, it stays so.</summary>
    public void RemoveChild(GameObject panelObj)
    {
        UIPanelBase panel = panelObj.GetComponent<UIPanelBase>();
        if (panel == null) return;
        added.Remove(panel);
        if (!removed.Contains(panel)) removed.Add(panel);
        breadcrumbs.RemoveAll(p => ReferenceEquals(p, panel));
    }

    UIPanelBase FindPanel(string panelName)
    {
        foreach (UIPanelBase panel in added)
            if (panel != null && panel.name == panelName) return panel;
        foreach (Transform child in transform)
        {
            UIPanelBase panel = child.GetComponent<UIPanelBase>();
            if (panel != null && !removed.Contains(panel) && panel.name == panelName) return panel;
        }
        return null;
    }
}
