/*
 * Plays the game end to end through the host: Do sends input and messages and waits, TapAt taps
 * the world, and Play starts a mission from the map, while Get, Active and Host.Find read back
 * labels, meters and objects by scene path. The helpers Text, Main, Zombies and Meter are shared
 * by every test and re-read the live scene on each call. Most tests call PlayUnlocked first, so
 * that later missions can be played from any profile. The sync test changes process-wide settings
 * and puts them back in its finally block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The jobs of driving, the chopper, the tank, the endless run, pausing, settings, progress kept over a restart,
// server sync, the camera and the HUD's small parts, each played from the map through the host's input.
public class VehicleMenuAndSyncJobTests : GameTest
{
	/// <summary>
	/// Tests compare this text against exact strings, so any change to the game's wording must also
	/// be made here.
	/// </summary>
	static string Text(string path) => Get<UILabel>(path).text;

	static Entity Main => Game.gameplay._mainEntity;

	/// <summary>
	/// Builds a fresh list on every call and leaves out dead zombies, so Assert.Empty after
	/// shooting means every zombie died.
	/// </summary>
	static List<Entity> Zombies() => Game.entities.entities.Where(e => e.zombie != null && !e.locomotion.isDead).ToList();

	/// <summary>
	/// Depending on the mission this bar tracks the car's damage, the chopper's fuel or the tank's
	/// health.
	/// </summary>
	static UIProgressBar Meter => Get<UIProgressBar>("HUD/InGame/Damage");

	// The settings' "unlock all levels", then the map's mission idx through its intro.
	void PlayUnlocked(int idx)
	{
		// After a profile reset the Endless Run mission shows as LOCKED, so this comes before
		// Play.
		Do("send HUD/FE/Settings UnlockAllLevels");
		Play(idx);
	}

	// The pause menu's +10 bullets, then a tap on each zombie in turn.
	void ShootZombies()
	{
		// The pause menu adds ten bullets, and each zombie shot uses one (see the 8 left after two
		// kills in the chopper test).
		Do("send HUD/PauseMenu AddBullets");
		// Zombies() is evaluated once, so a zombie spawned during the loop is not shot; the
		// half-second wait comes between taps.
		foreach (Entity z in Zombies()) { TapAt(z.position + Vector3.up); Do("wait 0.5"); }
	}

	[Fact]
	public void DrivingSteersSkidsCrashesRunsOverAndWrecks()
	{
		PlayUnlocked(2);
		Entity car = Main;
		// By the end of the intro the car is already moving forward along +z.
		Assert.True(car.position.z > 1 && car.rigidbody.velocity.z > 4);
		Do("press HUD/InGame/LeftTurn", "wait 0.5");
		Assert.True(car.position.x < -0.1f);
		Assert.Equal(1, Host.Find("DRIVING/Car/SkidBL").transform.childCount);
		Assert.Contains("PlayOneShot Screech", output);
		Assert.True(Host.Find("DRIVING/Car/SteeringWheel").transform.localEulerAngles.z > 1);
		Assert.Equal(1, Get<UISprite>("HUD/InGame/LeftTurn/Icon/Arrow").alpha);
		Do("release HUD/InGame/LeftTurn", "wait 0.5");
		// One zombie has been run over during the turn and now counts as a pending kill.
		Assert.Equal(1, Pending(InventoryType.KILLS));
		Assert.Contains("PlayOneShot Crash", Do("wait 1.6"));	// into the left wall: it stops there
		Assert.True(car.position.x > -6.2f && car.rigidbody.velocity.x == 0);
		// Compared to two decimal places.
		Assert.Equal(0.4f, Meter.value, 2);
		Assert.True(Active("CrashFx") && Active("DRIVING/Car/ExhaustFx"));	// the crash effect stays where it hit
		Do("wait 1");	// along the wall into the roadblock
		Assert.Equal("Your car is wrecked.", Text("HUD/GameOver/Text"));
		Assert.True(Active("DRIVING/Car/WreckFx"));
		Assert.Equal(0, Meter.value);
		Assert.Equal(0, Get<UISprite>("HUD/InGame/LeftTurn/Icon/Arrow").alpha);
		Assert.Contains(Engine.roots, g => g.name == "Skid(Clone)");	// skid marks left on the road
		Do("wait 3");
		Assert.DoesNotContain(Engine.roots, g => g.name == "Skid(Clone)");	// each gone 3 s after its slide
	}

	[Fact]
	public void ChopperTakesOffFliesFiresAndRunsOutOfFuel()
	{
		Game.state.GetState<GameState_Running>()._tapEffectPrefab.AddComponent<ParticleCache>();	// a tap effect that carries its cache
		PlayUnlocked(3);
		Entity chopper = Main;
		Do("wait 1");
		Assert.Equal(6, chopper.position.y, 2);	// took off
		Do("press 640 600", "wait 1");	// a finger held up the screen, ahead of it
		Assert.True(Game.gameplay.tapEffect.gameObject.activeSelf);
		Do("release");
		Assert.True(chopper.position.z > 4);
		Assert.InRange(Meter.value, 0.85f, 0.95f);
		// The meter shows the chopper's fuel fraction exactly, so after about two seconds in the
		// air it sits between 0.85 and 0.95.
		Assert.Equal(Meter.value, chopper.chopper.currentFuelPct);
		Do("wait 19");
		Assert.Equal("Out of fuel.", Text("HUD/GameOver/Text"));
		// Restart replays the same mission, which this time is won by shooting both zombies.
		Do("send Game Restart", "wait 1");
		ShootZombies();
		Assert.Equal(2, Pending(InventoryType.KILLS));
		// Ten added bullets minus one per kill: 10 - 2 = 8.
		Assert.Equal(8, Pending(InventoryType.AMMO));
		Do("wait 3");
		Assert.Equal("Fuel left", Text("HUD/LevelComplete/BulletsTitle"));
		// Fuel is shown as a rounded percent, so 0.874 becomes "87%".
		Assert.Equal(Mathf.RoundToInt(Main.chopper.currentFuelPct * 100) + "%", Text("HUD/LevelComplete/BulletsStat"));
	}

	[Fact]
	public void TankDrivesToTapsIsChasedHurtAndShoots()
	{
		PlayUnlocked(4);
		Entity tank = Main;
		TapAt(new Vector3(0, 0, 4));
		Do("wait 1.5");
		// Compared to zero decimal places, which allows for where the tank stops.
		Assert.Equal(4, tank.position.z, 0);	// drove to the tap
		Assert.All(Zombies(), z => Assert.Same(tank, ((VillainAI)z.ai.currentAI).targetEnt));
		// Until polls until the first hit, giving up after its limit of 20.
		Assert.True(Until(() => Meter.value < 1, 20));
		Assert.Equal(0.75f, tank.health._currentHealth);
		Assert.All(Zombies(), z => Assert.True(MathUtil.Distance_XZ(z.position, tank.position) > 1.3f));	// at its side, not inside
		ShootZombies();
		Assert.Empty(Zombies());
		Do("wait 3");
		Assert.Equal("Health", Text("HUD/LevelComplete/BulletsTitle"));
		// Health is shown as a number with no percent sign: 0.75 becomes "75".
		Assert.Equal(Mathf.RoundToInt(tank.health._currentHealth * 100).ToString(), Text("HUD/LevelComplete/BulletsStat"));
	}

	[Fact]
	public void InfiniteLayoutsLeapfrogHarderAndTheCurrentOnesEat()
	{
		PlayUnlocked(5);
		// The scene's own layout plus one clone, leapfrogging each other along z.
		ZombieLayout first = Get<ZombieLayout>("INFINITE/Layout"), second = Get<ZombieLayout>("Layout(Clone)");
		Assert.Empty(first.activeZombies);
		Assert.Single(second.activeZombies);
		Assert.True(Until(() => Game.stats.level == 1, 20));	// the first gate
		Do("wait 2.5");
		Assert.Equal(new Vector3(0, 0, 0), second.transform.position);	// the next layout came forward
		// The layout behind jumped 20 units ahead of the current one.
		Assert.Equal(new Vector3(0, 0, 20), first.transform.position);	// the one behind went ahead, rebuilt for level 1
		Assert.Null(Assert.Single(first.activeZombies).ai.currentAI);	// waiting ahead
		Assert.IsType<VillainAI>(Assert.Single(second.activeZombies).ai.currentAI);	// the current layout's zombie is awake
		Assert.True(Until(() => Game.stats.level == 2, 20));
		Entity hero = Main;
		Assert.True(Until(() => hero.locomotion.isDead, 20));	// caught by the zombie that chased him
		Assert.IsType<EatUser>(Assert.Single(second.activeZombies).ai.currentAI);
		Do("wait 1");
		// One zombie at level 1 and two at level 2, so the count grows with the level.
		Assert.Equal(2, second.activeZombies.Count);	// rebuilt for level 2
		Assert.Equal("They caught you.", Text("HUD/GameOver/Text"));
	}

	[Fact]
	public void PauseStopsTimeBlocksInputResumesRestartsQuitsAndAddsBullets()
	{
		PlayUnlocked(4);
		Entity tank = Main, zombie = Zombies()[0];
		// Saved before pausing so the test can show that nothing moved while paused.
		Vector3 at = tank.position, zat = zombie.position;
		Do("send HUD/PauseMenu Show");
		TapAt(at + Vector3.forward * 4);
		Do("wait 1", "send HUD/PauseMenu AddBullets");
		// The one-second wait runs while paused, yet the zombie stays put because time is stopped.
		Assert.Equal(0, Time.timeScale);
		Assert.Equal(zat, zombie.position);
		Assert.False(Active("HUD/InGame/Pause"));
		// Bullets can still be added from the pause menu.
		Assert.Equal(10, Pending(InventoryType.AMMO));
		Do("send HUD/PauseMenu Hide", "wait 1");
		Assert.Equal(1, Time.timeScale);
		Assert.Equal(at, tank.position);	// the tap while paused was not taken
		Assert.True(Active("HUD/InGame/Pause"));
		Do("send HUD/PauseMenu Show", "send HUD/PauseMenu RestartLevel");
		Assert.Equal("Restart this level?", Text("HUD/ConfirmPopup/Info"));
		Do("send HUD/ConfirmPopup OnDismiss");
		// Dismissing the popup keeps the current run and its entity.
		Assert.Same(tank, Main);
		// Confirming builds a new main entity and sets time back to normal speed.
		Do("send HUD/PauseMenu RestartLevel", "send HUD/ConfirmPopup OnConfirm", "wait 1");
		Assert.NotSame(tank, Main);
		Assert.Equal(1, Time.timeScale);
		Do("send HUD/PauseMenu Show", "send HUD/PauseMenu QuitToFE");
		Assert.Equal("Quit to the map? This level's progress will be lost.", Text("HUD/ConfirmPopup/Info"));
		Do("send HUD/ConfirmPopup OnConfirm", "wait 1");
		Assert.IsType<GameState_FE>(Game.state.currentState);
		Assert.True(Active("HUD/FE/MapPanel"));
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void SettingsOpenCloseResetWithConfirmAndUnlockAll()
	{
		Do("send HUD/FE/Settings Show");
		Assert.True(Active("HUD/FE/Settings"));
		Assert.False(Active("HUD/FE/MapPanel") || Active("HUD/FE/SettingsButton"));
		Do("send HUD/FE/Settings Hide");
		Assert.False(Active("HUD/FE/Settings"));
		Assert.True(Active("HUD/FE/MapPanel") && Active("HUD/FE/SettingsButton"));
		Do("send HUD/FE/Settings Show", "send HUD/FE/Settings UnlockAllLevels");
		Assert.True(Active("HUD/FE/MapPanel"));
		Assert.Equal("Endless Run", Text("HUD/FE/MapPanel/Missions/Mission5/Title"));
		Do("send HUD/FE/Settings Show", "send HUD/FE/Settings ResetProfile");
		Assert.Equal("Reset your profile? All progress will be lost.", Text("HUD/ConfirmPopup/Info"));
		Do("send HUD/ConfirmPopup OnDismiss");
		// Dismissing leaves LEVEL at 6, the value set by unlock-all.
		Assert.Equal(6, Game.stats.GetInventory(InventoryType.LEVEL));
		Do("send HUD/FE/Settings ResetProfile", "send HUD/ConfirmPopup OnConfirm");
		Assert.Equal(0, Game.stats.GetInventory(InventoryType.LEVEL));
		// The reset is also saved to PlayerPrefs; the default of -1 would show that the key was
		// missing.
		Assert.Equal(0, PlayerPrefs.GetInt("LEVEL", -1));
		Assert.True(Active("HUD/FE/MapPanel"));
		Assert.Equal("LOCKED", Text("HUD/FE/MapPanel/Missions/Mission5/Title"));
	}

	[Fact]
	public void ProgressAndBestsSurviveARestartOfTheProgram()
	{
		PlayUnlocked(3);
		ShootZombies();
		Do("wait 4");
		Assert.Equal("New best!", Text("HUD/LevelComplete/BestStamp"));
		// The chopper's best result is stored as remainingHealth in its mission stats.
		int best = Game.stats.GetMissionStats("CHOPPER").remainingHealth;
		Host.Start(dataDir);	// the program again, on the same saved data
		Assert.Equal(6, Game.stats.GetInventory(InventoryType.LEVEL));
		Assert.Equal(best, Game.stats.GetMissionStats("CHOPPER").remainingHealth);
		Assert.True(Active("HUD/FE/MapPanel/Missions/Mission3/Completion"));
		Play(3);
		Do("wait 10");	// less fuel left, fewer stars
		ShootZombies();
		Do("wait 4");
		Assert.Equal("Complete!", Text("HUD/LevelComplete/BestStamp"));
		Host.Start(dataDir);
		Assert.Equal(best, Game.stats.GetMissionStats("CHOPPER").remainingHealth);
	}

	[Fact]
	public void ServerSyncGetsTheUserIdLoadsAndSavesInventories()
	{
		// The server's data lives in the test's data folder, and its Port is read below for the
		// proxy.
		GameServer server = new GameServer(0, Path.Combine(dataDir, "server.json")).Start();
		// The default proxy is shared by the whole process, so it is saved here and restored in
		// finally.
		System.Net.IWebProxy proxy = System.Net.Http.HttpClient.DefaultProxy;
		try
		{
			server.data.Users["1:fb-7"] = 7;	// a Facebook login the server knows
			server.data.Inventories[7] = new Dictionary<string, int> { ["COIN"] = 50, ["AMMO"] = 12, ["HIGH_SCORE"] = 9 };
			// Sends the game's HttpClient requests through the local server.
			System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:" + server.Port);
			Environment.SetEnvironmentVariable("GAME_USE_SERVER", "1");
			Environment.SetEnvironmentVariable("FB_USER_ID", "fb-7");
			Host.Start(dataDir);
			// Cleared right after startup so that only this start sees a login; finally clears it
			// again in case an assert fails first.
			Environment.SetEnvironmentVariable("FB_USER_ID", null);
			Do("wait 0.5");
			Assert.Equal(7, ServerStats.userId);
			Assert.Equal("You", server.data.Names[7]);
			// The local inventories take on the server's values for user 7.
			Assert.Equal(new[] { 50, 12, 9 }, new[] { InventoryType.COIN, InventoryType.AMMO, InventoryType.HIGH_SCORE }.Select(Game.stats.GetInventory));
			Do("send HUD/FE/Settings Show", "send HUD/FE/Settings ResetProfile", "send HUD/ConfirmPopup OnConfirm", "wait 0.5");
			// Confirming the reset sends zeros for every synced inventory to the server.
			Assert.Equal(new[] { 0, 0, 0 }, new[] { "COIN", "AMMO", "HIGH_SCORE" }.Select(k => server.data.Inventories[7][k]));
			server.data.Inventories[7]["COIN"] = 50;
			Host.Start(dataDir);	// nobody signed in
			Do("wait 0.5", "send HUD/FE/Settings ResetProfile", "send HUD/ConfirmPopup OnConfirm", "wait 0.5");
			// With no login the user id stays -1, so the reset below adds no user and leaves the
			// server's 50 coins alone.
			Assert.Equal(-1, ServerStats.userId);
			Assert.Single(server.data.Users);
			Assert.Equal(50, Assert.Single(server.data.Inventories).Value["COIN"]);
		}
		finally
		{
			// Puts back the process-wide environment and proxy so that other tests start clean.
			Environment.SetEnvironmentVariable("GAME_USE_SERVER", null);
			Environment.SetEnvironmentVariable("FB_USER_ID", null);
			System.Net.Http.HttpClient.DefaultProxy = proxy;
			server.Stop();
		}
	}

	[Fact]
	public void CameraLeadsShakesTracksInAndCapturesAPng()
	{
		PlayUnlocked(2);
		CameraController cam = Game.cam;
		Transform pivot = cam.target;
		// The pivot stays 0.8 to 2 units ahead of the car.
		Assert.InRange(pivot.position.z - Main.position.z, 0.8f, 2f);	// leads the moving car
		Vector3 p = pivot.position;
		Do("send DRIVING/CamPivot/Camera TrackInToTarget 1", "wait 1.2");
		// The camera ends up 2 up and 8 back from where the pivot was, and the pivot stops
		// following the car.
		Assert.True(Vector3.Distance(p + new Vector3(0, 2, -8), cam.transform.position) < 0.1f);
		Assert.True(Vector3.Distance(p + Vector3.up * 2, pivot.position) < 0.1f);	// no longer following the car
		Vector3 q = pivot.position;
		Do("send DRIVING/CamPivot/Camera Shake 1 0.75", "wait 0.3");
		Assert.True(Vector3.Distance(q, pivot.position) > 0.05f);
		Do("wait 0.6");
		// Once the shake is over, the pivot returns exactly to where it was.
		Assert.Equal(q, pivot.position);
		Do("send DRIVING/CamPivot/Camera CaptureScreenShot 400,300 TEST");
		// The file name is SCREEN_ followed by the tag passed in the message.
		FileInfo shot = new FileInfo(Path.Combine(dataDir, "Screenshots", "SCREEN_TEST.png"));	// the game's data folder
		Assert.True(shot.Exists && shot.Length > 0);
	}

	[Fact]
	public void SmallComponentsOfTheHud()
	{
		// The pause button hangs from the HUD's top-right anchor.
		Assert.Same(Host.Find("HUD/InGame/Pause").transform, Game.hud.GetAnchor(UIAnchor.Side.TopRight));
		Assert.False(Active("HUD/DebugOnly"));	// disabled in release
		Animator anim = Get<Animator>("HUD/DebugAnim");
		Assert.Equal((int)ActionState.SHOOT_PISTOL, anim.GetInteger("ActionState"));
		// The new action state takes effect after the Space key.
		Do("send HUD/DebugAnim _actionState EAT", "key Space");
		Assert.Equal((int)ActionState.EAT, anim.GetInteger("ActionState"));
		Get<UILabel>("HUD/FE/Status/Coins").text = "";	// a stale label
		Do("send HUD/FE/Status UpdateStatus", "send HUD/Loading SetActive true");
		Assert.Equal("x0", Text("HUD/FE/Status/Coins"));
		// The loading dots take turns, moving on every 0.25 s.
		Assert.True(Active("HUD/Loading/Dot0") && !Active("HUD/Loading/Dot1"));
		Do("wait 0.25");
		Assert.True(Active("HUD/Loading/Dot1") && !Active("HUD/Loading/Dot0"));
		float globe = Host.Find("HUD/FE/Globe").transform.eulerAngles.y, t0 = Time.time;
		Do("send HUD/Loading SetActive false", "send HUD/PauseMenu AddBullets", "send HUD/Fader FadeIn", "send HUD/Fader OnClick",
			"send HUD/PauseMenu SetActive true", "send HUD/Banner Play", "send HUD/AudioSequence Play", "send HUD/InfoPanel Show Hello 1");
		Assert.Equal("x10", Text("HUD/InGame/Ammo"));
		// OnClick is ignored while canClick is false.
		Assert.False(Game.hud.fader.wasClicked);	// the click gate is shut
		// Halfway through the fade, the pause panel's fade and the banner slide.
		Assert.InRange(Get<UISprite>("HUD/Fader").alpha, 0.01f, 0.99f);
		Assert.InRange(Get<UISprite>("HUD/PauseMenu/Panel").alpha, 0.01f, 0.99f);
		Assert.InRange(Host.Find("HUD/Banner/Slide").transform.localPosition.y, -99f, -1f);
		Do("send HUD/Fader canClick true", "send HUD/Fader OnClick", "wait 0.7");
		Assert.True(Game.hud.fader.wasClicked);
		// After 0.7 s the fader, the pause panel and the banner slide have all finished.
		Assert.Equal(1, Get<UISprite>("HUD/Fader").alpha);
		Assert.Equal(1, Get<UISprite>("HUD/PauseMenu/Panel").alpha);
		Assert.Equal(0, Host.Find("HUD/Banner/Slide").transform.localPosition.y);
		Assert.True(Game.sounds.GetComponents<AudioSource>()[1].isPlaying);	// the sequence's second clip, 0.5 s in
		Assert.Equal("Hello", Text("HUD/InfoPanel/Label"));
		// Shown at y 300, then moved to 450 once its one-second lifetime is over.
		Assert.Equal(300, Host.Find("HUD/InfoPanel").transform.localPosition.y);
		Do("wait 1");
		Assert.Equal(450, Host.Find("HUD/InfoPanel").transform.localPosition.y);	// hidden after its lifetime
		// The globe turns at 45 degrees per second.
		Assert.InRange(Host.Find("HUD/FE/Globe").transform.eulerAngles.y - globe - 45 * (Time.time - t0), -0.1f, 0.1f);	// the world map turns
		PlayUnlocked(2);
		Do("send HUD/InfoBox Show false", "send HUD/InfoBox Show true Next");
		// The new text waits until the box has finished hiding.
		Assert.Equal("Run over the zombies on the road.", Text("HUD/InfoBox/Label"));	// hiding, the new text waits
		Do("wait 1");
		Assert.Equal("Next", Text("HUD/InfoBox/Label"));
		Assert.Equal(250, Host.Find("HUD/InfoBox").transform.localPosition.y);
		Do("send HUD/DebugReset ResetGame");
		// The debug reset clears progress and returns to the map, just as the confirmed profile
		// reset does.
		Assert.Equal(0, Game.stats.GetInventory(InventoryType.LEVEL));
		Assert.True(Active("HUD/FE/MapPanel"));
	}
}
