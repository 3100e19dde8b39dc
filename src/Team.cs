/*
 * Holds one side's spawn point; subclasses set up team data in InitTeam, which Awake calls after
 * creating a default Buff. AddMemberObj builds units through BaseBodyMaker at the team's position,
 * gives F4 and F5 a destination from a front base camp, parents them under the team and names
 * them. AddMember returns that name. Bodies on either unit layer that leave the team's trigger
 * raise enermyEnter with the team's direction. Buff keeps the side's stat multipliers and adjusts
 * them for skills and country.
 */
using UnityEngine;

public abstract class BaseTeam : MonoBehaviour {
    public ushort teamLayerVal;
    public byte teamLayer;
    public byte countryId;
    public Buff buff;
    public int direction;

    public delegate void EnermyEnterEventHandler(int direction,BaseBody body);
    public event EnermyEnterEventHandler enermyEnter;

    public abstract void InitTeam();

    void Awake()
    {
        // buff is created before InitTeam so that subclasses can modify it there.
        buff = new Buff();
        InitTeam();
    }

    //生成已知名字和等级的单位
    public virtual GameObject AddMemberObj(string attackName, string gameObjName, byte level)
    {
        Vector3 pos = transform.position;
        if(attackName == "T2")
        {
            // T2 spawns 25 units behind the team's position, against its facing direction.
            pos += Vector3.right * -direction * 25f;
        }
        GameObject memberObj =  BaseBodyMaker.MakeObject(attackName, level, direction, countryId, pos);
        if(memberObj != null)
        {
            BaseBody baseBody = memberObj.GetComponent<BaseBody>();
            if(attackName == "F4")
            {
                memberObj.GetComponent<F4>().SetDestX(GetBuildF45Pos());
            }
            else if(attackName == "F5")
            {
                memberObj.GetComponent<F5>().SetDestX(GetBuildF45Pos());
            }
            baseBody.transform.parent = transform;

            if(gameObjName != null)
            {
                baseBody.gameObject.name = gameObjName;
            }
            else
            {
                // Without a given name, the instance ID is used, which keeps names distinct.
                baseBody.gameObject.name = baseBody.gameObject.GetInstanceID().ToString();
            }
        }
        return memberObj;
    }

    public string AddMember(string attackName, string gameObjName, byte level)
    {
        GameObject memberObj = AddMemberObj(attackName, gameObjName, level);
        if(memberObj != null)
        {
            return memberObj.gameObject.name;
        }
        // Returns null when BaseBodyMaker produced no object.
        return null;
    }

    private void AddSuper(string missleName, string gameObjName, byte level, Vector3 tarPos, int teamDirection)
    {
    }

    public Vector3 GetBuildF45Pos()
    {
        // Defaults to 320 units below the team; when found, TeamA's front camp (for direction
        // RIGHT) or TeamB's (otherwise) replaces that base, still 320 units lower.
        Vector3 pos = transform.position - Vector3.up * 320;
        GameObject go = GameObject.Find("Basecamps");
        if (go != null)
        {
            BasecampDataHelper bh = go.GetComponent<BasecampDataHelper>();
            Transform moveDes;
            if (direction == DIRECTION.RIGHT)
            {
                moveDes = bh.GetTeamAFrontCamp();
            }
            else
            {
                moveDes = bh.GetTeamBFrontCamp();
            }
            if (moveDes != null)
            {
                pos = moveDes.transform.position - Vector3.up * 320;
            }
        }
        return pos;
    }

    void OnTriggerExit(Collider other)
    {
        if((other.gameObject.layer == BaseData.LAYER_VALUE_A || other.gameObject.layer == BaseData.LAYER_VALUE_B))
        {
            BaseBody body = other.gameObject.GetComponent<BaseBody>();
            if(body != null)
            {
                if (enermyEnter != null) enermyEnter(direction, body);
            }
        }
    }

    void OnDrawGizmos() {
        Gizmos.color = new Color(1f,0,0,0.5F);
        Gizmos.DrawCube(transform.position, new Vector3(50,80,1));
        Gizmos.color = Color.yellow;
        // The line points 400 units toward whichever side the box collider's center is offset to.
        if (GetComponent<BoxCollider>().center.x > 0) {
            Gizmos.DrawLine (transform.position, transform.position + Vector3.right * 400);
        }
        else {
            Gizmos.DrawLine (transform.position, transform.position - Vector3.right * 400);
        }
         
    }
}

public class Buff{
	public float attackBuff;
    public float powerSpeedBuff;
    public float healthBuff;
    public float superCooldownBuff;
    public float powerPriceBuff;
	public float enermyHealthBuff;
	public float enermyAttackBuff;
	public float buildCooldownBuff;
	
	public Buff(){
		// Multiplier buffs start at 1 and enemy buffs at 0, so each skill or country bonus is a
		// signed adjustment.
		attackBuff = powerSpeedBuff = healthBuff = superCooldownBuff = powerPriceBuff
			= buildCooldownBuff = 1;
		enermyHealthBuff = enermyAttackBuff = 0;
	}
	
	public void AddSkillBuff(string skillStr, int level)
	{
		switch(skillStr)
		{
			case "I1":
				// Skills I1 to I4 add or remove 5 percent plus 5 percent per level: I1 at level 2
				// takes attackBuff from 1 to 1.15.
				attackBuff += 0.05f + 0.05f * level;
				break;
			case "I2":
				healthBuff += 0.05f + 0.05f * level;
				break;
			case "I3":
				enermyAttackBuff -= 0.05f + 0.05f * level;
				break;
			case "I4":
				enermyHealthBuff -= 0.05f + 0.05f * level;
				break;
			case "I5":
				// I5 at level 2 halves buildCooldownBuff, from 1 to 0.5; I7 and I8 lower their
				// multipliers the same way at their own rates.
				buildCooldownBuff -= 0.25f * level;
				break;
			case "I6":
				powerSpeedBuff += 0.1f * level;
				break;
			case "I7":
				superCooldownBuff -= 0.15f * level;
				break;
			case "I8":
				powerPriceBuff -= 0.1f * level;
				break;
			default:
				break;
		}
	}
	
	public void AddCountryBuff(int countryId)
	{
		// Country ids 1 to 4 each adjust one stat by 10 percent; other ids leave the buff
		// unchanged.
		switch(countryId)
		{
			case 1: attackBuff += 0.1f;
				break;
			case 2: powerSpeedBuff += 0.1f;
				break;
			case 3: healthBuff += 0.1f;
				break;
			case 4: powerPriceBuff -= 0.1f;
				break;
			default: break;
		}
	}
	
	/// <summary>
	/// Logs every buff value instead of returning a string.
	/// </summary>
	public void ToString()
	{
		Debug.Log("attackBuff:" + attackBuff +
            " powerSpeedBuff:" + powerSpeedBuff +
            " healthBuff:" + healthBuff +
            " superCooldownBuff:" + superCooldownBuff+
            " powerPriceBuff:" + powerPriceBuff +
            " enermyHealthBuff:" + enermyHealthBuff +
            " enermyAttackBuff:" + enermyAttackBuff+
            " buildCooldownBuff:" + buildCooldownBuff);
	}
}
