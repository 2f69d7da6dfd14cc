/*
 * Checks the screen the app starts on: the login view and its options without a saved user, or
 * else the menu on its first container titled HOME.
 */
using UnityEngine;
using Xunit;

public class StartTests : AppTest
{
	[Fact]
	public void NoSavedUserShowsTheLogInScreen()
	{
		StartApp();
		Assert.True(Core.viewLogin.gameObject.activeInHierarchy);
		Assert.True(Core.viewLogin.loginOptions.activeInHierarchy);
		// activeSelf tests the object's own flag, not a parent's.
		Assert.False(Core.viewMenu.gameObject.activeSelf);
	}

	[Fact]
	public void SavedUserShowsTheMenu()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Assert.False(Core.viewLogin.gameObject.activeSelf);
		Assert.True(Core.viewMenu.gameObject.activeInHierarchy);
		Assert.True(Core.viewMenu.theViewContainers[0].activeSelf);
		Assert.Equal("HOME", Core.viewMenu.navBarTitle.text);
	}
}
