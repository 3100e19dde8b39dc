/*
 * Holds the match rules. OnStart clears GameController's end-timer flag, subscribes OnCampTaken to
 * every Basecamp under the "Basecamps" object, then calls the subclass's OnModuleStart. OnDestroy
 * removes those subscriptions. When a capture brings a team's camp count up to
 * BasecampDataHelper.totalCnt, OnCampTaken starts the end timer for that team. The three
 * subclasses shown have empty start hooks, and each OnEnermyEnter turns an entering body toward
 * the given direction.
 */
using UnityEngine;

public abstract class BaseModule:MonoBehaviour
{



    public void OnStart()
    {
        // The flag is cleared before subscribing, so a timer left over from an earlier match does
        // not block captures in this one.
        GameController._instance.ifInEndTimer = false;
        Basecamp[] camps = GameObject.Find("Basecamps").transform.GetComponentsInChildren<Basecamp>();
        foreach (Basecamp bc in camps)
        {
            bc.CampTanken += new Basecamp.CampTankenEventHandler(OnCampTaken);
        }
        OnModuleStart();
    }

    public void OnDestroy()
    {
        // The Basecamps object may already be gone when this component is destroyed, so
        // unsubscribing is skipped then.
        if (!GameObject.Find("Basecamps"))
            return;
        Basecamp[] camps = GameObject.Find("Basecamps").transform.GetComponentsInChildren<Basecamp>();
        foreach (Basecamp bc in camps)
        {
            if (bc != null)
            {
                bc.CampTanken -= new Basecamp.CampTankenEventHandler(OnCampTaken);
            }

        }
    }

    public void OnCampTaken(int dir)
    {
        Debug.Log("Camp Tanken Event!");
        // Once an end timer is running, later captures are ignored.
        if (GameController._instance.ifInEndTimer)
            return;
        int cnt = BastionMaker.GetCampCnt(dir);
        Debug.Log("Camp Taken! Team:" + dir + " current Cnt: " + cnt + "Total: " + BasecampDataHelper.totalCnt);
        // For example, with totalCnt 5 the capture that raises the team's count to 5 starts the
        // timer.
        if (cnt == BasecampDataHelper.totalCnt)
        {
            // In Zombie mode only team -1 holding every camp starts the timer; a full sweep by the
            // other team is ignored.
            if (GameController._instance.battleMode == GameController.BattleMode.Zombie)
            {
                if (dir == -1)
                    GameController._instance.StartEndTimer(dir);
                else
                    return;
            }
            else
                GameController._instance.StartEndTimer(dir);
        }
    }


    abstract public void OnModuleStart();
    /// <summary>
    /// Called with the direction a body should face; the shown subclasses flip the body only when
    /// its current direction differs.
    /// </summary>
    abstract public void OnEnermyEnter(int direction, BaseBody body);
}


public class NormalModule : BaseModule
{
    public NormalModule()
    {
    }


    public override void OnModuleStart()
    { }

    public override void OnEnermyEnter(int direction, BaseBody body)
    {
        Debug.Log("EnermyEnter!");
        if (body.__direction != direction)
            body.ResetDirection(direction);

    }
}

public class EndlessModule : BaseModule
{
    public EndlessModule()
    {
    }


    public override void OnModuleStart()
    { }

    public override void OnEnermyEnter(int direction, BaseBody body)
    {
        Debug.Log("EnermyEnter!");
        if (body.__direction != direction)
            body.ResetDirection(direction);
    }
}

public class TrainModule : BaseModule
{
    public TrainModule()
    {
    }

    public override void OnModuleStart()
    { }

    public override void OnEnermyEnter(int direction, BaseBody body)
    {
        if (body.__direction != direction)
            body.ResetDirection(direction);
    }
}
