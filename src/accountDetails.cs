/*
 * Drives a profile screen that slides a detail panel in and out and swaps its content between
 * features, friends, driving habits and premium membership views. Every view reads the user record
 * held by theParent, and every change is sent back through theParent methods, passing this
 * gameObject along. The friends view rebuilds its rows from four lists on each open and requests
 * the device address book the first time it is shown. Contacts and their pictures arrive by
 * callbacks into two index-aligned arrays, which the add-friend screen then renders as tappable
 * rows.
 */
using UnityEngine;
using VoxelBusters.Utility;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

public class accountDetails : MonoBehaviour {
	//-----------------------------------------------------
	//   ADDRESS BOOK VARIABLES   
	//   all this code is just to list the contact information
	//   of the user and get their picture if they have one
	//------------------------------------------------------
	private float m_eachColumnWidth;
	private float m_eachRowHeight    = 150f;
	
	private int m_maxContactsToRender = 50;
	private bool isInitialSetupLoad = true;
	
	/// <summary>
	/// Filled by OnReceivingContacts; a contact's position here is the index stored on its row and
	/// later passed to addNewFriendContact.
	/// </summary>
	private AddressBookContact[] 	m_contactsInfo		= null;
	/// <summary>
	/// Same length and order as m_contactsInfo; a slot stays null until its picture loads, or stays
	/// null if loading fails, and then the placeholder icon is shown.
	/// </summary>
	private Texture[] 				m_contactPictures	= null;	
	private GUIScrollView			m_contactsScrollView   = null;
	// END OF ADDRESSBOOK STUFF!!!

	public GameObject accountAdditionalDetailsScreen;
	public UIWidget theDetailScreenContainer;
	public UILabel titleOfDetails;
	public coreLogic theParent;
	public UIScrollView theScroller;
	/// <summary>
	/// Set only by updateOption and cleared each time the panel opens, so hideDetailScreen saves
	/// settings only when a feature toggle changed during that visit.
	/// </summary>
	bool saveUser = false;

	//featured screen
	public List <UIToggle> options;

	//screens
	public GameObject featureScreen;
	public GameObject friendsScreen;
	public GameObject reminderScreen;
	public GameObject premiumScreen;
	public UITexture profileImage;
	public UIInput phone;
	public UIInput fullName;

	//counts
	public UILabel habbitCount;
	public UILabel accountCount;


	//premium features
	public GameObject family1;
	public GameObject family2;
	public GameObject family3;

	public GameObject addFriendButton;//only appears in the friends screens
	public GameObject addFriendScreen;//appears when you are adding a friend

	/// <summary>
	/// Polled in Update; the friends list is built on the first frame after this is set while
	/// friendsScreen is already active.
	/// </summary>
	public bool showFriendsScreenNow;
	/// <summary>
	/// Marks that the friends view was opened through showFriendsScreenNow, so closing the panel
	/// reopens the contests screen on the main menu.
	/// </summary>
	private bool specialShowFriends;
	/// <summary>
	/// Guards ReadContacts so the address book is requested once for the life of this component, on
	/// the first visit to the friends view.
	/// </summary>
	bool loadContacts = false;//because you cant ask for contacts unless the user hits this screen first

	//friends template prefab
	public GameObject topTitleFriend;
	public GameObject theFriendPrefab;
	public GameObject noFriendsAdd;

	//email add screen
	public UIInput familyEmailAdd;//used in premium features

	//add friends screen
	public UIInput newPhoneFriend;
	public UIInput newEmailFriend;
	//phone book stuff:
	public GameObject singleLinePrefab;
	public GameObject addressContactPrefab;
	public UIScrollView scrollerViewContacts;//makes a lot of the  scrolling easier;

	void Start () 
	{
		accountAdditionalDetailsScreen.SetActive (true);
	}

	void Update(){
		// The flag is cleared only once the friends screen is active, so a request made while it
		// is hidden waits across frames instead of being lost.
		if (showFriendsScreenNow == true) {
			if(friendsScreen.activeSelf == true){
				showFriendsScreenNow = false;
				showFriendsScreen ();
				specialShowFriends = true;
			}
		}
	}
	
