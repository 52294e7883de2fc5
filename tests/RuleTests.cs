using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The rules the jobs rest on, each driven through the objects the boot scene and levels join.
public class RuleTests : GameTest
{
	const InventoryType AMMO = InventoryType.AMMO, KILLS = InventoryType.KILLS, KEY = InventoryType.KEY;

	// An object built off, filled, then switched on, so its scripts wake with their fields set.
	static GameObject Built(string name, System.Action<GameObject> fill, Vector3 at = default)
	{
		GameObject g = new GameObject(name);
		g.SetActive(false);
		g.transform.position = at;
		fill(g);
		g.SetActive(true);
		return g;
	}

	[Fact]
	public void MissionBestIsReplacedUnlessFewerStars()
	{
		Stats s = Game.stats;
		// CITY aims for 3 bullets and 2 kills; names match in any case.
		Assert.True(s.SetMissionStats("city", 2, 3, 0));
		Assert.False(s.SetMissionStats("CITY", 1, 3, 0));
		Assert.Equal(2, s.GetMissionStats("City").kills);
		// More bullets than aimed for score no higher, so the same stars again replace the best.
		Assert.True(s.SetMissionStats("City", 2, 5, 0));
		Assert.True(s.SetMissionStats("city", 2, 3, 0));
		Assert.Equal(3, s.GetMissionStats("CITY").remainingBullets);
		// DRIVING aims for 2 kills and 100 health: a score of 0.2 and one of 0 both give the least star.
		Assert.True(s.SetMissionStats("driving", 2, 0, 20));
		Assert.True(s.SetMissionStats("driving", 0, 0, 0));
		Assert.Equal(0, s.GetMissionStats("DRIVING").remainingHealth);
	}

	[Fact]
	public void MapShowsTheStarsOfEachSavedBest()
	{
		Stats s = Game.stats;
		s.SetInventory(InventoryType.LEVEL, 4);
		s.SetMissionStats("DRIVING", 2, 0, 70);  // 0.7: 3.5 stars, floored
		s.SetMissionStats("CHOPPER", 0, 0, 100); // 0, still one star
		s.SaveStatsLocally(true);
		output = Host.Start(dataDir);
		string show = Do("show");
		Assert.Contains("map Mission2 complete, stars 3\n", show);
		Assert.Contains("map Mission3 complete, stars 1\n", show);
		Assert.Contains("map Mission4\n", show);
		Assert.Contains("map Mission5 lock icon\n", show);
	}

	[Fact]
	public void ScoreMultipliesClampedFactorsOfTheSetTargets()
	{
		MissionInfo city = Game.hud.fe._mapPanel.GetMissionInfo("city"), driving = Game.hud.fe._mapPanel.GetMissionInfo("DRIVING");
		Assert.Equal(0.5f, city.CalcScore(3, 1, 0), 4);
		Assert.Equal(1f, city.CalcScore(9, 5, 0), 4);
		Assert.Equal(0f, city.CalcScore(-1, 2, 0), 4);
		Assert.Equal(0.25f, driving.CalcScore(0, 1, 50), 4);
		Assert.Equal(1f, Game.hud.fe._mapPanel.GetMissionInfo("INFINITE").CalcScore(0, 0, 0), 4);
	}

	[Fact]
	public void StateMachineReentersTheCurrentStateAndRejectsUnknownOnes()
	{
		Play(0);
		Gameplay first = Game.gameplay;
		GameState chase = Game.state.currentState;
		// End, run when the state exits, destroys what the level handed over for mission complete.
		GameObject handed = new GameObject("Handed");
		handed.transform.parent = Game.hud.transform;
		first._forMissionComplete.Add(handed.transform);
		Game.state.SetState(GameStateID.GameState_ZombieChase);
		Assert.Same(chase, Game.state.currentState);
		Assert.True(chase.enabled);
		Assert.True(Active("HUD/Loading"));
		Do("wait 1");
		Assert.True(handed == null);
		Assert.True(Game.gameplay != null && Game.gameplay != first);
		Assert.False(Active("HUD/Loading"));

		Assert.Throws<KeyNotFoundException>(() => Game.state.SetState((GameStateID)99));
		Assert.Throws<KeyNotFoundException>(() => Game.state.GetState<GameState>());
		Assert.Same(chase, Game.state.currentState);
	}

