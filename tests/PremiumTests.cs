/*
 * Follows the premium purchase from the menu's message window. Without a paid purchase, nothing
 * changes on the server, on the phone or in the settings screen. A purchase made after
 * PayNextPurchaseForTest makes the user premium everywhere.
 */
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class PremiumTests : AppTest
{
	[Fact]
	public void AnUnpaidPurchaseLeavesTheUserNonPremiumAndPostsNothing()
	{
		playerObject ann = NewUser("ann@example.com", "Ann Lee");
		StartAs(ann);
		Tap("CODE.showPremiumMembershipMessage");
		Tap("CODE.joinPremium");
		// An unpaid purchase leaves the message window open.
		Assert.True(Core.premiumMessageWindow.activeSelf);
		Assert.Equal(0, Post("action", "getDrivingPoints", "id", ann.id.ToString()).user.premium);
		Assert.Equal(0, SavedUser().premium);
		Assert.False(Core.isPremium);
		Tap("CODE.hidePremiumMessage");
		Tap("MAINMENU.showAccountScreen");
		accountLogic account = Core.viewMenu.theViewContainers[3].GetComponent<accountLogic>();
		Assert.True(account.nonPremiumScreen.activeSelf);
		Assert.False(account.premiumScreen.activeSelf);
		Tap("SETTINGS.showFeatures");
		Assert.True(Core.premiumMessageWindow.activeSelf);
	}

	[Fact]
	public void APaidPurchaseMakesTheUserPremiumAndShowsThePremiumScreen()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.showPremiumMembershipMessage");
		// Called before joinPremium, so the purchase that joinPremium starts is paid.
		NPBinding.Billing.PayNextPurchaseForTest();
		Tap("CODE.joinPremium");
		Assert.False(Core.premiumMessageWindow.activeSelf);
		Assert.Equal(1, SavedUser().premium);
		Assert.True(Core.theUser.isPremium);
		Assert.True(Core.isPremium);
		Tap("MAINMENU.showAccountScreen");
		accountLogic account = Core.viewMenu.theViewContainers[3].GetComponent<accountLogic>();
		Assert.True(account.premiumScreen.activeSelf);
		Assert.False(account.nonPremiumScreen.activeSelf);
		// A second join after paying is refused.
		Tap("CODE.joinPremium");
		Assert.StartsWith("Already Purchased", Core.errorMessage.text);
	}
}
