/*
 * Runs the sign-up, log-in, password-reset and sign-out flows by entering text into named fields
 * and tapping the login view's buttons. Each test then checks which screens are shown, the message
 * text and what is saved under the "user" key. Tests also reach the server directly, to set up
 * accounts, drives and pictures beforehand or to confirm what the app sent. A restart within a
 * test is Engine.Reset followed by StartApp, and the saved user outlives it.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

public class LoginTests : AppTest
{
	/// <summary>
	/// The second password is the confirmation. All five fields are filled before the single
	/// submit.
	/// </summary>
	void SignUp(string email, string pass, string pass2)
	{
		Tap("LOGIN.showNewUserWindow");
		Enter("LOGIN.signupEmail", email);
		Enter("LOGIN.signupFullName", "Ann Lee");
		Enter("LOGIN.signupPass", pass);
		Enter("LOGIN.signupPass2", pass2);
		Enter("LOGIN.signupPhoneNumber", "5551234567");
		Tap("LOGIN.submitSignup");
	}

	void LogIn(string email, string pass)
	{
		Enter("LOGIN.loginEmail", email);
		Enter("LOGIN.loginPass", pass);
		Tap("LOGIN.submitLogin");
	}

	// A drive ended on another phone: score 42, top speed 30, a safe session.
	void DriveElsewhere(int id)
	{
		// Uses the userID field and skip "0". The score of 42, top speed of 30 and success of 1
		// set what the menu labels show later.
		Post("action", "startAction", "userID", id.ToString(), "skip", "0");
		Post("action", "endAction", "userID", id.ToString(), "session", "1", "score", "42", "success", "1", "maxSpeed", "30");
	}

	// A picture uploaded from another phone.
	void UploadPicture(int id)
	{
		// Sent as multipart form data with the file part named "file". Wait makes the upload
		// finish before the app starts.
		MultipartFormDataContent form = new MultipartFormDataContent();
		form.Add(new StringContent("updateProfileImage"), "action");
		form.Add(new StringContent(id.ToString()), "id");
		form.Add(new ByteArrayContent(new byte[] { 1, 2, 3 }), "file", "me.jpg");
		new HttpClient().PostAsync(serverObjects.SERVERADDRESS + "index.php", form).Wait();
	}

	[Fact]
	public void SignUpSavesTheUserAndSkippingThePictureOpensTheMenu()
	{
		StartApp();
		SignUp("ann@example.com", "secret", "secret");
		Assert.Equal("ann@example.com", SavedUser().email);
		// A result of 1 shows that the account exists with the password the app sent.
		Assert.Equal(1, Post("action", "login", "email", "ann@example.com", "password", "secret").result);
		// After sign-up the app stops at the picture step instead of opening the menu.
		Assert.True(Core.viewLogin.welcomeImage.activeInHierarchy);
		Assert.False(Core.viewLogin.newUserWindow.activeSelf);
		Tap("LOGIN.skipImageSelection");
		Assert.True(Core.viewMenu.theViewContainers[0].activeInHierarchy);
		Assert.False(Core.viewLogin.gameObject.activeSelf);
	}

	[Fact]
	public void SignUpWithPasswordsThatDifferSendsNothing()
	{
		StartApp();
		SignUp("ann@example.com", "secret", "other");
		Assert.Equal("Passwords do not match.", Core.viewLogin.errorMessage.text);
		Assert.True(Core.viewLogin.errorScreen.activeSelf);
		Assert.False(PlayerPrefs.HasKey("user"));
		// A result of 0 shows that no account was created.
		Assert.Equal(0, Post("action", "login", "email", "ann@example.com", "password", "secret").result);
	}

	[Fact]
	public void SignUpWithATakenEmailShowsTheServersMessage()
	{
		NewUser("ann@example.com", "Ann Lee");
		StartApp();
		SignUp("ann@example.com", "secret", "secret");
		Assert.Equal("That email address is already registered.", Core.viewLogin.errorMessage.text);
		// The waiting screen is gone once the server's refusal comes back.
		Assert.False(Core.viewLogin.waitingScreen.activeSelf);
		Assert.False(PlayerPrefs.HasKey("user"));
	}

	[Fact]
	public void LogInWithAPictureGoesStraightToTheMenu()
	{
		int id = NewUser("ann@example.com", "Ann Lee").id;
		// An account that already has a picture skips the picture step shown after sign-up.
		UploadPicture(id);
		StartApp();
		LogIn("ann@example.com", "pw");
		Assert.True(Core.viewMenu.theViewContainers[0].activeInHierarchy);
		Assert.False(Core.viewLogin.gameObject.activeSelf);
		Assert.Equal(id, SavedUser().id);
	}

	[Fact]
	public void LogInWithAWrongPasswordShowsTheServersMessage()
	{
		NewUser("ann@example.com", "Ann Lee");
		StartApp();
		LogIn("ann@example.com", "wrong");
		Assert.Equal("Incorrect email or password.", Core.viewLogin.errorMessage.text);
		Assert.False(Core.viewLogin.waitingScreen.activeSelf);
		Assert.False(PlayerPrefs.HasKey("user"));
	}

	[Fact]
	public void LogInWithTheServerUnreachableAsksForAConnection()
	{
		// Binding to port 0 gets a free port. Stopping the listener leaves nothing listening
		// there, so the app's requests fail to connect.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		closed.Start();
		int port = ((IPEndPoint)closed.LocalEndpoint).Port;
		closed.Stop();
		// Set before StartApp, so the app's first request already uses the dead address.
		serverObjects.SERVERADDRESS = "http://127.0.0.1:" + port + "/api/";
		StartApp();
		LogIn("ann@example.com", "pw");
		Assert.Equal("ERROR:  Please Make sure you have internet or WIFI connection", Core.viewLogin.errorMessage.text);
		Assert.True(Core.viewLogin.errorScreen.activeSelf);
		Assert.False(Core.viewLogin.waitingScreen.activeSelf);
	}

	[Fact]
	public void PasswordResetShowsTheServersMessageAndTheLogInOptions()
	{
		NewUser("ann@example.com", "Ann Lee");
		StartApp();
		Tap("LOGIN.showResetScreen");
		Enter("LOGIN.resetEmail", "ann@example.com");
		Tap("LOGIN.submitReset");
		Assert.Equal("A password reset link was sent to ann@example.com.", Core.viewLogin.errorMessage.text);
		Assert.True(Core.viewLogin.loginOptions.activeInHierarchy);
		Assert.False(Core.viewLogin.resetWindow.activeSelf);
		Assert.False(Core.viewLogin.waitingScreen.activeSelf);
	}

	[Fact]
	public void PasswordResetRefusesAnEmptyOrUnknownEmail()
	{
		StartApp();
		Tap("LOGIN.showResetScreen");
		Tap("LOGIN.submitReset");
		// An empty email is refused in the app, and no waiting screen is shown.
		Assert.Equal("Please enter your email address.", Core.viewLogin.errorMessage.text);
		Assert.False(Core.viewLogin.waitingScreen.activeSelf);
		Enter("LOGIN.resetEmail", "bob@example.com");
		Tap("LOGIN.submitReset");
		Assert.Equal("No account uses that email address.", Core.viewLogin.errorMessage.text);
		// After an unknown email the reset window stays open for another try.
		Assert.True(Core.viewLogin.resetWindow.activeSelf);
	}

	[Fact]
	public void TheMenuRefreshesTheUserAndWritesTheLabels()
	{
		StartApp();
		SignUp("ann@example.com", "secret", "secret");
		// The drive is posted while the app waits at the picture step, so only the menu's refresh
		// can show it.
		DriveElsewhere(SavedUser().id);
		Tap("LOGIN.skipImageSelection");
		Assert.Equal(42, SavedUser().score);
		Assert.Equal(42, Core.theUser.score);
		Assert.Equal("Ann Lee", Core.userName.text);
		Assert.Equal("ann@example.com", Core.userEmail.text);
		Assert.Equal("42", Core.currentScore.text);
		// One safe session out of one gives "1" session and "100.0" percent. The values 42 and 30
		// come from DriveElsewhere.
		Assert.Equal("1", Core.totalScessions.text);
		Assert.Equal("42", Core.score.text);
		Assert.Equal("30", Core.topMaxSpeed.text);
		Assert.Equal("100.0", Core.percent.text);
	}

	[Fact]
	public void ARestartWithASavedUserShowsTheMenuAndRefreshesThatUser()
	{
		StartApp();
		SignUp("ann@example.com", "secret", "secret");
		DriveElsewhere(SavedUser().id);
		// The restart keeps the stored "user" key, so the app opens the menu without a log-in.
		Engine.Reset();
		StartApp();
		Assert.True(Core.viewMenu.theViewContainers[0].activeInHierarchy);
		Assert.False(Core.viewLogin.gameObject.activeSelf);
		Assert.Equal(42, SavedUser().score);
		Assert.Equal("42", Core.currentScore.text);
	}

	[Fact]
	public void SignOutForgetsTheUserAndTheNextStartShowsTheLogIn()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.signOutAction");
		// Signing out removes the key itself, not just its value.
		Assert.False(PlayerPrefs.HasKey("user"));
		Assert.True(Core.viewLogin.loginOptions.activeInHierarchy);
		Assert.False(Core.viewMenu.gameObject.activeSelf);
		Engine.Reset();
		StartApp();
		// With no saved user, the restart stays on the log-in options.
		Assert.True(Core.viewLogin.loginOptions.activeInHierarchy);
		Assert.False(Core.viewMenu.gameObject.activeSelf);
	}
}
