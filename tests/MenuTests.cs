/*
 * Checks the main menu. The side panel slides open and shut from the menu button, and each menu
 * entry shows one of eight view containers with its title. The history, achievement and
 * how-it-works screens are also checked against their own buttons. Screens are reached through
 * Core.viewMenu's container list by index, 0 to 7. Page reads a carousel's position from its
 * clipping panel and checks that only the matching circle is red.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : AppTest
{
	menuScreen Menu { get { return Core.viewMenu; } }

	[Fact]
	public void MenuButtonOpensTheSidePanelAndTheNextPressClosesIt()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		// The newContest reply carries the updated user, so the app starts with one active contest
		// and no invited members.
		StartAs(Post("action", "newContest", "id", ann.id.ToString(), "days", "7", "members", "{\"members\":[]}").user);

		Tap("MAINMENU.menuButtonPressed");
		// Open means the base panel sits at x 500 with the overlay shown, and the count label
		// reads that one contest.
		Assert.Equal(500f, Menu.basePanel.transform.localPosition.x);
		Assert.True(Menu.transparentOverlay.activeSelf);
		Assert.Equal("1", Menu.contestActiveNumber.text);

		Tap("MAINMENU.menuButtonPressed");
		Assert.Equal(0f, Menu.basePanel.transform.localPosition.x);
		Assert.False(Menu.transparentOverlay.activeSelf);
	}

	[Theory]
	[InlineData("showHomeScreen", "HOME", 0)]
	[InlineData("showHistoryResultScreen", "RESULTS", 1)]
	[InlineData("showRewardsScreen", "REWARDS", 2)]
	[InlineData("showAccountScreen", "SETTINGS", 3)]
	[InlineData("showContestsScreen", "CONTESTS", 4)]
	[InlineData("showHistoryScreen", "DRIVING HISTORY", 5)]
	[InlineData("showAchievements", "ACHIEVEMENTS", 6)]
	[InlineData("showHowItWorks", "HOW IT WORKS", 7)]
	public void MenuButtonShowsItsScreenOnly(string button, string title, int screen)
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("MAINMENU.menuButtonPressed");
		Tap("MAINMENU." + button);
		Assert.Equal(title, Menu.navBarTitle.text);
		// Exactly the chosen container is active among all eight.
		for (int i = 0; i < 8; i++) Assert.Equal(i == screen, Menu.theViewContainers[i].activeSelf);
		// Picking an entry also closes the side panel.
		Assert.Equal(0f, Menu.basePanel.transform.localPosition.x);
		Assert.False(Menu.transparentOverlay.activeSelf);
	}

	[Fact]
	public void FriendsScreenOpenedFromOutsideClosesToContests()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		accountDetails account = Menu.theViewContainers[3].GetComponent<accountDetails>();
		Tap("MAINMENU.specialAddFriendsScreen");
		Assert.Equal("SETTINGS", Menu.navBarTitle.text);
		Assert.True(account.friendsScreen.activeInHierarchy);
		Assert.Equal("FRIENDS", account.titleOfDetails.text);

		Tap("SETTINGS.hideDetailScreen");
		// When the friends detail was opened from outside settings, closing it lands on contests
		// instead of the settings screen.
		Assert.Equal("CONTESTS", Menu.navBarTitle.text);
		Assert.True(Menu.theViewContainers[4].activeSelf);
		Assert.False(Menu.theViewContainers[3].activeSelf);
	}

	[Fact]
	public void HistoryArrowsStepThroughSixMonthsAndHideAtTheEnds()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		drivingHistoryScreen history = Menu.theViewContainers[5].GetComponent<drivingHistoryScreen>();
		// Read from the saved user before the screen opens, to give the expected month titles.
		historyData[] months = SavedUser().history.ToArray();
		Tap("MAINMENU.showHistoryScreen");
		Assert.Equal(months[0].monthTitle, history.month.text);
		Assert.False(history.rightArrow.activeSelf);
		Assert.True(history.leftArrow.activeSelf);

		// Five presses reach months[5]. The sixth press is held at the last month, where the left
		// arrow hides.
		for (int i = 1; i <= 6; i++) Tap("HISTORY.leftArrowPressed");
		Assert.Equal(months[5].monthTitle, history.month.text);
		Assert.False(history.leftArrow.activeSelf);
		Assert.True(history.rightArrow.activeSelf);

		// Five right presses go back from index 5 to 0, where the right arrow hides.
		for (int i = 1; i <= 5; i++) Tap("HISTORY.rightArrowPressed");
		Assert.Equal(months[0].monthTitle, history.month.text);
		Assert.False(history.rightArrow.activeSelf);
		Assert.True(history.leftArrow.activeSelf);
	}

	[Fact]
	public void SixStarterStepsGiveTheBadgeAnd500PointsOnce()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		StartAs(ann);
		achievementsScreen screen = Menu.theViewContainers[6].GetComponent<achievementsScreen>();
		// A score of 99 is not enough on its own; the later call with 100 completes the stage.
		Core.updateAchivement(coreLogic.achievementType.score, 99);
		coreLogic.achievementType[] steps = { coreLogic.achievementType.drive, coreLogic.achievementType.inviteFriend,
			coreLogic.achievementType.createContest, coreLogic.achievementType.updateProfile, coreLogic.achievementType.preDriving };
		// updateAchivement is called directly rather than by a tap, so Settle runs the frames and
		// checks for errors after each call.
		foreach (coreLogic.achievementType step in steps) { Core.updateAchivement(step); Settle(); }
		Tap("MAINMENU.showAchievements");
		Assert.Equal(0, Core.theUser.achievementPoints);
		Assert.False(screen.achievementBadges[0].unlocked.activeSelf);
		Assert.False(screen.stage1[4].theCheck.activeSelf);
		// At this point stage1[4] is still unchecked while stage1[5] is checked, the badge is
		// locked and no points have been awarded.
		Assert.True(screen.stage1[5].theCheck.activeSelf);

		Core.updateAchivement(coreLogic.achievementType.score, 100);
		Settle();
		Core.updateAchivement(coreLogic.achievementType.drive, 100);
		Settle();
		Tap("MAINMENU.showAchievements");
		Assert.Equal("500", screen.currentPoints.text);
		Assert.True(screen.stage1.All(s => s.theCheck.activeSelf));
		Assert.True(screen.achievementBadges[0].unlocked.activeSelf);
		Assert.True(screen.completeLabel[0].activeSelf);
		Assert.Equal(500, SavedUser().achievementPoints);
		// The 500 points also reach the server's copy.
		Assert.Equal(500, Post("action", "getDrivingPoints", "id", ann.id.ToString()).user.achievementPoints);
	}

	[Fact]
	public void CarouselPageTurnsItsCircleRed()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		achievementsScreen achievements = Menu.theViewContainers[6].GetComponent<achievementsScreen>();
		Tap("MAINMENU.showAchievements");
		// The achievements carousel opens on page 1. Later, redeemPointsButton moves it to page 4
		// and viewBadgets to page 0.
		Assert.Equal(1, Page(achievements.theScroller, achievements.theCircles));
		Tap("ACHIEVEMENTS.gotoIndexPage", "3");
		Assert.Equal(3, Page(achievements.theScroller, achievements.theCircles));
		Tap("ACHIEVEMENTS.redeemPointsButton");
		Assert.Equal(4, Page(achievements.theScroller, achievements.theCircles));
		Tap("ACHIEVEMENTS.viewBadgets");
		Assert.Equal(0, Page(achievements.theScroller, achievements.theCircles));

		howitworks how = Menu.theViewContainers[7].GetComponent<howitworks>();
		Tap("MAINMENU.showHowItWorks");
		Assert.Equal(0, Page(how.theScroller, how.theCircles));
		Tap("HOWITWORKS.gotoIndexPage", "2");
		Assert.Equal(2, Page(how.theScroller, how.theCircles));
	}

	// The page the carousel's panel shows, checked against its one red circle.
	static int Page(UIScrollView scroller, List<GameObject> circles)
	{
		// The page is the panel's clip offset divided by its view width, truncated. For example,
		// an offset of 1440 in a 720-wide view gives page 2.
		int page = (int)(scroller.GetComponent<UIPanel>().clipOffset.x / scroller.GetComponent<UIPanel>().GetViewSize().x);
		// Every circle is checked: red at the page index and white everywhere else.
		for (int i = 0; i < circles.Count; i++) Assert.Equal(i == page ? Color.red : Color.white, circles[i].GetComponent<UITexture>().color);
		return page;
	}
}