	static Entity Npc(AiType type, Vector3 at) => Built("Npc", g => { g.AddComponent<AiManager>()._aiType = type; g.AddComponent<Entity>(); }, at).GetComponent<Entity>();

	[Fact]
	public void SettingTheCurrentAiAgainKeepsItRunning()
	{
		PlayCity();
		Entity zombie = ZombieOf("GateA");
		zombie.ai.currentAI.StartWandering();
		BaseAI wandering = zombie.ai.currentAI;
		wandering.StartWandering();
		Vector3 from = zombie.position;
		Do("wait 6");
		Assert.True(wandering.enabled && zombie.ai.currentAI == wandering);
		Assert.NotEqual(from, zombie.position);
	}

	[Fact]
	public void AHostageLeftBehindStopsFollowingAndWanders()
	{
		PlayCity();
		Entity hostage = Get<Entity>("CITY/Hostage"), hero = Game.gameplay._mainEntity;
		TapAt(hostage.position + Vector3.up);
		Assert.Contains(hostage, hero.followers);
		Do("press 400 360", "wait 30", "release");	// the hero walks faster than the hostage, out of its sight
		Assert.True(hostage.hostage.hostageAI.targetEnt == null && !hostage.hostage._followLine.enabled);
		Assert.DoesNotContain(hostage, hero.followers);
		Vector3 from = hostage.position;
		Do("wait 6");
		Assert.NotEqual(from, hostage.position);
	}

	[Fact]
	public void ClosestOfAiTypeIsTheNearestWithinRangeOnTheGround()
	{
		// Built on the map, where no frame runs their AI.
		Entity high = Npc(AiType.VILLAIN, new Vector3(0, 5, 3)), far = Npc(AiType.VILLAIN, new Vector3(4, 0, 0));
		Npc(AiType.HOSTAGE, new Vector3(1, 0, 0));
		EntityManager em = Game.entities;
		Assert.Same(high, em.GetClosestOfAiType(AiType.VILLAIN, Vector3.zero, 5));
		Assert.Same(high, em.GetClosestOfAiType(AiType.VILLAIN, Vector3.zero, 3));
		Assert.Null(em.GetClosestOfAiType(AiType.VILLAIN, Vector3.zero, 2.9f));
		Assert.Same(far, em.GetClosestOfAiType(AiType.VILLAIN, new Vector3(100, 0, 0), -1));
		Assert.Null(em.GetClosestOfAiType(AiType.USER, Vector3.zero, -1));
		Object.DestroyImmediate(high.gameObject);
		Assert.Same(far, em.GetClosestOfAiType(AiType.VILLAIN, Vector3.zero, 5));
	}

	[Fact]
	public void AZombieDoesNotChaseThroughAWall()
	{
		PlayCity();
		Entity zombie = ZombieOf("GateA");
		// The hero just before the city's wall, the zombie just behind it, well within its notice range.
		Game.gameplay._mainEntity.transform.position = new Vector3(-3, 0, 5.2f);
		zombie.transform.position = new Vector3(-3, 0, 7);
		Do("wait 1");
		Assert.Null(((VillainAI)zombie.ai.currentAI).targetEnt);
	}

