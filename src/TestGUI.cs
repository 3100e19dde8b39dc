/*
 * Draws debug spawn buttons, each 50 by 30 pixels, along the bottom edge of the screen: seven for
 * team A starting at the left and six for team B starting at the right. Each button shows its
 * Inspector text, and a click adds that unit at level 1 to the matching team.
 */
using UnityEngine;

public class TestGUI : MonoBehaviour 
{
	public string teamAText1;
	public string teamAText2;
	public string teamAText3;
	public string teamAText4;
	public string teamAText5;
	public string teamAText6;
	public string teamAText7;
	public string teamBText1;
	public string teamBText2;
	public string teamBText3;
	public string teamBText4;
	public string teamBText5;
	public string teamBText6;
	
	void OnGUI()
	{
		// Team A buttons have no "null" check, and TeamA._instance must exist when one is clicked.
		if (GUI.Button(new Rect(0, Screen.height - 30, 50, 30), teamAText1))
        {
			TeamA._instance.AddMember(teamAText1, null, 1);
		}
		
		if (GUI.Button(new Rect(50, Screen.height - 30, 50, 30), teamAText2))
        {
			TeamA._instance.AddMember(teamAText2, null, 1);
		}
		
		if (GUI.Button(new Rect(100, Screen.height - 30, 50, 30), teamAText3))
        {
			TeamA._instance.AddMember(teamAText3, null, 1);
		}
		
		if (GUI.Button(new Rect(150, Screen.height - 30, 50, 30), teamAText4))
        {
			TeamA._instance.AddMember(teamAText4, null, 1);
		}
		
		if (GUI.Button(new Rect(200, Screen.height - 30, 50, 30), teamAText5))
        {
			TeamA._instance.AddMember(teamAText5, null, 1);
		}
		
		if (GUI.Button(new Rect(250, Screen.height - 30, 50, 30), teamAText6))
        {
			TeamA._instance.AddMember(teamAText6, null, 1);
		}
		
		if (GUI.Button(new Rect(300, Screen.height - 30, 50, 30), teamAText7))
        {
			TeamA._instance.AddMember(teamAText7, null, 1);
		}
		
		// GUI.Button runs before the text check, so a team B slot set to the text "null" is still
		// drawn but does nothing when clicked.
		if (GUI.Button(new Rect(Screen.width - 50, Screen.height - 30, 50, 30), teamBText1) && teamBText1 != "null")
        {
			TeamB._instance.AddMember(teamBText1, null, 1);
		}
		
		if (GUI.Button(new Rect(Screen.width - 100, Screen.height - 30, 50, 30), teamBText2) && teamBText2 != "null")
        {
			TeamB._instance.AddMember(teamBText2, null, 1);
		}
		
		if (GUI.Button(new Rect(Screen.width - 150, Screen.height - 30, 50, 30), teamBText3) && teamBText3 != "null")
        {
			TeamB._instance.AddMember(teamBText3, null, 1);
		}
		
		if (GUI.Button(new Rect(Screen.width - 200, Screen.height - 30, 50, 30), teamBText4) && teamBText4 != "null")
        {
			TeamB._instance.AddMember(teamBText4, null, 1);
		}
		
		if (GUI.Button(new Rect(Screen.width - 250, Screen.height - 30, 50, 30), teamBText5) && teamBText5 != "null")
        {
			TeamB._instance.AddMember(teamBText5, null, 1);
		}
		
		if (GUI.Button(new Rect(Screen.width - 300, Screen.height - 30, 50, 30), teamBText6) && teamBText6 != "null")
        {
			TeamB._instance.AddMember(teamBText6, null, 1);
		}
	}
}
