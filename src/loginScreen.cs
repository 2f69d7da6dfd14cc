/*
 * Drives the login flow by switching which of the options, sign-up, reset, waiting, error and
 * welcome-image panels is active. It builds name/value field lists for login, sign-up and
 * password-reset requests and hands them to one serverObjects instance, setting that instance's
 * callbacks just before each send. A successful login or sign-up stores the raw reply in
 * PlayerPrefs and passes the user to coreLogic on the object named "CODE". It then shows the
 * welcome-image step when the user has no image, or moves on to the main menu. Failures and
 * timeouts show the error panel and hide the waiting panel.
 */
using System.Collections.Generic;
using UnityEngine;

public class loginScreen : MonoBehaviour {
	public GameObject logo;
	public UIWidget logoWidget;
	public GameObject loginOptions;
	public UILabel rotatingText;
	public UIWidget textWidget;
	public GameObject newUserWindow;
	public GameObject resetWindow;
	public UIInput resetEmail;
	public GameObject waitingScreen;
	public GameObject errorScreen;
	public GameObject welcomeImage;
	public UILabel errorMessage;

	//input
	public UIInput loginEmail;
	public UIInput loginPass;
	public UIInput signupEmail;
	public UIInput signupPass;
	public UIInput signupPass2;
	public UIInput signupFullName;
	public UIInput signupPhoneNumber;

	public UITexture theProfileImage;

	public Texture2D noimageicon;
	/// <summary>
	/// Every request shares this instance, and its callbacks are overwritten on each submit, so a
	/// reply that arrives after a later submit goes to the handlers set last.
	/// </summary>
	serverObjects ServerObject = new serverObjects();
	private int textIndexRotation;
	private List<string> theRotatingText;
	private float timerNext;
	private bool switchText = false;

	/// <summary>
	/// acceptImageNow sends the image only when this is true; it is public and nothing in this
	/// class sets it to true.
	/// </summary>
	public bool imageSet = false;

	// Use this for initialization
	void Start () 
	{
		// Hides every overlay panel at start so none of them begins visible.
		newUserWindow.SetActive (false);
		resetWindow.SetActive (false);
		waitingScreen.SetActive (false);
		errorScreen.SetActive (false);
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}

	/// <summary>
	/// Loads the three taglines and shows the first with the index at 0 to match. It then restarts
	/// the label's TweenAlpha from alpha 0 so the text fades in afresh.
	/// </summary>
	private void setupRotatingText()
	{
		theRotatingText = new List<string> ();
		theRotatingText.Add ("Improve Driver Safety");
		theRotatingText.Add ("Compete with Friends");
		theRotatingText.Add ("Earn Points for Safe Driving");
		textIndexRotation = 0;

		rotatingText.text = theRotatingText [0];

		//reset the text to fade around
		textWidget.alpha = 0f;
		textWidget.transform.GetComponent<TweenAlpha> ().ResetToBeginning ();
		textWidget.transform.GetComponent<TweenAlpha> ().Play ();
	}

	/// <summary>
	/// Returns to the starting state: the default profile icon, the options visible and every other
	/// panel hidden, including any open error.
	/// </summary>
	public void showLoginScreen()
	{
		theProfileImage.mainTexture = noimageicon;
		loginOptions.SetActive (true);
		hideWaiting ();
		errorScreen.SetActive (false);
		newUserWindow.SetActive (false);
		resetWindow.SetActive (false);
		welcomeImage.SetActive (false);
	}

	/// <summary>
	/// Called when the logo fade finishes; enabling, rewinding and then playing the TweenPosition
	/// makes the move run from its start every time.
	/// </summary>
	public void logoFadedInComplete()
	{
		logo.transform.GetComponent<TweenPosition>().enabled = true;

		logo.transform.GetComponent<TweenPosition> ().ResetToBeginning ();
		logo.transform.GetComponent<TweenPosition> ().Play();

	}

