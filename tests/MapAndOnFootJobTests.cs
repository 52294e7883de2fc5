/*
 * Drives the game the way a player would, through the host: button sends, timed waits, taps at
 * world points and press-and-hold drags. It then checks HUD labels, active objects, pending
 * inventory and saved PlayerPrefs. Each test starts on the fresh world and data folder that
 * GameTest makes; Profile restarts on a saved profile, and Play or PlayCity walk in from the map
 * through the intros. Zombie state is read from the VillainAI of a gate's zombie, and Bait is the
 * shared step that makes one notice the hero. Until polls frame by frame, so each timing check
 * passes as soon as its condition holds within the given bound.
 */
using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;

// The jobs of the boot to the map, starting a mission, on foot, zombies, hostages, talking, interactions,
// winning, failing and the survival clock, one test each, played through the host from the map.
public class MapAndOnFootJobTests : GameTest
{
	/// <summary>
	/// Prefix for the map's mission buttons; the index and a child path are appended, so Map +
	/// "0/Title" gives "HUD/FE/MapPanel/Missions/Mission0/Title".
	/// </summary>
	const string Map = "HUD/FE/MapPanel/Missions/Mission";

	/// <summary>
	/// A property, so it is read from Game.gameplay on every use and follows restarts and new
	/// missions.
	/// </summary>
	static Entity Hero => Game.gameplay._mainEntity;

	/// <summary>
	/// The cast throws if the zombie's current AI is not a VillainAI, for example once it has
	/// switched to EatUser, so only call this while the zombie is still hunting.
	/// </summary>
	static VillainAI Villain(Entity zombie) => (VillainAI)zombie.ai.currentAI;

	static string Text(string path) => Get<UILabel>(path).text;

	// Walks to 3 units short of the zombie until it notices the hero; a tap that hits something is tried again.
	bool Bait(Entity zombie)
	{
		for (int i = 0; i < 8; i++)
		{
			// The tap point is 3 units from the zombie toward the hero: a zombie at (0,0,10) and a
			// hero at the origin give a direction of (0,0,-1) and a tap at (0,0,7).
			TapAt(zombie.position + (Hero.position - zombie.position).normalized * 3);
			// Each try waits up to 3 s, which is 180 frames of 0.017 s, so all 8 tries take at
			// most about 24 s before Bait gives false.
			if (Until(() => Villain(zombie).targetEnt == Hero, 3)) return true;
		}
		return false;
	}

	[Fact]
	public void BootShowsTheMapWithProgressMusicAndFacebook()
	{
		// LEVEL 1 unlocks the second mission, and a first-mission best of 2 kills and 2 bullets is
		// saved. Against the aims of 2 kills and 3 bullets, this scores 1 × 2/3 ≈ 0.67, and 5 ×
		// 0.67 floored gives the three stars counted below.
		Profile(("LEVEL", 1), ("CITY_KILLS", 2), ("CITY_BULLETS", 2));
		Assert.IsType<GameState_FE>(Game.state.currentState);
		Assert.Equal("Downtown", Text(Map + "0/Title"));
		Assert.True(Active(Map + "0/Completion"));
		// Counts the active star objects among Star0 to Star4.
		Assert.Equal(3, Enumerable.Range(0, 5).Count(i => Active(Map + "0/Completion/Star" + i)));
		Assert.Equal("Hold Out", Text(Map + "1/Title"));
		// The second mission is unlocked but has no best yet, so neither its lock nor its
		// completion shows.
		Assert.False(Active(Map + "1/Lock") || Active(Map + "1/Completion"));
		Assert.Equal("LOCKED", Text(Map + "2/Title"));
		Assert.True(Active(Map + "2/Lock"));
		AudioSource music = Game.sounds.GetComponent<AudioSource>();
		Assert.True(music.isPlaying && music.clip.name == "FeMusic");
		Assert.True(FB.isAppActivated);
	}

