// One small level per gameplay type, built when Application.LoadLevel asks for its name.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using G = MissionGoal.eType;

public static partial class Host
{
	/// <summary>
	/// The layer numbers given to zombies, hostages, tappable objects and their icons.
	/// </summary>
	const int ZombieLayer = 8, HostageLayer = 9, InteractiveLayer = 10, IconLayer = 11;

	// The map's missions in order: name (= level and _levelKey) and the bullets, kills and health each aims for.
	public static readonly (string name, int bullets, int kills, int health, Action build)[] Missions =
	{
		("CITY", 3, 2, 0, CityLevel), ("SURVIVAL", 2, 0, 0, SurvivalLevel), ("DRIVING", 0, 2, 100, DrivingLevel),
		("CHOPPER", 0, 2, 100, ChopperLevel), ("TANK", 0, 2, 100, TankLevel), ("INFINITE", 0, 0, 0, InfiniteLevel),
	};

	/// <summary>
	/// Each builder is registered under its mission name, in the order of the Missions table. The
	/// map copies that same order in BuildBoot.
	/// </summary>
	static void RegisterLevels() { foreach (var m in Missions) Engine.RegisterLevel(m.name, m.build); }

	// Level root with its Gameplay, camera rig (pivot, camera under it), bullet path and ground.
	static T Level<T>(string name, out GameObject root) where T : Gameplay
	{
		// The root is built inactive and switched on at the end of each builder. Its name doubles
		// as the Gameplay's _levelKey.
		root = Go(name);
		T gp = root.Add<T>(g => g._levelKey = name);
		Go("Ground", root);
		// The camera sits 10 up and 7 back from its pivot and faces it. Moving the pivot therefore
		// moves the view while keeping the camera's angle.
		GameObject pivot = Go("CamPivot", root), cam = Go("Camera", pivot, new Vector3(0, 10, -7));
		// The MainCamera tag is what Camera.main looks for, and Show relies on it for screen
		// positions.
		cam.tag = "MainCamera";
		cam.Add<Camera>();
		cam.transform.LookAt(pivot.transform);
		gp._camController = cam.Add<CameraController>();
		GameObject bp = Go("BulletPath", root);
		gp._bulletPath = bp.Add<BulletPath>(b => { b._lineRenderer = bp.Add<LineRenderer>(); b._endFxObj = Fx("Impact", bp); });
		return gp;
	}

	/// <summary>
	/// Each tuple becomes one Mission holding a single goal, in the order given.
	/// </summary>
	static void Goals(GameObject root, params (string tag, G type, DeliveryTrigger trigger)[] missions) =>
		Go("Missions", root).Add<MissionManager>(m => m._missions = missions.Select(x => new Mission { _missionTag = x.tag,
			_pendingGoals = new List<MissionGoal> { new MissionGoal { _type = x.type, _deliveryTrigger = x.trigger } } }).ToList());

	/// <summary>
	/// The centre is raised by half the height, so the box stands on the object's origin. A height
	/// of 3 spans 0 to 3.
	/// </summary>
	static BoxCollider Solid(GameObject g, Vector3 size, bool trigger = false) =>
		g.Add<BoxCollider>(b => { b.size = size; b.center = new Vector3(0, size.y / 2, 0); b.isTrigger = trigger; });

	static GameObject Wall(GameObject p, string n, Vector3 pos, Vector3 size) { GameObject g = Go(n, p, pos); Solid(g, size); return g; }

	static Entity Ent(string n, GameObject p, Vector3 pos, int layer, Vector3 size = default)
	{
		GameObject g = Go(n, p, pos, layer);
		// A collider is added only when a size is given; the default size means no collider.
		if (size != default) Solid(g, size);
		return g.Add<Entity>();
	}

	static Entity Walker(string n, GameObject p, Vector3 pos, int layer, AiType ai, float speed, Vector3 size = default)
	{
		// Walkers get a 0.8 × 1.8 × 0.8 body unless a size is passed.
		Entity e = Ent(n, p, pos, layer, size == default ? new Vector3(0.8f, 1.8f, 0.8f) : size);
		e.gameObject.Add<NavMeshAgent>(a => a.speed = speed);
		e.gameObject.Add<Locomotion>();
		e.gameObject.Add<Rigidbody>();
		e.gameObject.Add<AiManager>(a => a._aiType = ai);
		return e;
	}

	/// <summary>
	/// The head marker sits 1.6 units above the entity's feet.
	/// </summary>
	static Transform Head(Entity e) => Go("Head", e.gameObject, new Vector3(0, 1.6f, 0)).transform;

	static Entity MakeHero(GameObject p, Vector3 pos, float speed = 4)
	{
		Entity e = Walker("Hero", p, pos, 0, AiType.USER, speed);
		e.gameObject.Add<Hero>(h => h._head = Head(e));
		return e;
	}

