/*
 * Splits the BaseCard children of this object into pages of six and shows one page at a time. Left
 * and right buttons step between pages, and a row of dots marks the current one. Start builds the
 * two buttons, and Create must then be called to build pages and dots before Prev or Next are
 * used. The visible page sits at local z 0 while the others are pushed back by 500 per step, so
 * switching pages swaps depths instead of enabling or disabling objects.
 */
using UnityEngine;

public class Paging : MonoBehaviour {
	
	public GameObject[] pages;
	
	public PackedSprite[] pagePoints;
	
	private const int itemCountPerPage = 6;
	int currentPage;
	
	UIButton btnR,btnL;
	Color pageColor = new Color(1,1,1,.5f);
	// Use this for initialization
	void Start () {
		currentPage = 0;
		// The right button is a clone of the left one and has its winding order set to CCW. The
		// left button starts hidden because page 0 is shown first.
		GameObject btnLeft = Instantiate(Resources.Load("Prefab/GUI/Out/PageBtn")) as GameObject;
		GameObject btnRight = Instantiate(btnLeft) as GameObject;
		btnLeft.name = "Btn_Left";
		btnRight.name = "Btn_Right";
		Transform trans_left = btnLeft.transform;
		Transform trans_self = transform;
		//change position
		btnRight.transform.parent = trans_self;
		trans_left.parent = trans_self;
		btnLeft.transform.localPosition = new Vector3(40,-50,-10)*GameController._instance.gameResolution;
		btnRight.transform.localPosition = new Vector3(500,-50,-10)*GameController._instance.gameResolution;
		
		btnR = btnRight.GetComponent<UIButton>();
		btnL = btnLeft.GetComponent<UIButton>();
		btnR.SetWindingOrder(SpriteRoot.WINDING_ORDER.CCW);
		btnL.scriptWithMethodToInvoke = this;
		btnR.scriptWithMethodToInvoke = this;
		btnL.methodToInvoke = "Prev";
		btnR.methodToInvoke = "Next";
		btnL.Hide(true);
	}
	
	/// <summary>
	/// pageCount must be at least 1, since the first dot is written without a check. Each page i is
	/// an empty object at z = 500 × i. Up to six cards are moved onto it by reparenting each card's
	/// parent, placed at x = 100 + 70 × slot.
	/// </summary>
	public void Create(int pageCount)
	{
		pages = new GameObject[pageCount];
		BaseCard[] cards = this.GetComponentsInChildren<BaseCard>();
		int cardCnt = 0;
		GameObject obj;
		for(int i=0;i< pageCount; i++)
		{
			obj = new GameObject();
			obj.transform.parent = transform;
			obj.transform.localPosition = Vector3.forward * 500 * i;
			obj.name = "Page" + i;
			pages[i] = obj;
			for(int j=0;j<itemCountPerPage;j++)
			{
				if(cardCnt<cards.Length)
				{
					cards[cardCnt].transform.parent.parent = obj.transform;
					cards[cardCnt].transform.parent.localPosition = new Vector3(100 + 70*j,-50,10)*GameController._instance.gameResolution;
					cardCnt++;
				}else {
					break;
				}
			}
			
		}
		
		obj = ((GameObject)Instantiate(Resources.Load("Prefab/GUI/Out/PagePoint")));
		pagePoints = new PackedSprite[pageCount];
		pagePoints[0] = obj.GetComponent<PackedSprite>();
		obj.transform.parent = this.transform;
		// Dots are 20 units apart starting at x = 300 − 10 × pageCount: three pages give 270, 290
		// and 310, scaled by gameResolution. Only the first dot stays fully opaque; the others get
		// pageColor, which has half alpha.
		Vector3 pos = new Vector3(300 - pageCount*10,-110,-10)*GameController._instance.gameResolution;
		obj.transform.localPosition = pos;
		obj.name="P0";
		for(int i=0;i < pageCount - 1 ;i++)
		{
			obj = ((GameObject)Instantiate(obj));
			obj.name = "P"+ (i+1);
			obj.transform.parent = this.transform;
			pos.x += 20*GameController._instance.gameResolution;
			obj.transform.localPosition = pos;
			pagePoints[i+1] = obj.GetComponent<PackedSprite>();
			pagePoints[i+1].SetColor(pageColor);
		}
	}
	
	void Prev()
	{
		if(currentPage<=0)return;
		if(btnL.IsHidden())
		{
			btnL.Hide(false);
		}
		pagePoints[currentPage].SetColor(pageColor);
		pagePoints[currentPage-1].SetColor(Color.white);
		// The current page is pushed back to z = 500 × (its index + 1), and the previous page
		// comes forward to z 0.
		Vector3 pos = pages[currentPage].transform.localPosition;
		pos.z = 500*(currentPage+1);
		pages[currentPage].transform.localPosition = pos;
		pos.z=0;
		pages[currentPage-1].transform.localPosition = pos;
		currentPage--;
		if(currentPage < 1)
		{
			btnL.Hide(true);
		}
		
		if(currentPage<pages.Length -1 && btnR.IsHidden())
		{
			btnR.Hide(false);
		}
	}
	
	void Next()
	{
		// Does nothing on the last page. Otherwise it dims the current dot and brightens the next
		// one. It pushes the current page to z = 500 × (index + 1), so page 0 goes to 500, and
		// brings the next page to z 0. The right button hides once the last page is reached.
		if(currentPage>=pages.Length-1)return;
		if(btnR.IsHidden())
		{
			btnR.Hide(false);
		}
		pagePoints[currentPage].SetColor(pageColor);
		pagePoints[currentPage+1].SetColor(Color.white);
		Vector3 pos = pages[currentPage].transform.localPosition;
		pos.z = 500*(currentPage+1);
		pages[currentPage].transform.localPosition = pos;
		pos.z=0;
		pages[currentPage+1].transform.localPosition = pos;
		currentPage++;
		if(currentPage>0 && btnL.IsHidden())
		{
			btnL.Hide(false);
		}
		
		if(currentPage>=pages.Length-1)
		{
			btnR.Hide(true);
		}
	}
}