	/// <summary>
	/// Called when the logo move finishes; the options widget is set to alpha 0 before its tween
	/// restarts, so it fades in instead of appearing at once.
	/// </summary>
	public void logoMoveComplete()
	{
		//show the loginOptions buttons
		loginOptions.SetActive(true);
		loginOptions.transform.GetComponent<UIWidget>().alpha = 0;
		loginOptions.transform.GetComponent<TweenAlpha>().enabled = true;
		loginOptions.transform.GetComponent<TweenAlpha> ().ResetToBeginning ();
		loginOptions.transform.GetComponent<TweenAlpha> ().Play ();

		//text needs to start appearing
		textWidget.gameObject.SetActive(true);
		textWidget.transform.GetComponent<TweenAlpha>().enabled = true;
		textWidget.transform.GetComponent<TweenAlpha> ().ResetToBeginning ();
		textWidget.transform.GetComponent<TweenAlpha> ().Play ();
	}

	public void textFadeInComplete()
	{
		timerNext = 1.5f;
	}

	/// <summary>
	/// The show and hide methods below always set all three of newUserWindow, resetWindow and
	/// loginOptions, so exactly one of them is left active.
	/// </summary>
	public void showNewUserWindow()
	{
		AudioController.Play ("click");
		newUserWindow.SetActive (true);
		loginOptions.SetActive (false);
		resetWindow.SetActive (false);
	}

	//button pressed
	public void hideNewUserWindow()
	{
		AudioController.Play ("click");
		newUserWindow.SetActive (false);
		loginOptions.SetActive (true);
		resetWindow.SetActive (false);
	}

	public void showResetScreen()
	{
		AudioController.Play ("click");
		resetWindow.SetActive (true);
		newUserWindow.SetActive (false);
		loginOptions.SetActive (false);
	}

	//button pressed
	public void hideResetScreen()
	{
		AudioController.Play ("click");
		resetWindow.SetActive (false);
		newUserWindow.SetActive (false);
		loginOptions.SetActive (true);
	}

	public void showWaiting()
	{
		waitingScreen.SetActive (true);
	}

	public void hideWaiting()
	{
		waitingScreen.SetActive (false);
	}

	//some error happened so show the message and the error screen
	public void showErrorMessage(string error)
	{
		errorScreen.SetActive (true);
		errorMessage.text = error;
	}

	//button pressed
	public void hideErrorMessage()
	{
		AudioController.Play ("click");
		errorScreen.SetActive (false);
	}

