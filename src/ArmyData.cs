using UnityEngine;


/// <summary>
/// Holds no data or behaviour; the constructor does nothing.
/// </summary>
public class ArmyData {
	public ArmyData(){
	}
	
}
