/*
 * The boot scene's world part, as the level scene and the game's prefabs would hold it: the world
 * managers (physics queries, pool, terrain, stunts, collectables, spawning, sound, photos, powerups),
 * the Location with its spawn and camera settings, the main camera, a terrain chunk set of spline
 * slopes with edge colliders on the ground layer, the player state prefabs with their actors and
 * bodies, the mounts (a glider among them), the threat, the collectable chains, the hazards and triggers spawned along the
 * run, the distance signs and the computer-driven actors, the rope poles, and one powerup of each kind. Art is a blank placeholder.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

static partial class BootScene
{
	public const int GroundLayer = 8;
	public const int CeilingLayer = 9;

	static partial void AddWorld(Context ctx)
	{
		LayerMask ground = 1 << GroundLayer;

		// The managers GameManager instantiates.
		PhysicsManager physics = ctx.Prefab("PhysicsManager", typeof(PhysicsManager)).GetComponent<PhysicsManager>();
		physics.groundLayerMask = ground;
		physics.ceilingLayerMask = 1 << CeilingLayer;
		ctx.ManagerPrefabs.Add(physics.gameObject);
		ctx.ManagerPrefabs.Add(ctx.Prefab("Pool", typeof(Pool)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("Terrain", typeof(Terrain)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("SoundManager", typeof(SoundManager)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("ScreenshotManager", typeof(ScreenshotManager)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("TrickShotManager", typeof(TrickShotManager)));
		ctx.ManagerPrefabs.Add(ctx.Prefab("PowerupManager", typeof(PowerupManager)));
		CollectableManager collectables = ctx.Prefab("CollectableManager", typeof(CollectableManager)).GetComponent<CollectableManager>();
		collectables.collisionLayerMask = ground;
		ctx.ManagerPrefabs.Add(collectables.gameObject);
		ctx.ManagerPrefabs.Add(WorldStunts(ctx));

		// The player states.
		Player skier = WorldPlayer(ctx, "Player_Skier", typeof(Player_Skier), typeof(Actor_Skier), "skier");
		Player tumble = WorldPlayer(ctx, "Player_Tumble", typeof(Player_Tumble), typeof(Actor), "tumble");
		Player piledrive = WorldPlayer(ctx, "Player_Piledrive", typeof(Player_Piledrive), typeof(Actor), "piledrive");
		Player dead = WorldPlayer(ctx, "Player_Dead", typeof(Player_Dead), typeof(Actor), "dead");
		Player iceCube = WorldPlayer(ctx, "Player_IceCube", typeof(Player_IceCube), typeof(Actor_Skier), "icecube");
		Player snowball = WorldPlayer(ctx, "Player_Snowball", typeof(Player_Snowball), typeof(Actor), "snowball");
		Player_Mounted penguin = (Player_Mounted)WorldPlayer(ctx, "Player_Penguin", typeof(Player_Mounted), typeof(Actor_Skier), "penguin");
		Player_Mounted yeti = (Player_Mounted)WorldPlayer(ctx, "Player_Yeti", typeof(Player_Mounted), typeof(Actor_Skier), "yeti");
		Player_Mounted reindeer = (Player_Mounted)WorldPlayer(ctx, "Player_Reindeer", typeof(Player_Mounted), typeof(Actor_Skier), "reindeer");
		Player_Mounted glider = (Player_Mounted)WorldPlayer(ctx, "Player_Glider", typeof(Player_Mounted), typeof(Actor_Flyer), "glider");
		// The 3D box and body that an updraft's trigger catches.
		glider.gameObject.AddComponent<BoxCollider>();
		glider.gameObject.AddComponent<Rigidbody>();
		Player_SecondChance secondChance = (Player_SecondChance)WorldPlayer(ctx, "Player_SecondChance", typeof(Player_SecondChance), typeof(Actor), "secondchance");
		Player_Sleeping sleeping = (Player_Sleeping)WorldPlayer(ctx, "Player_Sleeping", typeof(Player_Sleeping), typeof(Actor_Skier), "skier");

		foreach (Player player in new Player[] { skier, penguin, yeti, reindeer, glider, sleeping })
		{
			player.tricks = WorldTricks();
			player.statePrefabs.damaged = tumble;
			player.statePrefabs.piledrive = piledrive;
			player.statePrefabs.dead = dead;
			player.statePrefabs.frozen = iceCube;
			player.statePrefabs.snowball = snowball;
		}
		foreach (Player player in new Player[] { tumble, piledrive, iceCube, snowball, secondChance })
		{
			player.statePrefabs.dead = dead;
		}
		iceCube.statePrefabs.damaged = tumble;
		foreach (Player player in new Player[] { tumble, piledrive, dead })
		{
			player.GetComponent<Rigidbody2D>().drag = 1.5f;
		}
		((Player_Tumble)tumble).recoverPrefab = skier;
		((Player_Piledrive)piledrive).recoverPrefab = skier;
		((Player_Snowball)snowball).breakPrefab = skier;
		((Player_Mounted)iceCube).autoDismountSettings.delay = 0f;
		penguin.autoDismountSettings.delay = 12f;
		penguin.autoDismountSettings.dismountPrefab = skier;
		yeti.autoDismountSettings.delay = 8f;
		yeti.autoDismountSettings.dismountPrefab = skier;
		reindeer.autoDismountSettings.delay = 20f;
		reindeer.autoDismountSettings.dismountPrefab = skier;
		glider.autoDismountSettings.delay = 15f;
		glider.autoDismountSettings.dismountPrefab = skier;
		secondChance.rotationPivot = WorldChild(secondChance.gameObject, "RotationPivot");
		secondChance.particleSystemsRoot = secondChance.rotationPivot.transform;
		secondChance.particleSystems = new ParticleSystem[0];
		secondChance.jetpackSounds = WorldChild(secondChance.gameObject, "JetpackSounds").AddComponent<JetpackSounds>();
		secondChance.jetpackSounds.audioSourceSettings = ScriptableObject.CreateInstance<AudioSourceSettings>();
		secondChance.jetpackSounds.accelSound = ctx.Placeholder<Sound>("accelSound");
		Player_IceCube ice = (Player_IceCube)iceCube;
		ice.iceCubeMesh = WorldChild(ice.gameObject, "IceCube").AddComponent<MeshRenderer>();
		ice.iceCubeMesh.material = new Material((Shader)null);
		sleeping.playerModel = WorldChild(sleeping.gameObject, "Model").AddComponent<ModelRenderer>();
		sleeping.breakOutEffect = WorldEffect(ctx, "BreakOutEffect");

		StartingMount startingMount = ctx.Prefab("StartingMount_Pod", typeof(StartingMount)).GetComponent<StartingMount>();
		startingMount.playerPrefab = skier;
		startingMount.playerAttachments = new Attachment[0];
		startingMount.excludeTitleSpawnParams = new List<SpawnParams>();

		// The level.
		Location location = ctx.SceneObject("Location", typeof(Location)).GetComponent<Location>();
		location.spawnSettings.initialChunkSet = WorldTerrain(ctx);
		location.spawnSettings.threatPrefab = WorldThreat(ctx);
		location.spawnSettings.collectableChains = WorldCollectables(ctx);
		location.spawnSettings.powerups = WorldPowerups(ctx, penguin);
		location.environmentSettings.cameraSettings = WorldChild(location.gameObject, "CameraSettings").AddComponent<CameraSettings>();
		location.environmentSettings.cameraSettings.terrainHeightLayerMask = ground;

		SpawnManager spawnManager = ctx.SceneObject("SpawnManager", typeof(SpawnManager)).GetComponent<SpawnManager>();
		spawnManager.layer = SpawnLayer.Game;
		spawnManager.groundLayerMask = ground;
		spawnManager.spawnParams = WorldSpawns(ctx, penguin, yeti, reindeer, glider);
		WorldChallengeSpawns(ctx, spawnManager.spawnParams);
		WorldObstacles(ctx, spawnManager.spawnParams, glider, startingMount);
		WorldActors(ctx, location, spawnManager.spawnParams, reindeer);
		WorldRopes(ctx, spawnManager.spawnParams);

		GameObject camera = ctx.SceneObject("MainCamera", typeof(Camera), typeof(AudioListener), typeof(Animation), typeof(CameraTransitionHelper), typeof(MainCamera));
		camera.tag = "MainCamera";
		camera.transform.position = new Vector3(0f, 0f, -50f);
		camera.GetComponent<Camera>().fieldOfView = 26.56f;
		camera.GetComponent<MainCamera>().audioListener = camera.GetComponent<AudioListener>();
		camera.GetComponent<MainCamera>().transitionHelper = camera.GetComponent<CameraTransitionHelper>();
	}

	static GameObject WorldChild(GameObject parent, string name)
	{
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		child.transform.localPosition = Vector3.zero;
		return child;
	}

	static GameObject WorldEffect(Context ctx, string name)
	{
		return ctx.Prefab(name, typeof(TimedDestroy));
	}

	/// <summary>
	/// A hazard's hit animation: one blank clip the hazard rewinds on enable and plays on a hit.
	/// </summary>
	static void WorldHazardAnimation(Hazard hazard)
	{
		Animation animation = WorldChild(hazard.gameObject, "OnHitAnimation").AddComponent<Animation>();
		animation.clip = new AnimationClip();
		animation.clip.name = hazard.name + "_Hit";
		animation.AddClip(animation.clip, animation.clip.name);
		hazard.onHitAnimation = animation;
	}

	/// <summary>
	/// A player state prefab: body, circle collider, actor, flame and the state component, in the
	/// order their Awake calls need.
	/// </summary>
	static Player WorldPlayer(Context ctx, string name, Type playerType, Type actorType, string category)
	{
		GameObject go = ctx.Prefab(name, typeof(Rigidbody2D), typeof(CircleCollider2D), actorType, typeof(FlamePowerup), playerType);
		go.GetComponent<CircleCollider2D>().radius = 0.5f;
		Actor actor = go.GetComponent<Actor>();
		actor.basePhysics.groundRaycastLayerMask = 1 << GroundLayer;
		actor.basePhysics.suction = 20f;
		actor.voSettings.enableChatterVO = false;
		Actor_Skier skier = actor as Actor_Skier;
		if (skier)
		{
			skier.groundPhysics.minSpeed = 10f;
			skier.groundPhysics.acceleration = 10f;
			skier.groundPhysics.suction = 20f;
			skier.groundPhysics.drag = 0.05f;
			skier.airPhysics.drag = 0.02f;
			skier.airPhysics.minGravityRotation = -40f;
		}
		Player player = go.GetComponent<Player>();
		player.category = category;
		player.lookAtOffset = new Vector3(0f, 1f, 0f);
		return player;
	}

	static Player.Trick[] WorldTricks()
	{
		string[] names = { "Back scratcher", "Daffy", "Superman", "Tail grab" };
		Player.Trick[] tricks = new Player.Trick[names.Length];
		for (int i = 0; i < tricks.Length; i++)
		{
			tricks[i] = new Player.Trick();
			tricks[i].description = names[i];
			tricks[i].direction = (Player.TrickDirection)i;
			tricks[i].score = 150f;
			tricks[i].duration = 0.4f;
		}
		return tricks;
	}

	static GameObject WorldStunts(Context ctx)
	{
		GameObject go = ctx.Prefab("StuntManager", typeof(StuntManager));
		List<Stunt> stunts = new List<Stunt>();

		Stunt_Trick trick = ctx.Prefab("Stunt_Trick", typeof(Stunt_Trick)).GetComponent<Stunt_Trick>();
		trick.consecutiveTricks = new Stunt_Trick.ConsecutiveTrickConfig[3];
		for (int i = 0; i < 3; i++)
		{
			trick.consecutiveTricks[i] = new Stunt_Trick.ConsecutiveTrickConfig();
			trick.consecutiveTricks[i].comboIncrease = 1;
			trick.consecutiveTricks[i].ignitionLevel = (FlamePowerup.Level)i;
		}
		stunts.Add(trick);

		Stunt_Backflip backflip = ctx.Prefab("Stunt_Backflip", typeof(Stunt_Backflip)).GetComponent<Stunt_Backflip>();
		backflip.backflipDescriptors = new Stunt_Backflip.BackflipDescriptor[2];
		backflip.backflipDescriptors[0] = new Stunt_Backflip.BackflipDescriptor();
		backflip.backflipDescriptors[1] = new Stunt_Backflip.BackflipDescriptor();
		backflip.backflipDescriptors[1].description = "Multi backflip!";
		stunts.Add(backflip);

		Stunt_RailSlide rail = ctx.Prefab("Stunt_RailSlide", typeof(Stunt_RailSlide)).GetComponent<Stunt_RailSlide>();
		rail.lineDescriptors = new Stunt_RailSlide.LineDescriptor[1];
		rail.lineDescriptors[0] = new Stunt_RailSlide.LineDescriptor();
		rail.lineDescriptors[0].lineCategory = "rope";
		rail.lineDescriptors[0].playerDescriptors = new Stunt_RailSlide.PlayerDescriptor[] { new Stunt_RailSlide.PlayerDescriptor() };
		rail.lineDescriptors[0].playerDescriptors[0].playerCategory = "skier";
		stunts.Add(rail);

		Stunt_BypassMount bypass = ctx.Prefab("Stunt_BypassMount", typeof(Stunt_BypassMount)).GetComponent<Stunt_BypassMount>();
		bypass.mountDescriptors = new Stunt_BypassMount.MountDescriptor[] { new Stunt_BypassMount.MountDescriptor() };
		stunts.Add(bypass);

		Stunt_LineSlide line = ctx.Prefab("Stunt_LineSlide", typeof(Stunt_LineSlide)).GetComponent<Stunt_LineSlide>();
		line.lineCategories.Add("rope");
		stunts.Add(line);

		Stunt_Follow follow = ctx.Prefab("Stunt_Follow", typeof(Stunt_Follow)).GetComponent<Stunt_Follow>();
		follow.leaderDescriptors = new Stunt_Follow.LeaderDescriptor[] { new Stunt_Follow.LeaderDescriptor() };
		follow.leaderDescriptors[0].makeupDescriptors = new Stunt_Follow.MakeupDescriptor[] { new Stunt_Follow.MakeupDescriptor() };
		follow.leaderDescriptors[0].followDescriptors = new Stunt_Follow.FollowDescriptor[] { new Stunt_Follow.FollowDescriptor(), new Stunt_Follow.FollowDescriptor(), new Stunt_Follow.FollowDescriptor() };
		stunts.Add(follow);

		stunts.Add(ctx.Prefab("Stunt_Glide", typeof(Stunt_Glide)).GetComponent<Stunt>());
		stunts.Add(ctx.Prefab("Stunt_NarrowEscape", typeof(Stunt_NarrowEscape)).GetComponent<Stunt>());
		stunts.Add(ctx.Prefab("Stunt_TrickShot", typeof(Stunt_TrickShot)).GetComponent<Stunt>());

		Stunt_BreakSnowball strike = ctx.Prefab("Stunt_BreakSnowball", typeof(Stunt_BreakSnowball)).GetComponent<Stunt_BreakSnowball>();
		strike.snowballDescriptors = new Stunt_BreakSnowball.SnowballDescriptor[] { new Stunt_BreakSnowball.SnowballDescriptor() };
		stunts.Add(strike);
		Stunt_InteractionPass hitAndRun = ctx.Prefab("Stunt_InteractionPass", typeof(Stunt_InteractionPass)).GetComponent<Stunt_InteractionPass>();
		hitAndRun.interactionDescriptors = new Stunt_InteractionPass.InteractionDescriptor[] { new Stunt_InteractionPass.InteractionDescriptor() };
		stunts.Add(hitAndRun);

		go.GetComponent<StuntManager>().stunts = stunts.ToArray();
		return go;
	}

	/// <summary>
	/// The terrain: a set that starts on a gentle run-in and then draws slopes, rollers and kickers
	/// for ever. Each chunk's ground is an edge collider through points of its curve.
	/// </summary>
	static TerrainChunkSet WorldTerrain(Context ctx)
	{
		TerrainChunkSet set = ctx.Prefab("TerrainChunkSet_Mountain", typeof(TerrainChunkSet)).GetComponent<TerrainChunkSet>();
		set.startingHeight = 0f;
		set.initialChunk = WorldChunk(ctx, "Chunk_RunIn", 120f, -20f, 0f, 0f);
		set.chunks = new TerrainChunk[]
		{
			WorldChunk(ctx, "Chunk_Slope", 150f, -60f, 0f, 0f),
			WorldChunk(ctx, "Chunk_Rollers", 160f, -40f, 4f, 0f),
			WorldChunk(ctx, "Chunk_Kicker", 140f, -50f, 0f, 5f),
		};
		set.nextChunkSets = new TerrainChunkSet[0];
		return set;
	}

	/// <summary>
	/// A chunk falling by drop over its length along a smooth S curve, with rollers of the given
	/// height and, at its middle, a kicker of the given height.
	/// </summary>
	static TerrainChunk WorldChunk(Context ctx, string name, float length, float drop, float rollerHeight, float kickerHeight)
	{
		const float SegmentWidth = 2f;
		int count = Mathf.RoundToInt(length / SegmentWidth) + 1;
		Vector2[] points = new Vector2[count];
		TerrainChunkSegment[] segments = new TerrainChunkSegment[count];
		for (int i = 0; i < count; i++)
		{
			float x = i * SegmentWidth;
			float t = x / length;
			float y = drop * (0.5f - 0.5f * Mathf.Cos(t * Mathf.PI)) + rollerHeight * Mathf.Sin(t * Mathf.PI * 4f) * Mathf.Sin(t * Mathf.PI);
			float kicker = Mathf.Clamp01(1f - Mathf.Abs(t - 0.5f) * 10f);
			y += kickerHeight * (t < 0.5f ? kicker : 0f);
			points[i] = new Vector2(x, y);
			segments[i] = new TerrainChunkSegment();
			segments[i].position = points[i];
		}
		for (int i = 0; i < count; i++)
		{
			Vector2 along = points[Mathf.Min(i + 1, count - 1)] - points[Mathf.Max(i - 1, 0)];
			segments[i].normal = new Vector3(-along.y, along.x, 0f).normalized;
		}

		PhysicsMaterial2D snow = new PhysicsMaterial2D("Snow");
		snow.friction = 0f;
		GameObject mesh = ctx.Prefab(name + "_Mesh", typeof(EdgeCollider2D));
		mesh.layer = GroundLayer;
		mesh.GetComponent<EdgeCollider2D>().points = points;
		mesh.GetComponent<EdgeCollider2D>().sharedMaterial = snow;

		TerrainChunkVariant variant = new TerrainChunkVariant();
		variant.length = length;
		variant.heightDelta = drop;
		variant.segmentWidth = SegmentWidth;
		variant.segments = segments;
		variant.layers = new TerrainChunkLayer[0];
		variant.localBounds = new Bounds(new Vector3(length * 0.5f, drop * 0.5f, 0f), new Vector3(length, Mathf.Abs(drop) + 2f * (rollerHeight + kickerHeight) + 10f, 10f));
		variant.mesh = mesh;
		variant.settings = new TerrainChunkVariantSettings();
		variant.settings.length = length;

		TerrainChunk chunk = ctx.Prefab(name, typeof(TerrainChunk)).GetComponent<TerrainChunk>();
		chunk.settings = new TerrainChunkSettings();
		chunk.settings.segmentWidth = SegmentWidth;
		chunk.spawnSettings = new TerrainChunkSpawnSettings();
		chunk.spawnSettings.nextChunks = new TerrainChunk[0];
		chunk.spawnSettings.chunkCategory = name;
		chunk.meshSettings = new TerrainChunkMeshSettings();
		chunk.meshSettings.surfacePhysicsMaterial = snow;
		chunk.variants = new TerrainChunkVariant[] { variant };
		return chunk;
	}

	/// <summary>
	/// The chasing storm the missions spawn behind the player.
	/// </summary>
	static Threat WorldThreat(Context ctx)
	{
		DustStorm storm = ctx.Prefab("Threat_Avalanche", typeof(AudioSource), typeof(DustStorm)).GetComponent<DustStorm>();
		storm.category = "avalanche";
		// It gains on the skier over the first three kilometres, and then outruns it.
		storm.distanceModifiers = new DustStorm.DistanceModifier[3];
		for (int i = 0; i < storm.distanceModifiers.Length; i++)
		{
			storm.distanceModifiers[i] = new DustStorm.DistanceModifier();
			storm.distanceModifiers[i].distance = 1000f;
			storm.distanceModifiers[i].farSpeedIncrease = 20f;
			storm.distanceModifiers[i].closeSpeedIncrease = 20f;
		}
		return storm;
	}

	static T WorldCollectable<T>(Context ctx, string name, string category) where T : Collectable
	{
		GameObject go = ctx.Prefab(name, typeof(CircleCollider2D), typeof(T));
		go.GetComponent<CircleCollider2D>().isTrigger = true;
		go.GetComponent<CircleCollider2D>().radius = 0.75f;
		T collectable = go.GetComponent<T>();
		collectable.category = category;
		return collectable;
	}

	static CollectableChain WorldChain(Context ctx, Collectable collectable, int nodeCount, float minSeparation, float maxSeparation)
	{
		CollectableChain chain = ctx.Prefab("Chain_" + collectable.name, typeof(CollectableChain)).GetComponent<CollectableChain>();
		chain.collectablePrefab = collectable;
		chain.nodeCount = nodeCount;
		chain.spawnSettings.minSeparation = minSeparation;
		chain.spawnSettings.maxSeparation = maxSeparation;
		return chain;
	}

	static List<CollectableChain> WorldCollectables(Context ctx)
	{
		return new List<CollectableChain>
		{
			WorldChain(ctx, WorldCollectable<Collectable_Coin>(ctx, "Coin", "coin"), 6, 40f, 80f),
			WorldChain(ctx, WorldCollectable<Collectable_Token>(ctx, "Token", "token"), 1, 400f, 700f),
			WorldChain(ctx, WorldCollectable<Collectable_Point>(ctx, "Point", "point"), 3, 150f, 300f),
			WorldChain(ctx, WorldCollectable<Collectable_Time>(ctx, "Time", "time"), 1, 300f, 500f),
			WorldChain(ctx, WorldCollectable<Collectable_RandomPowerup>(ctx, "RandomPowerup", "powerup"), 1, 250f, 450f),
			WorldChain(ctx, WorldCollectable<Collectable_TrickShot>(ctx, "TrickShot", "trickshot"), 1, 600f, 900f),
		};
	}

	static List<Powerup> WorldPowerups(Context ctx, Player pocketMount)
	{
		List<Powerup> powerups = new List<Powerup>();
		powerups.Add(ctx.Prefab("Powerup_Flip", typeof(Powerup_Flip)).GetComponent<Powerup>());
		powerups.Add(ctx.Prefab("Powerup_ReverseControls", typeof(Powerup_ReverseControls)).GetComponent<Powerup>());
		powerups.Add(ctx.Prefab("Powerup_SuperBlueBoost", typeof(Powerup_SuperBlueBoost)).GetComponent<Powerup>());
		Powerup_Slap slap = ctx.Prefab("Powerup_Slap", typeof(Powerup_Slap)).GetComponent<Powerup_Slap>();
		slap.effect = WorldEffect(ctx, "SlapEffect");
		powerups.Add(slap);
		Powerup_Magnet magnet = ctx.Prefab("Powerup_Magnet", typeof(Powerup_Magnet)).GetComponent<Powerup_Magnet>();
		GameObject backpack = ctx.Prefab("MagnetBackpack", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(MagnetBackpack));
		backpack.GetComponent<Rigidbody2D>().isKinematic = true;
		backpack.GetComponent<CircleCollider2D>().isTrigger = true;
		backpack.GetComponent<CircleCollider2D>().radius = 8f;
		magnet.magnetBackpackPrefab = backpack.GetComponent<MagnetBackpack>();
		powerups.Add(magnet);
		Powerup_Missile missile = ctx.Prefab("Powerup_Missile", typeof(Powerup_Missile)).GetComponent<Powerup_Missile>();
		missile.prefab = ctx.Prefab("Missile", typeof(Hazard), typeof(PowerupOwner), typeof(MissileBehaviour));
		missile.prefab.GetComponent<MissileBehaviour>().audioSourceSettings = ScriptableObject.CreateInstance<AudioSourceSettings>();
		WorldHazardAnimation(missile.prefab.GetComponent<Hazard>());
		powerups.Add(missile);
		Powerup_Obelisk obelisk = ctx.Prefab("Powerup_Obelisk", typeof(Powerup_Obelisk)).GetComponent<Powerup_Obelisk>();
		obelisk.spawnParams = WorldSpawnParams("Obelisk", ctx.Prefab("Obelisk", typeof(BoxCollider2D), typeof(Hazard), typeof(PowerupOwner), typeof(ObeliskBehaviour)), 0f, 0f);
		WorldHazardAnimation(obelisk.spawnParams.prefab.GetComponent<Hazard>());
		powerups.Add(obelisk);
		Powerup_PocketMount pocket = ctx.Prefab("Powerup_PocketMount", typeof(Powerup_PocketMount)).GetComponent<Powerup_PocketMount>();
		pocket.playerReferenceName = pocketMount.name;
		PlayerReference reference = ctx.Prefab("Players_" + pocketMount.name, typeof(PlayerReference)).GetComponent<PlayerReference>();
		reference.playerPrefab = pocketMount;
		Resources.HostRegister("Players/" + pocketMount.name, reference.gameObject);
		powerups.Add(pocket);
		return powerups;
	}

	static SpawnParams WorldSpawnParams(string category, GameObject prefab, float minSeparation, float maxSeparation)
	{
		SpawnParams spawnParams = ScriptableObject.CreateInstance<SpawnParams>();
		spawnParams.name = category;
		spawnParams.category = category;
		spawnParams.prefab = prefab;
		spawnParams.separation = new FloatRange(minSeparation, maxSeparation);
		return spawnParams;
	}

	/// <summary>A trigger that mounts the skier on the prefab (a mount of the category) as he passes.</summary>
	static GameObject MountTrigger(Context ctx, string name, Player prefab, string category)
	{
		PlayerSkierMountTrigger mount = WorldTrigger(ctx, name, new Vector2(3f, 3f), typeof(PlayerSkierMountTrigger)).GetComponent<PlayerSkierMountTrigger>();
		mount.prefab = prefab;
		mount.mountCategory = category;
		mount.randomAttachments = new Attachment[0];
		return mount.gameObject;
	}

	static GameObject WorldTrigger(Context ctx, string name, Vector2 size, params Type[] components)
	{
		List<Type> types = new List<Type> { typeof(BoxCollider2D) };
		types.AddRange(components);
		GameObject go = ctx.Prefab(name, types.ToArray());
		go.GetComponent<BoxCollider2D>().isTrigger = true;
		go.GetComponent<BoxCollider2D>().size = size;
		go.GetComponent<BoxCollider2D>().offset = new Vector2(0f, size.y * 0.5f);
		return go;
	}

	/// <summary>
	/// What the spawn manager places along the run: mounts to touch, reindeer that follow a reindeer
	/// leader, an animal that knocks skiers
	/// over unless jumped, a glider and the updrafts that lift it, scenery triggers, freezing ice, snowballs, boost
	/// pads and burning coals.
	/// </summary>
	static List<SpawnParams> WorldSpawns(Context ctx, Player penguin, Player yeti, Player reindeer, Player glider)
	{
		List<SpawnParams> spawns = new List<SpawnParams>();

		spawns.Add(WorldSpawnParams("reindeer", MountTrigger(ctx, "Mount_Reindeer", reindeer, "reindeer"), 500f, 800f));

		Follower follower = WorldTrigger(ctx, "Follower_Reindeer", new Vector2(2f, 2f), typeof(Follower)).GetComponent<Follower>();
		follower.followerCategory = "reindeer";
		follower.leaderPrefab = reindeer;
		follower.seats = new AttachmentSeat[0];
		SpawnParams followerSpawn = WorldSpawnParams("follower", follower.gameObject, 150f, 250f);
		followerSpawn.maxActiveSpawns = 3;
		spawns.Add(followerSpawn);

		spawns.Add(WorldSpawnParams("penguin", MountTrigger(ctx, "Mount_Penguin", penguin, "penguin"), 250f, 400f));

		InteractionTrigger yetiNpc = WorldTrigger(ctx, "Npc_Yeti", new Vector2(2f, 4f), typeof(InteractionTrigger)).GetComponent<InteractionTrigger>();
		yetiNpc.category = "yeti";
		yetiNpc.knockOverPlayer = true;
		yetiNpc.mountConfig.prefab = yeti;
		spawns.Add(WorldSpawnParams("yeti", yetiNpc.gameObject, 300f, 500f));

		spawns.Add(WorldSpawnParams("glider", MountTrigger(ctx, "Mount_Glider", glider, "glider"), 700f, 1000f));

		// A column of rising air over the ground that carries flyers up.
		GameObject updraft = ctx.Prefab("Updraft", typeof(BoxCollider), typeof(Updraft));
		updraft.GetComponent<BoxCollider>().isTrigger = true;
		updraft.GetComponent<BoxCollider>().size = new Vector3(20f, 60f, 10f);
		updraft.GetComponent<Updraft>().speed = 20f;
		spawns.Add(WorldSpawnParams("updraft", updraft, 150f, 300f));

		// Scenery the skier sets off: a gap that slows time, a windmill that spins, a tower a yeti or a snowball topples.
		spawns.Add(WorldSpawnParams("slowmotion", ctx.Prefab("SlowMotionGap", typeof(SlowMotionTrigger)), 600f, 900f));
		SpinEffectTrigger windmill = WorldTrigger(ctx, "Windmill", new Vector2(3f, 6f), typeof(SpinEffectTrigger)).GetComponent<SpinEffectTrigger>();
		windmill.effectCategory = "windmill";
		spawns.Add(WorldSpawnParams("windmill", windmill.gameObject, 300f, 500f));
		DestroyTrigger tower = WorldTrigger(ctx, "Tower", new Vector2(3f, 8f), typeof(DestroyTrigger)).GetComponent<DestroyTrigger>();
		tower.allowedPlayerCategories = new string[] { "yeti", "snowball" };
		tower.target = WorldChild(tower.gameObject, "TowerModel").transform;
		spawns.Add(WorldSpawnParams("tower", tower.gameObject, 400f, 700f));

		FreezeTrigger ice = ctx.Prefab("Hazard_Ice", typeof(FreezeTrigger)).GetComponent<FreezeTrigger>();
		ice.size = new Vector2(3f, 3f);
		WorldHazardAnimation(ice);
		spawns.Add(WorldSpawnParams("ice", ice.gameObject, 500f, 800f));

		SnowballTrigger snow = ctx.Prefab("Hazard_Snowball", typeof(SnowballTrigger)).GetComponent<SnowballTrigger>();
		snow.size = new Vector2(3f, 3f);
		WorldHazardAnimation(snow);
		spawns.Add(WorldSpawnParams("snowball", snow.gameObject, 450f, 750f));

		GameObject boost = ctx.Prefab("BoostPad", typeof(BoxCollider2D), typeof(BoostTrigger));
		boost.layer = GroundLayer;
		boost.GetComponent<BoxCollider2D>().size = new Vector2(6f, 0.5f);
		spawns.Add(WorldSpawnParams("boost", boost, 200f, 350f));

		GameObject coals = ctx.Prefab("BurnCoals", typeof(BoxCollider2D), typeof(BurnTrigger));
		coals.layer = GroundLayer;
		coals.GetComponent<BoxCollider2D>().size = new Vector2(6f, 0.5f);
		spawns.Add(WorldSpawnParams("burn", coals, 350f, 600f));

		return spawns;
	}

	/// <summary>
	/// What the missions' challenges and the commentator count and the spawns did not hold: a grave that tumbles
	/// the skier who hits it and may let out a ghost that haunts him, a pylon whose arcs zap the players passing
	/// it, a dragon that knocks over the skier who runs into it and burns the one who gets past, and a zone of
	/// low gravity; the coals get a material of their own, by which a challenge tells a touch of them.
	/// </summary>
	static void WorldChallengeSpawns(Context ctx, List<SpawnParams> spawns)
	{
		GhostBehaviour ghost = ctx.Prefab("Ghost", typeof(GhostBehaviour)).GetComponent<GhostBehaviour>();
		ghost.particleEmitters = new ParticleSystem[0];
		Hazard_Rect grave = ctx.Prefab("Hazard_Grave", typeof(Hazard_Rect), typeof(GhostSpawner)).GetComponent<Hazard_Rect>();
		WorldHazardAnimation(grave);
		grave.GetComponent<GhostSpawner>().hazard = grave;
		grave.GetComponent<GhostSpawner>().ghostPrefab = ghost;
		spawns.Add(WorldSpawnParams("grave", grave.gameObject, 500f, 800f));

		ElectricityTrigger pylon = ctx.Prefab("Pylon", typeof(ElectricityTrigger)).GetComponent<ElectricityTrigger>();
		pylon.arcPrefab = ctx.Prefab("ElectricityArc", typeof(FXElectricityArc)).GetComponent<FXElectricityArc>();
		pylon.arcPrefab.otherParticles = new List<ParticleSystem>();
		spawns.Add(WorldSpawnParams("pylon", pylon.gameObject, 400f, 700f));

		InteractionTrigger dragon = WorldTrigger(ctx, "Npc_Dragon", new Vector2(2f, 4f), typeof(InteractionTrigger), typeof(BurnOnBypass)).GetComponent<InteractionTrigger>();
		dragon.category = "dragon";
		dragon.knockOverPlayer = true;
		spawns.Add(WorldSpawnParams("dragon", dragon.gameObject, 600f, 900f));
		spawns.Add(WorldSpawnParams("lowgravity", WorldTrigger(ctx, "LowGravityZone", new Vector2(60f, 60f), typeof(LowGravity)), 800f, 1200f));

		ctx.PrefabRoot.transform.Find("BurnCoals").GetComponent<BoxCollider2D>().sharedMaterial = new PhysicsMaterial2D("Coals");
	}

	/// <summary>
	/// The obstacles and scenery of the run: a boulder that knocks the skier over and breaks into debris
	/// (the storm breaks it too), checkpoints, a hurdle's jump lines, tumbleweed rolling ahead of the storm,
	/// a gate the skier breaks open, a sleeping owl that wakes as he passes, a police car with its policeman
	/// and a launcher that fires a glider at the skier; the starting pod's sleeping bear.
	/// </summary>
	static void WorldObstacles(Context ctx, List<SpawnParams> spawns, Player_Mounted glider, StartingMount startingMount)
	{
		GameObject boulder = ctx.Prefab("Hazard_Boulder", typeof(CircleCollider2D), typeof(Hazard_Circle), typeof(HazardOnHitSpawner), typeof(ThreatHittable));
		boulder.GetComponent<CircleCollider2D>().isTrigger = true;
		boulder.GetComponent<HazardOnHitSpawner>().hazard = boulder.GetComponent<Hazard>();
		boulder.GetComponent<HazardOnHitSpawner>().spawnPrefab = WorldEffect(ctx, "BoulderDebris");
		WorldHazardAnimation(boulder.GetComponent<Hazard>());
		spawns.Add(WorldSpawnParams("boulder", boulder, 400f, 700f));

		spawns.Add(WorldSpawnParams("checkpoint", ctx.Prefab("Checkpoint", typeof(Checkpoint)), 1000f, 1000f));
		spawns.Add(WorldSpawnParams("hurdle", ctx.Prefab("Hurdle", typeof(Hurdle)), 500f, 800f));

		SpawnParams tumbleweed = WorldSpawnParams("tumbleweed", ctx.Prefab("Tumbleweed", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Tumbleweed)), 300f, 500f);
		tumbleweed.heightAboveGround = 2f;
		tumbleweed.alignToGround = false;
		spawns.Add(tumbleweed);

		HingeTrigger gate = WorldTrigger(ctx, "Gate", new Vector2(2f, 4f), typeof(HingeTrigger)).GetComponent<HingeTrigger>();
		gate.breakAnimation = WorldChild(gate.gameObject, "GateModel").AddComponent<Animation>();
		gate.breakAnimation.clip = new AnimationClip();
		gate.breakAnimation.clip.name = "Gate_Closed";
		gate.breakAnimationClip = new AnimationClip();
		gate.breakAnimationClip.name = "Gate_Break";
		gate.breakAnimation.AddClip(gate.breakAnimationClip, gate.breakAnimationClip.name);
		gate.breakEffect = WorldEffect(ctx, "GateBreakEffect");
		gate.linkedObjects = new GameObject[] { WorldChild(gate.gameObject, "GateDebris") };
		spawns.Add(WorldSpawnParams("gate", gate.gameObject, 400f, 600f));

		OwlTrigger owl = WorldTrigger(ctx, "Owl", new Vector2(4f, 8f), typeof(OwlTrigger)).GetComponent<OwlTrigger>();
		owl.effectCategory = "owl";
		owl.anim = WorldChild(owl.gameObject, "OwlModel").AddComponent<Animation>();
		owl.sleepAnimClip = owl.anim.clip = new AnimationClip();
		owl.sleepAnimClip.name = "Owl_Sleep";
		owl.wakeAnimClip = new AnimationClip();
		owl.wakeAnimClip.name = "Owl_Wake";
		owl.anim.AddClip(owl.wakeAnimClip, owl.wakeAnimClip.name);
		owl.headNode = WorldChild(owl.anim.gameObject, "Head").transform;
		owl.modelLookNode = owl.anim.gameObject.AddComponent<ModelLookNode>();
		owl.modelLookNode.segments = new ModelLookNode.Segment[] { new ModelLookNode.Segment() };
		owl.modelLookNode.segments[0].transform = owl.headNode;
		owl.modelLookNode.segments[0].slaveTransforms = new Transform[0];
		spawns.Add(WorldSpawnParams("owl", owl.gameObject, 500f, 800f));

		GameObject policeCar = ctx.Prefab("PoliceCar");
		WorldChild(policeCar, "Policeman").AddComponent<Policeman>();
		spawns.Add(WorldSpawnParams("police", policeCar, 600f, 900f));

		MountainLauncherTrigger launcher = ctx.Prefab("MountainLauncher", typeof(MountainLauncherTrigger)).GetComponent<MountainLauncherTrigger>();
		launcher.pivot = WorldChild(launcher.gameObject, "Pivot").transform;
		launcher.projectile = WorldChild(launcher.pivot.gameObject, "Projectile");
		launcher.ignitionEffects = WorldChild(launcher.gameObject, "IgnitionEffects");
		launcher.launchEffects = WorldChild(launcher.gameObject, "LaunchEffects");
		launcher.playerPrefab = glider;
		launcher.fizzleEffectPrefab = WorldEffect(ctx, "LauncherFizzle");
		SpawnParams launcherSpawn = WorldSpawnParams("launcher", launcher.gameObject, 1200f, 1800f);
		launcherSpawn.requiredDistance = 800f;
		spawns.Add(launcherSpawn);

		// The starting pod's NPC: a bear asleep behind it, that stirs as the run is about to begin and is gone once the skier is out.
		SleepingTrigger bear = WorldTrigger(ctx, "SleepingBear", new Vector2(4f, 3f), typeof(SleepingTrigger)).GetComponent<SleepingTrigger>();
		bear.particles = new ParticleSystem[0];
		bear.sounds = new SoundEffect[0];
		startingMount.npc = bear.gameObject;
	}

	/// <summary>
	/// The distance signs and the computer-driven actors: a manager that places a sign each kilometre, one that
	/// makes a reindeer Rudolf (the reindeer ride gets a model whose makeup has that variant), and along the run a
	/// skier, a bird flying over the ground, a penguin swimming on its belly, a snowman to hit and run past, and
	/// Santa's yeti, which keeps ahead of the player until he catches it for a gift.
	/// </summary>
	static void WorldActors(Context ctx, Location location, List<SpawnParams> spawns, Player reindeer)
	{
		DistanceMarkerSpawner markers = ctx.Prefab("DistanceMarkerSpawner", typeof(DistanceMarkerSpawner)).GetComponent<DistanceMarkerSpawner>();
		markers.brackets = new DistanceMarkerSpawner.Bracket[] { new DistanceMarkerSpawner.Bracket() };
		ctx.ManagerPrefabs.Add(markers.gameObject);
		location.spawnSettings.distanceMarkerSpawnParams = WorldSpawnParams("distance", ctx.Prefab("DistanceSign", typeof(DistanceSign)), 0f, 0f);

		ctx.ManagerPrefabs.Add(ctx.Prefab("RudolfManager", typeof(RudolfManager)));
		ModelMakeup makeup = ctx.Prefab("ReindeerMesh", typeof(ModelMesh), typeof(ModelMakeup)).GetComponent<ModelMakeup>();
		makeup.category = "reindeer";
		makeup.variants = Array.ConvertAll(new string[] { "default", "rudolf" }, name => new ModelMakeup.Variant { name = name, objects = new GameObject[0], materials = new Material[0] });
		reindeer.model = WorldChild(reindeer.gameObject, "Model").AddComponent<ModelRenderer>();
		reindeer.model.model = ScriptableObject.CreateInstance<Model>();
		reindeer.model.model.name = reindeer.category;
		reindeer.model.model.mesh = makeup.GetComponent<ModelMesh>();

		string[] names = { "Skier", "Bird", "Swimmer", "Santa" };
		Type[][] components = { new Type[] { typeof(Actor_Skier), typeof(AI_Skier) }, new Type[] { typeof(Actor_Flyer), typeof(AI_Flyer) }, new Type[] { typeof(Actor), typeof(AI_Swimmer) }, new Type[] { typeof(Actor_Follower), typeof(BoxCollider2D) } };
		float[] heights = { 0.5f, 10f, 0.5f, 0.5f };
		for (int i = 0; i < names.Length; i++)
		{
			GameObject npc = ctx.Prefab("Npc_" + names[i], typeof(Rigidbody2D), typeof(CircleCollider2D));
			Array.ForEach(components[i], type => npc.AddComponent(type));
			npc.GetComponent<CircleCollider2D>().radius = 0.5f;
			npc.GetComponent<Actor>().basePhysics.groundRaycastLayerMask = 1 << GroundLayer;
			if (npc.GetComponent<AI_Flyer>())
			{
				npc.GetComponent<AI_Flyer>().whiskerLayerMask = 1 << GroundLayer;
			}
			if (npc.GetComponent<BoxCollider2D>())
			{
				// The Santa yeti's gift is handed over when the player runs into the box around it.
				npc.GetComponent<BoxCollider2D>().isTrigger = true;
				npc.GetComponent<BoxCollider2D>().size = new Vector2(2f, 2f);
			}
			SpawnParams spawn = WorldSpawnParams(names[i].ToLowerInvariant(), npc, 400f, 800f);
			spawn.heightAboveGround = heights[i];
			spawns.Add(spawn);
		}

		InteractionTrigger snowman = WorldTrigger(ctx, "Npc_Snowman", new Vector2(2f, 3f), typeof(InteractionTrigger)).GetComponent<InteractionTrigger>();
		snowman.category = "snowman";
		spawns.Add(WorldSpawnParams("snowman", snowman.gameObject, 250f, 450f));
	}

	/// <summary>
	/// Rope poles past the run-in: each pole's master hangs a rope (a line of the line slide's and the grind's category,
	/// on the ground layer) to the pole behind it when that one is near enough and the rope clears the ground; a skier
	/// falling onto it lands and slides, one jumping up through it passes.
	/// </summary>
	static void WorldRopes(Context ctx, List<SpawnParams> spawns)
	{
		Rope rope = ctx.Prefab("Rope", typeof(Rope)).GetComponent<Rope>();
		rope.gameObject.layer = GroundLayer;
		rope.category = "rope";
		rope.maxNormalAngle = 60f;
		rope.clearanceBelow = 2f;
		rope.heightTestLayerMask = 1 << GroundLayer;
		rope.attachmentPrefabs = new RopeAttachment[0];
		rope.npcConfigs = new Rope.RopeNPCConfig[0];
		GameObject pole = ctx.Prefab("RopePole", typeof(RopeHardpointSlave), typeof(RopeHardpointMaster));
		RopeHardpointMaster master = pole.GetComponent<RopeHardpointMaster>();
		master.ropePrefab = rope;
		master.verticalToleranceNear = 10f;
		master.verticalToleranceFar = 30f;
		SpawnParams poles = WorldSpawnParams("rope", pole, 20f, 40f);
		poles.heightAboveGround = 10f;
		poles.alignToGround = false;
		poles.maxActiveSpawns = 2;
		poles.requiredDistance = 500f;
		spawns.Add(poles);
	}
}
