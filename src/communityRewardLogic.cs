/*
 * Drives the monthly community-reward screen. Non-premium users get a notice. For premium users
 * the active rewards are fetched from the server and handled in one of two ways. A reward the user
 * has already joined is shown alone. Otherwise every reward is listed as a tappable row that opens
 * a detail view, from which joinActiveReward sends the join. Both server replies go through
 * processRewardsData. Reward images are loaded through a local file cache in persistentDataPath.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.IO;

public class communityRewardLogic : MonoBehaviour 
{
	public coreLogic parentLink;
	
	public UIScrollView theScroller;
	
	public GameObject listRewardsAvaiableScreen;
	public GameObject detailRewardsScreen;
	public GameObject nonPremiumScreen;	
	public GameObject singleRewardScreen;
	public GameObject waitingScreen;
		
	/// <summary>
	/// Latest reward list from the server, replaced on every successful reply; row buttons and
	/// activeIDDetails index into it.
	/// </summary>
	private List<rewardObject> theRewards;
	
	/// <summary>
	/// Set by showRewards and cleared by Update, so the request starts on the frame after the
	/// screens were switched.
	/// </summary>
	private bool requestToServer;
	
	public UILabel activeDateRange;
	public UILabel activeTitle;
	public UILabel activeLegal;
	public UILabel activeDetails;
	public UITexture activeImage;
	public GameObject activeImageLoading;
	
	public UILabel detailDateRange;
	public UILabel detailTitle;
	public UILabel detailLegal;
	public UILabel detailDetails;
	public UITexture detailImage;
	public GameObject detailImageLoading;
	
	public GameObject theTopTitle;
	
	public GameObject rewardObjectPrefab;
	
	
	/// <summary>
	/// One request helper shared by the fetch and the join, so each send first reassigns its
	/// callbacks.
	/// </summary>
	private serverObjects ServerObject = new serverObjects();
	
	/// <summary>
	/// Index into theRewards of the reward opened in the detail view; joinActiveReward reads it.
	/// </summary>
	private int activeIDDetails;		
	
	/// <summary>
	/// Image URL, spinner and texture handed to startImageLoad, which copies them when it starts.
	/// </summary>
	private string imagelocationActive;
	private GameObject imageSpinnerActive;
	private UITexture imageActive;
	
	
	// Use this for initialization
	void Start () 
	{	
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(requestToServer)
		{
			requestToServer = false;
			startServerGetRequest();
		}
	}
	//***********************************************************
	// Called by parent for showing this screen
	//***********************************************************
	public void showRewards()
	{
		resetScroller();
	
		// Screens are hidden and the flag cleared first, so a second call shows a single screen
		// and sends at most one request.
		requestToServer = false;
		singleRewardScreen.SetActive(false);
		listRewardsAvaiableScreen.SetActive(false);
		nonPremiumScreen.SetActive(false);
		detailRewardsScreen.SetActive(false);
		if(parentLink.isPremium)
		{	
			waitingScreen.SetActive(true);	
			requestToServer = true;
		}
		else
		{
			nonPremiumScreen.SetActive(true);	
			waitingScreen.SetActive(false);
		}
	}
	//***********************************************************
	// Server Request
	//***********************************************************
	private void startServerGetRequest()
	{
		List<objectFields> postObjects = new List<objectFields>();
		objectFields temp = new objectFields();
		temp.name = "action";
		temp.value = "getActiveReward";
		postObjects.Add(temp);
		
		temp = new objectFields();		
		temp.name = "userID";
		temp.value = parentLink.theUser.id.ToString();
		postObjects.Add(temp);		

		ServerObject.onFail = new serverObjects.MyDelegateFail(loadFail);	
		ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(loadSuccess);	
		ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(timeOut);
		
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(postObjects, "index.php")));
	}
	//***********************************************************
	// server failure
	//***********************************************************
	public void loadFail(string dataFromServer)
	{
		baseReturnObject theError = JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);		
		
		// The parsed reply is not used. Every failure shows the same message.
		parentLink.showErrorMessage("Unable to connect to 10-2 server.  Please make sure WIFI/3G/4F is turned on.");
		waitingScreen.SetActive(false);
	}
	//***********************************************************
	// timeOut
	//***********************************************************
	public void timeOut()
	{
		
		parentLink.showErrorMessage("Unable to connect to 10-2 server.  Please make sure WIFI/3G/4F is turned on.");
		waitingScreen.SetActive(false);
	}
	//***********************************************************
	// server Success
	//***********************************************************
	public void loadSuccess(string dataFromServer)	
	{		
		monthlyRewards theData = JsonConvert.DeserializeObject<monthlyRewards>(dataFromServer);
		theRewards = theData.reward;		
		waitingScreen.SetActive(false);	
		processRewardsData();
	}
	//***********************************************************
	// process Rewards data
	//***********************************************************
	void processRewardsData()
	{
		// The first reward with joined set to 1 wins and is shown alone; the list is built only
		// when none is joined.
		foreach(rewardObject reward in theRewards)
		{
			if(reward.joined == 1)
			{
				showTheActiveReward(reward);
				return;
			}
		}	
		showAllActiveRewards();
	}
	//***********************************************************
	// show All Rewards
	//***********************************************************
	void showAllActiveRewards()
	{
		listRewardsAvaiableScreen.SetActive(true);
		// Old rows are destroyed before the new ones are added, so repeat visits do not stack
		// rows.
		foreach (Transform child in listRewardsAvaiableScreen.transform) 
		{			
			Destroy(child.gameObject);
		}
		
		GameObject temp = Instantiate(theTopTitle, new Vector3(0,0,0),new Quaternion(0,0,0,0)) as GameObject;
		temp.transform.parent = listRewardsAvaiableScreen.transform;
		// The title sits at y 507 and rows start at y 196, each 450 lower: rows 0, 1 and 2 land at
		// 196, -254 and -704.
		temp.transform.localPosition = new Vector3(0,507,0);
		temp.transform.localScale = new Vector3(1,1,1);
		
		int count = 0;
		foreach(rewardObject reward in theRewards)
		{	
			GameObject listRewardObject = Instantiate(rewardObjectPrefab, new Vector3(0,0,0),new Quaternion(0,0,0,0)) as GameObject;
			listRewardObject.transform.parent = listRewardsAvaiableScreen.transform;
			listRewardObject.transform.localPosition = new Vector3(0,196-(count*450),0);
			listRewardObject.transform.localScale = new Vector3(1,1,1);
			
			listRewardObject.transform.FindChild("title").transform.GetComponent<UILabel>().text = reward.title;
			// The row's list index is stored on its generic component, and the click handler reads
			// it back from there.
			listRewardObject.transform.GetComponent<generic>().intValue = count;
			listRewardObject.transform.GetComponent<imageLoader>().loadImage(reward.image);
			// listRewardObject is declared inside the loop, so each lambda holds its own row and
			// passes that row's index, not the final count.
			EventDelegate.Set(listRewardObject.transform.GetComponent<UIButton>().onClick, new EventDelegate.Callback(()=>selectionMade(listRewardObject.transform.GetComponent<generic>().intValue)));				
			
			count ++;
		}
		
		resetScroller();
		
	}
	//***********************************************************
	// called from the button
	//***********************************************************
	public void selectionMade(int feedID)
	{
		AudioController.Play("click");
		// parentLink.isPremium, which showRewards checks, follows theUser.isPremium.
		if(!parentLink.theUser.isPremium)
		{
			parentLink.showPremiumMembershipMessage();
			return;
		}
		// Kept so a later joinActiveReward sends the id of this reward.
		activeIDDetails = feedID;
		listRewardsAvaiableScreen.SetActive(false);
		showTheDetailReward(theRewards[feedID]);	
		detailRewardsScreen.SetActive(true);
		
		// Alpha is set to 0 and the tween reset before playing, so the detail view fades in from
		// blank on every opening.
		detailRewardsScreen.transform.GetComponent<UIPanel>().alpha = 0;
		
		detailRewardsScreen.transform.GetComponent<TweenAlpha>().enabled = true;
		detailRewardsScreen.transform.GetComponent<TweenAlpha>().ResetToBeginning();
		detailRewardsScreen.transform.GetComponent<TweenAlpha>().PlayForward();

	}

	//***********************************************************
	// show all the information for the selected reward
	//***********************************************************
	void showTheDetailReward(rewardObject theReward)
	{
		detailDateRange.text = theReward.startDate + " to " + theReward.endDate;
		detailTitle.text = theReward.title;
		detailLegal.text = theReward.legal;
		detailDetails.text = theReward.details;
		
		// startImageLoad reads these shared fields when it starts, so they are set right before.
		imagelocationActive = theReward.image;
		imageSpinnerActive = detailImageLoading;
		imageActive = detailImage;
		StartCoroutine(startImageLoad());	
		
		resetScroller();
	}
	//***********************************************************
	// go back to the main list
	//***********************************************************
	public void backButtonRoList()
	{		
		AudioController.Play("click");
		// The rows built earlier are still children of the list screen, so going back shows them
		// without another request.
		listRewardsAvaiableScreen.SetActive(true);
		detailRewardsScreen.SetActive(false);
		
		// Same fade-in as the detail view, restarted from alpha 0.
		listRewardsAvaiableScreen.transform.GetComponent<UIPanel>().alpha = 0;
		
		listRewardsAvaiableScreen.transform.GetComponent<TweenAlpha>().enabled = true;
		listRewardsAvaiableScreen.transform.GetComponent<TweenAlpha>().ResetToBeginning();
		listRewardsAvaiableScreen.transform.GetComponent<TweenAlpha>().PlayForward();
		
		resetScroller();		
	}
	
	//***********************************************************
	// if a joined reward exists
	//***********************************************************
	void showTheActiveReward(rewardObject theReward)
	{
		singleRewardScreen.SetActive(true);
			
		activeDateRange.text = theReward.startDate + " to " + theReward.endDate;
		activeTitle.text = theReward.title;
		activeLegal.text = theReward.legal;
		activeDetails.text = theReward.details;
		
		// Fills the same shared image fields as the detail view, but with the single-reward
		// spinner and texture.
		imagelocationActive = theReward.image;
		imageSpinnerActive = activeImageLoading;
		imageActive = activeImage;
		StartCoroutine(startImageLoad());		
		resetScroller();
	}
	//***********************************************************
	// reset the scrollers back into place
	//***********************************************************
	void resetScroller()
	{
		// Drag amount 0,0 moves the view to its start, and the following calls apply that position
		// to the newly shown content.
		theScroller.SetDragAmount(0, 0, false);
		theScroller.UpdatePosition();
		theScroller.ResetPosition();
	}
	//***********************************************************
	// loads the active images
	//***********************************************************
	IEnumerator startImageLoad()
	{
		// The shared fields are copied before the first yield, so a later load that overwrites
		// them does not change where this one puts its image.
		string location = imagelocationActive;
		GameObject spinner = imageSpinnerActive;
		UITexture image = imageActive;
		imageSpinnerActive.SetActive(true);
		imageActive.gameObject.SetActive(false);		
		
		// The cache file name is the text after the last '/': ".../img/a.jpg" gives "a.jpg", and a
		// URL with no '/' is used whole.
		int position = imagelocationActive.LastIndexOf('/');			
		string fileNameImage = imagelocationActive.Substring(position+1);	
		
		string filePath = "file://" + System.IO.Path.Combine(Application.persistentDataPath, fileNameImage);		
		filePath = "file://" + Application.persistentDataPath + "/" + fileNameImage;
		
		WWW download = new WWW(filePath);	
		
		yield return download;
		
		// Not in the local cache, so it is downloaded, and the raw bytes of a good download are
		// stored for later visits.
		if (download == null || download.text == string.Empty || download.error != null) 
		{
			WWW www = new WWW(location);
			yield return www;
			image.mainTexture = www.texture;
			if(www.error == null)
			{
				// Only a download with no error is written to the cache, under the same name the
				// lookup used.
				string filename = Application.persistentDataPath + "/"+fileNameImage;
				File.WriteAllBytes(filename, www.bytes);				
			}
		}
		else
		{
			image.mainTexture = download.texture;
		}
		
		// The spinner hides and the image shows whether it came from the cache or from the
		// network.
		spinner.SetActive(false);
		image.gameObject.SetActive(true);			
	}
	
	//***********************************************************
	// Join the selected reward
	//***********************************************************
	
	public void joinActiveReward()
	{	
		// All reward screens are hidden while the join is pending; only the waiting screen shows.
		singleRewardScreen.SetActive(false);
		listRewardsAvaiableScreen.SetActive(false);
		nonPremiumScreen.SetActive(false);
		detailRewardsScreen.SetActive(false);
	
		AudioController.Play("acceptReward");
		
		waitingScreen.SetActive(true);	
		List<objectFields> postObjects = new List<objectFields>();
		objectFields temp = new objectFields();
		temp.name = "action";
		temp.value = "joinActiveReward";
		postObjects.Add(temp);
		
		temp = new objectFields();
		temp.name = "userID";
		temp.value = parentLink.theUser.id.ToString();
		postObjects.Add(temp);
		
		temp = new objectFields();
		temp.name = "rewardID";
		// theRewards[activeIDDetails] is the reward last opened through selectionMade.
		temp.value = theRewards[activeIDDetails].id.ToString();
		postObjects.Add(temp);

		// A failed join reuses the fetch's failure and timeout handlers and their connection
		// message.
		ServerObject.onFail = new serverObjects.MyDelegateFail(loadFail);	
		ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(submitDataSuccess);	
		ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(timeOut);
		
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(postObjects, "index.php")));
	}
	
	//***********************************************************
	// Join reward - Server Success
	//***********************************************************
	public void submitDataSuccess(string dataFromServer)
	{
		// The join reply carries a fresh reward list. Reprocessing it shows the single-reward
		// screen when a reward now comes back marked joined.
		monthlyRewards theData = JsonConvert.DeserializeObject<monthlyRewards>(dataFromServer);
		theRewards = theData.reward;		
		waitingScreen.SetActive(false);	
		processRewardsData();
	}

}