	static GameObject ZombiePrefab(float damage = 0)
	{
		// With no parent the zombie is a root, built inactive and handed to Engine.Prefab. Each
		// call makes a separate zombie prefab.
		Entity e = Walker("Zombie", null, default, ZombieLayer, AiType.VILLAIN, 1);
		e.gameObject.Add<Zombie>(z => z._head = Head(e));
		// Contact damage is added only when a positive damage value is given.
		if (damage > 0) e.gameObject.Add<HealthDamager>(h => h._damage = damage);
		return Engine.Prefab(e.gameObject);
	}

	// A gate of one zombie that notices the hero within about 4.5 units (still ones never move).
	static SpawnGate Spawner(GameObject p, string n, Vector3 pos, GameObject prefab, float notice = 4.5f, bool still = false) =>
		Go(n, p, pos).Add<SpawnGate>(s =>
		{
			s._prefabs.Add(prefab);
			// A still gate uses a 0.1 radius instead of 2, and its wander speed below is zero.
			s._radius = still ? 0.1f : 2;
			// Notice is a range one unit wide around the given distance, and losing sight takes
			// twice as far. A notice of 4.5 gives 4–5 to notice and 8–10 to lose sight; the tank
			// level's 9.5 gives 9–10 and 18–20.
			s._noticeRange = new Vector2(notice - 0.5f, notice + 0.5f);
			s._lostSightRange = s._noticeRange * 2;
			if (still) s._wanderSpeed = Vector2.zero;
		});

	// Lines starting with * are the hero's.
	static Dialog Talker(GameObject p, string n, Vector3 pos, bool tappable, params string[] lines) =>
		Ent(n, p, pos, InteractiveLayer, tappable ? new Vector3(0.8f, 1.8f, 0.8f) : default).gameObject.Add<Dialog>(d =>
			d._nodes = lines.Select(l => new DialogNode { _isHero = l[0] == '*', _textId = l.TrimStart('*') }).ToList());

	// A tappable object (layer Interactive) with its icon above it (layer InteractionIcon).
	static InteractionWithIcon Pickup(GameObject p, string n, Vector3 pos, Action<InteractionWithIcon> set)
	{
		// The entity has a unit box collider, and its icon floats 1.8 above it with a smaller
		// trigger collider. The setter configures the InteractionWithIcon.
		Entity e = Ent(n, p, pos, InteractiveLayer, Vector3.one);
		GameObject icon = Go("Icon", e.gameObject, new Vector3(0, 1.8f, 0), IconLayer);
		icon.Add<InteractionIcon>();
		icon.Add<BoxCollider>(b => { b.size = Vector3.one * 0.6f; b.isTrigger = true; });
		return e.gameObject.Add(set);
	}

	static void CityLevel()
	{
		Gameplay_City gp = Level<Gameplay_City>("CITY", out GameObject r);
		gp._mainEntity = MakeHero(r, Vector3.zero);
		GameObject zombie = ZombiePrefab();
		// Both gates share one zombie prefab.
		Spawner(r, "GateA", new Vector3(-6, 0, 12), zombie);
		Spawner(r, "GateB", new Vector3(6, 0, 12), zombie);
		Wall(r, "Wall", new Vector3(-3, 0, 6), new Vector3(4, 3, 0.5f));
		Entity h = Walker("Hostage", r, new Vector3(3, 0, 3), HostageLayer, AiType.HOSTAGE, 3);
		// The hostage waits at its start, and its follow line is drawn by a LineRenderer on its
		// own object.
		h.gameObject.Add<Hostage>(x => { x._waitAtStart = true; x._followLine = h.gameObject.Add<LineRenderer>(); });
		GameObject zone = Go("SafeZone", r, new Vector3(-4, 0, -3));
		Solid(zone, new Vector3(3, 2, 3), true);
		// The safe zone is a 3 × 2 × 3 trigger that accepts only this hostage, who is placed at
		// the Idle point once delivered.
		DeliveryTrigger dt = zone.Add<DeliveryTrigger>(d =>
		{
			d._allowedEntities.Add(h);
			d._sfxDelivered = Clips("Delivered"); d._sfxComplete = Clips("AllDelivered");
			d._idlePositions.Add(Go("Idle", zone, new Vector3(-1, 0, -1)).transform);
		});
		Talker(r, "Survivor", new Vector3(-3, 0, 2), true, "CITY_TALK_1", "*CITY_TALK_2");
		// The radio has no collider, so it cannot be tapped; it only serves as the level's intro
		// dialog.
		gp._introDialog = Talker(r, "Radio", new Vector3(0, 0, -1), false, "CITY_INTRO_1", "*CITY_INTRO_2");
		// The crate gives five ammo, the key box gives a key, and the locked gate needs a key.
		Pickup(r, "AmmoCrate", new Vector3(2, 0, -2), i => { i._items.Add(InventoryType.AMMO); i._itemAmount = 5; });
		Pickup(r, "KeyBox", new Vector3(-2, 0, -2), i => i._items.Add(InventoryType.KEY));
		InteractionWithIcon lg = Pickup(r, "LockedGate", new Vector3(0, 0, -5), i => i._keys.Add(InventoryType.KEY));
		lg._blocker = Wall(lg.gameObject, "Bars", Vector3.zero, new Vector3(3, 2.5f, 0.3f));
		lg.GetComponent<BoxCollider>().isTrigger = true;	// only the bars block the way
		GameObject shock = Go("Shockwave");
		shock.Add<Shockwave>();
		// The barrel stands one unit in front of GateB. The shockwave is built as a loose root and
		// handed to Engine.Prefab.
		Ent("Barrel", r, new Vector3(6, 0, 11), InteractiveLayer, Vector3.one).gameObject.Add<Explosive>(x => { x._shockwavePrefab = Engine.Prefab(shock); });
		Go("Smoke", r).Add<DestroyInSecs>();
		// The three missions follow in order: follow the hostage, deliver them to the safe zone,
		// then kill every zombie.
		Goals(r, ("CITY_MISSION_FOLLOW", G.FOLLOWER, null), ("CITY_MISSION_DELIVER", G.DELIVERIES, dt), ("CITY_MISSION_ZOMBIES", G.ALL_VILLAINS_DEAD, null));
		r.SetActive(true);
	}

