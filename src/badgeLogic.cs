/*
 * Cycles a set of images at random intervals and shows a count label as "x" plus theCount, blank
 * for counts under 2. Image 0 stays up longest, so the others appear as brief flashes.
 */
using UnityEngine;
using System.Collections.Generic;

public class badgeLogic : MonoBehaviour 
{
	public List<GameObject> images;
	private int nextImage;
	public bool showZero;
	public UILabel countLabel;
	public int theCount;
	
	private float timerToSwitch = 2f;
	
	private int lastImage = 1;

	// Use this for initialization
	void Start () {
		
		countLabel.text = string.Empty;
		
		setImage();
		
		setCountLabel(theCount);
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		countLabel.text = "x" + theCount.ToString();
		
		// Counts under 2 stay hidden unless showZero is set; setCountLabel always hides them.
		if(theCount < 2 && !showZero)
		{
			countLabel.text = string.Empty;
		}
		
		// When the countdown runs out, setImage draws a new random image and timer.
		timerToSwitch -= Time.deltaTime;
		if(timerToSwitch > 0)
		{
			return;
		}
		
		nextImage ++;
		
		setImage();
		
	}
	
	public void setImage()
	{
		foreach(GameObject temp in images)
		{
			temp.SetActive(false);
		}
		
		// Random.Range with ints excludes the upper bound, giving an index from 0 to Count-1. A
		// repeat of the last pick falls back to image 0.
		nextImage = Random.Range(0,images.Count);
		if(lastImage == nextImage)
		{
			nextImage = 0;				
		}	
		
		lastImage = nextImage;		
		
		if(nextImage >= images.Count)
		{
			nextImage = 0;
		}
		
		images[nextImage].SetActive(true);
		
		// Image 0 holds for 1.5 to 3.5 seconds; any other image holds for only 0.2 to 1.5.
		timerToSwitch = Random.Range(1.5f,3.5f);
		if(nextImage > 0)
		{
			timerToSwitch = Random.Range(0.2f,1.5f);	
		}
		
	}
	
	public void setCountLabel(int value)
	{
		countLabel.text = "x" + value.ToString();
		if(value < 2)
		{
			countLabel.text = string.Empty;
		}
	}
}