	[Fact]
	public void SpawnGateKeepsBothCapsAndRespawnsAfterADeath()
	{
		GameObject prefab = Engine.Prefab(Built("Walker", g => g.AddComponent<Entity>()));
		SpawnGate gate = Built("Gate", g => g.Add<SpawnGate>(s =>
		{
			s._prefabs.Add(prefab);
			s._maxActiveChildren = 2;
			s._maxChildren = 4;
			s._respawnDelay = new Vector2(0.1f, 0.2f);
		})).GetComponent<SpawnGate>();
		int Alive() => Game.entities.entities.Count(e => e.name == "Walker(Clone)");
		Engine.Frame();
		Assert.Equal((2, 2, 2), (gate.children.Count, Alive(), gate.numUnspawned));
		Object.Destroy(gate.children[0]);
		Engine.Run(1);
		Assert.Equal((2, 2, 1), (gate.children.Count, Alive(), gate.numUnspawned));
		foreach (GameObject c in gate.children.ToArray()) Object.Destroy(c);
		Engine.Frame();
		Assert.Equal(0, Alive());
		Engine.Run(1);
		Assert.Equal((1, 1, 0), (gate.children.Count, Alive(), gate.numUnspawned));
		Object.Destroy(gate.children[0]);
		Engine.Run(1);
		Assert.Equal((0, 0), (gate.children.Count, Alive()));
	}

	static Mission Deliver(string tag, DeliveryTrigger t) =>
		new Mission { _missionTag = tag, _pendingGoals = { new MissionGoal { _type = MissionGoal.eType.DELIVERIES, _deliveryTrigger = t } } };

	[Fact]
	public void DeliveryCountsEachAllowedFollowerOnceAndCompletesOnce()
	{
		Play(0);
		Entity hero = Game.gameplay._mainEntity, h1 = Host.Find("CITY/Hostage").GetComponent<Entity>();
		Entity[] more = Enumerable.Range(0, 3).Select(i => ((GameObject)Object.Instantiate(h1.gameObject, new Vector3(1 + i, 0, 2), Quaternion.identity)).GetComponent<Entity>()).ToArray();
		Engine.Frame();
		List<AudioClip> sfx = new List<AudioClip> { AudioClip.Create("Sfx", 0.1f) };
		// Two to deliver of three allowed; the third clone is not allowed.
		DeliveryTrigger zone = Built("Zone", g => g.Add<DeliveryTrigger>(d =>
		{
			d._allowedEntities.AddRange(new[] { h1, more[0], more[1] });
			d._numToDeliver = 2;
			d._sfxDelivered = d._sfxComplete = sfx;
		})).GetComponent<DeliveryTrigger>();
		// A second mission on the same zone shows whether the completion fires again.
		MissionManager missions = Game.gameplay.missions;
		missions._missions = new List<Mission> { Deliver("CITY_MISSION_DELIVER", zone), Deliver("CITY_MISSION_ZOMBIES", zone) };
		Mission second = missions._missions[1];
		Collider heroCol = hero.GetComponent<Collider>();

		h1.hostage.hostageAI.OnTapped(hero);
		more[2].hostage.hostageAI.OnTapped(hero);
		zone.OnTriggerEnter(heroCol);
		zone.OnTriggerEnter(heroCol);
		Assert.Equal(1, zone.numRemaining);
		Assert.Same(zone, h1.hostage.hostageAI.deliveredToTrigger);
		Assert.Equal(new[] { more[2] }, hero.followers);
		Do("wait 1");
		Assert.Equal("Lead the survivor to the safe zone (1 to go).", Game.hud.infoBox._label.text);
		Assert.NotSame(second, missions.currentMission);

		more[0].hostage.hostageAI.OnTapped(hero);
		more[1].hostage.hostageAI.OnTapped(hero);
		zone.OnTriggerEnter(heroCol);
		Assert.Equal(-1, zone.numRemaining);
		Do("wait 1");
		Assert.Same(second, missions.currentMission);
		Assert.Single(second._pendingGoals);
		Assert.False(Active("HUD/LevelComplete"));
	}