	/// <summary>
	/// Sends action=login with the typed email and password; the waiting panel stays up until one
	/// of the three callbacks hides it.
	/// </summary>
	public void submitLogin()
	{
		AudioController.Play ("click");
		waitingScreen.SetActive (true);

		List<objectFields> theData = new List<objectFields>();

		objectFields newFields = new objectFields ();
		newFields.name = "action";
		newFields.value = "login";
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "email";
		newFields.value = loginEmail.value;
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "password";
		newFields.value = loginPass.value;
		theData.Add (newFields);

		// The callbacks must be assigned before the request starts, because waitForServer reads
		// them only when the reply arrives; this replaces any earlier assignment.
		ServerObject.onFail = userFail; 
		ServerObject.onSuccess = userLoadSuccess;
		ServerObject.onTimeOut = userTimeOut;
		// sendToServer starts the request at once, and waitForServer is the coroutine that yields
		// until it completes and then picks the callback.
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer (theData)));
	}

	/// <summary>
	/// Checks that the two password fields match before anything is sent; on a mismatch the error
	/// shows and the waiting panel is never raised.
	/// </summary>
	public void submitSignup()
	{
		AudioController.Play ("click");

		if (signupPass.value != signupPass2.value) 
		{
			showErrorMessage ("Passwords do not match.");
			return;
		}

		waitingScreen.SetActive (true);

		List<objectFields> theData = new List<objectFields>();

		objectFields newFields = new objectFields ();
		newFields.name = "action";
		newFields.value = "newUser";
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "email";
		newFields.value = signupEmail.value;
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "fullName";
		newFields.value = signupFullName.value;
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "password";
		newFields.value = signupPass.value;
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "phone";
		newFields.value = signupPhoneNumber.value;
		theData.Add (newFields);

		ServerObject.onFail = userFail; 
		ServerObject.onSuccess = userLoadSuccess;
		ServerObject.onTimeOut = userTimeOut;
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer (theData)));
	}

	/// <summary>
	/// Called for replies whose result is 0; waitForServer has already parsed the same text as
	/// baseReturnObject, so this parse gets the same message.
	/// </summary>
	public void userFail(string dataFromServer)
	{
		baseReturnObject theError = Newtonsoft.Json.JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);

		showErrorMessage (theError.message);

		waitingScreen.SetActive (false);
	}

	/// <summary>
	/// Network errors, empty replies and unparseable replies all arrive here, so each of them is
	/// shown as a connection problem.
	/// </summary>
	public void userTimeOut()
	{
		showErrorMessage ("ERROR:  Please Make sure you have internet or WIFI connection");

		waitingScreen.SetActive (false);
	}

	/// <summary>
	/// Stores the whole reply JSON under the "user" key before handing the parsed user to
	/// coreLogic. A user with a null or empty image goes to the welcome-image step instead of the
	/// menu.
	/// </summary>
	public void userLoadSuccess(string dataFromServer)
	{
		waitingScreen.SetActive (false);

		baseReturnPlayerObject postObject = Newtonsoft.Json.JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);

		PlayerPrefs.SetString("user", dataFromServer);
		PlayerPrefs.Save ();

		//save for data sync
		GameObject.Find ("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;

		if (postObject.user.image == string.Empty || postObject.user.image == null) 
		{
			newUserWindow.SetActive (false);
			welcomeImage.SetActive (true);
		}
		else
		{
			gotoMainScreenNow ();
		}
	}

	public void gotoMainScreenNow()
	{
		GameObject.Find ("CODE").transform.GetComponent<coreLogic> ().showMenuFromLogin ();
	}

	//button pressed
	public void acceptImageNow()
	{
		AudioController.Play ("click");
		if (!imageSet) 
		{
			showErrorMessage ("Please select an image to accept.");
			return;
		}

		waitingScreen.SetActive (true);
		GameObject.Find ("CODE").transform.GetComponent<cameraManager> ().updateImagePost();
	}

	//button pressed
	public void skipImageSelection()
	{
		AudioController.Play ("click");
		gotoMainScreenNow ();
	}

	//button press
	public void openTerms()
	{
		Application.OpenURL("https://www.app-site.example/terms-conditions/?app=1");
	}

	//submit the reset
	public void submitReset()
	{
		// Only an exactly empty email is rejected before sending, so an address made only of
		// spaces still goes to the server.
		if (resetEmail.value == string.Empty) 
		{
			AudioController.Play ("click");
			showErrorMessage ("Please enter your email address.");
			return;
		}

		AudioController.Play ("click");
		waitingScreen.SetActive (true);

		List<objectFields> theData = new List<objectFields>();

		objectFields newFields = new objectFields ();
		newFields.name = "action";
		newFields.value = "requestPasswordReset";
		theData.Add (newFields);

		newFields = new objectFields ();
		newFields.name = "email";
		newFields.value = resetEmail.value;
		theData.Add (newFields);

		ServerObject.onFail = userFail; 
		// Success goes to its own handler, but failures and timeouts share the login handlers.
		ServerObject.onSuccess = resetuserLoadSuccess;
		ServerObject.onTimeOut = userTimeOut;
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer (theData)));
	}

	/// <summary>
	/// Closes the reset window, brings back the options and shows the server's message in the error
	/// panel, which serves here as a plain notice.
	/// </summary>
	public void resetuserLoadSuccess(string dataFromServer)
	{
		waitingScreen.SetActive (false);

		loginOptions.SetActive (true);
		resetWindow.SetActive (false);

		baseReturnObject postObject = Newtonsoft.Json.JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);

		showErrorMessage (postObject.message);
	}
}
