/*
 * Reward screen tests that cover listing, image caching, detail view, joining, the non-premium
 * screen and server failures. StartPremium buys premium through a billing call that is set to
 * succeed, which the listing requires. Rows gathers only the reward entries under the list
 * container, skipping its title row. Picture turns a loaded texture back into bytes, so the tests
 * can compare what is shown with what is cached in DataDir.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;

public class RewardTests : AppTest
{
	/// <summary>
	/// The rewards logic sits on the third view container of the menu.
	/// </summary>
	communityRewardLogic Rewards { get { return Core.viewMenu.theViewContainers[2].GetComponent<communityRewardLogic>(); } }

	List<GameObject> Rows()
	{
		List<GameObject> rows = new List<GameObject>();
		// Matching on the clone name keeps the theTopTitle(Clone) header out of the reward rows.
		foreach (Transform child in Rewards.listRewardsAvaiableScreen.transform) if (child.gameObject.name == "rewardObjectPrefab(Clone)") rows.Add(child.gameObject);
		return rows;
	}

	static byte[] Picture(UITexture image) { return ((Texture2D)image.mainTexture).EncodeToJPG(); }

	void StartPremium()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		// Marks the next purchase as paid, so joinPremium succeeds without a store.
		NPBinding.Billing.PayNextPurchaseForTest();
		Tap("CODE.joinPremium");
		Assert.True(Core.isPremium);
	}

	[Fact]
	public void PremiumUserListsOpensAndJoinsAReward()
	{
		StartPremium();
		// Writing these bytes before the list opens means the first row must show the cached file
		// instead of downloading one.
		byte[] cached = { 1, 2, 3 };
		File.WriteAllBytes(Path.Combine(DataDir, "reward1.png"), cached);
		Tap("MAINMENU.showRewardsScreen");
		Assert.False(Rewards.waitingScreen.activeSelf);
		Assert.True(Rewards.listRewardsAvaiableScreen.activeInHierarchy);
		Assert.Contains(Rewards.listRewardsAvaiableScreen.transform.Cast<Transform>(), t => t.gameObject.name == "theTopTitle(Clone)");
		List<GameObject> rows = Rows();
		Assert.Equal(new[] { "Safe Driver Gift Card", "Free Car Wash" }, rows.Select(r => r.transform.FindChild("title").GetComponent<UILabel>().text));
		Assert.Equal(cached, Picture(rows[0].GetComponent<imageLoader>().theImage));
		Assert.NotEmpty(Picture(rows[1].GetComponent<imageLoader>().theImage));
		// Loading an image the server lacks must not leave a file behind in the cache.
		rows[0].GetComponent<imageLoader>().loadImage(Server + "/images/gone.png");
		Settle();
		Assert.False(File.Exists(Path.Combine(DataDir, "gone.png")));

		// Deleting the second image forces the detail view to fetch it again; the comparison below
		// checks it was re-saved and shown.
		File.Delete(Path.Combine(DataDir, "reward2.png"));
		Click("rewardObjectPrefab(Clone)", 1);
		Assert.True(Rewards.detailRewardsScreen.activeSelf);
		Assert.False(Rewards.listRewardsAvaiableScreen.activeSelf);
		Assert.Equal("2025-01-01 to 2030-12-31", Rewards.detailDateRange.text);
		Assert.Equal("Free Car Wash", Rewards.detailTitle.text);
		Assert.Equal("Participating locations only.", Rewards.detailLegal.text);
		Assert.StartsWith("Complete ten driving sessions", Rewards.detailDetails.text);
		Assert.True(Rewards.detailImage.gameObject.activeSelf && !Rewards.detailImageLoading.activeSelf);
		Assert.Equal(File.ReadAllBytes(Path.Combine(DataDir, "reward2.png")), Picture(Rewards.detailImage));

		Tap("REWARDS.backButtonRoList");
		Assert.True(Rewards.listRewardsAvaiableScreen.activeSelf);
		Assert.False(Rewards.detailRewardsScreen.activeSelf);
		// The first reward's detail image still comes from the cached bytes.
		Click("rewardObjectPrefab(Clone)", 0);
		Assert.Equal(cached, Picture(Rewards.detailImage));

		Tap("REWARDS.joinActiveReward");
		Assert.Contains("acceptReward", Sounds);
		Assert.True(Rewards.singleRewardScreen.activeSelf);
		Assert.False(Rewards.listRewardsAvaiableScreen.activeSelf || Rewards.waitingScreen.activeSelf);
		Assert.Equal("Safe Driver Gift Card", Rewards.activeTitle.text);

		// Leaving and returning goes straight to the joined reward instead of the list.
		Tap("MAINMENU.showHomeScreen");
		Tap("MAINMENU.showRewardsScreen");
		Assert.True(Rewards.singleRewardScreen.activeSelf);
		Assert.False(Rewards.listRewardsAvaiableScreen.activeSelf);
		Assert.Equal("No purchase necessary. One entry per member.", Rewards.activeLegal.text);
	}

	[Fact]
	public void NonPremiumUserSeesTheNonPremiumScreenOnly()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("MAINMENU.showRewardsScreen");
		Assert.True(Rewards.nonPremiumScreen.activeInHierarchy);
		Assert.False(Rewards.waitingScreen.activeSelf || Rewards.listRewardsAvaiableScreen.activeSelf);
		Assert.False(Core.errorScreen.activeSelf);
	}

	[Fact]
	public void RefusedUnreachableOrNonJsonReplyShowsTheConnectMessage()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		// This purchase goes through without the test payment, and the rewards request that
		// follows ends on the connect message.
		Tap("CODE.premiumPurchase");
		Tap("MAINMENU.showRewardsScreen");
		Assert.True(Core.errorScreen.activeSelf);
		Assert.Equal("Unable to connect to 10-2 server.  Please make sure WIFI/3G/4F is turned on.", Core.errorMessage.text);

		Tap("CODE.hideErrorMessage");
		// Nothing answers on port 9 of the loopback address, so the request cannot connect.
		serverObjects.SERVERADDRESS = "http://127.0.0.1:9/api/";
		Tap("MAINMENU.showRewardsScreen");
		Assert.True(Core.errorScreen.activeSelf);
		Assert.StartsWith("Unable to connect to 10-2 server.", Core.errorMessage.text);

		Tap("CODE.hideErrorMessage");
		// Pointing the server address at a local file makes the reply an HTML page, which is not
		// JSON.
		File.WriteAllText(Path.Combine(DataDir, "index.php"), "<html>Service Unavailable</html>");
		serverObjects.SERVERADDRESS = "file://" + DataDir + "/";
		Tap("MAINMENU.showRewardsScreen");
		Assert.True(Core.errorScreen.activeSelf);
		Assert.StartsWith("Unable to connect to 10-2 server.", Core.errorMessage.text);
	}
}
