using UnityEngine;

/// <summary>
/// Exactly one of the two screens is visible at a time, and the create screen shows first.
/// </summary>
public class friendlyContest : MonoBehaviour {

	public GameObject createNewScreen;
	public GameObject activeScreen;

	// Use this for initialization
	void Start () 
	{
		createNewScreen.SetActive (true);
		activeScreen.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	//called from button
	public void showNew()
	{
		createNewScreen.SetActive (true);
		activeScreen.SetActive (false);
	}

	//called from button
	public void showActive()
	{
		createNewScreen.SetActive (false);
		activeScreen.SetActive (true);
	}
}
