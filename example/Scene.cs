// The app's scene, as the engine would load it: the objects, the app's components on them, the
// links between them and the list entries the app indexes. Everything else is filled in by the
// engine stand-in as the code asks for it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the app's scene in code. It makes a CODE object holding coreLogic and cameraManager, a
/// LOGIN object, and a MAINMENU object with eight named view containers. It then puts each screen's
/// component on its container, chosen by index. Each screen gets a link back to coreLogic. Last, it
/// fills the lists that screens read by position: badges, toggles and carousel pages. The Child,
/// Replace, Badge and Carousel helpers make the child objects, swap filled fields for scene links,
/// and build repeated entries.
/// </summary>
public static class Scene
{
	// Builds the scene and returns the CODE object.
	public static GameObject Build()
	{
		GameObject code = new GameObject("CODE");
		coreLogic core = code.AddComponent<coreLogic>();
		cameraManager camera = code.AddComponent<cameraManager>();

		GameObject login = new GameObject("LOGIN");
		loginScreen loginLogic = login.AddComponent<loginScreen>();

		GameObject mainMenu = new GameObject("MAINMENU");
		menuScreen menu = mainMenu.AddComponent<menuScreen>();
		menu.basePanel.GetComponent<TweenPosition>().to = new Vector3(500, 0, 0);
		// The order here sets the container indexes used below: 0 is HOME, 2 is REWARDS, 3 is
		// SETTINGS, and so on up to 7 for HOWITWORKS. Reordering the names moves every screen to
		// the wrong container.
		string[] names = { "HOME", "RESULTS", "REWARDS", "SETTINGS", "CONTESTS", "HISTORY", "ACHIEVEMENTS", "HOWITWORKS" };
		foreach (string name in names)
		{
			GameObject container = Child(mainMenu, name);
			// theViewContainers and theViews grow together, so index i of each refers to the same
			// child.
			menu.theViewContainers.Add(container);
			menu.theViews.Add(container.AddComponent<UIScrollView>());
		}

		communityRewardLogic rewards = menu.theViewContainers[2].AddComponent<communityRewardLogic>();
		GameObject settings = menu.theViewContainers[3];
		sliderScreen slider = settings.AddComponent<sliderScreen>();
		accountDetails account = settings.AddComponent<accountDetails>();
		accountLogic accountPremium = settings.AddComponent<accountLogic>();
		slider.screen = Replace(slider.screen, account.theDetailScreenContainer);
		// The contacts list is its own scroll view on the add-friend screen, not the SETTINGS view it would be filled with.
		account.scrollerViewContacts = Child(account.addFriendScreen, "contacts").AddComponent<UIScrollView>();
		contestDetails contests = menu.theViewContainers[4].AddComponent<contestDetails>();
		drivingHistoryScreen history = menu.theViewContainers[5].AddComponent<drivingHistoryScreen>();
		achievementsScreen achievements = menu.theViewContainers[6].AddComponent<achievementsScreen>();
		howitworks howItWorks = menu.theViewContainers[7].AddComponent<howitworks>();

		core.friendlyContestWindow.AddComponent<friendlyContest>();
		core.errorScreen.AddComponent<errorScreenCenter>();
		// The alert starts hidden.
		core.alertMode.SetActive(false);

		// Every screen's parent link points at the same coreLogic.
		core.viewLogin = loginLogic;
		core.viewMenu = menu;
		core.theAchievementsLogic = achievements;
		camera.theParent = core;
		camera.theLoginScreen = loginLogic;
		camera.theProfileImage = Replace(camera.theProfileImage, core.theProfileImage);
		camera.theSideImage = Replace(camera.theSideImage, core.theSideImage);
		menu.theParent = core;
		rewards.parentLink = core;
		account.theParent = core;
		accountPremium.parentLink = core;
		contests.theParent = core;
		history.theParent = core;
		achievements.theParent = core;

		string[] emoteNames = { "good", "warning", "bad" };
		// Each pass adds one badge under HOME and one under the result screen, so emotes and
		// result_emotes both end up ordered good, warning, bad.
		foreach (string name in emoteNames)
		{
			core.emotes.Add(Badge(menu.theViewContainers[0], name));
			core.result_emotes.Add(Badge(core.resultScreen, name));
		}
		history.good = Badge(history.gameObject, "good");
		history.warning = Badge(history.gameObject, "warning");
		history.bad = Badge(history.gameObject, "bad");
		foreach (string name in new[] { "BADGE", "BADGE_NEG", "BADGE_SKIP" })
		{
			// Only the child objects are wanted here; the returned badges are dropped.
			Badge(contests.RankObject, name);
		}

		// Numbering starts at 1, giving check1 to check4 at list positions 0 to 3.
		for (int i = 1; i <= 4; i++)
		{
			core.checkList.Add(Child(core.safetyWindow, "check" + i).AddComponent<UIToggle>());
		}
		for (int i = 1; i <= 5; i++)
		{
			account.options.Add(Child(account.featureScreen, "option" + i).AddComponent<UIToggle>());
		}
		for (int i = 1; i <= 6; i++)
		{
			achievements.stage1.Add(Child(achievements.gameObject, "step" + i).AddComponent<achievementObject>());
		}
		achievements.achievementBadges.Add(Child(achievements.gameObject, "badge").AddComponent<achievementBadge>());
		achievements.completeLabel.Add(Child(achievements.gameObject, "complete"));

		// Each wrapper needs a parent, because the circles are made under it.
		Carousel(achievements.theWrapper, achievements.theItemsScreens, achievements.theCircles);
		Carousel(howItWorks.theWrapper, howItWorks.theItemsScreens, howItWorks.theCircles);
		return code;
	}

	/// <summary>
	/// The child is parented but gets no component; callers add what they need.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	// The engine stand-in filled the field with an object of its own; the scene's link takes its place.
	static T Replace<T>(T filled, T linked) where T : Component
	{
		Object.Destroy(filled.gameObject);
		return linked;
	}

	/// <summary>
	/// Each badge gets a single "image" child as the only entry in its images list.
	/// </summary>
	static badgeLogic Badge(GameObject parent, string name)
	{
		badgeLogic badge = Child(parent, name).AddComponent<badgeLogic>();
		badge.images.Add(Child(badge.gameObject, "image"));
		return badge;
	}

	static void Carousel(UIWrapContent wrapper, List<UIWidget> pages, List<GameObject> circles)
	{
		// Page i goes under the wrapper and circle i under the wrapper's parent. That makes five
		// matching pairs, with pages[0] paired with circles[0].
		for (int i = 1; i <= 5; i++)
		{
			pages.Add(Child(wrapper.gameObject, "page" + i).AddComponent<UIWidget>());
			circles.Add(Child(wrapper.transform.parent.gameObject, "circle" + i));
		}
	}
}
