/*
 * Lets the user pick a profile picture through the native media library and uploads it to the
 * server as a JPG. initialMode decides which screen owns the flow. In login mode the picture is
 * only previewed and imageSet is flagged on the login screen. In-game mode sets both profile
 * textures and uploads at once. Every server callback reads initialMode when the reply arrives. It
 * uses that value to choose the screen whose waiting overlay and error message it updates.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using Newtonsoft.Json;
using System.Collections.Generic;


public class cameraManager : MonoBehaviour 
{
	public coreLogic theParent;
	public loginScreen theLoginScreen;
	public UITexture theProfileImage;
	public UITexture theSideImage;
	public UITexture theInitialImagePic;
	
	private serverObjects ServerObject = new serverObjects();
	
	/// <summary>
	/// Public and read again by every callback, so changing it while an upload is in flight sends
	/// the reply to the other screen.
	/// </summary>
	public bool initialMode = true;
	/// <summary>
	/// Last picked image, kept so updateImagePost can encode it later.
	/// </summary>
	private Texture2D tempImageUpload;

	// Use this for initialization
	void Start () 
	{
   	}
	
	// Update is called once per frame
	void Update () 
	{
	}

	public void profileLoginImage()
	{
		AudioController.Play("click");
		
		initialMode = true;	
		
		captureImage();
	}
	
	public void profileImage()//anything done from within the game !!!
	{
		AudioController.Play("click");
		
		initialMode = false;	
		
		captureImage();		
	}
	
	private void captureImage()
	{	
		NPBinding.MediaLibrary.PickImage(eImageSource.BOTH, 0.5f, PickImageFinished);
		
	}
	
	
	
	
	/// <summary>
	/// Failed or cancelled picks return early, leaving tempImageUpload and the textures unchanged.
	/// </summary>
	private void PickImageFinished (ePickImageFinishReason _reason, Texture2D _image)
	{
		if(_reason == ePickImageFinishReason.FAILED || _reason == ePickImageFinishReason.CANCELLED)
		{
			return;
		}
		
		tempImageUpload = _image;
		if(!initialMode)
		{
			theProfileImage.mainTexture = _image;
			theSideImage.mainTexture = _image;
			updateImagePost();
		}
		else
		{
			theInitialImagePic.gameObject.SetActive(true);
			theInitialImagePic.mainTexture = _image;
			// In login mode nothing is uploaded here; the image only waits in tempImageUpload
			// until updateImagePost runs.
			theLoginScreen.imageSet = true;
		}
		
	}
	
	
	void OnVideoSaved (string path)
    {
	}

    void  OnError (string errorMsg)
    {
    }

    void  OnCancel ()
    {
	}
	
	
	public void updateImagePost()
	{
		if(!initialMode)
		{
			theParent.waitingScreen.SetActive(true);
		}
		else
		{
			theLoginScreen.waitingScreen.SetActive(true);
		}
		// The request sends the JPG bytes together with the action and the user id as form fields.
		byte[] bytes = tempImageUpload.EncodeToJPG();

		List<objectFields> postObjects = new List<objectFields>();
		objectFields temp = new objectFields();
		temp.name = "action";
		temp.value = "updateProfileImage";
		postObjects.Add(temp);

		temp = new objectFields();
		
		temp.name = "id";
		temp.value = theParent.theUser.id.ToString();
		postObjects.Add(temp);

		// The callbacks are assigned before the coroutine starts, because the shared ServerObject
		// calls whichever delegates it holds when the reply comes.
		ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);	
		ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(imagePostSuccess);	
		ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);

		
		StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(postObjects, "index.php", bytes)));

		
	}
	
	public void userFail(string dataFromServer)
	{		
		baseReturnObject theError = JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);		
		
		if(!initialMode)
		{
			theParent.showErrorMessage(theError.message);
			theParent.waitingScreen.SetActive(false);
		}
		else
		{
			theLoginScreen.showErrorMessage(theError.message);
			theLoginScreen.waitingScreen.SetActive(false);
		}
	}
	
	public void userTimeOut()
	{		
		if(!initialMode)
		{
			theParent.showErrorMessage("ERROR:  Please Make sure you have internet or WIFI connection");
			theParent.waitingScreen.SetActive(false);
		}
		else
		{
			theLoginScreen.showErrorMessage("ERROR:  Please Make sure you have internet or WIFI connection");
			theLoginScreen.waitingScreen.SetActive(false);
		}
	}
	
	public void imagePostSuccess(string dataFromServer)
	{
		if(!initialMode)
		{
			theParent.waitingScreen.SetActive(false);		
			// The reply holds the updated user object, which the parent applies in both modes.
			theParent.userObjectUpdateReceived(dataFromServer);
		}
		else
		{
			theParent.userObjectUpdateReceived(dataFromServer);
			theLoginScreen.waitingScreen.SetActive(false);
			// In login mode a successful upload also ends the login flow by moving to the main
			// screen.
			theLoginScreen.gotoMainScreenNow();
		}
	}
}
