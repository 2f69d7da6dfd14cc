/*
 * Drive tests that follow a session from the pre-driving checklist through beacon-gated active
 * mode to the result screen. They also check what the server and the locally saved user record
 * afterwards. Each test starts a fresh user through the shared AppTest helpers and simulates the
 * device by setting the beacon signal strength, the GPS fix, and simulated time through
 * Program.Wait and Settle. StartSession shortens the common setup, and Steps reads the achievement
 * JSON that the server stores as a string.
 */
using DeadMosquito.AndroidGoodies;
using Newtonsoft.Json;
using UnityEngine;
using Xunit;

public class DriveTests : AppTest
{
	// Logs in, opens the checklist and ticks the first `ticked` toggles, then starts the session (step 2).
	void StartSession(int ticked)
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.showSafetyWindow");
		for (int i = 0; i < ticked; i++) Core.checkList[i].value = true;
		Tap("CODE.showStep2");
	}

	/// <summary>
	/// Parses the user's achievement string; callers index theList[0].items, where slot 0 is the
	/// drive step and slot 5 the pre-driving step.
	/// </summary>
	static achievements Steps(playerObject user)
	{
		return JsonConvert.DeserializeObject<achievements>(user.achievement);
	}

	[Fact]
	public void AWholeDriveNearTheBeaconEarnsPointsThatTheServerKeeps()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		Tap("CODE.showSafetyWindow");
		Assert.True(Core.safetyWindow.activeSelf);
		Assert.All(Core.checkList, t => Assert.False(t.value));
		Assert.False(Core.readyToDriveButton.activeSelf);
		// Three ticks must leave the ready button hidden, and only the fourth reveals it, so every
		// checklist item is required.
		for (int i = 0; i < 3; i++) Core.checkList[i].value = true;
		Tap("CODE.CheckMarks");
		Assert.False(Core.readyToDriveButton.activeSelf);
		Core.checkList[3].value = true;
		Tap("CODE.CheckMarks");
		Assert.True(Core.readyToDriveButton.activeSelf);

		Tap("CODE.showStep2");
		Assert.True(Core.step2Window.activeSelf);
		Assert.True(Core.listCompletedIcon.activeSelf);
		Assert.False(Core.listSkippedIcon.activeSelf);
		// A signal of -90 is too weak, so after two waited seconds the app still sits on step 2;
		// the stronger -60 below enters active mode.
		BluetoothLEHardwareInterface.BeaconRSSI = -90;
		Program.Wait(2);
		Assert.True(Core.step2Window.activeSelf);
		Assert.False(Core.activeMode.activeSelf);
		BluetoothLEHardwareInterface.BeaconRSSI = -60;
		Settle();
		Assert.True(Core.activeMode.activeSelf);
		Assert.False(Core.step2Window.activeSelf);
		Assert.Contains("acceptReward", Sounds);

		// The fix speed of 13.4 must come back as a monthly maxSpeed that rounds to 30, so the
		// test pins the app's speed conversion.
		AGGPS.Fix = new AGGPS.Location { Latitude = 40.7, Longitude = -74.0, Speed = 13.4f };
		Program.Wait(6);
		Tap("CODE.TESTMODEENDSESSION");
		Assert.True(Core.resultScreen.activeSelf);
		Assert.False(Core.activeMode.activeSelf);
		int points = int.Parse(Core.resultPointsLabel.text);
		// After about six seconds of driving, the result is only checked to fall within 6 to 8,
		// which allows for timing slack.
		Assert.InRange(points, 6, 8);
		Assert.Equal(0, Core.result_emotes[2].theCount);

		// Reading the server's copy shows that the points were posted, not just displayed locally.
		playerObject user = Post("action", "getDrivingPoints", "userID", SavedUser().id.ToString()).user;
		Assert.Equal(1, user.sessions);
		Assert.Equal(points, user.score);
		Assert.Equal(0, user.skipped);
		Assert.Equal(0, user.failed);
		drivingHistoryStats month = user.history[0].stats;
		Assert.Equal(1, month.sessions);
		Assert.Equal(points, month.points);
		Assert.Equal(30, month.maxSpeed, 0);
		Assert.Equal(0, month.icon_warning);
		// The drive step and the pre-driving step are earned.
		Assert.Equal(1, Steps(user).theList[0].items[0]);
		Assert.Equal(1, Steps(user).theList[0].items[5]);
		// The saved user and the home labels must agree with the server after the session ends.
		Assert.Equal(points, SavedUser().score);
		Assert.Equal(points.ToString(), Core.currentScore.text);
		Assert.Equal("1", Core.totalScessions.text);
	}

	[Fact]
	public void MovingWithoutTheBeaconInActiveModeSoundsTheAlarmUntilItReturns()
	{
		StartSession(4);
		BluetoothLEHardwareInterface.BeaconRSSI = -60;
		AGGPS.Fix = new AGGPS.Location { Latitude = 40.7, Longitude = -74.0, Speed = 13.4f };
		Settle();
		Assert.True(Core.activeMode.activeSelf);
		Assert.DoesNotContain("DANGER", Sounds);
		// A null signal means the beacon is not seen at all while the GPS still reports movement.
		BluetoothLEHardwareInterface.BeaconRSSI = null;
		Program.Wait(5);
		Assert.Contains("DANGER", Sounds);
		Assert.True(Core.alertMode.activeSelf);
		// Once the beacon is back, both the alert screen and the DANGER sound must stop.
		BluetoothLEHardwareInterface.BeaconRSSI = -60;
		Settle();
		Assert.False(Core.alertMode.activeSelf);
		Assert.False(AudioController.IsPlaying("DANGER"));
		// The five-second post flagged the violation: the points earned so far and 3 more are lost.
		Tap("CODE.TESTMODEENDSESSION");
		Assert.InRange(int.Parse(Core.resultPointsLabel.text), -3, -1);
	}

	[Fact]
	public void MovingWithoutASessionWarnsOnce()
	{
		StartAs(NewUser("ann@example.com", "Ann Lee"));
		// With no session started, movement alone should show the error screen and the alarm.
		AGGPS.Fix = new AGGPS.Location { Latitude = 40.7, Longitude = -74.0, Speed = 13.4f };
		Program.Wait(3);
		Settle();
		Assert.True(Core.errorScreen.activeSelf);
		Assert.Equal("NOT IN SAFE DRIVING MODE!", Core.errorMessage.text);
		Assert.Contains("DANGER", Sounds);
		// After dismissal, six more seconds of movement must not bring the warning back, so it
		// fires only once.
		Tap("CODE.hideErrorMessage");
		Program.Wait(6);
		Settle();
		Assert.False(Core.errorScreen.activeSelf);
		Assert.False(Core.alertMode.activeSelf);
	}

	[Fact]
	public void ASkippedChecklistCountsASkipAndNoPreDrivingStep()
	{
		// Only three of four items are ticked, so step 2 shows the skipped icon instead of the
		// completed one.
		StartSession(3);
		Assert.True(Core.listSkippedIcon.activeSelf);
		Assert.False(Core.listCompletedIcon.activeSelf);
		// Test-mode taps force active mode and end the session without waiting on the beacon.
		Tap("CODE.TESTMODESETACTIVE");
		Tap("CODE.TESTMODEENDSESSION");
		Assert.Equal(1, Core.result_emotes[0].theCount);
		Assert.Equal(1, Core.result_emotes[1].theCount);
		playerObject user = SavedUser();
		Assert.Equal(1, user.skipped);
		Assert.Equal(1, user.success);
		Assert.Equal(1, user.history[0].stats.icon_warning);
		Assert.Equal(1, user.history[0].stats.icon_good);
		Assert.Equal(1f, user.history[0].stats.safePercent);
		// The null-or-empty check comes first, so Steps is only parsed when an achievement string
		// exists.
		Assert.True(string.IsNullOrEmpty(user.achievement) || Steps(user).theList[0].items[5] == 0);
	}

	[Fact]
	public void TheNativeReadyMessageEntersActiveModeFromStep2()
	{
		StartSession(4);
		// A native message with result 1 has the same effect as the beacon reaching -60.
		Tap("CODE.nativeMessage", "{\"result\":1}");
		Assert.True(Core.activeMode.activeSelf);
		Assert.False(Core.step2Window.activeSelf);
		Assert.True(Core.inActiveMode);
		Assert.Contains("acceptReward", Sounds);
	}

	[Fact]
	public void NativeErrorMessagesAndAFailShowAndCount()
	{
		StartSession(4);
		// Result -1 shows a bluetooth message, result 10 shows the message field verbatim, and
		// result 50 reports a failed drive carrying its points, flag and speed.
		Tap("CODE.nativeMessage", "{\"result\":-1}");
		Assert.True(Core.errorScreen.activeSelf);
		Assert.Contains("bluetooth", Core.errorMessage.text);
		Tap("CODE.nativeMessage", "{\"result\":10,\"message\":\"x\"}");
		Assert.Equal("x", Core.errorMessage.text);
		Tap("CODE.nativeMessage", "{\"result\":50,\"points\":3,\"flag\":2,\"speed\":40}");
		Tap("CODE.TESTMODEENDSESSION");
		// The flag value 2 from the native message shows up as a count of 2, and the reported
		// speed of 40 becomes the monthly maxSpeed.
		Assert.Equal(2, Core.result_emotes[2].theCount);
		playerObject user = SavedUser();
		Assert.Equal(1, user.failed);
		Assert.Equal(1, user.history[0].stats.icon_bad);
		Assert.Equal(40, user.history[0].stats.maxSpeed, 0);
	}
}