	[Fact]
	public void MapStartsAMissionThroughLoadingAndIntro()
	{
		// With no saved profile the second mission is still locked, so clicking it only plays a
		// grunt and leaves the game on the map.
		Assert.Contains("PlayOneShot ZOMBIE_GRUNT", Do("send " + Map + "1 OnPlayClicked", "wait 0.5"));
		Assert.IsType<GameState_FE>(Game.state.currentState);
		Do("send " + Map + "0 OnPlayClicked");
		// The loading screen replaces the map at once, before any frame has run.
		Assert.True(Active("HUD/Loading") && !Active("HUD/FE"));
		Do("wait 1");
		Assert.Equal("Downtown", Text("HUD/LevelIntro/Title"));
		Assert.StartsWith("A survivor hides", Text("HUD/LevelIntro/Text"));
		// The intro pauses the game by setting timeScale to 0; dismissing it restores 1.
		Assert.Equal(0, Time.timeScale);
		Do("send HUD/LevelIntro Dismiss", "wait 1");
		Assert.False(Active("HUD/LevelIntro") || Active("HUD/Loading"));
		Assert.Equal(1, Time.timeScale);
		Assert.IsType<Gameplay_City>(Game.gameplay);
		Assert.Equal("Find the survivor and tap them to follow you.", Text("HUD/InfoBox/Label"));
	}

	[Fact]
	public void OnFootTheHeroWalksHoldsAndShoots()
	{
		Game.state.GetState<GameState_Running>()._tapEffectPrefab.AddComponent<ParticleCache>();	// a tap effect that carries its cache
		PlayCity();
		Entity hero = Hero, za = ZombieOf("GateA"), zb = ZombieOf("GateB");
		LineRenderer line = Game.gameplay._bulletPath._lineRenderer;
		// The first mission starts with no bullets, so this tap only plays the empty-gun sound and
		// draws no bullet path.
		TapAt(zb.position);
		Assert.Contains("PlayOneShot GUN_EMPTY", Do("wait 1"));
		Assert.False(zb.locomotion.isDead);
		Assert.Equal(Vector3.zero, line.GetPosition(0));
		// After one shot the ammo reads 9, so AddBullets gave 10.
		Do("send HUD/PauseMenu AddBullets");
		TapAt(zb.position);
		Assert.True(Until(() => line.enabled, 2));
		Do("wait 0.3");
		// The hero has turned to face the zombie he shot.
		Assert.True(zb.locomotion.isDead && MathUtil.IsInFront(hero.transform, zb.transform, 0.95f));
		Assert.Equal((1, 9, "x9"), (Pending(InventoryType.KILLS), Pending(InventoryType.AMMO), Text("HUD/InGame/Ammo")));
		TapAt(za.position);
		Do("wait 1");
		Assert.False(za.locomotion.isDead);
		// The shot at the farther zombie still spends a bullet, leaving 8, but kills nothing.
		Assert.Equal((1, 8), (Pending(InventoryType.KILLS), Pending(InventoryType.AMMO)));
		Assert.InRange(line.GetPosition(0).z, 5.7f, 6.3f);
		// A tap on empty ground shows the tap effect and walks the hero to within 0.3 of x = -1.5.
		TapAt(new Vector3(-1.5f, 0, 1));
		Assert.True(Game.gameplay.tapEffect.gameObject.activeSelf);
		Do("wait 1");
		Assert.InRange(hero.position.x, -1.8f, -1.2f);
		// Holding left of the screen centre (400 against 640) for 2 s keeps the hero walking left,
		// past x = -8.
		Do("press 400 360", "wait 2", "release");
		Assert.True(hero.position.x < -8);
	}

