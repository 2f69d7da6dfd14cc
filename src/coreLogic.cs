/*
 * Runs the whole driving-session flow of the app from one MonoBehaviour: it picks the login or
 * menu screen from a cached user JSON in PlayerPrefs, walks the driver through a checklist, opens
 * and closes sessions on the server, and every frame combines GPS speed with Bluetooth beacon
 * signal strength to decide whether the phone is moving while away from the beacon. Each server
 * call builds an ordered list of objectFields name/value pairs, assigns the onFail, onSuccess and
 * onTimeOut delegates on the single shared ServerObject, and then starts its coroutine. Most
 * success handlers store the raw reply under the "user" key and replace theUser. Update copies
 * theUser into the labels once a second. Store billing for the premium upgrade and the local
 * achievement bookkeeping also go through this class. Start must run before the first Update,
 * because the lists that startAction and checkingMotionAndroid index are created there.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.iOS;
using Newtonsoft.Json;
using VoxelBusters.NativePlugins;
using VoxelBusters.Utility;
using System;
using System.Linq;
using System.Text;
using DeadMosquito.AndroidGoodies;

/// <summary>
/// Expects to share its GameObject with a cameraManager, which showMenuFromLogin and signOutAction
/// toggle. Many menu and popup objects are wired in through the public fields below.
/// </summary>
public class coreLogic : MonoBehaviour
{

    /// <summary>
    /// Passed to updateAchivement and from there to achievementsScreen.updateAchievement. Only the
    /// score member is sent with a non-zero score argument.
    /// </summary>
    public enum achievementType
    {
        drive, inviteFriend, createContest, updateProfile, score, preDriving
    }
    /// <summary>
    /// The members' ordinal values are used as indexes into statsCurrent: goodDriving 0, skipCheck
    /// 1, badDriving 2. A new member also needs another zero slot in Start and in startNewSession,
    /// or indexing it throws.
    /// </summary>
    private enum statType
    {
        goodDriving, skipCheck, badDriving,
        goodStar,
        okStar,
        poorStar
    }

    //views
    public loginScreen viewLogin;

    public menuScreen viewMenu;
    /// <summary>
    /// Computes the new achievement state in updateAchivement, which saves the returned object back
    /// onto theUser.
    /// </summary>
    public achievementsScreen theAchievementsLogic;
    public GameObject driversWindow;
    public GameObject contestWindow;
    public GameObject friendlyContestWindow;
    public GameObject safetyWindow;
    public GameObject step2Window;
    public GameObject historyWindow;
    public GameObject activeMode;
    public GameObject alertMode;
    public GameObject resultScreen;
    /// <summary>
    /// Visible only while every checklist toggle is on (see CheckMarks); every path into the drive
    /// hides it again.
    /// </summary>
    public GameObject readyToDriveButton;
    /// <summary>
    /// Copied from theUser in manageUserChanges, so any server reply overwrites a value set locally
    /// by premiumPurchase.
    /// </summary>
    public bool isPremium;
    //session
    public playerObject theUser;
    int ResultPoints;
    int resultType;
    int currentPoints;
    /// <summary>
    /// Reset in showStep2, overwritten from motionPoints at the end of checkingMotionAndroid, and
    /// also set by native message 50. The result screen shows it.
    /// </summary>
    int currentSessionPoints = 0;
    /// <summary>
    /// Set only by native message 50; TESTMODEENDSESSION copies it into the badDriving slot and
    /// sends it to the server.
    /// </summary>
    int currentSessionFail = 0;
    int currentSessionSuccess = 0;
    /// <summary>
    /// Highest speed in mph since showStep2 zeroed it. OnLocationChanged and native message 50
    /// raise it, and checkingMotionAndroid clears it while there is no session id.
    /// </summary>
    float maxSpeed = 0;
    public UILabel resultPointsLabel;
    public UILabel resultMessageLabel;
    /// <summary>
    /// Set when a session ends or native message 3 arrives.
    /// </summary>
    public bool showResultMode;
    /// <summary>
    /// True from the moment the beacon, native message 1 or TESTMODESETACTIVE switches on active
    /// mode, until nativeMessage or TESTMODEENDSESSION clears it.
    /// </summary>
    public bool inActiveMode = false;
    public UILabel userName;
    public UILabel userEmail;
    public UILabel currentScore;
    public UILabel totalScessions;
    public UILabel score;
    public UILabel contest;
    public UILabel topMaxSpeed;
    public UILabel timeLabel;
    public UITexture percentMeeter;
    public UILabel percent;
    public GameObject errorScreen;
    public UILabel errorMessage;
    //premium
    public GameObject premiumMessageWindow;
    //checks
    public List<UIToggle> checkList;
    /// <summary>
    /// Exactly one of this icon and listCompletedIcon is shown after showStep2, depending on
    /// whether the checklist was complete.
    /// </summary>
    public GameObject listSkippedIcon;
    public GameObject listCompletedIcon;
    //icons
    public List<badgeLogic> emotes;

    public List<GameObject> stars;
    /// <summary>
    /// Same index order as emotes, but filled from statsCurrent when a session ends.
    /// </summary>
    public List<badgeLogic> result_emotes;

    public List<GameObject> result_stars;

    //images
    public UITexture theProfileImage;
    public UITexture theSideImage;
    /// <summary>
    /// Shown on both profile textures when the user has no image.
    /// </summary>
    public Texture2D noimageicon;

    //server
    serverObjects ServerObject = new serverObjects();
    string currentDriver = string.Empty;
    /// <summary>
    /// Holds off startAction until the first Update, so every other component's Start has already
    /// run.
    /// </summary>
    bool runonce = false;
    /// <summary>
    /// Seconds left until the next label refresh in Update.
    /// </summary>
    float timerForText = 1;
    public GameObject waitingScreen;
    /// <summary>
    /// Computed in showStep2; TESTMODESETACTIVE uses it to record a skipped checklist.
    /// </summary>
    bool isCheckListComplete = false;
    bool removedWhileInMotion = false;
    public GameObject DangerScreen;
    float timerForDanger = 0;
    private List<int> stats;
    /// <summary>
    /// Per-session counters, one slot per statType. They are rebuilt as six zeros in
    /// startNewSession and shown on the result screen.
    /// </summary>
    private List<int> statsCurrent;
    /// <summary>
    /// Zero until the server answers the startAction request. checkingMotionAndroid treats a value
    /// above zero as a running session.
    /// </summary>
    int sessionIDCurrent = 0;

    /// <summary>
    /// Makes TESTMODESETACTIVE record the skip only once per session; startNewSession clears it.
    /// </summary>
    bool processSkiponce = false;
    bool notInDriveMode = false;

    /// <summary>
    /// The screen object passed in by the latest friend, family or contest request. Success
    /// handlers call accountDetails or contestDetails on it, so it must carry the matching
    /// component, and a second request before the first reply replaces it.
    /// </summary>
    private GameObject activeScreenObject;

    /// <summary>
    /// Hides every window so that startAction, on the first frame, alone decides between login and
    /// menu. It also creates the lists used later.
    /// </summary>
    private void Start()
    {
        aRSSI = new List<int>();
        stats = new List<int>();
        // Six zeros, one per statType, so the indexes are valid even before any session starts.
        statsCurrent = new List<int>(new int[6]);
        viewLogin.gameObject.SetActive(false);
        viewMenu.gameObject.SetActive(false);
        // Starting the menu fully transparent lets the TweenAlpha in showMenuFromLogin fade it in
        // from invisible.
        viewMenu.gameObject.transform.GetComponent<UIPanel>().alpha = 0;
        driversWindow.SetActive(false);
        contestWindow.SetActive(false);
        safetyWindow.SetActive(false);
        historyWindow.SetActive(false);
        activeMode.SetActive(false);
        resultScreen.SetActive(false);
        step2Window.SetActive(false);
        friendlyContestWindow.SetActive(false);
        errorScreen.SetActive(false);
        waitingScreen.SetActive(false);
        premiumMessageWindow.SetActive(false);

        // OnLocationChanged receives every fix and feeds lat, lon, theSpeed, maxSpeed and the
        // motion timers.
        AGGPS.RequestLocationUpdates(200, 15, OnLocationChanged);
    }
    void Update()
    {
        // notAllowedYet starts at 2 seconds. While it is positive, nativeMessage and
        // checkingMotionAndroid sound no alarm, which keeps the first moments after launch quiet.
        if (notAllowedYet > 0)
        {
            notAllowedYet -= Time.deltaTime;
        }
        if (!runonce)
        {
            runonce = true;
            startAction();
        }
        // Label refresh is throttled: the timer counts down deltaTime and restarts at 1 second, so
        // the labels update about once per second.
        timerForText -= Time.deltaTime;
        if (timerForText < 0)
        {
            if (theUser != null)
            {
                userName.text = theUser.fullName;
                userEmail.text = theUser.email;
                // The emote order matches result_emotes: index 2 failed, 1 skipped, 0 success.
                emotes[2].theCount = theUser.failed;
                emotes[1].theCount = theUser.skipped;
                emotes[0].theCount = theUser.success;
                currentScore.text = theUser.score.ToString();
                totalScessions.text = theUser.sessions.ToString();

                // Reads only the first history entry, which must exist whenever history is not
                // null.
                if (theUser.history != null)
                {
                    score.text = theUser.history[0].stats.score.ToString("F0");
                    contest.text = theUser.history[0].stats.contests.ToString();
                    topMaxSpeed.text = theUser.history[0].stats.maxSpeed.ToString("F0");
                    percent.text = (theUser.history[0].stats.safePercent * 100f).ToString("F1");
                    percentMeeter.fillAmount = theUser.history[0].stats.safePercent;
                    // Splits total minutes into hours and minutes, for example 135 gives
                    // Floor(135/60) = 2, shown as "02", and 135 % 60 = 15, so the label reads
                    // "02:15".
                    string hourString = Mathf.Floor(theUser.history[0].stats.driveMinutes / 60).ToString("00");
                    string minString = (theUser.history[0].stats.driveMinutes % 60).ToString("00");

                    timeLabel.text = hourString + ":" + minString;
                }
            }
            timerForText = 1f;
        }
        // Runs every frame, even before a user exists; the method returns early on its own while
        // theUser is null.
        checkingMotionAndroid();
    }


    /// <summary>
    /// Common path for a fresh user object: it replaces theUser, copies the premium flag, makes
    /// sure the achievement object exists and reloads the profile pictures.
    /// </summary>
    void manageUserChanges(playerObject theUpdate)
    {
        theUser = theUpdate;
        isPremium = theUser.isPremium;

        theUser.checkAchievementObject();
        loadProfilesImages();

    }
    /// <summary>
    /// Only textures that are active in the hierarchy are touched. An inactive texture keeps its
    /// old image until this runs again while it is visible.
    /// </summary>
    public void loadProfilesImages()
    {
        theUser.checkAchievementObject();
        // A null or empty image string both lead to the fallback icon instead of an imageLoader
        // request.
        if (theUser.image == string.Empty || theUser.image == null)
        {
            Debug.Log("loading image blank");
            if (theProfileImage.gameObject.activeInHierarchy)
            {
                theProfileImage.mainTexture = noimageicon;
            }
            if (theSideImage.gameObject.activeInHierarchy)
            {
                theSideImage.mainTexture = noimageicon;
            }
        }
        else
        {
            Debug.Log("loading image");
            if (theProfileImage.gameObject.activeInHierarchy)
            {
                theProfileImage.gameObject.transform.GetComponent<imageLoader>().loadImage(theUser.image);

            }
            else
            {
                Debug.Log("notActive");
            }
            if (theSideImage.gameObject.activeInHierarchy)
            {
                theSideImage.gameObject.transform.GetComponent<imageLoader>().loadImage(theUser.image);

            }
        }
    }

    /// <summary>
    /// First-frame setup. It chooses login or menu from the cached user and starts the Bluetooth LE
    /// layer that checkingMotionAndroid scans with.
    /// </summary>
    void startAction()
    {
        errorScreen.SetActive(false);
        // A placeholder user, so that theUser is never null after the first frame, even on the
        // login path.
        theUser = new playerObject();

        if (PlayerPrefs.HasKey("user"))
        {
            // The cached value is the whole baseReturnPlayerObject reply, the same shape the
            // server handlers and updateAchivement write, so only its user member is taken.
            playerObject user = JsonConvert.DeserializeObject<baseReturnPlayerObject>(PlayerPrefs.GetString("user")).user;
            manageUserChanges(user);
            showMenuFromLogin();
        }
        else
        {
            viewLogin.gameObject.SetActive(true);
            viewLogin.showLoginScreen();
        }

        _scannedItems = new Dictionary<string, ScannedItemScript>();

        // On success the scan countdown restarts at Timeout seconds. Errors are only logged, and
        // scanning is still attempted later by checkingMotionAndroid.
        BluetoothLEHardwareInterface.Initialize(true, false, () =>
        {
            _timeout = Timeout;

        }, error =>
        {
            BluetoothLEHardwareInterface.Log("Error: " + error);

        });
    }

    /// <summary>
    /// Switches from login to menu. It records the driver name and asks the server for fresh user
    /// data, whose reply replaces the cached copy through userLoadSuccess.
    /// </summary>
    public void showMenuFromLogin()
    {
        // Cleared here and set back to true in signOutAction, so the camera mode follows the
        // logged-in state.
        transform.GetComponent<cameraManager>().initialMode = false;
        viewLogin.gameObject.SetActive(false);
        viewMenu.gameObject.SetActive(true);

        // Resetting before PlayForward restarts the fade from the beginning even if the tween
        // already played once.
        viewMenu.gameObject.transform.GetComponent<TweenAlpha>().enabled = true;
        viewMenu.gameObject.transform.GetComponent<TweenAlpha>().ResetToBeginning();
        viewMenu.gameObject.transform.GetComponent<TweenAlpha>().PlayForward();


        currentDriver = theUser.fullName;
        getPointsNow();
        viewMenu.initialMenuView();



    }
    void sendToAndroid()
    {
        using (var javaClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
        }
    }

    public void showMenuMainComplete()
    {

    }
    /// <summary>
    /// Removing the cached "user" key means the next launch, through startAction, shows the login
    /// screen instead of the menu.
    /// </summary>
    public void signOutAction()
    {
        transform.GetComponent<cameraManager>().initialMode = true;
        viewMenu.menuButtonPressed();
        PlayerPrefs.DeleteKey("user");
        PlayerPrefs.Save();

        viewMenu.gameObject.SetActive(false);
        // Alpha goes back to 0 so the next showMenuFromLogin fades in from invisible again.
        viewMenu.gameObject.transform.GetComponent<UIPanel>().alpha = 0;
        viewLogin.gameObject.SetActive(true);
        viewLogin.showLoginScreen();
    }

    public void showDriversWindow()
    {
        driversWindow.SetActive(true);
    }
    public void hideDriversWindow()
    {
        driversWindow.SetActive(false);
    }
    public void showContestWindow()
    {
        contestWindow.SetActive(true);
    }
    public void hideContestWindow()
    {
        contestWindow.SetActive(false);
    }
    public void showPremiumMembershipMessage()
    {
        premiumMessageWindow.SetActive(true);
    }
    public void hidePremiumMessage()
    {
        premiumMessageWindow.SetActive(false);
    }

    /// <summary>
    /// Subscriptions here are matched one for one in OnDisable, so no billing event reaches this
    /// component while it is disabled.
    /// </summary>
    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent += OnDidFinishRestoringPurchases;
    }
    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
        Billing.DidFinishRestoringPurchasesEvent -= OnDidFinishRestoringPurchases;
    }

    /// <summary>
    /// Start of the purchase chain: the products request answers in OnDidFinishProductsRequest,
    /// which calls BuyItem, whose transaction ends in OnDidFinishTransaction and then postPremium
    /// on the server.
    /// </summary>
    public void joinPremium()
    {
        AudioController.Play("click");
        NPBinding.Billing.RequestForBillingProducts(NPSettings.Billing.Products);
    }

    /// <summary>
    /// On an error the message is shown and nothing is bought. Otherwise the first product in the
    /// returned list is the one purchased.
    /// </summary>
    private void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
	{
		// Check if any error occured
		if (_error != null)
		{
            showErrorMessage(_error);
			return;
		}
		
		else
        {
            BuyItem(_regProductsList[0]);
		}
	}
    /// <summary>
    /// If the store already reports this product as purchased, a message is shown and no second
    /// purchase starts.
    /// </summary>
    public void BuyItem(BillingProduct _product)
    {
        if (NPBinding.Billing.IsProductPurchased(_product.ProductIdentifier))
        {
            showErrorMessage("Already Purchased, thank you, please contact support if you still do not have premium activation.");
            return;
        }

        // Buy product
        NPBinding.Billing.BuyProduct(_product);
    }

    /// <summary>
    /// Only a transaction whose verification state is SUCCESS reaches the server. Any other state
    /// on a non-null transaction ends with no visible change.
    /// </summary>
    private void OnDidFinishTransaction(BillingTransaction _transaction)
	{
		if (_transaction != null)
		{
            if(_transaction.VerificationState == eBillingTransactionVerificationState.SUCCESS)
            {
                // The server reply is handled by userLoadSuccess, whose manageUserChanges sets
                // isPremium from the returned user.
                postPremium();
                hidePremiumMessage();
            }
		}
		else
        {
            showErrorMessage("Purcahse failed.  Please contact support.");     
		}
	}

    /// <summary>
    /// Restoring shows a message and logs each transaction, but it does not call postPremium, so no
    /// premium state changes here.
    /// </summary>
    private void OnDidFinishRestoringPurchases(BillingTransaction[] _transactions, string _error)
	{
		if (_transactions != null)
		{
            showErrorMessage("restored");
			foreach (BillingTransaction _transaction in _transactions)
			{
				// Logging
				Debug.Log("Product Identifier = " + _transaction.ProductIdentifier);
				Debug.Log("Transaction State = " + _transaction.TransactionState);
                Debug.Log("Verification State = " + _transaction.VerificationState);
				Debug.Log("Transaction Date[UTC] = " + _transaction.TransactionDateUTC);
				Debug.Log("Transaction Date[Local] = " + _transaction.TransactionDateLocal);
				Debug.Log("Transaction Identifier = " + _transaction.TransactionIdentifier);
				Debug.Log("Transaction Receipt = " + _transaction.TransactionReceipt);
                Debug.Log("Error = " + _transaction.Error.GetPrintableString());
			}
		}
	}

    /// <summary>
    /// Reopens the checklist from scratch: every toggle is turned off and the ready button hidden
    /// until CheckMarks sees them all on again.
    /// </summary>
    public void showSafetyWindow()
    {
        AudioController.Play("click");
        step2Window.SetActive(false);
        readyToDriveButton.SetActive(false);
        safetyWindow.SetActive(true);
        foreach (UIToggle toggle in checkList)
        {
            toggle.value = false;
        }
        isCheckListComplete = false;


    }

    /// <summary>
    /// The button starts visible and any toggle that is off hides it. For example, with three
    /// toggles and one off it ends hidden; with an empty list it stays visible.
    /// </summary>
    public void CheckMarks()
    {
        readyToDriveButton.SetActive(true);
        foreach (UIToggle toggle in checkList)
        {
            if (!toggle.value)
            {
                readyToDriveButton.SetActive(false);
            }

        }
    }
    public void hideSafetyWindow()
    {
        safetyWindow.SetActive(false);
    }
    /// <summary>
    /// Starts a new session: it clears the counters, records whether the checklist was skipped, and
    /// asks the server for a session id, which sessionGetSuccess stores.
    /// </summary>
    public void showStep2()
    {

        AudioController.Play("click");
        currentSessionPoints = 0;
        currentSessionFail = 0;
        currentSessionSuccess = 0;

        listSkippedIcon.SetActive(false);
        listCompletedIcon.SetActive(true);
        // Must run before the skip is counted below, because it rebuilds statsCurrent as zeros and
        // would erase the increment.
        startNewSession();

        hideSafetyWindow();
        step2Window.SetActive(true);
        isCheckListComplete = true;

        // Any toggle left off marks the checklist incomplete, and the session is then reported
        // with skip = 1.
        foreach (UIToggle toggle in checkList)
        {
            if (!toggle.value)
            {
                isCheckListComplete = false;
            }

        }

        int skipped = 0;
        if (!isCheckListComplete)
        {
            listSkippedIcon.SetActive(true);
            listCompletedIcon.SetActive(false);
            skipped = 1;
            // statsCurrent was just zeroed, so this leaves skipCheck at 1 for the session.
            statsCurrent[(int)statType.skipCheck]++;
        }
        else
        {
            // The preDriving achievement is only earned when every checklist item was checked.
            updateAchivement(achievementType.preDriving);
        }
        // Lets the out-of-mode warning in checkingMotionAndroid fire once more in this session.
        alarmOnceUntilSession = false;
        maxSpeed = 0;
        // Point counters start fresh; checkingMotionAndroid rebuilds them while the phone is in
        // motion.
        motionPoints = 0;
        earningPoints = 0;

        List<objectFields> fieldsData = new List<objectFields>();

        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "startAction";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "userID";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "skip";
        newFields.value = skipped.ToString();
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(sessionGetSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        // The session id arrives later, in sessionGetSuccess. Until then sessionIDCurrent keeps
        // its old value (zero on the first session).
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    /// <summary>
    /// Stores the id. From then on, checkingMotionAndroid sends periodic updateAction posts instead
    /// of only violation reports.
    /// </summary>
    public void sessionGetSuccess(string dataFromServer)
    {
        startSessionObject startSessionObject = JsonConvert.DeserializeObject<startSessionObject>(dataFromServer);
        sessionIDCurrent = startSessionObject.session;
    }
    public void hideStep2()
    {
        step2Window.SetActive(false);
    }

    /// <summary>
    /// Clears per-session state: the removal flag, the six statType counters, the alert overlay and
    /// the one-time skip guard.
    /// </summary>
    private void startNewSession()
    {

        removedWhileInMotion = false;
        statsCurrent.Clear();
        statsCurrent.Add(0);
        statsCurrent.Add(0);
        statsCurrent.Add(0);
        statsCurrent.Add(0);
        statsCurrent.Add(0);
        statsCurrent.Add(0);
        alertMode.SetActive(false);
        processSkiponce = false;
    }


    public void showFriendlyContestWindow()
    {
        friendlyContestWindow.SetActive(true);
    }
    public void hideFriendlyContestWindow()
    {
        friendlyContestWindow.SetActive(false);
    }
    public void showHistoryWindow()
    {
        historyWindow.SetActive(true);
    }
    public void hideHistoryWindow()
    {
        historyWindow.SetActive(false);
    }

    public void showResultScreen()
    {
        resultScreen.SetActive(true);
    }
    public void hideResultScreen()
    {
        resultScreen.SetActive(false);
    }

    /// <summary>
    /// Switches to active mode directly, without waiting for the beacon. It records the checklist
    /// skip once per session and marks the session as good driving.
    /// </summary>
    public void TESTMODESETACTIVE(){
        alertMode.SetActive(false);
        step2Window.SetActive(false);
        readyToDriveButton.SetActive(false);
        safetyWindow.SetActive(false);
        inActiveMode = true;
        if (!processSkiponce)
        {
            if (!isCheckListComplete)
            {
                // Set to 1 rather than incremented, so repeated calls never count the skip twice.
                statsCurrent[(int)statType.skipCheck] = 1;
            }
            processSkiponce = true;
        }
        statsCurrent[(int)statType.goodDriving] = 1;

    }
    /// <summary>
    /// Each call adds one bad-driving mark and shows the alert overlay.
    /// </summary>
    public void TESTMODESETFAIL(){
        statsCurrent[(int)statType.badDriving]++;
        alertMode.SetActive(true);
    }
    /// <summary>
    /// Ends the session: it restores the normal screen sleep, fills the result screen, grants
    /// achievements and sends the final numbers, whose reply postEndSession caches.
    /// </summary>
    public void TESTMODEENDSESSION(){
        Screen.sleepTimeout = SleepTimeout.SystemSetting;
        inActiveMode = false;
        showResultMode = true;
        // Overwrites the badDriving count with currentSessionFail, which comes from native message
        // 50 and is otherwise still 0 from showStep2.
        statsCurrent[(int)statType.badDriving] = currentSessionFail;
        activeMode.SetActive(false);
        AudioController.Play("click");

        result_emotes[0].theCount = statsCurrent[(int)statType.goodDriving];
        result_emotes[1].theCount = statsCurrent[(int)statType.skipCheck];
        result_emotes[2].theCount = statsCurrent[(int)statType.badDriving];


        resultPointsLabel.text = currentSessionPoints.ToString();

        // For example, 2 points earn the drive achievement and 1 does not.
        if (currentSessionPoints > 1)
        {
            updateAchivement(achievementType.drive);
        }

        // From 100 points on, the score achievement is updated and receives the point total.
        if (currentSessionPoints > 99)
        {
            updateAchivement(achievementType.score, currentSessionPoints);

        }
        showResultScreen();

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "endAction";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "userID";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "session";
        // If the startAction reply never arrived, this is still 0 or the id of an earlier session.
        newFields.value = sessionIDCurrent.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "failed";
        newFields.value = currentSessionFail.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "failed";
        newFields.value = statsCurrent[(int)statType.badDriving].ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "success";
        newFields.value = statsCurrent[(int)statType.goodDriving].ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "score";
        newFields.value = currentSessionPoints.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "maxSpeed";
        // One decimal place, for example 34.56 is sent as "34.6".
        newFields.value = maxSpeed.ToString("F1");
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(postEndSession);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));

    }


    /// <summary>
    /// Caches the reply text exactly as received, which is the shape startAction deserializes on
    /// the next launch.
    /// </summary>
    public void postEndSession(string dataFromServer)
    {
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        manageUserChanges(postObject.user);
    }

    /// <summary>
    /// Handles JSON status messages from the native side; the result field selects the action. Each
    /// code is tested separately, and one value matches at most one branch.
    /// </summary>
    public void nativeMessage(string message)
    {
        systemObject systemObject = JsonConvert.DeserializeObject<systemObject>(message);
        // Cleared for every message; only code 1 with the step-2 window open sets it back to true.
        inActiveMode = false;

        if (systemObject.result == 10)
        {
            showErrorMessage(systemObject.message);
        }

        if (systemObject.result == -1)
        {
            // Code -1 shows a prompt to turn on Bluetooth.
            showErrorMessage("Please turn on your bluetooth to allow Ten Two to communicate with the beacon.");

        }

        // Code 1 does the same as the nearBeacon branch in checkingMotionAndroid: it enters active
        // mode from step 2 and silences a running alarm.
        if (systemObject.result == 1)
        {
            if (step2Window.activeSelf)
            {
                // Keeps the screen awake during the drive until TESTMODEENDSESSION restores the
                // system setting.
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                activeMode.SetActive(true);
                AudioController.Play("acceptReward");
                alertMode.SetActive(false);
                step2Window.SetActive(false);
                readyToDriveButton.SetActive(false);
                safetyWindow.SetActive(false);
                inActiveMode = true;
            }
            if (alertMode.activeSelf)
            {
                AudioController.Stop("DANGER");
                alertMode.SetActive(false);

            }

        }
        // Code 50 carries progress: points and fail count replace the local values, the session is
        // marked bad, and maxSpeed only ever grows.
        if (systemObject.result == 50)
        {

            currentSessionPoints = systemObject.points;
            currentSessionFail = systemObject.flag;
            statsCurrent[(int)statType.goodDriving] = 0;
            statsCurrent[(int)statType.badDriving] = 1;
            if (systemObject.speed > maxSpeed)
            {
                maxSpeed = systemObject.speed;
            }

        }
        if (systemObject.result == 3)
        {
            showResultMode = true;
            ResultPoints = systemObject.points;
            resultType = 2;

        }
        if (systemObject.result == 99)
        {
            // During the startup window, code 99 is ignored entirely.
            if (notAllowedYet > 0) { return; }
            // In active mode the alarm goes with the alert overlay; outside it, a popup message
            // appears instead.
            if (activeMode.activeSelf)
            {
                // Checking IsPlaying first stops repeated 99 messages from restarting the alarm
                // sound.
                if (!AudioController.IsPlaying("DANGER"))
                {
                    AudioController.Play("DANGER");
                    alertMode.SetActive(true);
                }
            }
            else
            {
                if (!AudioController.IsPlaying("DANGER"))
                {
                    
                    showErrorMessage("NOT IN SAFE DRIVING MODE!");
                    AudioController.Play("DANGER");
                }
            }
        }

    }

    /// <summary>
    /// Shared popup that also carries plain notices such as restore and friend-removed
    /// confirmations.
    /// </summary>
    public void showErrorMessage(string error)
    {
        errorScreen.SetActive(true);
        errorMessage.text = error;
    }
    public void hideErrorMessage()
    {
        errorScreen.SetActive(false);
    }
    /// <summary>
    /// Fetches current user data. Its reply goes through userLoadSuccess, which updates both
    /// PlayerPrefs and theUser.
    /// </summary>
    public void getPointsNow()
    {

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "getDrivingPoints";
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(userLoadSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }
    /// <summary>
    /// Background requests that fail leave the UI unchanged; the reply is parsed but not shown.
    /// </summary>
    public void userFail(string dataFromServer)
    {
        baseReturnObject theError = JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);
    }
    public void userTimeOut()
    {
    }
    /// <summary>
    /// Common success path for background refreshes: it caches the raw reply and applies the
    /// contained user through manageUserChanges.
    /// </summary>
    public void userLoadSuccess(string dataFromServer)
    {
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        manageUserChanges(postObject.user);
    }
    /// <summary>
    /// Sets only the local flag; the next manageUserChanges replaces it with the server's value.
    /// </summary>
    public void premiumPurchase()
    {

        isPremium = true;

    }
    /// <summary>
    /// Sends all five user options as text; the reply reaches userObjectUpdateReceived through
    /// userSaveSuccess.
    /// </summary>
    public void saveUserSettingsOptions()
    {
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "updateSettingsUser";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "userID";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "option1";
        newFields.value = theUser.option1.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "option2";
        newFields.value = theUser.option2.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "option3";
        newFields.value = theUser.option3.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "option4";
        newFields.value = theUser.option4.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "option5";
        newFields.value = theUser.option5.ToString();
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(userSaveSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    public void userSaveSuccess(string dataFromServer)
    {
        userObjectUpdateReceived(dataFromServer);
    }



    public void createContest()
    {
        showErrorMessage("Contest are undergoing changes on server, please try again later.");
    }






    public void userObjectUpdateReceived(string dataFromServer)
    {
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        manageUserChanges(postObject.user);
    }


    /// <summary>
    /// The updateProfile achievement is recorded before the request, so it counts even if the
    /// server rejects the change. The waiting screen stays up until one of the three callbacks
    /// hides it.
    /// </summary>
    public void updateSettingsMainOptions(string phone, string name)
    {
        AudioController.Play("click");
        updateAchivement(achievementType.updateProfile);
        waitingScreen.SetActive(true);
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "updateProfile";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "phone";
        newFields.value = phone;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "fullname";
        newFields.value = name;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateSettingsScuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }

    /// <summary>
    /// Failure handler for user-initiated requests: it shows the server's message and removes the
    /// waiting screen.
    /// </summary>
    public void promptUserFail(string dataFromServer)
    {
        baseReturnObject theError = JsonConvert.DeserializeObject<baseReturnObject>(dataFromServer);
        showErrorMessage(theError.message);
        waitingScreen.SetActive(false);
    }
    /// <summary>
    /// Timeouts get a fixed connection hint and also remove the waiting screen.
    /// </summary>
    public void promptUserTimeOut()
    {
        showErrorMessage("ERROR:  Please Make sure you have internet or WIFI connection");
        waitingScreen.SetActive(false);

    }
    /// <summary>
    /// Caches the reply and assigns the new user on the coreLogic attached to the object named
    /// CODE.
    /// </summary>
    public void updateSettingsScuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        // Unlike manageUserChanges, this direct assignment does not recopy isPremium.
        // loadProfilesImages then runs on this instance's theUser.
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();
    }

    /// <summary>
    /// theLinkBack must carry accountDetails, because updateFamilyScuccess calls showPremiumScreen
    /// on it.
    /// </summary>
    public void addFamilyMember(string email, GameObject theLinkBack)
    {
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);


        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "setMemberFamily";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "email";
        newFields.value = email;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateFamilyScuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    /// <summary>
    /// Shared by adding and removing family members; after caching the user it returns the caller's
    /// screen to its premium view.
    /// </summary>
    public void updateFamilyScuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();

        activeScreenObject.transform.GetComponent<accountDetails>().showPremiumScreen();

    }
    /// <summary>
    /// Sends the family member's id as otherid; the reply goes through the same handler as
    /// addFamilyMember.
    /// </summary>
    public void removeFamilyMember(int familyID, GameObject theLinkBack)
    {
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "removeFamilyMember";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "otherid";
        newFields.value = familyID.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateFamilyScuccess);//yes we will update back the family
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }

    /// <summary>
    /// The inviteFriend achievement is recorded before the request is sent. The reply goes through
    /// updateFamilyMemberSuccess, which returns the caller to its friends view.
    /// </summary>
    public void addFriendNew(string email, string phone, GameObject theLinkBack)
    {
        updateAchivement(achievementType.inviteFriend);
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "addFriend";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "email";
        newFields.value = email;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "phone";
        newFields.value = phone;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateFamilyMemberSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }

    /// <summary>
    /// Uses the same addFriend action as addFriendNew, with the contact's full name and the email
    /// and phone list strings added as extra fields.
    /// </summary>
    public void addFriendNewContact(string email, string phone,string fullName,string emailList,string phoneList,  GameObject theLinkBack)
    {
        updateAchivement(achievementType.inviteFriend);
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "addFriend";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "email";
        newFields.value = email;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "phone";
        newFields.value = phone;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "fullName";
        newFields.value = fullName;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "emailList";
        newFields.value = emailList;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "phoneList";
        newFields.value = phoneList;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateFamilyMemberSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    /// <summary>
    /// Shared by both add-friend calls and acceptFriend. After caching the user and refreshing the
    /// friends screen, result codes 2, 3 and 4 show the server's message; any other code shows
    /// nothing extra.
    /// </summary>
    public void updateFamilyMemberSuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();

        activeScreenObject.transform.GetComponent<accountDetails>().showFriendsScreen();
        if (postObject.result == 4)
        {
            showErrorMessage(postObject.message);
        }
        if (postObject.result == 2)
        {
            showErrorMessage(postObject.message);
        }
        if (postObject.result == 3)
        {
            showErrorMessage(postObject.message);
        }
    }

    /// <summary>
    /// Its reply always ends with a confirmation popup in updateRemoveMemberSuccess.
    /// </summary>
    public void removeFriend(int otherid, GameObject theLinkBack)
    {
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "removeFriend";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "otherid";
        newFields.value = otherid.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateRemoveMemberSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    public void updateRemoveMemberSuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();

        activeScreenObject.transform.GetComponent<accountDetails>().showFriendsScreen();
        showErrorMessage("Friend Removed.");

    }
    /// <summary>
    /// Reuses updateFamilyMemberSuccess, so the server's result code decides whether a message
    /// appears.
    /// </summary>
    public void acceptFriend(int otherid, GameObject theLinkBack)
    {
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "acceptFriend";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "otherid";
        newFields.value = otherid.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateFamilyMemberSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }
    /// <summary>
    /// Sends the chosen option as the accountability value for the other user. The success handler
    /// refreshes the cached user but not the caller's screen.
    /// </summary>
    public void updateAccountability(int option, int otherid, GameObject theLinkBack)
   {
        activeScreenObject = theLinkBack;
        AudioController.Play("click");
        waitingScreen.SetActive(true);
        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "adjustAccountability";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "otherid";
        newFields.value = otherid.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "accountability";
        newFields.value = option.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateAccountabilitySuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));


    }

    public void updateAccountabilitySuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();
    }

    /// <summary>
    /// The createContest achievement is recorded first. days and members are sent as given, and
    /// returnObject must carry contestDetails for the success handler.
    /// </summary>
    public void postNewConteest(GameObject returnObject, string days, string description, string members)
    {
        activeScreenObject = returnObject;
        updateAchivement(achievementType.createContest);
        AudioController.Play("click");
        waitingScreen.SetActive(true);

        List<objectFields> fieldsData = new List<objectFields>();


        objectFields newFields = new objectFields();

        newFields.name = "action";
        newFields.value = "newContest";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "days";
        newFields.value = days;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "description";
        newFields.value = description;
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "members";
        newFields.value = members;
        fieldsData.Add(newFields);
        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(updateNewContestSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }
    /// <summary>
    /// After caching the new user, it closes the contest detail screen on the caller.
    /// </summary>
    public void updateNewContestSuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();
        activeScreenObject.transform.GetComponent<contestDetails>().hideDetailScreen();

    }
    /// <summary>
    /// The reply goes to acceptSuccess, which refreshes the caller's contest listings.
    /// </summary>
    public void acceptContest(GameObject returnObject, int contestID)
    {
        activeScreenObject = returnObject;
        AudioController.Play("click");
        waitingScreen.SetActive(true);

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        //contestAccept
        newFields.name = "action";
        newFields.value = "contestAccept";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);

        newFields = new objectFields();
        newFields.name = "contestID";
        newFields.value = contestID.ToString();
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(promptUserFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(acceptSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(promptUserTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }
    public void acceptSuccess(string dataFromServer)
    {
        waitingScreen.SetActive(false);
        AudioController.Play("acceptReward");
        baseReturnPlayerObject postObject = JsonConvert.DeserializeObject<baseReturnPlayerObject>(dataFromServer);
        PlayerPrefs.SetString("user", dataFromServer);
        PlayerPrefs.Save();
        GameObject.Find("CODE").transform.GetComponent<coreLogic>().theUser = postObject.user;
        loadProfilesImages();

        activeScreenObject.transform.GetComponent<contestDetails>().refreshContestListings();

    }

    /// <summary>
    /// Builds an empty achievement structure if none exists, lets achievementsScreen apply the
    /// action, saves the whole user locally, and posts to the server only when postUpdate comes
    /// back true.
    /// </summary>
    public void updateAchivement(achievementType actionID, int score = 0)
    {

        // The default structure is 9 entries, each with six zero items.
        if(theUser.theAchievements == null){
            
            theUser.theAchievements = new achievements();
            theUser.theAchievements.theList = new List<baseAchievement>();
            for (int i = 0; i < 9;i++){
                baseAchievement theAchievement = new baseAchievement();

                theAchievement.items = new List<int>();
                theAchievement.items.Add(0);
                theAchievement.items.Add(0);
                theAchievement.items.Add(0);
                theAchievement.items.Add(0);
                theAchievement.items.Add(0);
                theAchievement.items.Add(0);
                theUser.theAchievements.theList.Add(theAchievement);                 
            }

        }

        Debug.Log("achievements");
        bool postUpdate = false;
        // The returned object replaces the stored achievements; postUpdate is set by that call.
        theUser.theAchievements = theAchievementsLogic.updateAchievement(theUser.theAchievements,actionID,score,out postUpdate);
        // Wrapped in baseReturnPlayerObject so startAction can read it back like a server reply;
        // the wrapper's other members stay at their defaults.
        baseReturnPlayerObject savedUser = new baseReturnPlayerObject();
        savedUser.user = theUser;
        PlayerPrefs.SetString("user", JsonConvert.SerializeObject(savedUser));
        PlayerPrefs.Save();
        if (postUpdate)
        {
            postAchievementToServer();
        }
    }
    /// <summary>
    /// Sends the achievement object as a JSON string in aObj, along with the point total. The reply
    /// replaces theUser through userLoadSuccess.
    /// </summary>
    public void postAchievementToServer()
    {
        List<objectFields> fieldsData = new List<objectFields>();

        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "updateAchievement";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);

        newFields = new objectFields();
        newFields.name = "aObj";
        newFields.value = JsonConvert.SerializeObject(theUser.theAchievements);
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "points";
        newFields.value = theUser.achievementPoints.ToString();
        fieldsData.Add(newFields);

        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(userLoadSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }
    /// <summary>
    /// Reached only from a verified purchase; the reply updates isPremium through userLoadSuccess
    /// and manageUserChanges.
    /// </summary>
    public void postPremium()
    {

        List<objectFields> fieldsData = new List<objectFields>();
        objectFields newFields = new objectFields();
        newFields.name = "action";
        newFields.value = "setPremium";
        fieldsData.Add(newFields);
        newFields = new objectFields();
        newFields.name = "id";
        newFields.value = theUser.id.ToString();
        fieldsData.Add(newFields);


        ServerObject.onFail = new serverObjects.MyDelegateFail(userFail);
        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(userLoadSuccess);
        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(userTimeOut);
        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
    }

    private string updateStatusText(bool sightingStatus)
    {
        return string.Empty;
    }


    /// <summary>
    /// Per-frame tracking. While step 2 or active mode is visible it restarts a Bluetooth scan
    /// every Timeout seconds, and any strong reading keeps nearBeacon true for 2 seconds. A GPS fix
    /// keeps inMotion alive for 5 seconds. Moving without the beacon nearby flags the session and
    /// sounds a rate-limited alarm; reaching the beacon enters active mode. While moving it earns a
    /// point per second and reports every 5 seconds.
    /// </summary>
    void checkingMotionAndroid()
    {
        // theUser stays null until startAction runs on the first frame.
        if (theUser == null) { return; }
        if (step2Window.activeSelf || activeMode.activeSelf)
        {
            _timeout -= Time.deltaTime;
            if (_timeout <= 0.0f)
            {
                _timeout = Timeout;
                // The running scan is stopped before a new one starts, so only one scan callback
                // is active at a time.
                BluetoothLEHardwareInterface.StopScan();
                // Readings are judged only by rssi; address, name and bytes are not checked.
                BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, null, (address, name, rssi, bytes) =>
                {
                    // RSSI values are negative, and stronger is closer to zero. For example, -80
                    // only updates lastRSSI, while -65 also marks the beacon as near for the next
                    // 2 seconds.
                    if (rssi > -85)
                    {
                        lastRSSI = rssi;

                        if (rssi > -70)
                        {
                            timerSinceBeacon = 2f;
                            nearBeacon = true;

                        }
                    }




                }, true);
            }
        }
        else
        {
            // Scanning stops whenever neither step 2 nor active mode is on screen.
            BluetoothLEHardwareInterface.StopScan();
        }

        // OnLocationChanged resets this to 5 seconds. Without a fix for that long, the phone
        // counts as stopped and theSpeed drops to 0.
        if (timerSinceInMotion > 0)
        {
            timerSinceInMotion -= Time.deltaTime;
        }
        else
        {
            inMotion = false;
            theSpeed = 0;
        }
        // nearBeacon lapses 2 seconds after the last strong reading; at launch the window is 1.5
        // seconds.
        if (timerSinceBeacon > 0)
        {
            timerSinceBeacon -= Time.deltaTime;
        }
        else
        {
            nearBeacon = false;
    
        }

        if (alertTimer > 0)
        {
            alertTimer -= Time.deltaTime;
        }

        // flagAction is set even inside the startup window, so the next 5-second post is flagged
        // although no alarm rang.
        if (inMotion && !nearBeacon)
        {
            
            flagAction = true;
            // The return skips the rest of this frame, including the currentSessionPoints update
            // at the end.
            if (notAllowedYet > 0) { return; }
            // alertTimer limits alarms to one every 3 seconds.
            if (alertTimer <= 0)
            {
                // In active mode the alarm may repeat; outside it, alarmOnceUntilSession allows a
                // single warning until showStep2 clears the flag.
                if (activeMode.activeSelf)
                {
               
                    if (!AudioController.IsPlaying("DANGER"))
                    {
                        alertTimer = 3f;
                        alarmOnceUntilSession = false;
                        AudioController.Play("DANGER");
                        alertMode.SetActive(true);
                    }
                }
                else
                {
                    if (!alarmOnceUntilSession)
                    {
                        if (!AudioController.IsPlaying("DANGER"))
                        {
                            alertTimer = 3f;
                            alarmOnceUntilSession = true;
                            showErrorMessage("NOT IN SAFE DRIVING MODE!");
                            AudioController.Play("DANGER");
                        }
                    }
                }
                // Runs on every frame where alertTimer has run out, whether or not the alarm
                // started, and marks the session as bad.
                statsCurrent[(int)statType.goodDriving]=0;
                statsCurrent[(int)statType.badDriving]=1;
            }
        }
        // This cannot hold in the same frame as the branch above, which requires the beacon to be
        // absent. Clearing the flag here keeps the next post unflagged unless the phone moves away
        // again.
        if (nearBeacon)
        {
            flagAction = false;

            // Same transition as native message 1: step 2 turns into active mode and the phone is
            // kept awake.
            if (step2Window.activeSelf)
            {
                Screen.sleepTimeout = SleepTimeout.NeverSleep;
                activeMode.SetActive(true);
                AudioController.Play("acceptReward");  
                alertMode.SetActive(false);
                step2Window.SetActive(false);
                readyToDriveButton.SetActive(false);
                safetyWindow.SetActive(false);
                inActiveMode = true;
            }
            if (alertMode.activeSelf)
            {
                AudioController.Stop("DANGER");
                alertMode.SetActive(false);
                
            }
        }
        // While moving, pointTimer grants one point per second. For example, 12 seconds of motion
        // add about 12 to both motionPoints and earningPoints.
        if (inMotion)
        {
            if (pointTimer > 0)
            {
                pointTimer -= Time.deltaTime;
            }
            else
            {
                motionPoints++;
                earningPoints += 1;
                pointTimer = 1f;
            }
            // Every 5 seconds of motion, one report is sent.
            if (postTimer > 0)
            {
                postTimer -= Time.deltaTime;

            }
            else
            {
                postTimer = 5;
                if (sessionIDCurrent > 0)
                {

                    // A flagged window removes what it earned plus 3. For example, motionPoints 20
                    // with earningPoints 5 becomes 20 - (5 + 3) = 12, and -3 is sent as the points
                    // for this window.
                    if (flagAction)
                    {
                        motionPoints -= earningPoints + 3;
                        earningPoints = -3;
                    }
                    List<objectFields> fieldsData = new List<objectFields>();
                    objectFields newFields = new objectFields();
                    newFields.name = "action";
                    newFields.value = "updateAction";
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "userID";
                    newFields.value = theUser.id.ToString();
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "session";
                    newFields.value = sessionIDCurrent.ToString();
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "speed";
                    newFields.value = theSpeed.ToString();
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "points";
                    newFields.value = earningPoints.ToString();
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "score";
                    newFields.value = motionPoints.ToString();
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "flag";
                    // "1" marks a window in which the phone moved without the beacon nearby.
                    newFields.value = "0";
                    if (flagAction)
                    {
                        newFields.value = "1";
                    }
                    fieldsData.Add(newFields);
                    newFields = new objectFields();
                    newFields.name = "GPS";
                    // Latitude and longitude are embedded as a small JSON string in one field.
                    newFields.value = "{ \"LAT\": \"" + lat.ToString() + "\", \"LON\": \"" + lon.ToString() + "\" }";
                    fieldsData.Add(newFields);
                    ServerObject.onFail = new serverObjects.MyDelegateFail(PostUpdateDrivingNothin);
                    ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(PostUpdateDrivingNothin);
                    ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(PostUpdateTimeOut);
                    StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
                    // Both are cleared after each post, so every 5-second window is judged on its
                    // own.
                    flagAction = false;
                    earningPoints = 0;
                }
                else
                {
                    // With no session id, only flagged motion above 5 mph is reported, as a
                    // violation.
                    if (theSpeed > 5 && flagAction)
                    {
                        List<objectFields> fieldsData = new List<objectFields>();
                        objectFields newFields = new objectFields();
                        newFields.name = "action";
                        newFields.value = "violation";
                        fieldsData.Add(newFields);
                        newFields = new objectFields();
                        newFields.name = "userID";
                        newFields.value = theUser.id.ToString();
                        fieldsData.Add(newFields);
                        newFields = new objectFields();
                        newFields.name = "session";
                        newFields.value = sessionIDCurrent.ToString();
                        fieldsData.Add(newFields);
                        newFields = new objectFields();
                        newFields.name = "speed";
                        newFields.value = theSpeed.ToString();
                        fieldsData.Add(newFields);
                        newFields = new objectFields();
                        newFields.name = "flag";
                        newFields.value = "0";
                        if (flagAction)
                        {
                            newFields.value = "1";
                        }
                        fieldsData.Add(newFields);
                        newFields = new objectFields();
                        newFields.name = "GPS";
                        newFields.value = "{ \"LAT\": \"" + lat.ToString() + "\", \"LON\": \"" + lon.ToString() + "\" }";
                        fieldsData.Add(newFields);
                        ServerObject.onFail = new serverObjects.MyDelegateFail(PostUpdateDrivingNothin);
                        ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(PostUpdateDrivingNothin);
                        ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(PostUpdateTimeOut);
                        StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
                        flagAction = false;
                    }
                    // Points and top speed are thrown away while there is no session, so nothing
                    // carries into the next one.
                    motionPoints = 0;
                    maxSpeed = 0;
                }
            };
        }
        // Mirrors motionPoints every frame that gets this far, which replaces any point value from
        // native message 50.
        currentSessionPoints = motionPoints;

    }
    #region GPS

    /// <summary>
    /// Stores the position, converts the speed, and keeps inMotion alive for 5 more seconds after
    /// each fix.
    /// </summary>
    void OnLocationChanged(DeadMosquito.AndroidGoodies.AGGPS.Location location)
    {
        lat = location.Latitude;
        lon = location.Longitude;
        // For example, a reported 10 becomes about 22.37.
        theSpeed = location.Speed * 2.2369363f;//speed in mph

        // Restarted on every fix, even a slow one, so the 5-second expiry in checkingMotionAndroid
        // only triggers when fixes stop arriving.
        timerSinceInMotion = 5f;
        if (theSpeed > maxSpeed){
            maxSpeed = theSpeed;
        }
        
        // Above 5 mph counts as moving. A fix at 4.9 clears inMotion at once instead of waiting
        // for the timer.
        if (theSpeed > 5)
        {
            inMotion = true;
        }
        else
        {
            inMotion = false;
        }
    }
    #endregion
    /// <summary>
    /// Replies and failures of the periodic driving posts are ignored.
    /// </summary>
    public void PostUpdateDrivingNothin(string dataFromServer)
    {

    }
    public void PostUpdateTimeOut()
    {

    }
    void OnApplicationFocus(bool hasFocus)
    {
    }

    /// <summary>
    /// When the app goes to the background above 5 mph, a violation report is sent. Its flag is 1
    /// only if flagAction was set. theUser must already exist, which is true after the first frame.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (theSpeed > 5)
            {
                List<objectFields> fieldsData = new List<objectFields>();
                objectFields newFields = new objectFields();
                newFields.name = "action";
                newFields.value = "violation";
                fieldsData.Add(newFields);
                newFields = new objectFields();
                newFields.name = "userID";
                newFields.value = theUser.id.ToString();
                fieldsData.Add(newFields);
                newFields = new objectFields();
                newFields.name = "session";
                newFields.value = sessionIDCurrent.ToString();
                fieldsData.Add(newFields);
                newFields = new objectFields();
                newFields.name = "speed";
                newFields.value = theSpeed.ToString();
                fieldsData.Add(newFields);
                newFields = new objectFields();
                newFields.name = "flag";
                newFields.value = "0";
                if (flagAction)
                {
                    newFields.value = "1";
                }
                fieldsData.Add(newFields);
                newFields = new objectFields();
                newFields.name = "GPS";
                newFields.value = "{ \"LAT\": \"" + lat.ToString() + "\", \"LON\": \"" + lon.ToString() + "\" }";
                fieldsData.Add(newFields);
                ServerObject.onFail = new serverObjects.MyDelegateFail(PostUpdateDrivingNothin);
                ServerObject.onSuccess = new serverObjects.MyDelegateSuccess(PostUpdateDrivingNothin);
                ServerObject.onTimeOut = new serverObjects.MyDelegateTimeOut(PostUpdateTimeOut);
                StartCoroutine(ServerObject.waitForServer(ServerObject.sendToServer(fieldsData, "index.php")));
            }
        }
    }
    /// <summary>
    /// Opens an external store page in the system browser through Application.OpenURL.
    /// </summary>
    public void openPurchaseKit()
    {
        Application.OpenURL("https://kitstore.example/?add-to-cart=254");
    }

    private Dictionary<string, ScannedItemScript> _scannedItems;
    /// <summary>
    /// Seconds left until checkingMotionAndroid restarts the Bluetooth scan.
    /// </summary>
    float _timeout;
    /// <summary>
    /// Interval in seconds between scan restarts; settable in the Inspector.
    /// </summary>
    public float Timeout = 1f;
    /// <summary>
    /// Set while moving away from the beacon; cleared by a nearby beacon or after each 5-second
    /// post.
    /// </summary>
    bool flagAction = false;
    /// <summary>
    /// Latest GPS speed in mph, forced to 0 when no fix arrives for 5 seconds.
    /// </summary>
    float theSpeed;
    double lat, lon;
    bool inMotion = false;
    bool nearBeacon = false;
    /// <summary>
    /// Running session score, including the deductions for flagged windows.
    /// </summary>
    int motionPoints = 0;
    /// <summary>
    /// Points earned in the current 5-second window, sent as the points field.
    /// </summary>
    int earningPoints = 0;
    /// <summary>
    /// Startup grace period in seconds during which alarms stay silent.
    /// </summary>
    float notAllowedYet = 2f;
    float alertTimer = 0;
    float pointTimer = 0;
    float postTimer = 5f;
    float timerSinceInMotion = 5f;
    float timerSinceBeacon = 1.5f;
    bool alarmOnceUntilSession = false;
    int lastRSSI = -100;
    List<int> aRSSI;
    /// <summary>
    /// Coroutine version of the scan callback. It also keeps the last two readings above -85 in
    /// aRSSI, where a third reading drops the oldest. It yields once after starting the scan.
    /// </summary>
    public IEnumerator beaconProcess()
    {
        BluetoothLEHardwareInterface.StopScan();
        BluetoothLEHardwareInterface.ScanForPeripheralsWithServices(null, null, (address, name, rssi, bytes) =>
        {
            if (rssi > -85)
            {
                lastRSSI = rssi;
                aRSSI.Add(rssi);
                if (aRSSI.Count() > 2)
                {
                    aRSSI.RemoveAt(0);
                }
                if (rssi > -70)
                {
                    timerSinceBeacon = 2f;
                    nearBeacon = true;
                }
            }




        }, true);
        yield return null;
    }
    float checkBeaconTimerForToggle = 4f;

    /// <summary>
    /// Binds to a native function linked into the iOS app binary under this name.
    /// </summary>
    [System.Runtime.InteropServices.DllImport ("__Internal")]
    private static extern void _NativeSetUser( string stringValue );
    static Action<string> ip = null;

}
