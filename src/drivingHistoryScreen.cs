/*
 * Shows one entry of the parent's user history as labels, a fill meter and three badge counts,
 * stepping through entries with two arrow buttons. The arrow handlers move currentHisotryIndex
 * within 0 to 5 and then call showData, which reads every field from that one history entry.
 * Update hides each arrow each frame once the index reaches its end of the range.
 */
using UnityEngine;

public class drivingHistoryScreen : MonoBehaviour {

	public coreLogic theParent;
	/// <summary>
	/// Index into theUser.history, kept between 0 and 5 by the two arrow handlers.
	/// </summary>
	private int currentHisotryIndex = 0;
	public UILabel points;
	public UILabel month;
	public UILabel score;
	public UILabel session;
	public UILabel contest;
	public UILabel maxSpeed;
	public UILabel timeLabel;
	public UITexture percentMeeter;
	public UILabel percent;

	public badgeLogic good;
	public badgeLogic bad;
	public badgeLogic warning;

	public GameObject leftArrow;
	public GameObject rightArrow;

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Visibility is recomputed every frame from the index, so no handler has to toggle the
		// arrows itself.
		rightArrow.SetActive (true);
		if (currentHisotryIndex == 0)
			rightArrow.SetActive (false);

		leftArrow.SetActive (true);
		// The left arrow hides from index 5, the same limit leftArrowPressed clamps to.
		if (currentHisotryIndex > 4)
			leftArrow.SetActive (false);
	}

	public void showData()
	{
		// With no user or no history, every label keeps its previous text.
		if (theParent.theUser == null)
			return;

		if (theParent.theUser.history == null)
			return;

		points.text = theParent.theUser.history [currentHisotryIndex].stats.points.ToString ();
		score.text = theParent.theUser.history [currentHisotryIndex].stats.score.ToString ("F0");
		session.text = theParent.theUser.history [currentHisotryIndex].stats.sessions.ToString ();
		contest.text = theParent.theUser.history [currentHisotryIndex].stats.contests.ToString ();
		maxSpeed.text = theParent.theUser.history [currentHisotryIndex].stats.maxSpeed.ToString ("F0");
		// safePercent is used as a fraction: for example 0.873 shows as "87.3" and fills the meter
		// to 0.873.
		percent.text = (theParent.theUser.history [currentHisotryIndex].stats.safePercent * 100f).ToString("F1");
		percentMeeter.fillAmount = theParent.theUser.history [currentHisotryIndex].stats.safePercent;

		// Splits minutes into hours and minutes: for example 135 becomes "02" and "15", shown as
		// "02:15".
		string h = Mathf.Floor(theParent.theUser.history [currentHisotryIndex].stats.driveMinutes / 60).ToString("00");
		string m = (theParent.theUser.history [currentHisotryIndex].stats.driveMinutes % 60).ToString("00");

		timeLabel.text = h + ":" + m;
		month.text = theParent.theUser.history [currentHisotryIndex].monthTitle;

		good.theCount = theParent.theUser.history [currentHisotryIndex].stats.icon_good;
		warning.theCount = theParent.theUser.history [currentHisotryIndex].stats.icon_warning;
		bad.theCount = theParent.theUser.history [currentHisotryIndex].stats.icon_bad;
	}

	//button pressed
	public void leftArrowPressed()
	{
		AudioController.Play("click");

		// The left arrow raises the index, so it steps toward the last allowed entry.
		currentHisotryIndex++;
		if (currentHisotryIndex > 5)
			currentHisotryIndex = 5;

		showData ();
	}

	//button pressed
	public void rightArrowPressed()
	{
		AudioController.Play("click");
		// The right arrow lowers the index, stopping at entry 0.
		currentHisotryIndex--;
		if (currentHisotryIndex < 0)
			currentHisotryIndex = 0;

		showData ();
	}
}
