/*
 * Runs the paged achievements screen: a wrapped, centred scroll view, a row of page-indicator
 * circles, a badge list and the six stage-one achievement checks. showScreens is called to open
 * the screen. It fills the badges and checks from the parent's user data and measures one page
 * width into itemSize. It then centres page 1. Update turns the panel's clip offset into a page
 * index each frame and colours the matching circle. updateAchievement flips one of the six
 * stage-one flags for a game action. It reports through postBack whether anything changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class achievementsScreen : MonoBehaviour 
{
	public coreLogic theParent;
	public UIWrapContent theWrapper;
	public UIScrollView theScroller;
	public List<UIWidget> theItemsScreens;	
	public List<GameObject> theCircles;
	
	/// <summary>
	/// Width of one page, read from the panel's view size in showScreens and used by Update to turn
	/// scroll offset into a page number.
	/// </summary>
	private float itemSize;
	
	public List<achievementBadge> achievementBadges;
	public List<achievementObject> stage1;
	public List<GameObject> completeLabel;
	
	public UILabel currentPoints;
	
	private int itemIndex = -1;
	private bool updateScreenLoad;	
	
	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		currentPoints.text = theParent.theUser.achievementPoints.ToString();
		
		 // Offset over page width, rounded, gives the page in view: with 640-wide pages and an
		 // offset of 1000, 1000/640 = 1.5625 rounds to page 2.
		 int valueRounded = (int)Mathf.Round(theScroller.gameObject.transform.GetComponent<UIPanel>().clipOffset.x/itemSize);
         // Clamp to the circle range so a drag past either end still highlights the first or last
         // circle.
         if(valueRounded < 0){valueRounded = 0;}
		 if(valueRounded > theCircles.Count-1){valueRounded=theCircles.Count-1;}
		 itemIndex = valueRounded;
		
		updateCircles();
	}
	
	public void updateCircles()
	{
		// Every circle is reset to white first, so only the current page's circle ends up red.
		foreach(GameObject temp in theCircles)
		{		
			temp.transform.GetComponent<UITexture>().color = Color.white;
		}
				
		theCircles[itemIndex].transform.GetComponent<UITexture>().color = Color.red;
	}
	
	public void showScreens()
	{
		badgesSetup();
		stageSetup();
		itemSize = theScroller.gameObject.transform.GetComponent<UIPanel>().GetViewSize().x;
		
		theWrapper.itemSize = (int)itemSize;
		
		
		// The wrapper centres on page 1 when the screen opens, not page 0.
		theWrapper.transform.GetComponent<UICenterOnChild>().CenterOn(theItemsScreens[1].transform);
		
		updateScreenLoad = true;
		
		
	}	
	
	public void gotoIndexPage(int index)
	{
		// updateCircles here still uses the index computed in the last Update; the next frame's
		// Update recalculates it from the new scroll offset.
		theWrapper.transform.GetComponent<UICenterOnChild>().CenterOn(theItemsScreens[index].transform);
		updateCircles();
	}
	
	public void viewBadgets()
	{
		theWrapper.transform.GetComponent<UICenterOnChild>().CenterOn(theItemsScreens[0].transform);
	}
	
	public void redeemPointsButton()
	{
		// Page 4 is the redeem page, which assumes theItemsScreens holds at least five entries.
		theWrapper.transform.GetComponent<UICenterOnChild>().CenterOn(theItemsScreens[4].transform);
	}
	
	public void selectItem()
	{
		AudioController.Play("click");
		theParent.showErrorMessage("You need to earn more poitns.");
	}
	
	public achievements updateAchievement(achievements theUserData, coreLogic.achievementType action, int score, out bool postBack)
	{
		// The six stage-one flags are 0 or 1, so their sum counts how many are done; with no
		// achievements data it stays 0.
		int achievementCountStart = 0;
		if(theParent.theUser.theAchievements != null)
		{
			achievementCountStart = theParent.theUser.theAchievements.theList[0].items.Sum(); 
		}
		Debug.Log(achievementCountStart);
		
		postBack = false;
		// Once all six are done, no action changes anything and postBack stays false.
		if(achievementCountStart < 6)
		{
		
			if(action == coreLogic.achievementType.drive)
			{
				// Each action owns one flag slot; a flag already at 1 is left alone, so repeating
				// an action reports no change.
				if(theUserData.theList[0].items[0] == 0)
				{
					theUserData.theList[0].items[0] = 1;
					postBack = true;
				}
			}		
			
			
			if(action == coreLogic.achievementType.inviteFriend)
			{
				if(theUserData.theList[0].items[1] == 0)
				{
					theUserData.theList[0].items[1] = 1;
					postBack = true;
				}				
			}
			
			if(action == coreLogic.achievementType.createContest)
			{
				if(theUserData.theList[0].items[2] == 0)
				{
					theUserData.theList[0].items[2] = 1;
					postBack = true;
				}				
			}
			
			if(action == coreLogic.achievementType.updateProfile)
			{
				if(theUserData.theList[0].items[3] == 0)
				{
					theUserData.theList[0].items[3] = 1;
					postBack = true;
				}				
			}
			if(action == coreLogic.achievementType.score)
			{
				// Only scores of 100 or more set the score flag.
				if(score > 99)
				{
					if(theUserData.theList[0].items[4] == 0)
					{
						theUserData.theList[0].items[4] = 1;
						postBack = true;
					}
				}				
			}
			if(action == coreLogic.achievementType.preDriving)
			{
				if(theUserData.theList[0].items[5] == 0)
				{
					theUserData.theList[0].items[5] = 1;
					postBack = true;
				}				
			}	
			
			// The bonus check reads the parent's user data, not theUserData. The 500 points are
			// added when that sum is exactly 6 during a call that started below 6.
			if(theParent.theUser.theAchievements.theList[0].items.Sum() == 6)
			{
				theParent.theUser.achievementPoints += 500;
			}
			
		}
		
		
		return theUserData;			
	}
	
	
	void badgesSetup()
	{
		foreach(achievementBadge temp in achievementBadges)
		{
			// Badges are hidden first so a user with no achievements data shows none unlocked.
			temp.unlocked.SetActive(false);
		}
		
		if(theParent.theUser.theAchievements == null)
		{
			return;
		}
		
		int achievementCount = theParent.theUser.theAchievements.theList[0].items.Sum(); 
	
		// More than 5 means all six stage-one flags are set, which unlocks badge 0.
		if(achievementCount > 5)
		{
			achievementBadges[0].unlocked.SetActive(true);
		}
	}
	
	void stageSetup()
	{
		
		foreach(GameObject temp in completeLabel)
		{
			temp.SetActive(false);
		}
		
		foreach(achievementObject temp in stage1)
		{
			temp.theCheck.SetActive(false);
		}
		if(theParent.theUser.theAchievements == null)
		{
			return;
		}
		Debug.Log("active action");
		int count = 0;
		// Flag i drives the check of stage1[i], so stage1 needs at least as many entries as there
		// are flags.
		foreach(var temp2 in (theParent.theUser.theAchievements.theList[0].items))
		{
			if(temp2 == 1)
			{
				stage1[count].theCheck.SetActive(true);
			}
			
			count++;
		}
		
		int achievementCount = theParent.theUser.theAchievements.theList[0].items.Sum(); 
	
		if(achievementCount > 5)
		{
			completeLabel[0].SetActive(true);
		}
	}
}