	[Fact]
	public void ZombiesWanderChaseLoseAndEatTheHero()
	{
		PlayCity();
		Entity hero = Hero, za = ZombieOf("GateA"), zb = ZombieOf("GateB");
		Vector3 spawned = zb.position;
		Do("wait 2");
		// Without a target the zombie still wanders more than 0.2 in 2 s.
		Assert.True(Vector3.Distance(spawned, zb.position) > 0.2f && Villain(zb).targetEnt == null);
		Assert.True(Bait(zb));
		// Holding toward the top left moves the hero away until the zombie drops him as a target.
		Do("press 0 200");
		Assert.True(Until(() => Villain(zb).targetEnt == null, 12));
		Do("release");
		Assert.True(Bait(zb));
		Assert.True(Until(() => hero.locomotion.isDead, 6));
		Assert.True(Until(() => Villain(zb).targetEnt == null, 1));	// the dead hero is dropped
		Assert.True(zb.zombie.isKiller);
		// Once the hero is dead, the other zombie switches to eating him before the game-over
		// screen shows.
		Assert.True(Until(() => za.ai.currentAI is EatUser, 1));
		Assert.True(Until(() => Active("HUD/GameOver"), 2));
		Assert.Equal("The zombies got you. Keep your distance and shoot first!", Text("HUD/GameOver/Text"));
	}

	[Fact]
	public void HostagesFollowFleeAndAreDelivered()
	{
		PlayCity();
		Entity hostage = Get<Entity>("CITY/Hostage"), zb = ZombieOf("GateB");
		HostageAI ai = hostage.hostage.hostageAI;
		// Tapping one unit above the hostage's position hits its body rather than the ground below
		// it.
		TapAt(hostage.position + Vector3.up);
		Assert.True(ai.targetEnt == Hero && hostage.hostage._followLine.enabled);
		Assert.True(Until(() => Text("HUD/InfoBox/Label") == "Lead the survivor to the safe zone (1 to go).", 2));
		Assert.True(Bait(zb));
		// Walking toward (2,0,0) draws the chasing zombie within 3.8 of the hostage.
		TapAt(new Vector3(2, 0, 0));
		Assert.True(Until(() => MathUtil.Distance_XZ(zb.position, hostage.position) < 3.8f, 4));
		Vector3 from = hostage.position, away = (from - zb.position).normalized;
		// A second tap releases the hostage. With the zombie near, it runs, moving more than 0.3
		// along the away direction within 0.1 s.
		TapAt(hostage.position + Vector3.up);
		Do("wait 0.1");
		Assert.True(ai.targetEnt == null && !hostage.hostage._followLine.enabled);
		Assert.True(Vector3.Dot(hostage.position - from, away) > 0.3f);
		Do("send HUD/PauseMenu AddBullets");
		TapAt(zb.position + Vector3.up);
		Assert.True(Until(() => zb.locomotion.isDead, 2));
		Do("wait 0.5");
		// The hostage is tapped to follow again, then the hero walks via the origin into the safe
		// zone near (-4,0,-3). Delivery sets the hostage's trigger, moves on the mission text, and
		// settles the hostage within 0.5 of (-5,0,-4).
		TapAt(hostage.position + Vector3.up);
		TapAt(Vector3.zero);
		Do("wait 2.5");
		TapAt(new Vector3(-4, 0, -3));
		Assert.True(Until(() => ai.deliveredToTrigger != null, 6));
		Assert.True(Until(() => Text("HUD/InfoBox/Label") == "Clear the street of zombies.", 2));
		Assert.True(Until(() => MathUtil.Distance_XZ(hostage.position, new Vector3(-5, 0, -4)) < 0.5f, 6));
	}

