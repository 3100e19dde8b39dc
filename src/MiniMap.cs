/*
 * Draws a minimap of the battle line and lets a touch on it move the main camera. Unit and camp
 * transforms sit in public dictionaries keyed by int ids, and the Remove methods take entries out.
 * Every two seconds RefreshMiniMap projects their x positions linearly into minimap space and
 * passes five point arrays to MeshTest. Drag and tap on the map handle turn a minimap x back into
 * a world x between the two team bases.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MiniMap : MonoBehaviour {
	public static MiniMap _instance;

	ArrayList pointList;

	public Vector3 lEdge;
	private Vector3 rEdge;
	public float mapWidth;
	float mapHeight;
	public float miniWidth;
	
	public Dictionary<int, Transform> teamATrans;
	public Dictionary<int, Transform> teamBTrans;
	
	public Dictionary<int, Transform> teamATrans2;
	public Dictionary<int, Transform> teamBTrans2;
	
	public Dictionary<int, Transform> baseTrans;

	private float miniX, miniY;

	public float teamAx;

	int index;
	float miniScale,miniOffset;

	Transform _btn_map_touch;
	
	Camera uiCamera;
	Transform mainCameraTrans;

	private float lastHighlightTime;

	void Awake () {
		_instance = this;

		_btn_map_touch = transform.Find("Btn_MapTouch");

		_instance.teamATrans = new Dictionary<int, Transform>();
		_instance.teamBTrans = new Dictionary<int, Transform>();
	
		_instance.teamATrans2 = new Dictionary<int, Transform>();
		_instance.teamBTrans2 = new Dictionary<int, Transform>();
	
		_instance.baseTrans = new Dictionary<int, Transform>();

		// The first refresh comes after two seconds, then one every two seconds; by then Start has
		// set miniScale and miniOffset.
		InvokeRepeating ("RefreshMiniMap", 2, 2);
	}

	void Start(){
		uiCamera = UIMgr._instance.camera;
		mainCameraTrans = Camera.main.transform;

		teamAx = TeamA._instance.transform.position.x;
		
		lEdge = transform.Find("LEdge").position;
		rEdge = transform.Find("REdge").position;
		
		miniWidth = rEdge.x - lEdge.x;

		mapWidth = TeamB._instance.transform.position.x - teamAx;
		
		// World to minimap is linear: miniX = worldX*miniScale - miniOffset, so TeamA's base maps
		// to 0 and TeamB's to miniWidth. With miniWidth 200 and mapWidth 4000, world x 2000 past
		// TeamA gives 100.
		miniScale = miniWidth/mapWidth;
		miniOffset = teamAx * miniScale;
		
		// Minimap height for units tagged as sky; ground units keep y 0.
		miniY = 10*GameController._instance.gameResolution;


		_btn_map_touch.GetComponent<UIButton>().SetSize(80*GameController._instance.gameResolution,48*GameController._instance.gameResolution);
	}
	
	void OnDestroy(){
		teamATrans.Clear();
		teamBTrans.Clear();
		
		teamATrans2.Clear();
		teamBTrans2.Clear();

		baseTrans.Clear();
		
		baseTrans = null;
		teamATrans = null;
		teamBTrans = null;
		
		teamATrans2 = null;
		teamBTrans2 = null;
		
		_instance = null;
	}
	
	void RefreshMiniMap(){
		// The arrays are rebuilt each refresh at the current dictionary sizes and filled in
		// enumeration order, so a point's slot isn't tied to a unit id.
		Vector2[] point1Arr = new Vector2[teamATrans.Count];
		Vector2[] point2Arr = new Vector2[teamBTrans.Count];
		
		
		Vector2[] point3Arr = new Vector2[teamATrans2.Count];
		Vector2[] point4Arr = new Vector2[teamBTrans2.Count];
		
		
		Vector2[] pointCampArr = new Vector2[baseTrans.Count];
		
		
		index = 0;
		foreach(KeyValuePair<int, Transform> _pair in teamATrans){
			miniX = _pair.Value.position.x * miniScale - miniOffset;
			point1Arr[index].x = miniX;
			index++;
		}
		index = 0;
		foreach(KeyValuePair<int, Transform> _pair in teamBTrans){
			miniX = _pair.Value.position.x * miniScale - miniOffset;
			point2Arr[index].x = miniX;
			index++;
		}


		index = 0;
		foreach(KeyValuePair<int, Transform> _pair in teamATrans2){
			try
			{
				miniX = _pair.Value.position.x* miniScale - miniOffset;
			}
			catch
			{
				
			}
			
			point3Arr[index].x = miniX;
			if(_pair.Value.tag == BaseData.SKY_TAG){
				point3Arr[index].y = miniY;
			}
			index++;
		}
		index = 0;
		foreach(KeyValuePair<int, Transform> _pair in teamBTrans2){
			miniX = _pair.Value.position.x * miniScale - miniOffset;
			point4Arr[index].x = miniX;

			if(_pair.Value.tag == BaseData.SKY_TAG){
				point4Arr[index].y = miniY;
			}
			index++;
		}

		index =0;
		foreach(KeyValuePair<int, Transform> _pair in baseTrans){
			miniX = _pair.Value.position.x* miniScale - miniOffset;
			pointCampArr[index].x = miniX;
			// Camp y carries side, not height: _direction + 1 turns -1, 0 and 1 into 0, 1 and 2.
			pointCampArr[index].y = _pair.Value.GetComponent<Basecamp>()._direction+1;
			index++;
		}
		
		MeshTest._instance.DrawPoints(point1Arr,point2Arr,point3Arr,point4Arr,pointCampArr);
		
	}

	public void BlockMiniMap(bool ifBlock){
		if(ifBlock){
			_btn_map_touch.GetComponent<UIButton>().controlIsEnabled = false;
			_btn_map_touch.parent.GetComponent<UIButton>().controlIsEnabled = false;
		}
		else{
			_btn_map_touch.GetComponent<UIButton>().controlIsEnabled = true;
			_btn_map_touch.parent.GetComponent<UIButton>().controlIsEnabled = true;
		}
	}
	
	void OnDrag(){
		Vector3 tmpPos = _btn_map_touch.position;
		
		
		if(Input.touchCount>0){

			tmpPos.x = 	uiCamera.ScreenToWorldPoint(Input.touches[0].position).x;
			
			float curPos = tmpPos.x;
			
			// During a drag, a touch beyond either edge leaves the handle and the camera where
			// they are.
			if(curPos < lEdge.x){
				tmpPos.x = lEdge.x;
				return;
			}
			else if( curPos > rEdge.x){
				tmpPos.x = rEdge.x;
				return;
			}
			
			_btn_map_touch.position = tmpPos;
			
			tmpPos = mainCameraTrans.position;
			
			// Inverse of the Start mapping: with miniWidth 200, mapWidth 4000 and TeamA at x 0, a
			// handle 50 past lEdge gives camera x 1000. The result is then kept 300 units inside
			// each base.
			tmpPos.x = (_btn_map_touch.position.x - lEdge.x)/miniWidth*mapWidth + teamAx;
			if(tmpPos.x < TeamA._instance.transform.position.x+300)
				tmpPos.x = TeamA._instance.transform.position.x+300;
			else if(tmpPos.x > TeamB._instance.transform.position.x-300)
				tmpPos.x = TeamB._instance.transform.position.x-300;

			mainCameraTrans.GetComponent<TouchScript>().MoveCamera(tmpPos.x);
		}
	}

	void OnTap(){
		Vector3 tmpPos = _btn_map_touch.position;
		
		if(Input.touchCount>0)
		{

			tmpPos.x = 	uiCamera.ScreenToWorldPoint(Input.touches[0].position).x;
			
			float curPos = tmpPos.x;
			
			// Unlike a drag, a tap clamps the handle to the edge and moves the camera without the
			// 300-unit margin.
			if(curPos < lEdge.x){
				tmpPos.x = lEdge.x;
			}
			else if( curPos > rEdge.x){
				tmpPos.x = rEdge.x;
			}
			
			_btn_map_touch.position = tmpPos;
			
			float camX = (_btn_map_touch.position.x - lEdge.x)/miniWidth*mapWidth + teamAx;
			
			mainCameraTrans.GetComponent<TouchScript>().MoveCamera(camX);
		}

		// Taps less than a second after the last highlight don't restart it.
		if(Time.time - lastHighlightTime > 1){
			HighLightMiniMapBtn();
		}
	}

	public int GetTeamACnt(){
		return BaseBodyMaker.GetCurrentBodyCnt();
	}

	public void RemoveTrans1(bool _ifA, int _key){
		if(_ifA){
			ExplosionManager.PlayUnitsLost();
			// Dictionary.Remove on an absent key does nothing; the population display is refreshed
			// only when UIMgr exists.
			teamATrans.Remove(_key);
			if(UIMgr._instance != null){
				UIMgr._instance.RefreshPopu(BaseBodyMaker.GetCurrentBodyCnt(),BaseBodyMaker.GetMaxBodyCnt());
			}
		}
		else{
			ExplosionManager.PlayUnitsKill();
			teamBTrans.Remove(_key);
		}
	}
	
	public void RemoveTrans2(bool _ifA, int _key){
		// Same as RemoveTrans1, for the second pair of dictionaries.
		if(_ifA){
			ExplosionManager.PlayUnitsLost();

			teamATrans2.Remove(_key);
			if(UIMgr._instance != null)
				UIMgr._instance.RefreshPopu(BaseBodyMaker.GetCurrentBodyCnt(),BaseBodyMaker.GetMaxBodyCnt());
		}
		else{
			ExplosionManager.PlayUnitsKill();

			teamBTrans2.Remove(_key);
		}
	}
	
	public void RemoveBase(int _key){
		
		baseTrans.Remove(_key);
	}


	void HighLightMiniMapBtn(){
		// Both arrow sprites get the highlight color, and FadeMapBtn returns them to white.
		_btn_map_touch.Find("Left").GetComponent<PackedSprite>().SetColor(new Color(0f,252,255));
		_btn_map_touch.Find("Right").GetComponent<PackedSprite>().SetColor(new Color(0f,252,255));

		lastHighlightTime = Time.time;
		StartCoroutine(FadeMapBtn());
	}

	IEnumerator FadeMapBtn(){
		// After 1.5 s, turns the arrows white only if no highlight came in the last second;
		// otherwise it waits another 1.5 s in a new coroutine.
		yield return new WaitForSeconds(1.5f);

		if(Time.time - lastHighlightTime > 1){
			_btn_map_touch.Find("Left").GetComponent<PackedSprite>().SetColor(Color.white);
			_btn_map_touch.Find("Right").GetComponent<PackedSprite>().SetColor(Color.white);
			yield return null;
		}
		else
			StartCoroutine(FadeMapBtn());
	}


	/// <summary>
	/// Every TeamB unit in either dictionary whose x is within 80 units of pos, measured on x only,
	/// gets HelpTeammate; transforms without a BaseBody are skipped.
	/// </summary>
	public void TeammateNeedHelpAtPoint(Vector3 pos){
		int iRange = 80;

		Dictionary<int, Transform>.Enumerator e = teamBTrans.GetEnumerator ();
		while(e.MoveNext()){
			KeyValuePair<int, Transform> _pair = e.Current;
			
			BaseBody curBody = _pair.Value.GetComponent<BaseBody>();
			if(curBody != null){
				if(Mathf.Abs(curBody.transform.position.x - pos.x) < iRange){
					curBody.HelpTeammate();
				}
			}
		}

		Dictionary<int, Transform>.Enumerator f = teamBTrans2.GetEnumerator ();
		while(f.MoveNext()){
			KeyValuePair<int, Transform> _pair = f.Current;
			
			BaseBody curBody = _pair.Value.GetComponent<BaseBody>();
			if(curBody != null){
				if(Mathf.Abs(curBody.transform.position.x - pos.x) < iRange){
					curBody.HelpTeammate();
				}
			}
		}
	}
}
