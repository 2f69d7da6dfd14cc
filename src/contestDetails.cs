/*
 * Drives a contest screen: it lists the user's active and past contests, builds a new contest from
 * a selectable friends list, and shows a ranked member breakdown for one chosen contest. Several
 * public entry points only set a flag that Update consumes on the next frame, so the rebuild runs
 * there rather than inside the caller. Each rebuild destroys a scroller's children, instantiates
 * prefab rows at fixed vertical offsets, and wires button callbacks that read a row index stored
 * on the row's generic component. That index points back into contestListFriends, activeContest or
 * historyContest, so those lists must keep their order between a rebuild and a click. Posting and
 * accepting contests is handed to theParent.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

public class contestDetails : MonoBehaviour {
	public GameObject contestAdditionalDetailsScreen;
	public UIWidget theDetailScreenContainer;
	public UIWidget theDetailContestContainer;
	public UILabel titleOfDetails;
	public coreLogic theParent;
	public UIScrollView theScroller;
	public GameObject newContestScreen;
	public GameObject contestDetailsScreen;
	public GameObject FriendsScrollerNewContest;
	public GameObject ContestScroller;
	public GameObject ContestScrollerDetail;
	public GameObject addFriendButton;
	/// <summary>
	/// Working friends list for a new contest; each entry's eventSelection flag is its selection
	/// state, and list positions match the row indexes stored on the friend rows.
	/// </summary>
	private List<friendObject> contestListFriends = new List<friendObject> ();
	public UILabel daysInContest;
	/// <summary>
	/// Length of the new contest in days; reset to 30 when the screen opens and held between 1 and
	/// 31 by addDay and subDay.
	/// </summary>
	private int daysInContestValue;
	public UIInput descriptionForContestNew;
	/// <summary>
	/// Set by showContestScreen and cleared by Update, which then rebuilds the contest list.
	/// </summary>
	private bool refreshContest;
	/// <summary>
	/// Set by updateAndRefreshFriends and cleared by Update, which then rebuilds the friend rows.
	/// </summary>
	private bool refreshFriendsOnUpdate;
	public GameObject friendPrefabList;
	public GameObject contestListObject;
	public GameObject titleObject;
	/// <summary>
	/// Position of the shown contest in either activeContest or historyContest, depending on the
	/// history flag passed to viewActiveContest.
	/// </summary>
	private int activeContestIndex;
	/// <summary>
	/// Set by viewActiveContest so setupContestDetailView runs on the next frame.
	/// </summary>
	private bool showDetailViewNow;
	public GameObject RankObject;
	public GameObject friendOnContestOwner;
	public UILabel theContestDetailsInfo;
	public UILabel theContestDetailsDay;
	public UILabel theContestEndDate;
	/// <summary>
	/// Contest read by setupContestDetailView; it must be assigned by viewActiveContest before that
	/// flag is set.
	/// </summary>
	private contestObject ActiveContestDisplay;
	// Use this for initialization
	void Start () {
		// All three panels start active; hideAllScreens later narrows the view to a single panel.
		contestAdditionalDetailsScreen.SetActive (true);
		newContestScreen.SetActive (true);
		contestDetailsScreen.SetActive(true);
	}

	// Update is called once per frame
	void Update () {
		// Each flag is cleared before its work, so one request causes exactly one rebuild. Friends
		// rebuild first, then the contest list, then the detail view.
		if (this.refreshFriendsOnUpdate) {
			this.refreshFriendsOnUpdate = false;
			this.refreshFriendsListSelection();
		}
		if (this.refreshContest) {
			this.refreshContest = false;
			this.refreshContestListings();
		}
		if (this.showDetailViewNow) {
			this.showDetailViewNow = false;
			this.setupContestDetailView();
		}
	}

	public void showContestScreen(){
		this.refreshContest = true;
	}

	public void hideDetailScreen(){
		AudioController.Play ("click");
		// Plays the slide tween backwards to take the detail container off screen, then queues a
		// contest list rebuild so changes such as acceptances show.
		this.theDetailScreenContainer.transform.GetComponent<TweenPosition> ().PlayReverse ();
		this.showContestScreen ();
	}

	public void showAccountDetailScreen(){
		AudioController.Play ("click");
		// Plays the same tween forwards, which brings the detail container into view.
		this.theDetailScreenContainer.transform.GetComponent<TweenPosition> ().Play ();
	}

	private void hideAllScreens(){
		this.addFriendButton.SetActive (false);
		this.newContestScreen.SetActive (false);
		this.contestDetailsScreen.SetActive (false);
	}

	public void showNewContestScreen(){
		// Rebuilds the selection list from the user's friends and clears every eventSelection flag
		// on those same friend objects, so an earlier draft's picks do not carry over.
		this.contestListFriends = new List<friendObject> ();
		if (this.theParent.theUser.friends != null) {
			foreach (friendObject friend in this.theParent.theUser.friends) {
				friend.eventSelection = false;
				this.contestListFriends.Add (friend);
			}
		}
		this.descriptionForContestNew.value = string.Empty;
		// Default contest length shown when the screen opens.
		this.daysInContestValue = 30;
		this.daysInContest.text = this.daysInContestValue.ToString();
	
		this.hideAllScreens ();
		this.newContestScreen.SetActive (true);
		this.showAccountDetailScreen ();
		this.titleOfDetails.text = "FRIENDS NEW CONTEST";
		// The scroll position is reset and the rows are rebuilt immediately here, rather than
		// through the Update flag.
		this.resetScroller ();
		this.refreshFriendsListSelection ();
	}

	private void resetScroller(){
		// Sets the drag amount to the start, applies it, then lets the scroll view clamp itself to
		// its content bounds.
		this.theScroller.SetDragAmount (0, 0, false);
		this.theScroller.UpdatePosition ();
		this.theScroller.ResetPosition ();
	}

	public void showContestDetailsScreen(){
		this.hideAllScreens ();
		this.contestDetailsScreen.SetActive (true);
		this.showAccountDetailScreen ();
		this.titleOfDetails.text = "CONTEST DETAILS";
	}

	public void updateAndRefreshFriends(){	
		// Keeps selections across a refreshed friends list. The current list is copied, then each
		// friend in theUser.friends takes the eventSelection of the old entry with the same id.
		// For example, if id 7 was selected and the new list holds ids 7 and 9, id 7 stays
		// selected and id 9 keeps its own flag. Friends no longer in theUser.friends drop out. The
		// rows are rebuilt on the next frame.
		List<friendObject> templist = new List<friendObject> ();
		foreach (friendObject friend in this.contestListFriends) {
			Debug.Log ("in list test: " + friend.eventSelection + " : " + friend.id );
			templist.Add (friend);
		}
		this.contestListFriends = new List<friendObject> ();
		if (this.theParent.theUser.friends != null) {
			foreach (friendObject friend in this.theParent.theUser.friends) {
				friendObject tempFriendInsideList = templist.Find (item => item.id == friend.id);
				if (tempFriendInsideList != null) {
					Debug.Log ("active test:" + tempFriendInsideList.eventSelection + " : " + tempFriendInsideList.id );
					friend.eventSelection = tempFriendInsideList.eventSelection;	
				}
				this.contestListFriends.Add (friend);
			}
		}
		this.refreshFriendsOnUpdate = true;
	}

	public void refreshFriendsListSelection(){
		// Old rows are destroyed, and Unity defers the actual removal to the end of the frame.
		foreach (Transform child in this.FriendsScrollerNewContest.transform) {
			GameObject.Destroy (child.gameObject);
		}

		if (this.contestListFriends != null && this.contestListFriends.Count > 0) {
			int count = 0;
			foreach (friendObject friend in this.contestListFriends) {
				GameObject holder = Instantiate (this.friendPrefabList, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder.transform.parent = this.FriendsScrollerNewContest.transform;
				// Rows are spaced 120 apart from y 275, so row 0 sits at 275 and row 2 at 35.
				holder.transform.localPosition = new Vector3 (-252, 275 - (count * 120), 0);
				holder.transform.localScale = new Vector3 (1, 1, 1);
				holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel> ().text = friend.fullName;
				holder.transform.FindChild ("email Address").transform.GetComponent<UILabel> ().text = friend.email;
				holder.transform.FindChild ("phone").transform.GetComponent<UILabel> ().text = friend.phone;
				// A null or empty image path falls back to the shared placeholder texture; any
				// other value goes to the row's image loader.
				if (friend.image == null) {
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
				} else if (friend.image == string.Empty) {
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
				} else {
					holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader> ().loadImage (friend.image);
				}
				// The add and remove buttons mirror eventSelection: only one of them is visible at
				// a time.
				holder.transform.GetComponent<friendContainerScript> ().addButton.SetActive (true);
				holder.transform.GetComponent<friendContainerScript> ().removeButton.SetActive (false);
				if (friend.eventSelection) {
					holder.transform.GetComponent<friendContainerScript> ().addButton.SetActive (false);
					holder.transform.GetComponent<friendContainerScript> ().removeButton.SetActive (true);
				}
				holder.transform.GetComponent<friendContainerScript> ().accountability.gameObject.SetActive (false);
				holder.transform.GetComponent<friendContainerScript> ().accountability.enabled = false;
				// The callbacks below read the index and container from the row's generic
				// component at click time. holder is declared inside the loop, so each lambda
				// refers to its own row.
				holder.transform.GetComponent<generic> ().intValue = count;
				holder.transform.GetComponent<generic> ().theGameObject = holder;
				EventDelegate.Set (holder.transform.GetComponent<friendContainerScript> ().removeButton.transform.GetComponent<UIButton> ().onClick, () => {
					this.removeFriendForContest (holder.transform.GetComponent<generic> ().theGameObject, holder.transform.GetComponent<generic> ().intValue);
				});
				EventDelegate.Set (holder.transform.GetComponent<friendContainerScript> ().addButton.transform.GetComponent<UIButton> ().onClick, () => {
					this.selectFriendForContest (holder.transform.GetComponent<generic> ().theGameObject, holder.transform.GetComponent<generic> ().intValue);
				});
				count++;
			}
			
		}
		
		// The scroll view is reset after the rebuild so the list starts at the top.
		this.FriendsScrollerNewContest.transform.GetComponent<UIScrollView> ().SetDragAmount (0, 0, false);
		this.FriendsScrollerNewContest.transform.GetComponent<UIScrollView> ().UpdatePosition ();
		this.FriendsScrollerNewContest.transform.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void selectFriendForContest(GameObject theContainer, int index){
		AudioController.Play ("click");
		// index is the row's position in contestListFriends. Only the flag and this row's buttons
		// change, and no rebuild is queued.
		this.contestListFriends[index].eventSelection = true;
		theContainer.transform.GetComponent<friendContainerScript> ().addButton.SetActive (false);
		theContainer.transform.GetComponent<friendContainerScript> ().removeButton.SetActive (true);
	}
	
	public void removeFriendForContest(GameObject theContainer, int index){
		AudioController.Play ("click");
		// Reverses selectFriendForContest for the same row and list entry.
		this.contestListFriends[index].eventSelection = false;
		theContainer.transform.GetComponent<friendContainerScript> ().addButton.SetActive (true);
		theContainer.transform.GetComponent<friendContainerScript> ().removeButton.SetActive (false);
	}

	public void addDay(){
		// The upper bound is 31. At 31 nothing changes and no click plays, but the label is still
		// rewritten.
		if (this.daysInContestValue < 31) {
			AudioController.Play ("click");
			this.daysInContestValue++;
		}
		this.daysInContest.text = this.daysInContestValue.ToString ();
	}
	public void subDay(){
		// The lower bound is 1, handled the same way as addDay.
		if (this.daysInContestValue > 1) {
			AudioController.Play ("click");
			this.daysInContestValue--;
		}
		this.daysInContest.text = this.daysInContestValue.ToString ();
	}

	public void postNewContest(){
		AudioController.Play ("click");
		// A description shorter than 2 characters stops the post with an error before any members
		// are gathered.
		if (this.descriptionForContestNew.value.Length < 2) {
			this.theParent.showErrorMessage("Please enter in a valid contest description");
			return;
		}
		postMemberContestObject newContest = new postMemberContestObject ();
		newContest.members = new List<simpleMemberObject> ();
		bool foundOneSelectedFriend = false;
		// Only the ids of selected friends go into the payload; other friend fields are not sent.
		foreach (friendObject friend in this.contestListFriends) {
			if(friend.eventSelection){
				simpleMemberObject newMember = new simpleMemberObject();
				newMember.id = friend.id;
				newContest.members.Add(newMember);
				foundOneSelectedFriend = true;
			}
		}
		// At least one selected friend is required. Otherwise nothing is sent.
		if (!foundOneSelectedFriend) {
			this.theParent.showErrorMessage("Please select at least one friend");
			return;
		}
		Debug.Log (JsonConvert.SerializeObject (newContest));
		// The days value and the description travel as separate string arguments, and the member
		// list travels as JSON.
		this.theParent.postNewConteest (this.gameObject, this.daysInContestValue.ToString(), this.descriptionForContestNew.value, JsonConvert.SerializeObject (newContest));
	}

	public void refreshContestListings(){
		// Clears the previous rows before rebuilding the whole listing.
		foreach (Transform child in this.ContestScroller.transform) {
			GameObject.Destroy (child.gameObject);
		}
		// yPosition is the running position of the next row. A title takes 134 and a contest row
		// takes 180, so the first active row sits at 184 and the second at 4.
		int yPosition = 318;
		// The past-contest section sits inside this check too, so when activeContest is null
		// neither section is built.
		if (this.theParent.theUser.activeContest != null) {
			GameObject holderTitle = Instantiate (this.titleObject, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
			holderTitle.transform.parent = this.ContestScroller.transform;
			holderTitle.transform.localPosition = new Vector3 (-294, yPosition, 0);
			holderTitle.transform.localScale = new Vector3 (1, 1, 1);
			holderTitle.transform.GetComponent<UILabel>().text = "Active Contest(s)";
			yPosition -= 134;
			// Active rows are spaced 180 apart, starting just below the title.
			if(this.theParent.theUser.activeContest.Count > 0){
				int intCount = 0;
				foreach(contestObject cont in this.theParent.theUser.activeContest){
					GameObject holder = Instantiate (this.contestListObject, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
					holder.transform.parent = this.ContestScroller.transform;
					holder.transform.localPosition = new Vector3 (0, yPosition, 0);
					holder.transform.localScale = new Vector3 (1, 1, 1);
					holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel> ().text = cont.theOwner.fullName;
					holder.transform.FindChild ("details").transform.GetComponent<UILabel> ().text = cont.description;
					holder.transform.FindChild ("days").transform.GetComponent<UILabel> ().text = cont.days + " days" ;
					if (cont.theOwner.image == null) {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
					} else if (cont.theOwner.image == string.Empty) {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
					} else {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader> ().loadImage (cont.theOwner.image);
					}
					// All six member icons start hidden and are switched on in member order below.
					holder.transform.FindChild("ICON1").gameObject.SetActive(false);
					holder.transform.FindChild("ICON2").gameObject.SetActive(false);
					holder.transform.FindChild("ICON3").gameObject.SetActive(false);
					holder.transform.FindChild("ICON4").gameObject.SetActive(false);
					holder.transform.FindChild("ICON5").gameObject.SetActive(false);
					holder.transform.FindChild("ICON6").gameObject.SetActive(false);
					// ind2 starts at 1 to match the ICON1 to ICON6 child names. For example, with
					// owner id 5 and members 5, 8 and 9, ICON1 shows member 8, ICON2 shows member
					// 9, and ICON3 to ICON6 stay hidden.
					int ind2 = 1;
					foreach(contestMembers cont2 in cont.theMembers) {
						// Up to six member icons are shown, and the owner is skipped because the
						// owner already has the main image. With more than six other members,
						// "more" keeps its prefab state.
						if(cont2.id != cont.theOwner.id && ind2 < 7){
							holder.transform.FindChild("ICON" + ind2).gameObject.SetActive(true);
							if (cont2.image == null) {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
							} else if (cont2.image == string.Empty) {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
							} else {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<imageLoader> ().loadImage (cont2.image);
							}
							ind2++;
						}
					}
					// Six or fewer non-owner members means nothing overflowed, so the "more"
					// marker is hidden.
					if(cont.theMembers.Count(m => m.id != cont.theOwner.id) < 7){
						holder.transform.FindChild ("more").gameObject.SetActive (false);
					}
					holder.transform.FindChild("addButton").gameObject.SetActive(false);
					// The accept button only shows when the user has not accepted this contest
					// yet.
					if(cont.accepted == 0){
						holder.transform.FindChild("addButton").gameObject.SetActive(true);
					}
					// intCount is the contest's index in activeContest, which both acceptContest
					// and viewActiveContest use.
					holder.transform.GetComponent<generic>().intValue = intCount;
					holder.transform.GetComponent<generic>().theGameObject = holder;
					EventDelegate.Set (holder.transform.FindChild("addButton").gameObject.transform.GetComponent<UIButton> ().onClick, () => {
						this.acceptContest(holder.transform.GetComponent<generic>().theGameObject, holder.transform.GetComponent<generic>().intValue);
					});
					// Tapping the row itself opens the detail view for the active list.
					EventDelegate.Set (holder.transform.GetComponent<UIButton> ().onClick, () => {
						this.viewActiveContest(holder.transform.GetComponent<generic>().intValue, false);						
					});
					yPosition-=180;
					intCount++;
				}				
			}
			// The past section goes below the last active row. With two active contests, the title
			// is at 318, the rows at 184 and 4, the past title at -176 and the first past row at
			// -310.
			if(this.theParent.theUser.historyContest.Count > 0){
				GameObject holder2Title = Instantiate (this.titleObject, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder2Title.transform.parent = this.ContestScroller.transform;
				holder2Title.transform.localPosition = new Vector3 (-294, yPosition, 0);
				holder2Title.transform.localScale = new Vector3 (1, 1, 1);
				holder2Title.transform.GetComponent<UILabel>().text = "Past Contest(s)";
				yPosition -=134;
				int intCount = 0;
				foreach(contestObject cont in this.theParent.theUser.historyContest){
					GameObject holder = Instantiate (this.contestListObject, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
					holder.transform.parent = this.ContestScroller.transform;
					holder.transform.localPosition = new Vector3 (0, yPosition, 0);
					holder.transform.localScale = new Vector3 (1, 1, 1);
					holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel> ().text = cont.theOwner.fullName;
					holder.transform.FindChild ("details").transform.GetComponent<UILabel> ().text = cont.description;
					holder.transform.FindChild ("days").transform.GetComponent<UILabel> ().text = cont.days + " days" ;
					if (cont.theOwner.image == null) {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
					} else if (cont.theOwner.image == string.Empty) {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
					} else {
						holder.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader> ().loadImage (cont.theOwner.image);
					}
					holder.transform.FindChild("ICON1").gameObject.SetActive(false);
					holder.transform.FindChild("ICON2").gameObject.SetActive(false);
					holder.transform.FindChild("ICON3").gameObject.SetActive(false);
					holder.transform.FindChild("ICON4").gameObject.SetActive(false);
					holder.transform.FindChild("ICON5").gameObject.SetActive(false);
					holder.transform.FindChild("ICON6").gameObject.SetActive(false);
					int ind2 = 1;
					foreach(contestMembers cont2 in cont.theMembers) {
						if(cont2.id != cont.theOwner.id && ind2 < 7){
							holder.transform.FindChild("ICON" + ind2).gameObject.SetActive(true);
							if (cont2.image == null) {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
							} else if (cont2.image == string.Empty) {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
							} else {
								holder.transform.FindChild("ICON" + ind2).gameObject.transform.GetComponent<imageLoader> ().loadImage (cont2.image);
							}
							ind2++;
						}
					}
					if(cont.theMembers.Count(m => m.id != cont.theOwner.id) < 7){
						holder.transform.FindChild ("more").gameObject.SetActive (false);
					}
					// Past rows never show the accept button.
					holder.transform.FindChild("addButton").gameObject.SetActive(false);
					holder.transform.GetComponent<generic>().intValue = intCount;
					holder.transform.GetComponent<generic>().theGameObject = holder;
					EventDelegate.Set (holder.transform.FindChild("addButton").gameObject.transform.GetComponent<UIButton> ().onClick, () => {
						this.acceptContest(holder.transform.GetComponent<generic>().theGameObject, holder.transform.GetComponent<generic>().intValue);
					});
					EventDelegate.Set (holder.transform.GetComponent<UIButton> ().onClick, () => {
						// Past rows open the detail view with history set to true, so the index is
						// read from historyContest.
						this.viewActiveContest(holder.transform.GetComponent<generic>().intValue, true);						
					});
					yPosition-=180;
					intCount++;
				}
				yPosition-=75;
			}
		}

		// Resets the scroll view to the start of the rebuilt list.
		this.ContestScroller.transform.GetComponent<UIScrollView> ().SetDragAmount (0, 0, false);
		this.ContestScroller.transform.GetComponent<UIScrollView> ().UpdatePosition ();
		this.ContestScroller.transform.GetComponent<UIScrollView> ().ResetPosition ();
	}

	public void acceptContest(GameObject theContainer, int index){
		AudioController.Play ("click");
		// The contest is marked accepted locally, and its button is hidden before the request goes
		// out, so this row cannot send it twice. theParent receives the contest's id, not its
		// index.
		this.theParent.theUser.activeContest [index].accepted = 1;
		theContainer.transform.FindChild("addButton").gameObject.SetActive(false);
		this.theParent.acceptContest (this.gameObject, this.theParent.theUser.activeContest[index].id);
	}

	public void viewActiveContest(int index, bool history){
		Debug.Log (index);
		// Picks the contest from one of the two lists, switches to the details panel straight
		// away, and defers populating it to the next Update.
		this.activeContestIndex = index;
		if (!history) {
			this.ActiveContestDisplay = this.theParent.theUser.activeContest [this.activeContestIndex];
		}
		if (history) {
			this.ActiveContestDisplay = this.theParent.theUser.historyContest [this.activeContestIndex];
		}
		showContestDetailsScreen ();
		this.showDetailViewNow = true;
	}

	public void setupContestDetailView(){
		// Removes the previous contest's rank rows.
		foreach (Transform child in this.ContestScrollerDetail.transform) {
			GameObject.Destroy (child.gameObject);
		}
		
		// The header shows the day count, the end date string as stored, the description, and the
		// owner's name and image.
		this.theContestDetailsDay.text = this.ActiveContestDisplay.days.ToString ();
		this.theContestEndDate.text = this.ActiveContestDisplay.endDate;
		this.theContestDetailsInfo.text = this.ActiveContestDisplay.description;
		this.friendOnContestOwner.transform.FindChild ("USERNAME").transform.GetComponent<UILabel> ().text = this.ActiveContestDisplay.theOwner.fullName;
		if (this.ActiveContestDisplay.theOwner.image == null) {
			this.friendOnContestOwner.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
		} else if (this.ActiveContestDisplay.theOwner.image == string.Empty) {
			this.friendOnContestOwner.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
		} else {
			this.friendOnContestOwner.transform.FindChild ("IMAGE").gameObject.transform.GetComponent<imageLoader> ().loadImage (this.ActiveContestDisplay.theOwner.image);
		}
		if (this.ActiveContestDisplay != null) {
			int intCount = 0;
			// One rank row per member, in the order of theMembers, spaced 240 apart from y 281.
			foreach (contestMembers cont2 in this.ActiveContestDisplay.theMembers) {
				GameObject holder = Instantiate (this.RankObject, new Vector3 (0, 0, 0), new Quaternion (0, 0, 0, 0)) as GameObject;
				holder.transform.parent = this.ContestScrollerDetail.transform;
				holder.transform.localPosition = new Vector3 (0, 281 - (intCount * 240), 0);
				holder.transform.localScale = new Vector3 (1, 1, 1);
				holder.transform.FindChild ("USERNAME").transform.GetComponent<UILabel> ().text = cont2.fullName;
				if (cont2.image == null) {
					holder.transform.FindChild("ICON1").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
				} else if (cont2.image == string.Empty) {
					holder.transform.FindChild("ICON1").gameObject.transform.GetComponent<UITexture> ().mainTexture = this.theParent.noimageicon;
				} else {
					holder.transform.FindChild("ICON1").gameObject.transform.GetComponent<imageLoader> ().loadImage (cont2.image);
				}



				// safePercent is used as a fraction for the fill meter and shown times 100 with
				// one decimal; for example, 0.873 shows as 87.3.
				holder.transform.FindChild("PERCENTMEETER").gameObject.transform.GetComponent<UITexture> ().fillAmount = cont2.safePercent;
				holder.transform.FindChild("percentAmount").gameObject.transform.GetComponent<UILabel> ().text = (cont2.safePercent * 100).ToString("F1");
				holder.transform.FindChild("maxSpeed").gameObject.transform.GetComponent<UILabel> ().text = cont2.maxSpeed.ToString("F0");
				holder.transform.FindChild("score").gameObject.transform.GetComponent<UILabel> ().text = cont2.score.ToString("F0");
				// The three badge components receive the warning, bad and good counts.
				holder.transform.FindChild ("BADGE_SKIP").transform.GetComponent<badgeLogic> ().theCount = cont2.icon_warning;
				holder.transform.FindChild ("BADGE_NEG").transform.GetComponent<badgeLogic> ().theCount = cont2.icon_bad;
				holder.transform.FindChild ("BADGE").transform.GetComponent<badgeLogic> ().theCount = cont2.icon_good;
				// driveMinutes is split into hours and minutes, each padded to at least two
				// digits; for example, 135 minutes shows as 02:15.
				string hours = Mathf.Floor (cont2.driveMinutes / 60).ToString ("00");
				string minutes = (cont2.driveMinutes % 60).ToString ("00");
				holder.transform.FindChild ("driveTime").transform.GetComponent<UILabel> ().text = hours + ":" + minutes;
				// The rank shown is the row position plus one, so it depends on the incoming
				// member order. A member with no positive score shows NA but still takes a
				// position; for example, scores 50, 0 and 20 show ranks 1, NA and 3.
				if (cont2.score > 0) {
					holder.transform.FindChild ("rank").gameObject.transform.GetComponent<UILabel> ().text = (intCount + 1).ToString ();
				} else {
					holder.transform.FindChild ("rank").gameObject.transform.GetComponent<UILabel> ().text = "NA";
				}

				holder.transform.FindChild ("sessionCount").gameObject.transform.GetComponent<UILabel> ().text = cont2.sessions.ToString ();
				holder.transform.FindChild ("pending").gameObject.SetActive(false);
				// The pending marker shows for members who have not accepted the contest.
				if (cont2.accepted == 0) {
					holder.transform.FindChild ("pending").gameObject.SetActive(true);
				}
				intCount++;
			}
		}
		// Resets the scroll view to the top of the rank list.
		this.ContestScrollerDetail.transform.GetComponent<UIScrollView> ().SetDragAmount (0, 0, false);
		this.ContestScrollerDetail.transform.GetComponent<UIScrollView> ().UpdatePosition ();
		this.ContestScrollerDetail.transform.GetComponent<UIScrollView> ().ResetPosition ();
	}
	
	
}
