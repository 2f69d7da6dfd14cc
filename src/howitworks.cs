/*
 * Runs a horizontally paged carousel of screens with one indicator circle per page. showScreens
 * sets the wrapper's item size to the panel's visible width and centres the first screen. Each
 * frame, Update turns the panel's clip offset into a page index and recolours the circles, red for
 * the current page and white for the rest.
 */
using System.Collections.Generic;
using UnityEngine;

public class howitworks : MonoBehaviour {

	public UIWrapContent theWrapper;
	public UIScrollView theScroller;
	public List<UIWidget> theItemsScreens;
	public List<GameObject> theCircles;

	/// <summary>
	/// Width of one page, 0 until showScreens reads it from the panel.
	/// </summary>
	private float itemSize = 0;
	private int itemIndex = -1;
	private bool updateScreenLoad = false;


	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Page index is the horizontal clip offset divided by the page width and rounded: for
		// example, an offset of 1300 with width 640 gives 2.03, so page 2, then clamped to 0
		// through Count - 1.
		int v = (int)Mathf.Round(theScroller.gameObject.transform.GetComponent<UIPanel>().clipOffset.x / itemSize);
		if (v < 0)
			v = 0;

		if (v > theCircles.Count - 1)
			v = theCircles.Count - 1;

		itemIndex = v;
		updateCircles ();
	}

	public void updateCircles()
	{
		foreach (GameObject c in theCircles) 
		{
			c.transform.GetComponent<UITexture> ().color = Color.white;
		}


		// Relies on itemIndex being a valid circle index; Update recalculates it each frame.
		theCircles [itemIndex].transform.GetComponent<UITexture> ().color = Color.red;
	}


	public void showScreens()
	{
		itemSize = theScroller.gameObject.transform.GetComponent<UIPanel> ().GetViewSize ().x;
		Debug.Log (itemSize);
		theWrapper.itemSize = (int)itemSize;
		theWrapper.transform.GetComponent<UICenterOnChild> ().CenterOn (theItemsScreens[0].transform);

		updateScreenLoad = true;
	}

	//button pressed
	public void gotoIndexPage(int index)
	{
		theWrapper.transform.GetComponent<UICenterOnChild> ().CenterOn (theItemsScreens[index].transform);
		updateCircles ();
	}

	public void viewBadgets()
	{
		theWrapper.transform.GetComponent<UICenterOnChild> ().CenterOn (theItemsScreens[0].transform);
	}

	public void redeemPointsButton()
	{
		// Jumps straight to the fifth screen in theItemsScreens.
		theWrapper.transform.GetComponent<UICenterOnChild> ().CenterOn (theItemsScreens[4].transform);
	}
}
