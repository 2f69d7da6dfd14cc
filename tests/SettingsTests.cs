/*
 * Exercises the settings screen and the profile picture. This covers editing name and phone,
 * toggling features, friend requests, contact invitations and family members, and checks the
 * premium-only parts for a non-premium user. Setup and checks go to the server directly: Premium
 * sets the flag before the app starts, and OnServer reads an account by id. Picked files are
 * written into the data folder, and the picture test compares their text with the cached file and
 * with the bytes a texture encodes. AssertMessage checks and closes each message, so later steps
 * see a clear screen.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class SettingsTests : AppTest
{
	accountDetails Account { get { return Core.viewMenu.theViewContainers[3].GetComponent<accountDetails>(); } }

	playerObject OnServer(int id)
	{
		// Looked up by id with no password, so any account can be read.
		return Post("action", "getDrivingPoints", "id", id.ToString()).user;
	}

	bool LabelShown(string text)
	{
		// Matches any active object that has a label with exactly this text, wherever it sits.
		return Engine.Objects.Any(o => o.activeInHierarchy && o.GetComponents<UILabel>().Any(l => l.text == text));
	}

	playerObject Premium(playerObject user)
	{
		// The server's reply already carries the premium flag, so starting with it makes the app
		// begin as premium.
		return Post("action", "setPremium", "id", user.id.ToString()).user;
	}

	string Picture(string name, string content)
	{
		string path = Path.Combine(DataDir, name);
		// The text becomes the picked file's content, so later checks can compare it as text.
		File.WriteAllText(path, content);
		return path;
	}

	string Bytes(UITexture image)
	{
		// The texture's JPG bytes, read as UTF-8, are compared with the text written to the file.
		return System.Text.Encoding.UTF8.GetString(((Texture2D)image.mainTexture).EncodeToJPG());
	}

	void AssertMessage(string text)
	{
		Assert.True(Core.errorScreen.activeSelf);
		Assert.Equal(text, Core.errorMessage.text);
		// Closing the message keeps it from hiding the next refusal.
		Tap("CODE.hideErrorMessage");
	}

	void OpenSettings(playerObject user)
	{
		StartAs(user);
		Tap("MAINMENU.showAccountScreen");
	}

	[Fact]
	public void PictureIsUploadedAndLoadedFromTheCacheNextTime()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.profileImage");
		// With no file picked, the tap saves no picture.
		Assert.Equal("", SavedUser().image);

		MediaLibrary.PickedFile = Picture("pick.jpg", "JPEG-one");
		Tap("CODE.profileImage");
		string image = SavedUser().image;
		Assert.StartsWith(Server + "/images/", image);
		// The cached copy is named by the last part of the picture's URL.
		string cached = Path.Combine(DataDir, image.Substring(image.LastIndexOf('/') + 1));
		Assert.Equal("JPEG-one", File.ReadAllText(cached));
		Assert.Equal("JPEG-one", Bytes(Core.theProfileImage));
		Assert.Equal("JPEG-one", Bytes(Core.theSideImage));

		// Changing the cache before the restart shows that the app loads the picture from it, not
		// from the server.
		File.WriteAllText(cached, "JPEG-cached");
		playerObject user = SavedUser();
		Engine.Reset();
		StartAs(user);
		Assert.Equal("JPEG-cached", Bytes(Core.theProfileImage));
	}

	[Fact]
	public void LogInPictureIsUploadedWhenAccepted()
	{
		NewUser("ann@example.com", "Ann Lee");
		StartApp();
		Enter("LOGIN.loginEmail", "ann@example.com");
		Enter("LOGIN.loginPass", "pw");
		Tap("LOGIN.submitLogin");
		Tap("CODE.profileLoginImage");
		Tap("LOGIN.acceptImageNow");
		// Accepting before a picture is picked is refused.
		Assert.Equal("Please select an image to accept.", Core.viewLogin.errorMessage.text);

		MediaLibrary.PickedFile = Picture("pick.jpg", "JPEG-one");
		Tap("CODE.profileLoginImage");
		Tap("LOGIN.acceptImageNow");
		Assert.True(Core.viewMenu.gameObject.activeInHierarchy);
		Assert.StartsWith(Server + "/images/", SavedUser().image);
	}

	[Fact]
	public void ProfileUpdateSavesTheNameAndPhone()
	{
		OpenSettings(NewUser("ann@example.com", "Ann Lee"));
		Assert.Equal("Ann Lee", Account.fullName.value);
		Assert.Equal("5551234567", Account.phone.value);
		Enter("SETTINGS.fullName", "Ann Smith");
		Enter("SETTINGS.phone", "5559876543");
		Tap("SETTINGS.updateSettings");

		Assert.Equal("Ann Smith", OnServer(Core.theUser.id).fullName);
		Assert.Equal("5559876543", SavedUser().phone);
		Assert.Equal("Ann Smith", Core.userName.text);
		// Contains is used rather than Equal because the achievement string holds more than this
		// list. The fourth item is set by the profile update.
		Assert.Contains("{\"items\":[0,0,0,1,0,0]}", OnServer(Core.theUser.id).achievement);
	}

	[Fact]
	public void ProfileUpdateRefusesAnEmptyNameOrAPhoneNotTenLong()
	{
		OpenSettings(NewUser("ann@example.com", "Ann Lee"));
		Enter("SETTINGS.fullName", "");
		Tap("SETTINGS.updateSettings");
		AssertMessage("Please enter your name.");
		Enter("SETTINGS.fullName", "Ann Smith");
		// Nine digits, one short of the ten required.
		Enter("SETTINGS.phone", "555123456");
		Tap("SETTINGS.updateSettings");
		AssertMessage("Please enter a valid phone number  (10 digits).");
		// Neither refused update reached the server.
		Assert.Equal("Ann Lee", OnServer(Core.theUser.id).fullName);
	}

	[Fact]
	public void FeaturesAreSavedWhenTheScreenCloses()
	{
		OpenSettings(Premium(NewUser("ann@example.com", "Ann Lee")));
		Tap("SETTINGS.showFeatures");
		Assert.Equal("FEATURES", Account.titleOfDetails.text);
		Assert.False(Account.options[2].value);
		Enter("SETTINGS.options[2]", "true");
		// The argument names option index 2 and its field, and the server still holds 0 after it.
		Tap("SETTINGS.updateOption", "2 options[2]");
		Assert.Equal(0, OnServer(Core.theUser.id).option3);
		Tap("SETTINGS.hideDetailScreen");
		// Closing the screen sends the change; options[2] ends up in the server's option3.
		Assert.Equal(1, OnServer(Core.theUser.id).option3);
	}

	[Fact]
	public void FriendRequestIsAcceptedByTheOtherAndRemoved()
	{
		playerObject ann = Premium(NewUser("ann@example.com", "Ann Lee"));
		OpenSettings(NewUser("bob@example.com", "Bob Ray"));
		Tap("SETTINGS.showFriendsScreen");
		Tap("SETTINGS.showAddFriendsScreen");
		// The empty email is refused before any request is sent.
		Tap("SETTINGS.addNewFriend");
		AssertMessage("Please enter an email address");
		Enter("SETTINGS.newEmailFriend", "ann@example.com");
		Tap("SETTINGS.addNewFriend");
		// The add screen is reopened after the first request, and the second request is refused as
		// pending.
		Tap("SETTINGS.showAddFriendsScreen");
		Enter("SETTINGS.newEmailFriend", "ann@example.com");
		Tap("SETTINGS.addNewFriend");
		AssertMessage("A friend request with Ann Lee is already pending.");

		// This is Ann's phone now, with Bob's request waiting, and the settings count shows 1.
		Engine.Reset();
		OpenSettings(ann);
		Assert.Equal("1", Account.accountCount.text);
		Tap("SETTINGS.showFriendsScreen");
		Click("addButton");
		// Bob's server copy lists Ann as his friend after she accepts.
		Assert.Equal("Ann Lee", OnServer(Core.theUser.friends[0].id).friends[0].fullName);
		Assert.True(LabelShown("Friend(s)"));
		Tap("SETTINGS.showAddFriendsScreen");
		Enter("SETTINGS.newEmailFriend", "bob@example.com");
		Tap("SETTINGS.addNewFriend");
		AssertMessage("You are already friends with Bob Ray.");

		// The checkbox is set first, and the click then sends it.
		Enter("theFriendPrefab(Clone).accountability", "true");
		Click("accountability");
		Assert.Equal(1, OnServer(ann.id).friends[0].accountability);
		Click("removeButton");
		AssertMessage("Friend Removed.");
		Assert.Empty(OnServer(ann.id).friends);
		// With no friends left, the placeholder row appears.
		Assert.True(Shown("noFriendsAdd(Clone)"));
	}

	[Fact]
	public void ContactIsInvitedOrRefusedWithoutEmailOrPhone()
	{
		// Two contacts: Carl, with two emails and a phone, and one with neither.
		File.WriteAllText(Path.Combine(DataDir, "contacts.json"), "[{\"FirstName\":\"Carl\",\"LastName\":\"New\",\"EmailIDList\":[\"carl@example.com\",\"c@example.com\"],\"PhoneNumberList\":[\"5550000001\"]},"
			+ "{\"FirstName\":\"No\",\"LastName\":\"Body\"}]");
		OpenSettings(NewUser("bob@example.com", "Bob Ray"));
		Tap("SETTINGS.showFriendsScreen");
		Tap("SETTINGS.showAddFriendsScreen");
		// The OK buttons are indexed in contact order, so 1 is the contact without an email or
		// phone.
		Click("OKBUTTON", 1);
		AssertMessage("No Body does not have an email address or a phone number.");
		Click("OKBUTTON", 0);
		// The invitation uses Carl's first email.
		AssertMessage("carl@example.com is not a member yet; an invitation was sent.");

		invitedPerson invited = OnServer(Core.theUser.id).invited.Single();
		// The invited name joins the first and last names.
		Assert.Equal("Carl New", invited.fullName);
		Assert.Equal("5550000001", invited.phoneNumber);
		Assert.True(LabelShown("carl@example.com"));
		Tap("SETTINGS.showAddFriendsScreen");
		// After the invite, only one OK button is active on the reopened screen.
		Assert.Single(Engine.Objects, o => o.name == "OKBUTTON" && o.activeInHierarchy);
	}

	[Fact]
	public void FamilyMemberIsAddedAndRemovedByAPremiumUser()
	{
		playerObject kid = NewUser("kid@example.com", "Kid Lee");
		OpenSettings(Premium(NewUser("ann@example.com", "Ann Lee")));
		Tap("SETTINGS.showPremiumScreen");
		// A one-letter email is refused before the server is asked.
		Enter("SETTINGS.familyEmailAdd", "k");
		Tap("SETTINGS.addFamilyMember");
		AssertMessage("Please enter a valid email address");
		Enter("SETTINGS.familyEmailAdd", "kid@example.com");
		Tap("SETTINGS.addFamilyMember");

		Assert.True(Account.family1.activeSelf);
		Assert.Equal("Kid Lee", Account.family1.transform.FindChild("USERNAME").GetComponent<UILabel>().text);
		// Adding a family member makes that account premium on the server, and removing it takes
		// premium back.
		Assert.True(OnServer(kid.id).isPremium);
		Click("removeButton");
		Assert.False(Account.family1.activeSelf);
		Assert.False(OnServer(kid.id).isPremium);
		// The removal also clears the phone's saved family list.
		Assert.Empty(SavedUser().linkedFamily);
	}

	[Fact]
	public void PremiumSettingsShowThePremiumMessageToOthers()
	{
		NewUser("kid@example.com", "Kid Lee");
		OpenSettings(NewUser("ann@example.com", "Ann Lee"));
		Tap("SETTINGS.showFeatures");
		// Without premium, the features screen opens the premium message and the detail title does
		// not change.
		Assert.True(Core.premiumMessageWindow.activeSelf);
		Assert.NotEqual("FEATURES", Account.titleOfDetails.text);
		Tap("CODE.hidePremiumMessage");
		Tap("SETTINGS.showPremiumScreen");
		Assert.True(Core.premiumMessageWindow.activeSelf);
		Assert.NotEqual("PREMIUM MEMBERSHIP", Account.titleOfDetails.text);
		// The family field can still be filled in and submitted, but the request is refused.
		Enter("SETTINGS.familyEmailAdd", "kid@example.com");
		Tap("SETTINGS.addFamilyMember");
		AssertMessage("This is a premium feature.");
		Assert.Empty(OnServer(Core.theUser.id).linkedFamily);
	}
}
