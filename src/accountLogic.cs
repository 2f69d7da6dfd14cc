using UnityEngine;

public class accountLogic : MonoBehaviour 
{
	public coreLogic parentLink;
	
	public GameObject premiumScreen;
	public GameObject nonPremiumScreen;

	// Use this for initialization
	void Start () {	
	}
	
	// Update is called once per frame
	void Update () 
	{			
		// Runs every frame, so the shown screen follows parentLink.isPremium as soon as it
		// changes; exactly one screen is ever active.
		if(parentLink.isPremium)
		{
			premiumScreen.SetActive(true);
			nonPremiumScreen.SetActive(false);
		}
		else
		{
			premiumScreen.SetActive(false);
			nonPremiumScreen.SetActive(true);
		}
		
	}
}