	static void SurvivalLevel()
	{
		Gameplay_Survival gp = Level<Gameplay_Survival>("SURVIVAL", out GameObject r);
		gp._mainEntity = MakeHero(r, Vector3.zero);
		gp._introDialog = Talker(r, "Radio", new Vector3(0, 0, -1), false, "SURVIVAL_INTRO_1", "*SURVIVAL_INTRO_2");
		Talker(r, "Survivor", new Vector3(-3, 0, 2), true, "SURVIVAL_TALK_1");
		// The late gate starts switched off, and the first timer's activator is what turns it on.
		GameObject late = Off(Spawner(r, "LateGate", new Vector3(0, 0, 16), ZombiePrefab()).gameObject);
		gp._timers = new List<TimerSettings>
		{
			new TimerSettings { _timerLength = 6, _activators = { new TimedActivator { _time = 3, _objsToActivate = { late } } } },
			new TimerSettings { _timerLength = 4 },
		};
		Goals(r, ("SURVIVAL_MISSION_1", G.TIME, null), ("SURVIVAL_MISSION_2", G.TIME, null));
		r.SetActive(true);
	}

	static void DrivingLevel()
	{
		Gameplay_Driving gp = Level<Gameplay_Driving>("DRIVING", out GameObject r);
		// The car's 1.8 × 1 × 3.6 box is its body.
		Entity car = gp._mainEntity = Ent("Car", r, Vector3.zero, 0, new Vector3(1.8f, 1, 3.6f));
		GameObject c = car.gameObject;
		c.Add<Rigidbody>(b => { b.mass = 1000; b.angularDrag = 3; b.drag = 0.5f; });
		// The car starts with 100 health, the same value the Missions table lists as DRIVING's
		// health aim.
		c.Add<Health>(h => h._initialHealth = 100);
		c.Add<Car>(k =>
		{
			k._maxSpeed = 8; k._rotateForce = 150; k._damageRange = new Vector2(0, 60);
			k._engineLoopClip = Clip("Engine", 2); k._engineShutdown = Clip("EngineOff");
			k._tireScreechClips = Clips("Screech"); k._crashSfx = Clips("Crash"); k._killSfx = Clips("Splat");
			string[] n = { "FL", "FR", "BL", "BR" };
			for (int i = 0; i < 4; i++)
			{
				// Even indices go left and the first two go front, matching the name order. Index
				// 0 (FL) sits at (-0.8, 0, 1.4) and index 3 (BR) at (0.8, 0, -1.4).
				Vector3 at = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0, i < 2 ? 1.4f : -1.4f);
				k._tires.Add(Go("Tire" + n[i], c, at).transform);
				k._skidPos.Add(Go("Skid" + n[i], c, at).transform);
			}
			k._skidPrefab = Engine.Prefab(Go("Skid"));
			k._crashFx = Fx("CrashFx", c); k._wreckFx = Fx("WreckFx", c); k._exhaustFx = Fx("ExhaustFx", c);
			k._steeringWheelCenter = Go("SteeringWheel", c, new Vector3(-0.4f, 0.8f, 0.6f)).transform;
		});
		GameObject zombie = ZombiePrefab();
		// Both zombies stand still on the road, at z 12 and just off centre at z 20.
		Spawner(r, "GateA", new Vector3(0, 0, 12), zombie, still: true);
		Spawner(r, "GateB", new Vector3(0.5f, 0, 20), zombie, still: true);
		Ent("Roadblock", r, new Vector3(-6, 0, 25), 0, new Vector3(2, 1.5f, 1)).gameObject.Add<HealthDamager>(h => h._damage = 50);
		// The side walls are centred at z 20 with a length of 60, so they span z -10 to 50, with
		// the end wall closing the road at z 45.
		Wall(r, "WallL", new Vector3(-8, 0, 20), new Vector3(0.5f, 2, 60));
		Wall(r, "WallR", new Vector3(8, 0, 20), new Vector3(0.5f, 2, 60));
		Wall(r, "WallEnd", new Vector3(0, 0, 45), new Vector3(16, 2, 0.5f));
		Goals(r, ("DRIVING_MISSION", G.ALL_VILLAINS_DEAD, null));
		r.SetActive(true);
	}

	static void ChopperLevel()
	{
		Gameplay_Chopper gp = Level<Gameplay_Chopper>("CHOPPER", out GameObject r);
		// Without a size, the chopper gets no collider from Ent.
		Entity ch = gp._mainEntity = Ent("Chopper", r, Vector3.zero, 0);
		ch.gameObject.Add<Rigidbody>();
		// The chopper takes one second to take off and has 20 seconds of fuel.
		ch.gameObject.Add<Chopper>(c => { c._takeOffTime = 1; c._speed = 6; c._fuelSeconds = 20; });
		GameObject zombie = ZombiePrefab();
		Spawner(r, "GateA", new Vector3(-4, 0, 8), zombie);
		Spawner(r, "GateB", new Vector3(4, 0, 10), zombie);
		Goals(r, ("CHOPPER_MISSION", G.ALL_VILLAINS_DEAD, null));
		r.SetActive(true);
	}

	static void TankLevel()
	{
		Gameplay_Tank gp = Level<Gameplay_Tank>("TANK", out GameObject r);
		// The tank is a walker with a larger body; its Rigidbody comes from Walker and is made
		// heavier on the next line.
		Entity t = gp._mainEntity = Walker("Tank", r, Vector3.zero, 0, AiType.USER, 4, new Vector3(2, 1.5f, 3));
		t.rigidbody.mass = 1000;
		t.gameObject.Add<Hero>(h => h._head = Head(t));
		t.gameObject.Add<Tank>();
		t.gameObject.Add<Health>();
		// These zombies carry contact damage of 0.25 and notice the tank from about 9.5 units
		// away.
		GameObject zombie = ZombiePrefab(0.25f);
		Spawner(r, "GateA", new Vector3(-5, 0, 12), zombie, 9.5f);
		Spawner(r, "GateB", new Vector3(5, 0, 12), zombie, 9.5f);
		Goals(r, ("TANK_MISSION", G.ALL_VILLAINS_DEAD, null));
		r.SetActive(true);
	}

	static void InfiniteLevel()
	{
		Gameplay_Infinte gp = Level<Gameplay_Infinte>("INFINITE", out GameObject r);
		gp._transitionTime = 2;
		// Gameplay_Infinte does not follow the hero: the camera sees from his start to the gate.
		Transform cam = gp._camController.transform;
		// The pivot sits 2 units back, and the camera 14 up and 10 behind it, looking at the
		// pivot.
		cam.parent.localPosition = new Vector3(0, 0, -2);
		cam.localPosition = new Vector3(0, 14, -10);
		cam.LookAt(cam.parent);
		// The hero starts at z -10 with speed 5, near the back of the view.
		gp._mainEntity = MakeHero(r, new Vector3(0, 0, -10), 5);
		// The crate is built as a loose root and handed to Engine.Prefab as the layout's obstacle.
		GameObject lay = gp._defaultLayoutObj = Go("Layout", r), crate = Go("Crate");
		Solid(crate, Vector3.one);
		// The first layout holds no zombies, the next ones one more each.
		lay.Add<ZombieLayout>(l =>
		{
			l._zombiePrefabs.Add(ZombiePrefab()); l._obstaclePrefabs.Add(Engine.Prefab(crate));
			// Each layout covers an 8 × 12 area with one obstacle.
			l._areaSize = new Vector3(8, 0, 12); l._numObstacles = 1; l._baseZombies = 0; l._zombiesPerLevel = 1;
		});
		// The gate is a child of the layout, 9 units forward, with a trigger box 8 wide, 3 high
		// and 1 deep.
		GameObject gate = Go("Gate", lay, new Vector3(0, 0, 9));
		Solid(gate, new Vector3(8, 3, 1), true);
		gate.Add<Gate>();
		Goals(r, ("INFINITE_MISSION", G.TIME, null));
		r.SetActive(true);
	}
}
