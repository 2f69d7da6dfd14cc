using UnityEngine;

/// <summary>
/// Holds inspector references only; Start and Update are empty.
/// </summary>
public class friendContainerScript : MonoBehaviour {

	public GameObject addButton;
	public GameObject removeButton;
	public UIToggle accountability;

	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
