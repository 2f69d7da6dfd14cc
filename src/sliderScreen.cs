/*
 * Slides a NGUI widget in from the right: the first Update places it one widget width to the right
 * and retargets its TweenPosition to go from there to the origin.
 */
using UnityEngine;

public class sliderScreen : MonoBehaviour
{
    public UIWidget screen;
    bool onStart;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        // Runs once because Start does nothing.
        if (!onStart)
        {
            onStart = true;
            screen.transform.localPosition = new Vector3(screen.width,0,0);
            screen.transform.GetComponent<TweenPosition>().SetStartToCurrentValue();
            screen.transform.GetComponent<TweenPosition>().to = new Vector3(0, 0, 0);
        }
	}
}