	public void showSettingItems(){
		addFriendScreen.SetActive (false);
		if (specialShowFriends == true) {
			specialShowFriends = false;
			hideDetailScreen();
		}
		// Adds up whichever of the four lists exist, skipping null ones; for example 1 linked
		// family, 2 requests, 3 friends and no invited list gives "6".
		int totalCount = 0;
		if (theParent.theUser.linkedFamily != null) {
			totalCount += theParent.theUser.linkedFamily.Count;
		}
		if (theParent.theUser.friendRequest != null) {
			totalCount += theParent.theUser.friendRequest.Count;
		}
		if (theParent.theUser.friends != null) {
			totalCount += theParent.theUser.friends.Count;
		}
		if (theParent.theUser.invited != null) {
			totalCount+= theParent.theUser.invited.Count;
		}
		accountCount.text = totalCount.ToString ();
		phone.value = theParent.theUser.phone;
		fullName.value = theParent.theUser.fullName;
		Debug.Log ("account screen");
	}
	/// <summary>
	/// Closes the panel by playing the slide tween backwards, then persists feature options if one
	/// changed while the panel was open.
	/// </summary>
	public void hideDetailScreen(){
		AudioController.Play ("click");
		theDetailScreenContainer.transform.GetComponent<TweenPosition> ().PlayReverse ();
		if (saveUser == true) {
			theParent.saveUserSettingsOptions();
		}
		// Clears the flag before switching screens, so the contests screen opens only once per
		// special visit.
		if (specialShowFriends == true) {
			specialShowFriends = false;
			GameObject.Find ("MAINMENU").transform.GetComponent<menuScreen> ().showContestsScreen (true);
		}

	}
	
	/// <summary>
	/// Resets saveUser on every open, so the save in hideDetailScreen covers only edits made since
	/// this call.
	/// </summary>
	public void showAccountDetailScreen(){
		saveUser = false;
		AudioController.Play ("click");
		theDetailScreenContainer.transform.GetComponent<TweenPosition> ().Play ();
	}
	/// <summary>
	/// Hides every subview and the add-friend controls; each show method calls this first so only
	/// one subview is visible at a time.
	/// </summary>
	private void hideAllScreens(){
		addFriendScreen.SetActive (false);
		addFriendButton.SetActive (false);
		featureScreen.SetActive (false);
		friendsScreen.SetActive (false);
		reminderScreen.SetActive (false);
		premiumScreen.SetActive (false);
	}
	//Menu buttons inside the user profile menu
	public void showFeatures(){
		// Non-premium users hear the click and get the membership message instead of the screen.
		if (!theParent.theUser.isPremium) {
			AudioController.Play ("click");
			theParent.showPremiumMembershipMessage ();
			return;
		}
		Debug.Log ("show features");
		// Gives each toggle its position in options as its generic intValue, so toggle 0 matches
		// option1, toggle 1 matches option2 and so on.
		int c = 0;
		foreach (UIToggle d in options) {
			d.gameObject.transform.GetComponent<generic>().intValue = c;
			c++;
		}
		hideAllScreens ();
		featureScreen.SetActive (true);
		showAccountDetailScreen();
		titleOfDetails.text = "FEATURES";
		// Every toggle is cleared first and turned on only when the matching optionN equals 1;
		// toggles after the fifth always stay off.
		int e = 0;
		foreach (UIToggle d in options) {
			d.value = false;
			if(theParent.theUser.option1 == 1 && e == 0){
				d.value = true;
			}
			if(theParent.theUser.option2 == 1 && e == 1){
				d.value = true;
			}
			if(theParent.theUser.option3 == 1 && e == 2){
				d.value = true;
			}
			if(theParent.theUser.option4 == 1 && e == 3){
				d.value = true;
			}
			if(theParent.theUser.option5 == 1 && e == 4){
				d.value = true;
			}
			e++;
		}
	}
	/// <summary>
	/// Any toggle change marks the user for saving, and a checked toggle stores 1 while an
	/// unchecked one stores 0.
	/// </summary>
	public void updateOption(int id, UIToggle theCheck){
		if (!theParent.theUser.isPremium) {
			return;
		}
		saveUser = true;//its about to start saving because of a change
		if (theCheck.value == true) {
			//active option
			updateUserSettingOption(id,1);
		} else {
			//disabled option
			updateUserSettingOption(id,0);
		}
	}
	/// <summary>
	/// Ids 0 to 4 map to option1 to option5; any other id leaves the user unchanged.
	/// </summary>
	void updateUserSettingOption(int id, int value){
		if (id == 0) {
			theParent.theUser.option1 = value;
		}
		if (id == 1) {
			theParent.theUser.option2 = value;
		}
		if (id == 2) {
			theParent.theUser.option3 = value;
		}
		if (id == 3) {
			theParent.theUser.option4 = value;
		}
		if (id == 4) {
			theParent.theUser.option5 = value;
		}
	}
	/// <summary>
	/// Moves the friends scroll view back to its start after its content has been rebuilt.
	/// </summary>
	void resetScroller(){
		theScroller.SetDragAmount (0, 0, false);
		theScroller.UpdatePosition ();
		theScroller.ResetPosition ();
	}