	[Fact]
	public void TalkingShowsLinesAboveTheSpeakerThenGivesControlBack()
	{
		Do("send " + Map + "0 OnPlayClicked", "wait 1");
		Assert.False(Active("HUD/DialogBox"));
		Do("send HUD/LevelIntro Dismiss", "wait 1");
		Assert.Equal("Radio: Anyone out there? A survivor is hiding near the market.", Text("HUD/DialogBox/Label"));
		// The pause button stays hidden while a dialog is open.
		Assert.False(Active("HUD/InGame/Pause"));
		Do("tap 640 360", "tap 640 360");
		Assert.True(Active("HUD/InGame/Pause") && !Active("HUD/DialogBox"));
		Entity survivor = Get<Entity>("CITY/Survivor");
		TapAt(survivor.position);
		Assert.Equal("They came from the north gates!", Text("HUD/DialogBox/Label"));
		// The HUD camera maps pixels around the screen centre.
		Vector3 box = Host.Find("HUD/DialogBox").transform.position, above = Host.ScreenPos(survivor.position + Vector3.up * 1.2f);
		// The box's HUD position plus half the 1280 × 720 screen must land within 2 pixels of the
		// point 1.2 above the survivor.
		Assert.True(Mathf.Abs(box.x + 640 - above.x) < 2 && Mathf.Abs(box.y + 360 - above.y) < 2);
		Vector3 heroAt = Hero.position;
		// During a conversation a tap only advances the line and never moves the hero.
		Do("tap 900 360", "wait 0.5");
		Assert.Equal("Stay behind the wall.", Text("HUD/DialogBox/Label"));
		Assert.Equal(heroAt, Hero.position);
		Do("tap 900 360", "tap 900 360", "wait 1");
		Assert.True(survivor.dialog.isComplete && !Active("HUD/DialogBox"));
		// Once the conversation is complete, the taps at the same point walk the hero right again,
		// by more than 2 units.
		Assert.True(Hero.position.x > heroAt.x + 2);
	}

	[Fact]
	public void InteractionsPickUpUnlockAndExplode()
	{
		PlayCity();
		Entity zb = ZombieOf("GateB");
		Assert.True(Active("HUD/InGame/Key"));
		TapAt(Host.Find("CITY/LockedGate/Icon").transform.position);
		// Without a key the gate's bars stay.
		Assert.True(Active("CITY/LockedGate/Bars"));
		TapAt(new Vector3(0, 0, -7));
		Do("wait 3");
		Assert.InRange(Hero.position.z, -4.6f, -4.2f);	// the bars hold him
		TapAt(Host.Find("CITY/AmmoCrate/Icon").transform.position);
		// The crate gives 5 bullets and then hides its icon.
		Assert.Equal((5, "x5"), (Pending(InventoryType.AMMO), Text("HUD/InGame/Ammo")));
		Assert.False(Active("CITY/AmmoCrate/Icon"));
		TapAt(Get<Entity>("CITY/KeyBox").position);
		Assert.Equal((1, "x1"), (Pending(InventoryType.KEY), Text("HUD/InGame/Key")));
		TapAt(Host.Find("CITY/LockedGate/Icon").transform.position);
		Assert.False(Active("CITY/LockedGate/Bars"));
		// Opening the gate spends the key.
		Assert.Equal((0, "x0"), (Pending(InventoryType.KEY), Text("HUD/InGame/Key")));
		TapAt(Get<Entity>("CITY/Barrel").position);
		Assert.True(Until(() => Host.Find("CITY/Barrel") == null, 2));
		Assert.True(zb.locomotion.isDead);
		// The barrel shot costs one bullet, taking 5 to 4, and the explosion's kill counts toward
		// the mission.
		Assert.Equal((1, 4), (Pending(InventoryType.KILLS), Pending(InventoryType.AMMO)));
		Do("wait 0.5");
		TapAt(new Vector3(0, 0, -7));
		Do("wait 1");
		Assert.InRange(Hero.position.z, -7.1f, -6.5f);	// through the open gate
	}

