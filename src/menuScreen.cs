/*
 * Drives the main menu: a tween slides basePanel open and closed, and buttons switch among eight
 * view containers while setting the nav bar title. Each show method sets activeUIScrollView,
 * prepares that container's component, then calls processScreen. processScreen hides every
 * container, points the background drag area at the chosen scroll view and slides the panel
 * closed. The chosen container is switched on in the next Update through the refresh flag. The
 * achievements and how-it-works buttons also store a callback that finishedMovement runs when the
 * animation ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class menuScreen : MonoBehaviour
{
	public coreLogic theParent;

	/// <summary>
	/// Signature for the callback finishedMovement invokes once the panel tween ends.
	/// </summary>
	public delegate void MyDelegateTriggerEnd ();
	public MyDelegateTriggerEnd triggerEnd;

	/// <summary>
	/// Set to 1 to make the next Update activate the current container, then cleared back to 0.
	/// </summary>
	int refresh = 0;
	public UIPanel basePanel;
	public UIPanel menuSidePanel;

	//fot scrolling in main screen
	public GameObject backGroundScrollerTouch;
	/// <summary>
	/// Shown while the side menu is open and hidden whenever a screen is chosen.
	/// </summary>
	public GameObject transparentOverlay;

	public UILabel navBarTitle;
	/// <summary>
	/// By index: 0 home, 1 results, 2 rewards, 3 settings, 4 contests, 5 driving history, 6
	/// achievements, 7 how it works; theViews follows the same order.
	/// </summary>
	public List<GameObject> theViewContainers;
	public List<UIScrollView> theViews;
	int activeUIScrollView = 0;

	public UILabel contestActiveNumber;
	public UILabel achievementsActive;

	private bool triggeronFinish = false;

	public UISlider daysSlider;
	public UILabel daysValue;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (refresh == 1) 
		{
			refresh = 0;
			// Activation happens here, a frame after processScreen hid every container.
			theViewContainers [activeUIScrollView].SetActive (true);

			//reget profiles if needed
			if (activeUIScrollView == 3) 
			{
				// The settings container also reloads profile images each time it is activated.
				theParent.loadProfilesImages();
			}
		}
	}

	public void shareAction()
	{
	}

	public void initialMenuView()
	{
		transparentOverlay.SetActive (false);
		navBarTitle.text = "HOME";

		foreach (GameObject c in theViewContainers) 
		{
			c.SetActive (false);
		}
		activeUIScrollView = 0;
		refresh = 1;
		// Binds the background drag area to the home scroll view so drags outside the card still
		// scroll it.
		backGroundScrollerTouch.transform.GetComponent<UIDragScrollView> ().scrollView = theViews [activeUIScrollView];
	}

	//button
	public void menuButtonPressed()
	{
		AudioController.Play ("click");

		//update number for the view
		if (theParent.theUser != null) 
		{
			// Both counts reset to "0" first; in this method only the contest count can change
			// afterwards.
			contestActiveNumber.text = "0";
			achievementsActive.text = "0";

			if (theParent.theUser.activeContest != null) 
			{
				contestActiveNumber.text = theParent.theUser.activeContest.Count.ToString ();
			}
		}

		// An x of exactly 0 counts as closed; any other position, including partway through the
		// tween, plays the tween in reverse.
		if (basePanel.transform.position.x == 0) 
		{
			// The tween component is enabled before PlayForward so the animation runs.
			basePanel.transform.GetComponent<TweenPosition>().enabled = true;
			basePanel.transform.GetComponent<TweenPosition>().PlayForward();
			transparentOverlay.SetActive (true);

			// Profile images are reloaded whether the menu opens or closes.
			theParent.loadProfilesImages();
		}
		else
		{
			basePanel.transform.GetComponent<TweenPosition>().PlayReverse();
			transparentOverlay.SetActive (false);

			theParent.loadProfilesImages();
		}
	}

	//from button
	private void processScreen()
	{
		transparentOverlay.SetActive (false);

		foreach (GameObject c in theViewContainers) 
		{
			c.SetActive (false);
		}

		//reposition the scrollview to fit the card
		refresh = 1;
		// The drag area is rebound before UpdatePosition so it scrolls the newly chosen view.
		backGroundScrollerTouch.transform.GetComponent<UIDragScrollView> ().scrollView = theViews [activeUIScrollView];
		theViews [activeUIScrollView].UpdatePosition ();
		// Every screen change closes the side panel by reversing the tween.
		basePanel.transform.GetComponent<TweenPosition>().PlayReverse();
		transparentOverlay.SetActive (false);
	}

	//call back for animation
	public void finishedMovement()
	{
		// Only the achievements and how-it-works buttons set triggeronFinish; every other screen
		// button clears it, so the callback is skipped for them.
		if(triggeronFinish)
			triggerEnd ();
	}

	//button
	public void showHomeScreen()
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "HOME";
		activeUIScrollView = 0;

		processScreen ();
	}

	//button
	public void showHistoryResultScreen()
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "RESULTS";
		activeUIScrollView = 1;

		processScreen ();
	}

	//button
	public void showRewardsScreen()
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "REWARDS";
		activeUIScrollView = 2;

		processScreen ();

		//start rewards system from here
		theViewContainers[2].gameObject.transform.GetComponent<communityRewardLogic>().showRewards();
	}

	//button
	public void showAccountScreen()
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "SETTINGS";
		activeUIScrollView = 3;

		// Settings items are prepared before processScreen hides the containers and the next
		// Update activates this one.
		theViewContainers[3].gameObject.transform.GetComponent<accountDetails>().showSettingItems();


		processScreen ();
	}

	//button
	public void showContestsScreen(bool refreshFriends = false)
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "CONTESTS";
		activeUIScrollView = 4;

		//update the screen
		if (refreshFriends) 
		{
			// With refreshFriends true, the friends list refresh replaces the usual contest screen
			// setup.
			theViewContainers [activeUIScrollView].gameObject.transform.GetComponent<contestDetails> ().updateAndRefreshFriends ();
		}
		else 
		{
			theViewContainers [activeUIScrollView].gameObject.transform.GetComponent<contestDetails> ().showContestScreen ();
		}

		processScreen ();
	}

	//button
	public void showHistoryScreen()
	{
		triggeronFinish = false;
		AudioController.Play ("click");
		navBarTitle.text = "DRIVING HISTORY";
		activeUIScrollView = 5;

		theViewContainers[5].gameObject.transform.GetComponent<drivingHistoryScreen>().showData();

		processScreen ();
	}

	//button
	public void showAchievements()
	{
		triggeronFinish = true;
		// showScreens runs now and again through triggerEnd once the panel animation finishes.
		triggerEnd = theViewContainers [6].gameObject.transform.GetComponent<achievementsScreen> ().showScreens;

		AudioController.Play ("click");
		navBarTitle.text = "ACHIEVEMENTS";
		activeUIScrollView = 6;

		theViewContainers[6].gameObject.transform.GetComponent<achievementsScreen>().showScreens();

		processScreen ();
	}

	//button
	public void showHowItWorks()
	{
		triggeronFinish = true;
		// For how it works, the second showScreens call measures the panel width again and centres
		// the first page after the slide.
		triggerEnd = theViewContainers [7].gameObject.transform.GetComponent<howitworks> ().showScreens;

		AudioController.Play ("click");
		navBarTitle.text = "HOW IT WORKS";
		activeUIScrollView = 7;

		theViewContainers[7].gameObject.transform.GetComponent<howitworks>().showScreens();

		processScreen ();
	}

	//button from achievement screen
	public void specialAddFriendsScreen()
	{
		//show the settings screen
		showAccountScreen();

		//show the correct sub screen
		theViewContainers[3].gameObject.transform.GetComponent<accountDetails>().showSettingItems();

		//bypass the welcome screen if set
		theViewContainers [3].gameObject.transform.GetComponent<accountDetails> ().friendsScreen.SetActive (true);
		// showAccountScreen has already called showSettingItems, so it runs twice here; afterwards
		// the friends screen is switched on and its flag is set.
		theViewContainers [3].gameObject.transform.GetComponent<accountDetails> ().showFriendsScreenNow = true;
	}
}