	//================ FRIEND SECTION  ==============//
	public void showFriendsScreen(){
		// The address book read is asynchronous, so contacts may still be unloaded when the
		// add-friend screen opens right after this.
		if(loadContacts == false){
			loadContacts = true;
			ReadContacts ();//gets our address book loaded
		}
		hideAllScreens ();
		addFriendButton.SetActive (true);
		friendsScreen.SetActive (true);
		showAccountDetailScreen();
		titleOfDetails.text = "FRIENDS";
		int yPosition = 521;

		GameObject holder;
		// Old rows are destroyed before new ones are built; Unity removes them at the end of the
		// frame.
		foreach (Transform child in friendsScreen.transform) {
			GameObject.Destroy (child.gameObject);
		}
		//friend requests
		isInitialSetupLoad = true;//we only want to have the user be able to trigger events when they stepped on the screen
		// Set to false only when some list has at least one entry; empty or null lists leave the
		// banner showing.
		bool nofriends = true;//unless we find some friends to show, dont show the no friends banner
		// Rows stack downward from y 521: a header, then 105 lower the first row, then 135 per
		// row. With one family member the header sits at 521, the row at 416, and the next section
		// starts from 281.
		if (theParent.theUser.linkedFamily != null) {
			// The linked family header appears whenever the list exists, even when it is empty.
			holder = Instantiate (topTitleFriend, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = friendsScreen.transform;
			holder.transform.localPosition = new Vector3 (-294, yPosition, 0);
			holder.transform.localScale = new Vector3 (1, 1, 1);
			holder.transform.GetComponent<UILabel> ().text = "Linked Family Account(s)";
			if (theParent.theUser.linkedFamily.Count > 0) {
				nofriends = false;
				yPosition -= 105;
				foreach( friendObject f in theParent.theUser.linkedFamily){
					holder = Instantiate (theFriendPrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
					holder.transform.parent = friendsScreen.transform;
					holder.transform.localPosition = new Vector3 (-252, yPosition,0);
					holder.transform.localScale = new Vector3 (1, 1, 1);
					holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel>().text = f.fullName;
					holder.transform.FindChild ("email Address").transform.GetComponent<UILabel>().text = f.email;
					holder.transform.FindChild ("phone").transform.GetComponent<UILabel>().text = f.phone;
					// A null or empty image string shows the placeholder icon; any other value is
					// handed to imageLoader to fetch.
					if(f.image == null){
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
					}else if (f.image == string.Empty){
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
					}else{
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader>().loadImage(f.image);
					}
					// Linked family rows show accountability switched on and disabled, with no add
					// or remove buttons.
					holder.transform.GetComponent<friendContainerScript>().addButton.SetActive(false);//no options for the linked family
					holder.transform.GetComponent<friendContainerScript>().removeButton.SetActive(false);
					holder.transform.GetComponent<friendContainerScript>().accountability.gameObject.SetActive(true);
					holder.transform.GetComponent<friendContainerScript>().accountability.value = true;
					holder.transform.GetComponent<friendContainerScript>().accountability.enabled = false;//user cant change it
					yPosition-=135;
				}
			}
		}
		// Each following section adds 100 of spacing above its header and appears only when its
		// list has entries.
		if (theParent.theUser.friendRequest != null && theParent.theUser.friendRequest.Count > 0) {
			nofriends = false;
			yPosition-=100;
			holder = Instantiate (topTitleFriend, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = friendsScreen.transform;
			holder.transform.localPosition = new Vector3 (-294, yPosition, 0);
			holder.transform.localScale = new Vector3 (1, 1, 1);
			holder.transform.GetComponent<UILabel> ().text = "Pending Friend Request(s)";
			yPosition-=105;
			foreach( friendObject f in theParent.theUser.friendRequest){
				holder = Instantiate (theFriendPrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder.transform.parent = friendsScreen.transform;
				holder.transform.localPosition = new Vector3 (-252, yPosition,0);
				holder.transform.localScale = new Vector3 (1, 1, 1);
				holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel>().text = f.fullName;
				holder.transform.FindChild ("email Address").transform.GetComponent<UILabel>().text = f.email;
				holder.transform.FindChild ("phone").transform.GetComponent<UILabel>().text = f.phone;
				// The friend's id is kept on the row so the click handler reads it when tapped.
				holder.transform.GetComponent<generic>().intValue = f.id;
				if(f.image == null){
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else if (f.image == string.Empty){
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else{
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader>().loadImage(f.image);
				}
				// The add button is relabelled "accept" for pending requests.
				holder.transform.GetComponent<friendContainerScript>().addButton.SetActive(true);//thi is an addbutton in this case is a accept button
				holder.transform.GetComponent<friendContainerScript>().addButton.transform.FindChild("Label").GetComponent<UILabel>().text = "accept";
				
				holder.transform.GetComponent<friendContainerScript>().removeButton.SetActive(false);
				holder.transform.GetComponent<friendContainerScript>().accountability.gameObject.SetActive(false);
				// The accountability toggle is hidden on request rows; its value is only set when
				// the request carries 1.
				if(f.accountability == 1){
					holder.transform.GetComponent<friendContainerScript>().accountability.value = true;
				}
				holder.transform.GetComponent<friendContainerScript>().accountability.enabled = true;
				// A fresh local per iteration, so each closure keeps its own row rather than the
				// last one built.
				GameObject rowHolder = holder;
				// Set replaces any earlier onClick handlers, so a reused button never fires more
				// than one accept.
				EventDelegate.Set(holder.transform.GetComponent<friendContainerScript>().addButton.transform.GetComponent<UIButton>().onClick, delegate {
					acceptFriend(rowHolder.transform.GetComponent<generic>().intValue);
				});
				yPosition-=135;
			}
		}
		//friends
		if (theParent.theUser.friends != null && theParent.theUser.friends.Count > 0) {
			nofriends = false;
			yPosition-=100;
			holder = Instantiate (topTitleFriend, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = friendsScreen.transform;
			holder.transform.localPosition = new Vector3 (-294, yPosition, 0);
			holder.transform.localScale = new Vector3 (1, 1, 1);
			holder.transform.GetComponent<UILabel> ().text = "Friend(s)";
			yPosition-=105;
			foreach( friendObject f in theParent.theUser.friends){
				holder = Instantiate (theFriendPrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder.transform.parent = friendsScreen.transform;
				holder.transform.localPosition = new Vector3 (-252, yPosition,0);
				holder.transform.localScale = new Vector3 (1, 1, 1);
				holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel>().text = f.fullName;
				holder.transform.FindChild ("email Address").transform.GetComponent<UILabel>().text = f.email;
				holder.transform.FindChild ("phone").transform.GetComponent<UILabel>().text = f.phone;
				if(f.image == null){
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else if (f.image == string.Empty){
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else{
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader>().loadImage(f.image);
				}
				holder.transform.GetComponent<friendContainerScript>().addButton.SetActive(false);//these are friends so they need to stay
				holder.transform.GetComponent<friendContainerScript>().removeButton.SetActive(true);
				holder.transform.GetComponent<friendContainerScript>().accountability.gameObject.SetActive(true);
				if(f.accountability == 1){
					holder.transform.GetComponent<friendContainerScript>().accountability.value = true;
				}
				holder.transform.GetComponent<friendContainerScript>().accountability.enabled = true;
				// The friend id stored on the row is read at click time by both handlers below.
				holder.transform.GetComponent<generic>().intValue = f.id;//interiset var
				GameObject rowHolder = holder;
				EventDelegate.Set(holder.transform.GetComponent<friendContainerScript>().removeButton.transform.GetComponent<UIButton>().onClick, delegate {
					removeFriend(rowHolder.transform.GetComponent<generic>().intValue);
				});
				// The handler is on the toggle's UIButton click and passes the toggle itself, so
				// toggleAccountability reads the value it already holds.
				EventDelegate.Set(holder.transform.GetComponent<friendContainerScript>().accountability.gameObject.transform.GetComponent<UIButton>().onClick, delegate {
					toggleAccountability(rowHolder.transform.GetComponent<friendContainerScript>().accountability,rowHolder.transform.GetComponent<generic>().intValue);
				});
				yPosition-=135;
			}
		}
		//accetpance pending
		if (theParent.theUser.invited != null) {
			// Like the family section, the "Acceptance Pending" header shows whenever the list
			// exists, with no 100 spacing before it.
			holder = Instantiate (topTitleFriend, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = friendsScreen.transform;
			holder.transform.localPosition = new Vector3 (-294, yPosition, 0);
			holder.transform.localScale = new Vector3 (1, 1, 1);
			holder.transform.GetComponent<UILabel> ().text = "Acceptance Pending";
			if (theParent.theUser.invited.Count > 0) {
				nofriends = false;//no count no friends!
				yPosition-=105;
				// Invited people have no id or image here, so their rows get the placeholder icon
				// and all controls hidden.
				foreach( invitedPerson f in theParent.theUser.invited){
					holder = Instantiate (theFriendPrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
					holder.transform.parent = friendsScreen.transform;
					holder.transform.localPosition = new Vector3 (-252, yPosition,0);
					holder.transform.localScale = new Vector3 (1, 1, 1);
					holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel>().text = f.fullName;
					holder.transform.FindChild ("email Address").transform.GetComponent<UILabel>().text = f.emailAddress;
					holder.transform.FindChild ("phone").transform.GetComponent<UILabel>().text = f.phoneNumber;
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
					holder.transform.GetComponent<friendContainerScript>().addButton.SetActive(false);
					holder.transform.GetComponent<friendContainerScript>().removeButton.SetActive(false);
					holder.transform.GetComponent<friendContainerScript>().accountability.gameObject.SetActive(false);
					holder.transform.GetComponent<friendContainerScript>().accountability.value = false;
					holder.transform.GetComponent<friendContainerScript>().accountability.enabled = false;
					yPosition-=135;
				}
			}
		}

		// Placed at a fixed y of 300 when no section had any entries.
		if (nofriends == true) {
			holder = Instantiate (noFriendsAdd, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = friendsScreen.transform;
			holder.transform.localPosition = new Vector3 (0, +300, 0);
			holder.transform.localScale = new Vector3 (1, 1, 1);				
		}
		resetScroller ();
		// Cleared only after every row is built and the scroller is reset, so toggles answer to
		// the user from here on.
		isInitialSetupLoad = false;
	}
	/// <summary>
	/// The premium check comes first, then setup calls are dropped; otherwise the toggle's bool
	/// becomes 1 or 0 for the int overload.
	/// </summary>
	public void toggleAccountability(UIToggle option, int otherid){
		if (!theParent.theUser.isPremium) {
			AudioController.Play ("click");
			theParent.showPremiumMembershipMessage ();
			return;
		}
		if (isInitialSetupLoad == true) {
			return;
		}
		//this is an option for account holder so let the app know of this change
		if(option.value == false){
			toggleAccountability(0,otherid);
		}else{
			toggleAccountability(1,otherid);
		}
	}
	/// <summary>
	/// Unlike features and premium, this view has no premium check.
	/// </summary>
	public void showReminderScreen(){
		hideAllScreens ();
		reminderScreen.SetActive (true);
		showAccountDetailScreen();
		titleOfDetails.text = "DRIVING HABITS";
	}

	//================ PREMUM SCREEN ==============//
	public void showPremiumScreen(){
		// Same premium gate as showFeatures.
		if (!theParent.theUser.isPremium) {
			AudioController.Play ("click");
			theParent.showPremiumMembershipMessage ();
			return;
		}
		hideAllScreens ();
		premiumScreen.SetActive (true);
		showAccountDetailScreen();
		titleOfDetails.text = "PREMIUM MEMBERSHIP";
		// All three slots start hidden; each linked family member in turn fills and shows family1,
		// family2 and family3.
		family1.SetActive (false);
		family2.SetActive (false);
		family3.SetActive (false);
		int nextOne = 0;
		if (theParent.theUser.linkedFamily != null) {
			foreach( friendObject f in theParent.theUser.linkedFamily){
				GameObject theFamilyObject = family1;
				if(nextOne == 0){
					theFamilyObject = family1;
				}if(nextOne == 1){
					theFamilyObject = family2;
				}if(nextOne == 2){
					theFamilyObject = family3;
				}
				theFamilyObject.SetActive (true);
				if(f.image == null){
					theFamilyObject.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else if (f.image == string.Empty){
					theFamilyObject.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}else{
					theFamilyObject.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader>().loadImage(f.image);
				}
				theFamilyObject.transform.FindChild ("USERNAME").gameObject.transform.GetComponent<UILabel>().text = f.fullName;
				theFamilyObject.transform.FindChild ("email Address").gameObject.transform.GetComponent<UILabel>().text = f.email;
				theFamilyObject.transform.FindChild ("phone").gameObject.transform.GetComponent<UILabel>().text = f.phone;
				theFamilyObject.transform.GetComponent<generic> ().intValue = f.id;
				// theFamilyObject is declared inside the loop, so each remove button keeps its own
				// slot and reads that slot's id when tapped.
				EventDelegate.Set(theFamilyObject.transform.FindChild ("removeButton").gameObject.transform.GetComponent<UIButton>().onClick, delegate{
					removeFamilyMember(theFamilyObject.transform.GetComponent<generic>().intValue);//should be updated on the app
				});
				nextOne += 1;
			}
		}
	}
	public void updateSettings(){
		// A name needs at least one character, and the phone must be exactly 10 characters; only
		// the character count is tested.
		if (fullName.value.Length < 1) {
			theParent.showErrorMessage("Please enter your name.");
			return;
		}
		if (phone.value.Length != 10) {
			theParent.showErrorMessage("Please enter a valid phone number  (10 digits).");
			return;
		}
		theParent.updateSettingsMainOptions (phone.value, fullName.value); 
	}
	public void addFamilyMember(){
		// Any value of two or more characters is sent on; no other email format is checked.
		if (familyEmailAdd.value.Length < 2) {
			theParent.showErrorMessage("Please enter a valid email address");
			return;
		}
		theParent.addFamilyMember (familyEmailAdd.value, gameObject);
	}

	public void removeFamilyMember(int familyID){
		theParent.removeFamilyMember (familyID, gameObject);
	}
	/// <summary>
	/// Clears both inputs, then lists the contacts held at this moment; if the address book has not
	/// answered yet, a single placeholder line is shown.
	/// </summary>
	public void showAddFriendsScreen(){
		newPhoneFriend.value = string.Empty;
		newEmailFriend.value = string.Empty;
		AudioController.Play ("click");
		addFriendScreen.SetActive (true);

		//Assume you have your contacts loaded
		//setup after you have gotten all the contacts
		showContacts ();
	}
	public void hideAddFriendsScreen(){
		AudioController.Play ("click");
		addFriendScreen.SetActive (false);
	}

	public void addNewFriend(){
		// Only the email is required; the phone may be empty when sent to theParent.
		if (newEmailFriend.value.Length < 1) {
			theParent.showErrorMessage("Please enter an email address");
			return;
		}
		theParent.addFriendNew (newEmailFriend.value, newPhoneFriend.value, gameObject);
	}
	/// <summary>
	/// indexid is the contact's position in m_contactsInfo, stored on its row by showContacts. The
	/// first email and first phone are used, and at least one of them must exist.
	/// </summary>
	public void addNewFriendContact(int indexid, GameObject theButton){
		Debug.Log (indexid);
		string theEmail = string.Empty;
		string thePhone = string.Empty;
		if (m_contactsInfo [indexid].EmailIDList.Length > 0) {
			theEmail = m_contactsInfo [indexid].EmailIDList [0];
		} 
		if (m_contactsInfo [indexid].PhoneNumberList.Length > 0) {
			thePhone = m_contactsInfo [indexid].PhoneNumberList [0];
		}
		if (thePhone.Length < 1 && theEmail.Length < 1) {
			theParent.showErrorMessage(m_contactsInfo [indexid].FirstName + " " + m_contactsInfo [indexid].LastName +" does not have an email address or a phone number.");
			return;
		}
		// The button is hidden before the request is sent, so the same contact cannot be sent
		// twice from this list.
		theButton.SetActive (false);
		// The name is sent as "First Last", and the full email and phone lists are sent as JSON
		// arrays through Newtonsoft.
		theParent.addFriendNewContact (theEmail, thePhone, m_contactsInfo [indexid].FirstName + " " + m_contactsInfo [indexid].LastName,JsonConvert.SerializeObject(  m_contactsInfo [indexid].EmailIDList), JsonConvert.SerializeObject( m_contactsInfo [indexid].PhoneNumberList), gameObject);
	}
	public void removeFriend(int otherid){
		theParent.removeFriend (otherid, gameObject);
	}
	public void acceptFriend(int otherid){
		theParent.acceptFriend (otherid, gameObject);
	}
	/// <summary>
	/// Forwards 0 or 1 with the friend id to theParent, which handles the server side.
	/// </summary>
	public void toggleAccountability(int option, int otherid){
		theParent.updateAccountability (option, otherid,gameObject);
	}
	void ReadContacts () 
	{	
		// Asks the address book for contacts; the answer arrives later through
		// OnReceivingContacts.
		NPBinding.AddressBook.ReadContacts(OnReceivingContacts);
	}
	
	void OnReceivingContacts (eABAuthorizationStatus _authorizationStatus, AddressBookContact[] _contactList)
	{
		// The authorization status is not checked; a null list leaves earlier contacts and
		// pictures in place.
		if(_contactList != null)
		{
			m_contactsInfo		= _contactList;
			int count			= _contactList.Length;
			// Allocated to the same length as the contact list, so picture index i always matches
			// contact index i.
			m_contactPictures	= new Texture[count];
			for(int i = 0; i < count; i++)
			{
				LoadContactsImageAtIndex(i);
			}
		}
	}
	
	void LoadContactsImageAtIndex (int _index)
	{
		AddressBookContact _contactInfo	 = m_contactsInfo[_index];
		// The image loads asynchronously; a picture that arrives after showContacts has run only
		// appears the next time the list is built.
		_contactInfo.GetImageAsync((Texture2D _texture, string _error) => 
		                           					{
			// An error leaves the slot null, which showContacts draws as the placeholder icon.
			if(!string.IsNullOrEmpty(_error))
			{			
				m_contactPictures[_index] = null;
			}else{
				m_contactPictures[_index] = _texture;
			}
		});
	}
	public void showContacts(){
		foreach (Transform child in scrollerViewContacts.gameObject.transform) {
			GameObject.Destroy (child.gameObject);
		}
		// Contact rows start at y 343 and step down 115 each, so the third contact sits at 113.
		int yPosition = 343;
		if (m_contactsInfo != null) {
			int i = 0;
			foreach( AddressBookContact person in m_contactsInfo){
				GameObject holder = Instantiate (addressContactPrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder.transform.parent = scrollerViewContacts.gameObject.transform;
				holder.transform.localPosition = new Vector3 (-287, yPosition,0);
				holder.transform.localScale = new Vector3 (1, 1, 1);
				holder.transform.FindChild ("fullName").transform.GetComponent<UILabel>().text = person.FirstName +" " + person.LastName;
				holder.transform.FindChild ("OKBUTTON").gameObject.SetActive(true);
				// The OK button is hidden when an invited person's full name exactly equals this
				// contact's "First Last".
				if (theParent.theUser.invited != null && theParent.theUser.invited.Find(x=>x.fullName == person.FirstName +" " + person.LastName)!=null ) {
					holder.transform.FindChild ("OKBUTTON").gameObject.SetActive(false);
				}
				if (m_contactPictures [i] != null) {
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = m_contactPictures [i];
				} else {
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture>().mainTexture = theParent.noimageicon;
				}
				// The row stores its contact index and its OK button; the click handler reads both
				// from the row when tapped.
				holder.transform.GetComponent<generic>().intValue = i;
				holder.transform.GetComponent<generic>().theGameObject =holder.transform.FindChild ("OKBUTTON").gameObject;

				EventDelegate.Set(holder.transform.FindChild ("OKBUTTON").transform.GetComponent<UIButton>().onClick, delegate {
					addNewFriendContact(holder.transform.GetComponent<generic>().intValue,holder.transform.GetComponent<generic>().theGameObject);
				});
				yPosition-=115;
				i+=1;
			}
		} else {
			// Shown in place of the list when no contacts have been received.
			GameObject holder = Instantiate (singleLinePrefab, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holder.transform.parent = scrollerViewContacts.gameObject.transform;
			holder.transform.localPosition = new Vector3 (100, 200,0);
			holder.transform.localScale = new Vector3 (1, 1, 1);
		}
		scrollerViewContacts.SetDragAmount (0, 0, false);
		scrollerViewContacts.UpdatePosition ();
		scrollerViewContacts.ResetPosition ();
	}
}