	[Fact]
	public void WinningShowsLevelCompleteUnlocksAndSaves()
	{
		Profile(("LEVEL", 1), ("CITY_KILLS", 2), ("CITY_BULLETS", 2));
		Play(1);
		// The second mission completes within 10.5 s of closing its dialog, with no more input.
		Do("tap 640 360", "tap 640 360", "wait 10.5");
		Assert.True(Active("HUD/LevelComplete"));
		Do("wait 5");
		Assert.Equal("The rescue team made it.", Text("HUD/LevelComplete/MissionText"));
		// The 2 bullets left are the ammo carried over from the saved first-mission best.
		Assert.Equal(("0", "Ammo left", "2"), (Text("HUD/LevelComplete/KillsStat"), Text("HUD/LevelComplete/BulletsTitle"), Text("HUD/LevelComplete/BulletsStat")));
		Assert.Equal(5, Enumerable.Range(0, 5).Count(i => Active("HUD/LevelComplete/Star" + i)));
		Assert.True(Active("HUD/LevelComplete/BestStamp") && Text("HUD/LevelComplete/BestStamp") == "New best!");
		Assert.True(Active("HUD/LevelComplete/Next") && !Active("HUD/LevelComplete/ToMap") && Active("HUD/LevelComplete/Rate"));
		// The stub's OpenURL only logs, which is what lets the link appear in the command output.
		Assert.Contains("OpenURL market://", Do("send HUD/LevelComplete OnRatePressed"));
		// Winning raises LEVEL to 2 and saves the mission's best as SURVIVAL_BULLETS and
		// SURVIVAL_KILLS.
		Assert.Equal((2, 2, 0), (PlayerPrefs.GetInt("LEVEL"), PlayerPrefs.GetInt("SURVIVAL_BULLETS"), PlayerPrefs.GetInt("SURVIVAL_KILLS")));
		Do("send HUD/LevelComplete PlayNextMission", "wait 1");
		Assert.IsType<Gameplay_Driving>(Game.gameplay);
		Assert.True(Active("HUD/LevelIntro"));
	}

	[Fact]
	public void FailingRestartsWithoutIntroOrQuitsToTheMap()
	{
		PlayCity();
		Assert.True(Bait(ZombieOf("GateB")));
		Assert.True(Until(() => Active("HUD/GameOver"), 8));
		Do("send Game Restart", "wait 1");
		// Restart skips the intro and unpauses the game straight away.
		Assert.False(Active("HUD/GameOver") || Active("HUD/LevelIntro"));
		Assert.Equal(1, Time.timeScale);
		Assert.True(Hero.position == Vector3.zero && !Hero.locomotion.isDead);
		Assert.Equal("Find the survivor and tap them to follow you.", Text("HUD/InfoBox/Label"));
		Do("tap 640 360", "tap 640 360");
		Assert.True(Bait(ZombieOf("GateB")));
		Assert.True(Until(() => Active("HUD/GameOver"), 8));
		Do("send Game QuitToFE", "wait 1");
		Assert.IsType<GameState_FE>(Game.state.currentState);
		Assert.True(Active("HUD/FE/MapPanel") && !Active("HUD/GameOver"));
		Assert.Equal("FeMusic", Game.sounds.GetComponent<AudioSource>().clip.name);
		// Failing saved no progress, so the second mission is still locked.
		Assert.Equal("LOCKED", Text(Map + "1/Title"));
	}

	[Fact]
	public void SurvivalClockRunsOutsideDialogsActivatesAndChains()
	{
		Profile(("LEVEL", 1));
		Play(1);
		// The clock is blank while the opening dialog shows.
		Assert.Equal("", Text("HUD/InGame/Clock"));
		Do("tap 640 360", "tap 640 360", "wait 0.5");
		Assert.Equal("0:05", Text("HUD/InGame/Clock"));
		TapAt(Get<Entity>("SURVIVAL/Survivor").position);
		Do("wait 2");
		// Talking to the survivor stops the clock, so 2 s later it still reads 0:05.
		Assert.Equal("0:05", Text("HUD/InGame/Clock"));
		Do("tap 640 360", "wait 2");
		Assert.Equal("0:03", Text("HUD/InGame/Clock"));
		Assert.False(Active("SURVIVAL/LateGate"));
		Do("wait 1");
		// The late gate switches on at the 3-second mark and brings a zombie with it.
		Assert.True(Active("SURVIVAL/LateGate"));
		Assert.Contains(Game.entities.entities, e => e.zombie != null);
		Do("wait 2.6");
		// After 2.6 s more the clock reads 0:03 again, and the level is not complete.
		Assert.Equal("0:03", Text("HUD/InGame/Clock"));
		Assert.True(Until(() => Text("HUD/InfoBox/Label") == "Almost there, hold out a little longer!", 2));
		Assert.False(Active("HUD/LevelComplete"));
	}
}
