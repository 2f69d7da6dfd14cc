/*
 * Drives the contest screens through taps and clicks on the built scene, while Post sets up users,
 * friendships, drives and contests on the server as other phones would. Helpers find list rows by
 * clone name among a scroller's direct children and read labels from named child parts. Each test
 * starts with StartAs, so the app sees a saved user. A test that switches phones calls
 * Engine.Reset and StartAs again, and the Contests property then finds the new scene's screen.
 * Server state is read back through a fresh log-in rather than from the phone's saved copy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class ContestTests : AppTest
{
	/// <summary>
	/// Index 4 is the container that the menu's contests button shows. The lookup runs on every
	/// use, so it follows Core after a restart.
	/// </summary>
	contestDetails Contests { get { return Core.viewMenu.theViewContainers[4].GetComponent<contestDetails>(); } }

	/// <summary>
	/// Only direct children are checked, in transform order, so row order matches the list on
	/// screen. No match gives an empty list.
	/// </summary>
	static List<GameObject> Rows(GameObject scroller, string name)
	{
		List<GameObject> rows = new List<GameObject>();
		foreach (Transform child in scroller.transform) if (child.gameObject.name == name) rows.Add(child.gameObject);
		return rows;
	}

	/// <summary>
	/// FindChild looks among the row's direct children. A missing part gives null, and the
	/// .gameObject access then throws and fails the test.
	/// </summary>
	static GameObject Part(GameObject row, string name) { return row.transform.FindChild(name).gameObject; }
	static string Text(GameObject row, string name) { return Part(row, name).GetComponent<UILabel>().text; }

	/// <summary>
	/// The request goes from a to b's email, and then b accepts naming a. The acceptance needs the
	/// request to exist first.
	/// </summary>
	void Befriend(playerObject a, playerObject b)
	{
		Post("action", "addFriend", "id", a.id.ToString(), "email", b.email);
		Post("action", "acceptFriend", "id", b.id.ToString(), "otherid", a.id.ToString());
	}

	/// <summary>
	/// NewUser gives every account the password "pw", so this log-in returns the server's current
	/// copy of the user.
	/// </summary>
	playerObject OnServer(playerObject u) { return Post("action", "login", "email", u.email, "password", "pw").user; }

	void OpenNewContest(playerObject user)
	{
		StartAs(user);
		Tap("MAINMENU.showContestsScreen");
		Tap("CONTESTS.showNewContestScreen");
	}

	[Fact]
	public void ContestCreatedWithTwoFriendsIsAcceptedByOneAndRanked()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee"), bob = NewUser("bob@example.com", "Bob Ray"), cy = NewUser("cy@example.com", "Cy Fox");
		Befriend(ann, bob);
		Befriend(ann, cy);
		StartAs(ann);
		Tap("MAINMENU.showContestsScreen");
		// The slide's target is set before the new-contest screen opens, so the position check
		// below shows that the container moved to exactly this target.
		TweenPosition slide = Contests.theDetailScreenContainer.GetComponent<TweenPosition>();
		slide.to = new Vector3(-720, 0, 0);
		Tap("CONTESTS.showNewContestScreen");
		Assert.Equal(-720, Contests.theDetailScreenContainer.transform.localPosition.x);
		List<GameObject> friends = Rows(Contests.FriendsScrollerNewContest, "friendPrefabList(Clone)");
		Assert.Equal(new[] { "Bob Ray", "Cy Fox" }, friends.Select(f => Text(f, "USERNAME")));
		Assert.All(friends, f => Assert.True(f.GetComponent<friendContainerScript>().addButton.activeSelf));
		Assert.Equal("30", Contests.daysInContest.text);

		// Both friends are picked, so the posted contest shows two member icons.
		Click("addButton");
		Click("addButton");
		Enter("CONTESTS.descriptionForContestNew", "Safest week");
		Tap("CONTESTS.postNewContest");
		// Posting slides the container back to the tween's start.
		Assert.Equal(slide.from.x, Contests.theDetailScreenContainer.transform.localPosition.x);
		GameObject row = Rows(Contests.ContestScroller, "contestListObject(Clone)").Single();
		Assert.Equal(new[] { "Ann Lee", "Safest week", "30 days" }, new[] { Text(row, "USERNAME"), Text(row, "details"), Text(row, "days") });
		// Two invitees light ICON1 and ICON2. The owner's own row has no accept button and no
		// overflow marker.
		Assert.True(Part(row, "ICON1").activeSelf && Part(row, "ICON2").activeSelf);
		Assert.False(Part(row, "ICON3").activeSelf || Part(row, "more").activeSelf || Part(row, "addButton").activeSelf);
		playerObject saved = OnServer(ann);
		// The third item of the first achievement list reads 1 once the contest exists on the
		// server.
		saved.checkAchievementObject();
		Assert.Equal(1, saved.theAchievements.theList[0].items[2]);

		// The invited friend's own phone.
		Engine.Reset();
		StartAs(bob);
		Tap("MAINMENU.showContestsScreen");
		Assert.True(Part(Rows(Contests.ContestScroller, "contestListObject(Clone)").Single(), "addButton").activeSelf);
		Click("addButton");
		Assert.Contains("acceptReward", Sounds);
		Assert.False(Part(Rows(Contests.ContestScroller, "contestListObject(Clone)").Single(), "addButton").activeSelf);
		Assert.Equal(1, OnServer(bob).activeContest[0].accepted);

		// A one-session safe drive for Bob with score 50 and top speed 88. getPointsNow below
		// pulls it into the app before the contests screen is drawn again.
		Post("action", "startAction", "id", bob.id.ToString());
		Post("action", "endAction", "id", bob.id.ToString(), "session", "1", "success", "1", "score", "50", "maxSpeed", "88");
		Tap("CODE.getPointsNow");
		Tap("MAINMENU.showContestsScreen");
		Click("contestListObject(Clone)");
		Assert.True(Contests.contestDetailsScreen.activeSelf);
		Assert.Equal("30", Contests.theContestDetailsDay.text);
		// The end date is today plus the 30 contest days, in invariant yyyy-MM-dd.
		Assert.Equal(DateTime.Today.AddDays(30).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), Contests.theContestEndDate.text);
		Assert.Equal("Safest week", Contests.theContestDetailsInfo.text);
		Assert.Equal("Ann Lee", Text(Contests.friendOnContestOwner, "USERNAME"));
		List<GameObject> ranks = Rows(Contests.ContestScrollerDetail, "RankObject(Clone)");
		// Bob, the only one who drove, ranks first, and the other rows keep Ann and then Cy.
		Assert.Equal(new[] { "Bob Ray", "Ann Lee", "Cy Fox" }, ranks.Select(r => Text(r, "USERNAME")));
		// One safe session out of one gives "100.0", and the other values echo the drive posted
		// above.
		Assert.Equal(new[] { "100.0", "88", "50", "00:00", "1", "1" },
			new[] { "percentAmount", "maxSpeed", "score", "driveTime", "sessionCount", "rank" }.Select(n => Text(ranks[0], n)));
		Assert.Equal(1, Part(ranks[0], "BADGE").GetComponent<badgeLogic>().theCount);
		// Members without a drive show "NA". Only Cy, who never accepted, is marked pending; Ann,
		// the owner, is not.
		Assert.Equal(new[] { "1", "NA", "NA" }, ranks.Select(r => Text(r, "rank")));
		Assert.Equal(new[] { false, false, true }, ranks.Select(r => Part(r, "pending").activeSelf));
	}

	[Fact]
	public void ListingShowsSixIconsAndMoreTheAcceptButtonAndPastContests()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		List<playerObject> others = Enumerable.Range(1, 7).Select(i => NewUser("m" + i + "@example.com", "Member " + i)).ToList();
		// Builds {"members":[{"id":…},…]} with one object per invitee, seven in all.
		string members = "{\"members\":[" + string.Join(",", others.Select(o => "{\"id\":" + o.id + "}")) + "]}";
		Post("action", "newContest", "id", ann.id.ToString(), "days", "10", "description", "Big one", "members", members);
		StartAs(others[0]);
		Tap("MAINMENU.showContestsScreen");
		GameObject row = Rows(Contests.ContestScroller, "contestListObject(Clone)").Single();
		Assert.Equal(new[] { "Ann Lee", "Big one", "10 days" }, new[] { Text(row, "USERNAME"), Text(row, "details"), Text(row, "days") });
		// Seven invitees fill all six icons and turn on "more". others[0] has not accepted yet, so
		// the accept button shows.
		Assert.All(Enumerable.Range(1, 6), i => Assert.True(Part(row, "ICON" + i).activeSelf));
		Assert.True(Part(row, "more").activeSelf && Part(row, "addButton").activeSelf);

		// Moves the contest into history on the phone only; the server is not told.
		Core.theUser.historyContest = Core.theUser.activeContest;
		Core.theUser.activeContest = new List<contestObject>();
		Tap("MAINMENU.showContestsScreen");
		// Both section titles appear even though the active list is now empty.
		Assert.Equal(new[] { "Active Contest(s)", "Past Contest(s)" }, Rows(Contests.ContestScroller, "titleObject(Clone)").Select(t => t.GetComponent<UILabel>().text));
		Assert.False(Part(Rows(Contests.ContestScroller, "contestListObject(Clone)").Single(), "addButton").activeSelf);
		Click("contestListObject(Clone)");
		Assert.Equal("Big one", Contests.theContestDetailsInfo.text);
		// There are eight ranking rows: the owner plus seven members.
		Assert.Equal(8, Rows(Contests.ContestScrollerDetail, "RankObject(Clone)").Count);
	}

	[Fact]
	public void DaysStayWithinOneTo31()
	{
		OpenNewContest(NewUser("ann@example.com", "Ann Lee"));
		// Sounds from opening the screens are dropped, so only day-button clicks are counted.
		Sounds.Clear();
		Contests.addDay();
		Contests.addDay();
		// Starting at 30, the first addDay reaches 31 and the second is held at the cap.
		Assert.Equal("31", Contests.daysInContest.text);
		for (int i = 0; i < 31; i++) Contests.subDay();
		Assert.Equal("1", Contests.daysInContest.text);
		// Only presses that change the value make a click: one add (30 to 31) plus 30 subtractions
		// (31 to 1). The held add and the last, held subtraction make none.
		Assert.Equal(31, Sounds.Count(s => s == "click"));
	}

	[Fact]
	public void ShortDescriptionOrNoFriendPickedIsNotPosted()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		Befriend(ann, NewUser("bob@example.com", "Bob Ray"));
		OpenNewContest(ann);
		Click("addButton");
		Enter("CONTESTS.descriptionForContestNew", "x");
		Tap("CONTESTS.postNewContest");
		// With a friend picked, the one-letter description is what gets refused.
		Assert.True(Core.errorScreen.activeSelf);
		Assert.Equal("Please enter in a valid contest description", Core.errorMessage.text);
		// The message is closed so that the next refusal can be read on its own.
		Tap("CODE.hideErrorMessage");
		Click("removeButton");
		Enter("CONTESTS.descriptionForContestNew", "Safest week");
		Tap("CONTESTS.postNewContest");
		Assert.Equal("Please select at least one friend", Core.errorMessage.text);
		// Neither refused attempt reached the server.
		Assert.Empty(OnServer(ann).activeContest);
	}

	[Fact]
	public void BackFromAddingAFriendKeepsThePicks()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		Befriend(ann, NewUser("bob@example.com", "Bob Ray"));
		OpenNewContest(ann);
		Click("addButton");
		// Cy becomes a friend on the server while the new-contest screen is open, and getPointsNow
		// loads that into the app.
		Befriend(ann, NewUser("cy@example.com", "Cy Fox"));
		Tap("CODE.getPointsNow");
		// Reopened with the argument "true", the list gains Cy while Bob's pick stays.
		Tap("MAINMENU.showContestsScreen", "true");
		List<friendContainerScript> rows = Rows(Contests.FriendsScrollerNewContest, "friendPrefabList(Clone)").Select(r => r.GetComponent<friendContainerScript>()).ToList();
		Assert.Equal(new[] { "Bob Ray", "Cy Fox" }, rows.Select(r => Text(r.gameObject, "USERNAME")));
		Assert.True(rows[0].removeButton.activeSelf && rows[1].addButton.activeSelf);
	}

	[Fact]
	public void CreateContestButtonAndFriendlyContestScreens()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.createContest");
		// The create-contest button only shows this message.
		Assert.Equal("Contest are undergoing changes on server, please try again later.", Core.errorMessage.text);
		Tap("CODE.showFriendlyContestWindow");
		friendlyContest window = Core.friendlyContestWindow.GetComponent<friendlyContest>();
		// The two friendly-contest screens exclude each other: showing one hides the other.
		Tap("friendlyContestWindow.showActive");
		Assert.True(window.activeScreen.activeSelf && !window.createNewScreen.activeSelf);
		Tap("friendlyContestWindow.showNew");
		Assert.True(window.createNewScreen.activeSelf && !window.activeScreen.activeSelf);
	}
}