	[Fact]
	public void InfoBoxReplaysWhatWasAskedDuringTheHideTween()
	{
		Play(0);
		InfoBox box = Game.hud.infoBox;
		string mission = box._label.text;
		Assert.Equal("Find the survivor and tap them to follow you.", mission);
		box.Show(false);
		Assert.True(box._hideTween.enabled);
		box.Show(true, "First");
		box.Show(true, "Second");
		Assert.Equal(mission, box._label.text);
		Do("wait 1");
		Assert.Equal(("Second", true, 250f), (box._label.text, box.isShowing, box.transform.localPosition.y));
		box.Show(false);
		box.Show(true, "Third");
		box.Show(false);
		Do("wait 1");
		Assert.Equal(("", false, 450f), (box._label.text, box.isShowing, box.transform.localPosition.y));
	}

	[Fact]
	public void TimedActivatorsFireInDescendingOrderWhenDue()
	{
		Game.stats.SetInventory(InventoryType.LEVEL, 1);
		Play(1);
		Gameplay_Survival gp = (Gameplay_Survival)Game.gameplay;
		// The level's timer of 6 s switches its late gate on at 3; three more, out of order.
		float[] times = { 2, 5, 4 };
		GameObject late = Host.Find("SURVIVAL/LateGate");
		List<GameObject> objs = times.Select(t => { GameObject g = new GameObject("At" + t); g.SetActive(false); return g; }).Append(late).ToList();
		gp._timers[0]._activators.InsertRange(0, times.Select((t, i) => new TimedActivator { _time = t, _objsToActivate = { objs[i] } }));
		for (int i = 0; i < 5 && Game.hud.dialogBox.gameObject.activeInHierarchy; i++) Do("tap 640 360");
		Assert.DoesNotContain(objs, o => o.activeSelf);
		// The clock shows the remaining time before each frame's step, so each fires under its own second.
		string[] shown = new string[4];
		for (int f = 0; f < 480 && shown.Contains(null); f++)
		{
			Engine.Frame();
			for (int i = 0; i < 4; i++) if (shown[i] == null && objs[i].activeSelf) shown[i] = Game.hud.inGameHUD._clockLabel.text;
		}
		Assert.Equal(new[] { "0:02", "0:05", "0:04", "0:03" }, shown);
		Assert.Empty(gp._timers[0]._activators);
	}

	[Fact]
	public void PendingInventoryIsPerMissionAndAmmoCarriesOver()
	{
		Stats s = Game.stats;
		s.AddToInventory(InventoryType.COIN, 5);
		s.AddToPendingInventory(KILLS, 3);
		s.AddToPendingInventory(KEY, 1);
		Assert.Equal((5, 5), (s.GetInventory(InventoryType.COIN), Pending(InventoryType.COIN)));
		Assert.Equal((0, 3), (s.GetInventory(KILLS), Pending(KILLS)));
		// The mission before SURVIVAL left 7 bullets.
		s.SetMissionStats("CITY", 2, 7, 0);
		s.SetInventory(InventoryType.LEVEL, 2);
		Play(1);
		Assert.Equal((0, 0, 7), (Pending(KILLS), Pending(KEY), Pending(AMMO)));
		Assert.Equal((5, 0), (s.GetInventory(InventoryType.COIN), s.GetInventory(AMMO)));
		// The first mission always starts with none; SURVIVAL has no best yet, so DRIVING starts with none, not -1.
		Game.game.QuitToFE();
		Play(0);
		Assert.Equal(0, Pending(AMMO));
		Game.game.QuitToFE();
		Play(2);
		Assert.Equal(0, Pending(AMMO));
	}

	[Fact]
	public void GameOverWithoutALevelTextFallsBackToTheDefault()
	{
		Play(0);
		// A level that keeps Gameplay's default key has no _FAILED text.
		Game.gameplay._levelKey = "DEFAULT_LEVEL";
		Game.gameplay.OnMissionFailed();
		Do("wait 1");
		Assert.True(Active("HUD/GameOver"));
		Assert.Equal("You did not make it. Try again!", Get<UILabel>("HUD/GameOver/Text").text);
	}
}
