/*
 * Assembles the city scene in code and wires each script's fields to the objects and prefabs it
 * needs. Build runs top to bottom. It first fills the static effect fields, because later helpers
 * such as PickUp, PeopleHealth, Car and Rocket read those fields when they run. It then makes the
 * drop, bullet, person and car prefabs, then the player, cameras, HUD and managers. Last come the
 * roads, spawn points, triggers, buildings and pickups, most of them handed to scripts made
 * earlier. Each helper creates its objects through Make, and Set writes fields by name through
 * reflection.
 */
using System;
using System.Reflection;
using ControlFreak2.Demos.Characters;
using TMPro;
using TrafficSystem;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Builds the city scene "Blockburg" as the Unity scene holds it: the objects, components and inspector values that
/// the scripts look up by name or tag, get or are handed, and the prefabs that they instantiate. Blank sprites are the art.
/// The prison is at the south end, the roads, shop and rival territory north of it, the home's inside far west at x -900.
/// </summary>
public static class CityBuilder
{
    /// <summary>
    /// The police loop in Build and GangArms index this array, the enemy bullets and the drops with
    /// the same i, and the police loop also casts i to LawEnforcement.GType, so all these orders
    /// must stay aligned.
    /// </summary>
    static readonly string[] GunNames = { "Pistol", "AssaultRifle", "SubMachineGun" };
    /// <summary>
    /// Each position here is a weapon slot in WeaponController, and the nine arrays in Build are
    /// sized to match. Pickup indexes refer to these positions: Pistol is 1, AssaultRifle 2 and
    /// SubMachineGun 7.
    /// </summary>
    static readonly string[] WeaponNames = { "Fists", "Pistol", "AssaultRifle", "Rifle", "MiniGun", "RPG", "ShotGun", "SubMachineGun", "Grenade" };
    /// <summary>
    /// Build sets these at its start; a helper that reads them before that point would store null.
    /// </summary>
    static GameObject explosion, blood, pickUpEffect, waterSplash;

    public static void Build()
    {
        MenuBuilder.BuildMenu(true);
        // The two masks differ only in People versus Player, so enemy bullets carry no People
        // layer in their hit mask while player bullets do.
        int playerShots = LayerMask.GetMask("People", "Vehicles", "Buildings");
        int enemyShots = LayerMask.GetMask("Player", "Vehicles", "Buildings");

        // Prefabs: effects, dropped weapons, bullets, people and cars.
        explosion = Effect("Explosion");
        blood = Effect("Blood");
        pickUpEffect = Effect("PickUpEffect");
        waterSplash = Effect("WaterSplash");
        // One drop per GunNames entry, with indexes 1, 2 and 7 that point at the matching
        // WeaponNames slots. These drops are made with permanent false, unlike the pickups placed
        // in the world.
        GameObject[] drops =
        {
            Prefab(PickUp("PistolDrop", null, Vector3.zero, PickUpWeaponScript.PType.Weapon, 1, false)),
            Prefab(PickUp("AssaultRifleDrop", null, Vector3.zero, PickUpWeaponScript.PType.Weapon, 2, false)),
            Prefab(PickUp("SubMachineGunDrop", null, Vector3.zero, PickUpWeaponScript.PType.Weapon, 7, false))
        };
        // Police officers and both gangster kinds share these bullets, which are ordered like
        // GunNames.
        GameObject[] enemyBullets =
        {
            Shot("EnemyPistolBullet", PType.PoliceBullet, BType.PistolBullet, enemyShots),
            Shot("EnemyRifleBullet", PType.PoliceBullet, BType.SmallBullet, enemyShots),
            Shot("EnemySubMachineGunBullet", PType.PoliceBullet, BType.SmallBullet, enemyShots)
        };

        // Person puts it on the People layer with the Pedestrian tag; its arguments are name, tag
        // and foot height.
        GameObject pedestrian = Person("Pedestrian", "Pedestrian", 0);
        pedestrian.GetComponent<Animator>().AddOnceEvent("Falling", 2f, "GetUp");
        pedestrian.AddComponent<Pedestrian>();
        // A null drop leaves this Health with no drop prefab.
        PeopleHealth(pedestrian, null);
        Prefab(pedestrian);

        GameObject rival = Person("RivalGangster", "RivalGang", 0);
        // The arguments name the state, an interval, the method to call and an extra state name;
        // the same call is repeated for every armed person.
        rival.GetComponent<Animator>().AddRepeatEvent("Shooting", 1f, "StartBullet", null, "Death");
        rival.GetComponent<Animator>().AddOnceEvent("Falling", 2f, "GetUp");
        RivalGangScript gang = rival.AddComponent<RivalGangScript>();
        // Foot 0 puts the three guns at the pivot height.
        GangArms(gang, rival, 0, enemyBullets, drops);
        gang.Speed = 5;
        gang.rotationSpeed = 5;
        gang.bulletSpeed = 8000;
        // The rival's Health gets only the pistol drop, while GangArms hands the AI clones of all
        // three drops.
        PeopleHealth(rival, drops[0]);
        Prefab(rival);

        // Wave gangsters are spawned 3 above the ground; with no gravity here, body and guns sit 3 below the pivot.
        GameObject waveGangster = Person("WaveGangster", "WaveRivalGang", -3);
        waveGangster.GetComponent<Animator>().AddRepeatEvent("Shooting", 1f, "StartBullet", null, "Death");
        GangsterWaveAI wave = waveGangster.AddComponent<GangsterWaveAI>();
        // With foot -3, the guns sit at y -3, matching the body capsule that Person lowered.
        GangArms(wave, waveGangster, -3, enemyBullets, drops);
        wave.health = 1;
        wave.Speed = 5;
        wave.rotationSpeed = 5;
        wave.bulletSpeed = 8000;
        wave.raySize = 5;
        // Only the Buildings layer is in this mask, with a ray length of 5.
        wave.HitLayer = LayerMask.GetMask("Buildings");
        wave.blood = blood;
        // Find depends on the child names "Mesh" and "HealthIcon" that Person creates; renaming
        // either makes Find return null and the following access throw.
        wave.peopleMesh = waveGangster.transform.Find("Mesh").gameObject;
        // These fields are not reachable by plain assignment here, so Set writes them through
        // reflection.
        Set(wave, "content", waveGangster.transform.Find("HealthIcon").GetComponent<SpriteRenderer>());
        Set(wave, "fullColor", new Color(0, 1, 0));
        Set(wave, "lowColor", Color.red);
        Prefab(waveGangster);

        // Both car prefabs share the same body from Car and differ only in tag, Vehicle versus
        // ParkedCar, and both get ISMART.
        GameObject car = Car("Car", "Vehicle", Vector3.zero);
        car.AddComponent<ISMART>();
        Prefab(car);
        GameObject parkedCar = Car("ParkedCar", "ParkedCar", Vector3.zero);
        parkedCar.AddComponent<ISMART>();
        Prefab(parkedCar);
        // With i = 1, this builds PoliceOfficerAssaultRifle, which uses EnemyRifleBullet,
        // AssaultRifleDrop and GType 1, plus a PoliceCarAssaultRifle that holds it.
        var policeCars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject officer = Person("PoliceOfficer" + GunNames[i], "Police", 0);
            officer.GetComponent<Animator>().AddRepeatEvent("Shooting", 1f, "StartBullet", null, "Death");
            officer.GetComponent<Animator>().AddOnceEvent("Falling", 2f, "GetUp");
            // Officers get one gun at their root, with the fire point and flash 1 up and 1 forward
            // in gun space.
            GameObject gun = Make(GunNames[i], officer.transform, Vector3.zero);
            LawEnforcement law = officer.AddComponent<LawEnforcement>();
            law.firePoint = Make("FirePoint", gun.transform, new Vector3(0, 1, 1)).transform;
            law.muzzleflare = Make("MuzzleFlash", gun.transform, new Vector3(0, 1, 1));
            law.muzzleflare.AddComponent<ParticleSystem>();
            law.bullet = enemyBullets[i];
            law.dropPickUpWeapon = drops[i];
            law.PoliceType = (LawEnforcement.GType)i;
            law.Speed = 5;
            law.rotationSpeed = 5;
            law.bulletSpeed = 8000;
            PeopleHealth(officer, drops[i]);
            Prefab(officer);

            policeCars[i] = Car("PoliceCar" + GunNames[i], "PoliceCar", Vector3.zero);
            // Each police car is tied to the officer of the same index, and the cars go together
            // into traffic.Law_Car.
            policeCars[i].AddComponent<PoliceCar>().lawEnforcement = officer;
            Prefab(policeCars[i]);
        }

        // The player: outfits, the weapons with their pools, aim target, icon, navigation arrow and the spawner zone.
        GameObject player = Make("Player", null, new Vector3(0, 0, -40), "Player", "Player");
        // The capsule has radius 0.5 and a centre raised 1, like the people's capsules.
        player.AddComponent<Rigidbody>();
        Shape<CapsuleCollider>(player, 0.5f, false, 1);
        Animator playerAnimator = player.AddComponent<Animator>();
        PlayerController controller = player.AddComponent<PlayerController>();
        // Only the prison clothes are active at start.
        controller.prisonCloth = Make("PrisonCloth", player.transform, Vector3.zero);
        controller.streetCloth = Make("StreetCloth", player.transform, Vector3.zero);
        controller.streetCloth.SetActive(false);

        GameObject weapons = Make("Weapons", player.transform, new Vector3(0, 1, 0));
        // Every 0.15 in Shooting, SpawnBullet is called, with the Weapons object passed as the
        // fourth argument.
        playerAnimator.AddRepeatEvent("Shooting", 0.15f, "SpawnBullet", weapons);
        WeaponController weaponController = weapons.AddComponent<WeaponController>();
        // Indexed like WeaponNames. Fists have no projectile, and slots 3 and 7 are filled on the
        // next line.
        GameObject[] pools =
        {
            null,
            Shot("PistolBullet", PType.PlayerBullet, BType.PistolBullet, playerShots),
            Shot("RifleBullet", PType.PlayerBullet, BType.SmallBullet, playerShots),
            null,
            Shot("MinigunBullet", PType.PlayerBullet, BType.MinigunBullet, playerShots),
            Rocket(playerShots),
            Shot("ShotgunPellet", PType.PlayerBullet, BType.PistolBullet, playerShots),
            null,
            GrenadePrefab()
        };
        // The chained assignment gives AssaultRifle (2), Rifle (3) and SubMachineGun (7) the same
        // RifleBullet prefab.
        pools[3] = pools[7] = pools[2];
        // Per-slot bullet amounts. For example, slot 5 (RPG) gets 3 rockets, and slot 0 (Fists)
        // gets 0.
        int[] poolSizes = { 0, 10, 20, 20, 30, 3, 20, 20, 3 };
        // The min and max forces pair by slot. Where both are equal, as with RPG at 3000 and
        // Grenade at 200, the force is fixed; Pistol ranges from 10000 to 12000.
        float[] minForce = { 0, 10000, 12000, 12000, 14000, 3000, 9000, 11000, 200 };
        float[] maxForce = { 0, 12000, 14000, 14000, 15000, 3000, 11000, 13000, 200 };
        // All five arrays have length 9 so the loop below can fill every slot of each.
        weaponController.projectileList = new WeaponController.projectile[9];
        weaponController.firePoint = new Transform[9];
        weaponController.isAvailable = new bool[9];
        weaponController.bulletsCounter = new int[9];
        weaponController.Image = new Sprite[9];
        // Only Fists are available at start; the other slots keep the default false.
        weaponController.isAvailable[0] = true;
        for (int i = 0; i < 9; i++)
        {
            GameObject weapon = Make(WeaponNames[i], weapons.transform, Vector3.zero);
            // Only the Fists object starts active, which matches isAvailable and the first button
            // image.
            weapon.SetActive(i == 0);
            weaponController.firePoint[i] = Make("FirePoint", weapon.transform, new Vector3(0, 0, 1)).transform;
            GameObject flash = Make("MuzzleFlash", weapon.transform, new Vector3(0, 0, 1));
            flash.AddComponent<ParticleSystem>();
            // The sprite name is built from the slot, for example "WeaponPistol".
            weaponController.Image[i] = Art("Weapon" + WeaponNames[i]);
            // Slot 6 (ShotGun) gets 5 pellets, one for each locator made below; every other slot
            // gets 0.
            weaponController.projectileList[i] = new WeaponController.projectile
            {
                name = WeaponNames[i],
                bulletPrefab = pools[i],
                weapon = weapon,
                muzzleflare = flash,
                min = minForce[i],
                max = maxForce[i],
                shotgunPellets = i == 6 ? 5 : 0,
                amountOfBullets = poolSizes[i]
            };
        }
        // The yaw of each locator is -10 + 5s, so s = 0 to 4 gives -10, -5, 0, 5 and 10 degrees, a
        // 20-degree fan under the shotgun.
        weaponController.shotgunLocator = new Transform[5];
        for (int s = 0; s < 5; s++)
        {
            Transform locator = Make("PelletLocator" + s, weaponController.projectileList[6].weapon.transform, new Vector3(0, 0, 1)).transform;
            locator.localRotation = Quaternion.Euler(0, -10 + 5 * s, 0);
            weaponController.shotgunLocator[s] = locator;
        }

        // The aim target is 6 units ahead of the player's pivot and is handed to CameraScript.
        Transform aimTarget = Make("AimTarget", player.transform, new Vector3(0, 0, 6)).transform;
        GameObject playerIcon = Make("PlayerIcon", player.transform, new Vector3(0, 3, 0));
        // The 90-degree pitch lays the icon flat, so it faces the minimap camera, which looks
        // straight down.
        playerIcon.transform.localRotation = Quaternion.Euler(90, 0, 0);
        playerIcon.AddComponent<SpriteRenderer>().sprite = Art("PlayerIcon");
        GameObject navigator = Make("NavigationArrow", player.transform, new Vector3(0, 4, 0));
        navigator.AddComponent<SpriteRenderer>().sprite = Art("NavigationArrow");
        // The arrow has a trigger of radius 1, is hidden at start, and is later shared with
        // HomieScript and the teleporter.
        Shape<SphereCollider>(navigator, 1, true);
        NavigationPointerScript arrow = navigator.AddComponent<NavigationPointerScript>();
        arrow.rotationSpeed = 5;
        navigator.SetActive(false);
        // As a child of the player, the spawner's radius-35 trigger moves with the player;
        // CameraScript also receives its transform.
        GameObject spawner = Make("Spawner", player.transform, Vector3.zero);
        Shape<SphereCollider>(spawner, 35, true);
        TrafficSpawner trafficSpawner = spawner.AddComponent<TrafficSpawner>();
        // Every public bool field of TrafficSpawner is set to true by type alone, so any bool
        // field it gains is switched on as well.
        foreach (FieldInfo f in typeof(TrafficSpawner).GetFields())
        {
            if (f.FieldType == typeof(bool))
            {
                f.SetValue(trafficSpawner, true);
            }
        }

        // The cameras, then the use button's teleporter, whose Start reads the main camera's target.
        GameObject mainCamera = Make("Main Camera", null, player.transform.position + new Vector3(0, 30, -20), "MainCamera");
        // The player starts at (0, 0, -40), so the camera sits at (0, 30, -60), pitched 55 degrees
        // down toward the player.
        mainCamera.transform.rotation = Quaternion.Euler(55, 0, 0);
        // An orthographic size of 10 is half the view height, so the camera shows 20 units top to
        // bottom.
        mainCamera.AddComponent<Camera>().orthographicSize = 10;
        CameraScript cameraScript = mainCamera.AddComponent<CameraScript>();
        cameraScript.AimTarget = aimTarget;
        cameraScript.permanentPlayer = player;
        cameraScript.Spawner = spawner.transform;
        cameraScript.playerIcon = playerIcon.transform;
        cameraScript.navigator = navigator.transform;
        cameraScript.smoothing = 5;
        // CameraShake is given an Animator on the same camera object.
        mainCamera.AddComponent<CameraShake>().CamerShakeAnimator = mainCamera.AddComponent<Animator>();
        // The minimap camera sits at (0, 60, -40) and looks straight down; its size of 45 shows 90
        // units top to bottom.
        GameObject miniMapCamera = Make("MiniMapCamera", null, player.transform.position + new Vector3(0, 60, 0));
        miniMapCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        miniMapCamera.AddComponent<Camera>().orthographicSize = 45;
        miniMapCamera.AddComponent<MinimapScript>().player = player.transform;
        GameObject heightCamera = Make("HeightCamera", null, player.transform.position + new Vector3(0, 40, 0));
        heightCamera.transform.rotation = Quaternion.Euler(90, 0, 0);
        heightCamera.AddComponent<Camera>();
        CameraController heightFollow = heightCamera.AddComponent<CameraController>();
        heightFollow.player = player;
        // The height of 40 equals the offset this camera was placed at.
        heightFollow.cameraHeight = 40;
        // The teleporter is created before the HUD so the UseButton below can bind to its method;
        // its other fields are filled further down.
        TeleporterScript teleporter = Make("Teleporter", null, Vector3.zero).AddComponent<TeleporterScript>();

        // The HUD: bars, minimap, pause, wanted stars, joysticks, on-foot and car controls, texts.
        GameObject hud = Make("HUD", null, Vector3.zero);
        // PlayerHealth and InterfaceManager share the HUD object. The health slider starts at 100
        // and the vest at 0, both on a 0 to 100 scale.
        PlayerHealth playerHealth = hud.AddComponent<PlayerHealth>();
        InterfaceManager ui = hud.AddComponent<InterfaceManager>();
        playerHealth.player = player;
        playerHealth.HealthBar = AddSlider("HealthBar", hud, 100);
        playerHealth.ArmorVest = AddSlider("ArmorVest", hud, 0);
        ui.healthBar = playerHealth.HealthBar.gameObject;
        ui.vestBar = playerHealth.ArmorVest.gameObject;
        ui.Armor = Make("ArmorIcon", hud.transform, Vector3.zero);
        ui.Armor.AddComponent<Image>().sprite = Art("ArmorIcon");
        ui.Armor.AddComponent<EMOpenCloseMotion>();
        // Both minimap buttons call ExpandeMiniMap, and the big one starts hidden.
        ui.MiniMap = AddButton("MiniMap", hud, ui.ExpandeMiniMap, typeof(EMOpenCloseMotion));
        ui.MiniMapBig = AddButton("MiniMapBig", hud, ui.ExpandeMiniMap, typeof(EMOpenCloseMotion));
        ui.MiniMapBig.SetActive(false);
        ui.miniMapCamera = miniMapCamera.GetComponent<Camera>();
        // The pause button starts hidden, and HomieScript receives it later.
        ui.pauseButton = AddButton("PauseButton", hud, ui.PauseButton, typeof(EMOpenCloseMotion), typeof(EMSimpleMotion));
        ui.pauseButton.SetActive(false);
        ui.stars = Make("WantedLevel", hud.transform, Vector3.zero);
        ui.stars.AddComponent<EMOpenCloseMotion>();
        // The five stars start hidden; the same array goes to traffic.stars.
        var stars = new GameObject[5];
        for (int i = 0; i < stars.Length; i++)
        {
            stars[i] = Make("Star" + (i + 1), ui.stars.transform, Vector3.zero);
            stars[i].AddComponent<Image>().sprite = Art("WantedStar");
            stars[i].SetActive(false);
        }
        // The same two joysticks are later handed to HomieScript.
        ui.joustickMove = Make("Move", hud.transform, Vector3.zero);
        ui.joustickMove.AddComponent<JoystickController>();
        ui.joustickAim = Make("Aim", hud.transform, Vector3.zero);
        ui.joustickAim.AddComponent<JoystickController>();

        GameObject characterUI = Make("CharacterUI", hud.transform, Vector3.zero);
        GameObject weaponButton = AddButton("WeaponButton", characterUI, weaponController.NextWepon);
        weaponController.weaponChangeButton = weaponButton.GetComponent<Button>();
        // The button starts with the slot 0 sprite, in line with only Fists being active.
        weaponButton.GetComponent<Image>().sprite = weaponController.Image[0];
        weaponController.bulletText = Label("BulletText", characterUI, "0");
        teleporter.button = AddButton("UseButton", characterUI, teleporter.UseButton);
        // The car controls start hidden, and CameraScript holds both characterUI and carUI.
        GameObject carUI = Make("CarUI", hud.transform, Vector3.zero);
        carUI.SetActive(false);
        // The car button sits on the HUD rather than in characterUI, starts hidden, is held by
        // PlayerController and calls CameraScript.CarButton.
        controller.carButton = AddButton("CarButton", hud, cameraScript.CarButton);
        controller.carButton.SetActive(false);
        // This array holds only the on-foot controls.
        ui.carControlls = new[] { characterUI };
        cameraScript.characterUI = characterUI;
        cameraScript.carUI = carUI;
        // The price label is created but kept in no field here.
        Label("PriceForHeadText", hud, "0");
        // These are uGUI Text components, both hidden, and GameManagerScript receives them below.
        Text warStatus = Make("GangWarStatus", hud.transform, Vector3.zero).AddComponent<Text>();
        warStatus.gameObject.SetActive(false);
        Text waveText = Make("WaveText", hud.transform, Vector3.zero).AddComponent<Text>();
        waveText.gameObject.SetActive(false);

        // The managers: gang war with its wave spawner, traffic.
        GameObject gameManager = Make("GameManager", null, Vector3.zero);
        // The wave spawner is given the WaveGangster prefab made earlier.
        GameManagerScript game = gameManager.AddComponent<GameManagerScript>();
        gameManager.AddComponent<GangsterWaveSpawner>().gangsters = waveGangster;
        game.player = player;
        game.gangWarStatus = warStatus;
        game.currentWave = waveText;
        game.countdownValue = 10;
        game.missionIsActive = true;
        // The colours pair by index; each low colour is the full colour with alpha 0, red first
        // and white second.
        Set(game, "fullColor", new[] { Color.red, Color.white });
        Set(game, "lowColor", new[] { new Color(1, 0, 0, 0), new Color(1, 1, 1, 0) });

        GameObject trafficSystem = Make("TrafficSystem", null, Vector3.zero);
        // The manager gets one prefab array per kind, the three police cars, the stars and the
        // main camera.
        TrafficSystemManager traffic = trafficSystem.AddComponent<TrafficSystemManager>();
        traffic.vehicles = new[] { car };
        traffic.pedestrians = new[] { pedestrian };
        traffic.Gangster = new[] { rival };
        traffic.Law_Car = policeCars;
        traffic.parkedCar = new[] { parkedCar };
        traffic.stars = stars;
        traffic.Camera = mainCamera;
        // The caps are 6 cars, 10 pedestrians, 5 gangsters and 4 parked cars.
        traffic.maxCarSpawnLimit = 6;
        traffic.maxPedSpawnLimit = 10;
        traffic.maxGangsterSpawnLimit = 5;
        traffic.maxParkedCarSpawnLimit = 4;
        // The spawner that follows the player reports to this manager.
        trafficSpawner.trafficManager = traffic;

        teleporter.player = player.transform;
        teleporter.navigator = navigator;
        // The icon order is door, shop keeper, then prison exit.
        teleporter.Image = new[] { Art("DoorIcon"), Art("ShopKeeperIcon"), Art("PrisonExitIcon") };

        // Roads: each child a waypoint and a spawn point named by its index; sidewalks for people.
        Road("Road_EW", "Way", traffic, P(-40, 10), P(-20, 10), P(0, 10), P(20, 10), P(40, 10));
        // This road runs along x 30, and its point "2" at (30, 10) lies on Road_EW, whose points
        // are named "0" to "4" along z 10.
        Road("Road_NS", "Way", traffic, P(30, -30), P(30, -10), P(30, 10), P(30, 30), P(30, 45));
        // The "Waypoint" tag makes Road link these points in order; the two roads above tagged
        // "Way" stay unlinked.
        Road("Sidewalk_North", "Waypoint", traffic, P(-35, 14), P(-15, 14), P(5, 14), P(25, 14));
        Road("Sidewalk_South", "Waypoint", traffic, P(-30, -15), P(-15, -15), P(15, -15), P(30, -15));
        GameObject parking = Make("ParkingLots", null, Vector3.zero);
        // Because the parking parent sits at the origin, each local position equals the given
        // world point.
        SpawnPoint("ParkLot_1", parking, P(-12, 3), "ParkLots", traffic);
        SpawnPoint("ParkLot_2", parking, P(12, 3), "ParkLots", traffic);
        SpawnPoint("ParkLot_3", parking, P(-30, -25), "ParkLots", traffic);
        GameObject policeSpawns = Make("PoliceSpawnPoints", null, Vector3.zero);
        // This adds five police car spawn points, all tagged PoliceCarSpawnPoint.
        SpawnPoint("PoliceSpawn_1", policeSpawns, P(-8, 3), "PoliceCarSpawnPoint", traffic);
        SpawnPoint("PoliceSpawn_2", policeSpawns, P(38, -10), "PoliceCarSpawnPoint", traffic);
        SpawnPoint("PoliceSpawn_3", policeSpawns, P(-38, -15), "PoliceCarSpawnPoint", traffic);
        SpawnPoint("PoliceSpawn_4", policeSpawns, P(20, 45), "PoliceCarSpawnPoint", traffic);
        SpawnPoint("PoliceSpawn_5", policeSpawns, P(-25, 40), "PoliceCarSpawnPoint", traffic);

        // The rival territory with its gang spawn points, its income keeper and the point of interest.
        GameObject territory = Trigger("RivalTerritory_1", null, P(20, 30), 12);
        // The territory sprite is white at alpha 0.3.
        territory.AddComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0.3f);
        TerritoryScript territoryScript = territory.AddComponent<TerritoryScript>();
        // The sprites are ordered rival first, then the player's.
        territoryScript.sprites = new[] { Art("RivalTerritory"), Art("PlayersTerritory") };
        // The parent sits at (20, 0, 30), and SpawnPoint subtracts it, so GangSpawn_1 gets a local
        // position of (-6, 0, -4) and lands at world (14, 0, 26). The array also goes to
        // HomieScript and the navigation arrow.
        GameObject[] gangPoints =
        {
            SpawnPoint("GangSpawn_1", territory, P(14, 26), "GangSpawnpoint", traffic),
            SpawnPoint("GangSpawn_2", territory, P(26, 34), "GangSpawnpoint", traffic),
            SpawnPoint("GangSpawn_3", territory, P(20, 37), "GangSpawnpoint", traffic),
            SpawnPoint("GangSpawn_4", territory, P(28, 24), "GangSpawnpoint", traffic),
            SpawnPoint("GangSpawn_5", territory, P(12, 33), "GangSpawnpoint", traffic)
        };
        // The keeper sits at the territory's centre with a radius-2 trigger; it and its three
        // children start inactive, and the territory holds it.
        GameObject keeper = Trigger("IncomeKeeper", null, P(20, 30), 2);
        TerritoryIncomeCounter income = keeper.AddComponent<TerritoryIncomeCounter>();
        income.multiplier = 10;
        income.textMeshPro = Make("IncomeText", keeper.transform, new Vector3(0, 4, 0));
        // This text is set while its object is still active; the object is switched off just
        // below.
        income.textMeshPro.AddComponent<TextMeshPro>().text = "$:0/200";
        income.TextBubble = Make("IncomeBubble", keeper.transform, new Vector3(0, 4, 0));
        income.icon = Make("IncomeIcon", keeper.transform, new Vector3(0, 3, 0));
        income.icon.AddComponent<SpriteRenderer>().sprite = Art("IncomeIcon");
        income.textMeshPro.SetActive(false);
        income.TextBubble.SetActive(false);
        income.icon.SetActive(false);
        keeper.SetActive(false);
        territoryScript.incomeKepper = keeper;
        game.selctedTerritory = territory;
        // The point of interest is the third target of the navigation arrow.
        GameObject pointOfInterest = Trigger("PointOfInterest", null, P(10, 20), 5);

        // Use-button places: the prison exit, the home's door outside and its inside far west.
        GameObject prisonExit = Trigger("PrisonExit", null, P(0, -41.5f), 2);
        // The prison exit trigger is at z -41.5 with radius 2; the escape point is at z -31, 10.5
        // units north of it.
        teleporter.escapePoint = Make("PrisonEscapePoint", null, P(0, -31));
        // The home door is at (-20, -5) with radius 2, and the enter point is 4 units east,
        // outside that radius. The Home building at (-25, -5) sits just west of the door.
        GameObject homeEnterance = Trigger("HomeEnterance", null, P(-20, -5), 2);
        teleporter.HomeEnter = Make("HomeEnterPoint", null, P(-16, -5));
        // The inside of the home is far west. Its exit point is 4 units from the exit trigger, and
        // the homie's home spot is at x -901.
        Trigger("HomeExit", null, P(-890, 8), 2);
        teleporter.HomeExit = Make("HomeExitPoint", null, P(-894, 8));
        GameObject homieHome = Make("HomieHome", null, P(-901, 8));

        // The homie with his bubble, the fence, the car by his walk target and the tutorial pickups.
        GameObject homie = Make("Homie", null, P(4, -28));
        // The homie's trigger has radius 3 at (4, -28); the bubble object sits 7 above that spot.
        homie.AddComponent<Animator>();
        Shape<SphereCollider>(homie, 3, true);
        HomieScript homieScript = homie.AddComponent<HomieScript>();
        GameObject bubble = Make("HomieBubble", null, new Vector3(4, 7, -28));
        bubble.AddComponent<Animator>();
        GameObject homieText = Make("HomieText", bubble.transform, Vector3.zero);
        homieText.AddComponent<TextMeshPro>().text = "Hey homie!";
        // Going north from the player's start at z -40, the order is homie -28, fence -18, walk
        // target -6 and tutorial car -3.
        GameObject fence = Make("Fence", null, P(0, -18));
        fence.AddComponent<Animation>();
        Transform walkTarget = Make("HomieWalkTarget", null, P(0, -6)).transform;
        // The tutorial car is a scene object and is not turned into a prefab.
        Car("TutorialCar", "Vehicle", P(0, -3)).AddComponent<ISMART>();
        homieScript.joustickMove = ui.joustickMove;
        homieScript.joustickAim = ui.joustickAim;
        homieScript.pauseButton = ui.pauseButton;
        homieScript.navigator = navigator;
        homieScript.home = homieHome;
        homieScript.textMeshPro = homieText;
        homieScript.textBubble = bubble;
        homieScript.fence = fence;
        // The tutorial pickups are of the Special type with indexes 10 and 11, the same numbers
        // the star and cash items use below, and both start hidden.
        homieScript.star = PickUp("TutorialStar", null, P(-3, -22), PickUpWeaponScript.PType.Special, 10, true);
        homieScript.cash = PickUp("TutorialCash", null, P(8, -21), PickUpWeaponScript.PType.Special, 11, true);
        homieScript.star.SetActive(false);
        homieScript.cash.SetActive(false);
        homieScript.gangWayPoints = gangPoints;
        homieScript.Speed = 4;
        homieScript.rotationSpeed = 5;
        // The walk targets are ordered player first, then the walk target.
        homieScript.targetPosition = new[] { player.transform, walkTarget };
        // The teleporter shares the homie's bubble.
        teleporter.textBubble = bubble;

        // The shop keeper, the sewers, water and buildings.
        GameObject shopKeeper = Trigger("WeaponShopKeeper", null, P(-12, 22), 3);
        // The keeper's trigger has radius 3, and its bubble floats 5 above it.
        KeeperScript keeperScript = shopKeeper.AddComponent<KeeperScript>();
        keeperScript.player = player.transform;
        keeperScript.rotationSpeed = 5;
        keeperScript.bubble = Make("KeeperBubble", null, new Vector3(-12, 5, 22));
        keeperScript.bubble.AddComponent<Animator>();
        // The sewers sit 5 below the entrance and start hidden; the pointer sits 3 above.
        SewersActivator sewers = Trigger("SewersEntrance", null, P(-32, 28), 2).AddComponent<SewersActivator>();
        sewers.sewers = Make("Sewers", null, new Vector3(-32, -5, 28));
        sewers.sewers.SetActive(false);
        sewers.enterancePointer = Make("SewersPointer", null, new Vector3(-32, 3, 28));
        // The water trigger is tagged Water; every car's Health holds the water splash effect.
        Trigger("Water", null, P(42, -38), 6, "Water");
        // The buildings are solid spheres on the Buildings layer, which the player mask, the enemy
        // mask and the wave gangsters' HitLayer all include.
        Building("Prison", P(0, -47), 4);
        Building("Home", P(-25, -5), 3);
        Building("GunShop", P(-16, 27), 3);
        Building("Warehouse", P(-20, -30), 4);

        // The arrow's targets are ordered home door, shop keeper, then point of interest.
        arrow.targetPosition = new[] { homeEnterance.transform, shopKeeper.transform, pointOfInterest.transform };
        arrow.gangWayPoints = gangPoints;

        // Pickups of each kind: weapons, the star the spawner may show, cash, health, armour.
        PickUp("PistolPickUp", null, P(-6, -12), PickUpWeaponScript.PType.Weapon, 1, true);
        // These placed weapon pickups are permanent and use the same slot indexes as the drops.
        PickUp("AssaultRiflePickUp", null, P(6, 24), PickUpWeaponScript.PType.Weapon, 2, true);
        PickUp("SubMachineGunPickUp", null, P(-22, 20), PickUpWeaponScript.PType.Weapon, 7, true);
        // The star is tagged PickUpStar and starts inactive with its body hidden.
        GameObject starItem = PickUp("StarPickUp", null, P(-20, 18), PickUpWeaponScript.PType.Item, 10, true);
        starItem.tag = "PickUpStar";
        starItem.GetComponent<PickUpWeaponScript>().Active = false;
        starItem.GetComponent<PickUpWeaponScript>().body.gameObject.SetActive(false);
        // Cash, health and armour use indexes 11, 12 and 13 and are renewable; each has an
        // amountOfTime of 30 from PickUp.
        PickUp("CashPickUp", null, P(10, -12), PickUpWeaponScript.PType.Item, 11, true).GetComponent<PickUpWeaponScript>().isRenewable = true;
        PickUp("HealthPickUp", null, P(-4, 16), PickUpWeaponScript.PType.Item, 12, true).GetComponent<PickUpWeaponScript>().isRenewable = true;
        PickUp("ArmorPickUp", null, P(4, 16), PickUpWeaponScript.PType.Item, 13, true).GetComponent<PickUpWeaponScript>().isRenewable = true;
    }

    /// <summary>
    /// The point lies on the ground at y 0, and its second argument becomes z.
    /// </summary>
    static Vector3 P(float x, float z)
    {
        return new Vector3(x, 0, z);
    }

    /// <summary>
    /// SetParent with false keeps local values, so pos is local to the parent, or a world position
    /// when there is none. Tag and layer are set only when given, and the layer is looked up by
    /// name.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 pos, string tag = null, string layer = null)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = pos;
        if (tag != null)
        {
            go.tag = tag;
        }
        if (layer != null)
        {
            go.layer = LayerMask.NameToLayer(layer);
        }
        return go;
    }

    /// <summary>
    /// The collider is added with the given radius and trigger flag, and its centre is raised by
    /// height. Build uses it for sphere and capsule colliders.
    /// </summary>
    static T Shape<T>(GameObject go, float radius, bool trigger, float height = 0) where T : Collider
    {
        T c = go.AddComponent<T>();
        c.radius = radius;
        c.isTrigger = trigger;
        c.center = new Vector3(0, height, 0);
        return c;
    }

    /// <summary>
    /// The object is created through Make with the optional tag, then given a sphere trigger of the
    /// given radius.
    /// </summary>
    static GameObject Trigger(string name, Transform parent, Vector3 pos, float radius, string tag = null)
    {
        GameObject go = Make(name, parent, pos, tag);
        Shape<SphereCollider>(go, radius, true);
        return go;
    }

    /// <summary>
    /// Public and non-public instance fields are both reachable. A misspelt name makes GetField
    /// return null, so the chained SetValue throws, and a value of the wrong type makes SetValue
    /// throw.
    /// </summary>
    static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, value);
    }

    static Sprite Art(string name)
    {
        return Sprite.Create(name);
    }

    /// <summary>
    /// Callers use the returned object; where they ignore it, they keep the object they built.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        return Engine.MakePrefab(go);
    }

    /// <summary>
    /// The effect is a bare ParticleSystem at the origin, made into a prefab.
    /// </summary>
    static GameObject Effect(string name)
    {
        GameObject go = Make(name, null, Vector3.zero);
        go.AddComponent<ParticleSystem>();
        return Prefab(go);
    }

    /// <summary>
    /// The Image sprite takes the button's own name. Extra components are added in the given order,
    /// the Button is added last, and the action goes on its onClick.
    /// </summary>
    static GameObject AddButton(string name, GameObject parent, UnityAction action, params Type[] components)
    {
        GameObject go = Make(name, parent.transform, Vector3.zero);
        go.AddComponent<Image>().sprite = Art(name);
        foreach (Type type in components)
        {
            go.AddComponent(type);
        }
        go.AddComponent<Button>().onClick.AddListener(action);
        return go;
    }

    /// <summary>
    /// The slider runs from 0 to 100 and starts at value; the object also gets an
    /// EMOpenCloseMotion.
    /// </summary>
    static Slider AddSlider(string name, GameObject parent, float value)
    {
        GameObject go = Make(name, parent.transform, Vector3.zero);
        go.AddComponent<EMOpenCloseMotion>();
        var slider = go.AddComponent<Slider>();
        slider.minValue = 0;
        slider.maxValue = 100;
        slider.value = value;
        return slider;
    }

    /// <summary>
    /// This is a TextMeshProUGUI on a new child of the parent, with its starting text.
    /// </summary>
    static TextMeshProUGUI Label(string name, GameObject parent, string text)
    {
        var label = Make(name, parent.transform, Vector3.zero).AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// The road parent sits at the origin, so each point's world position is exactly as given, and
    /// its children are named "0", "1" and so on in order.
    /// </summary>
    static void Road(string name, string tag, TrafficSystemManager manager, params Vector3[] points)
    {
        GameObject road = Make(name, null, Vector3.zero);
        road.AddComponent<WayRoad>();
        Waypoint previous = null;
        for (int i = 0; i < points.Length; i++)
        {
            GameObject point = SpawnPoint(i.ToString(), road, points[i], tag, manager);
            // Only sidewalks get Waypoint components. Each one links back to the one before, and
            // the one before links forward, so the first has no previous and the last has no next.
            if (tag == "Waypoint")
            {
                // A sidewalk's points are linked for the people walking it.
                Waypoint waypoint = point.AddComponent<Waypoint>();
                waypoint.manager = manager;
                waypoint.previousWaypoint = previous;
                if (previous != null)
                {
                    previous.nextWaypoint = waypoint;
                }
                previous = waypoint;
            }
        }
    }

    /// <summary>
    /// A radius-1 trigger with the tag and a WaypointsScript is created. Subtracting the parent's
    /// world position keeps pos a world point even under a moved parent.
    /// </summary>
    static GameObject SpawnPoint(string name, GameObject parent, Vector3 pos, string tag, TrafficSystemManager manager)
    {
        GameObject point = Trigger(name, parent == null ? null : parent.transform, pos - (parent == null ? Vector3.zero : parent.transform.position), 1, tag);
        point.AddComponent<WaypointsScript>().manager = manager;
        return point;
    }

    /// <summary>
    /// The building is a solid sphere on the Buildings layer, with its centre raised 1.
    /// </summary>
    static void Building(string name, Vector3 pos, float radius)
    {
        GameObject go = Make(name, null, pos, null, "Buildings");
        Shape<SphereCollider>(go, radius, false, 1);
    }

    /// <summary>
    /// The pickup is a radius-1.5 trigger with a sprite body named after it. It starts Active, gets
    /// an amountOfTime of 30, and uses the shared pickup effect, so Effect must have run first.
    /// </summary>
    static GameObject PickUp(string name, Transform parent, Vector3 pos, PickUpWeaponScript.PType type, int index, bool permanent)
    {
        GameObject go = Trigger(name, parent, pos, 1.5f);
        PickUpWeaponScript pickUp = go.AddComponent<PickUpWeaponScript>();
        pickUp.pickUpType = type;
        pickUp.index = index;
        pickUp.isPermanent = permanent;
        pickUp.Active = true;
        pickUp.amountOfTime = 30;
        pickUp.Effect = pickUpEffect;
        GameObject body = Make("Body", go.transform, Vector3.zero);
        body.AddComponent<SpriteRenderer>().sprite = Art(name);
        pickUp.body = body.transform;
        return go;
    }

    /// <summary>A pooled projectile, active as a prefab asset is: its Rigidbody and a small collider on the Bullets layer.</summary>
    static GameObject Projectile(string name)
    {
        GameObject go = Make(name, null, Vector3.zero, null, "Bullets");
        go.AddComponent<Rigidbody>();
        Shape<SphereCollider>(go, 0.1f, false);
        return go;
    }

    /// <summary>
    /// A pooled bullet with its owner, bullet type and hit mask, turned into a prefab.
    /// </summary>
    static GameObject Shot(string name, PType owner, BType type, int mask)
    {
        GameObject go = Projectile(name);
        ExplodingProjectile shot = go.AddComponent<ExplodingProjectile>();
        shot.ProjectileType = owner;
        shot.BulletType = type;
        shot.HitLayer = mask;
        return Prefab(go);
    }

    /// <summary>
    /// The rocket uses the explosion prefab for both impact and explosion, with a radius of 5, and
    /// a BulletController at speed 20.
    /// </summary>
    static GameObject Rocket(int mask)
    {
        GameObject go = Projectile("Rocket");
        RPG_Projectile rocket = go.AddComponent<RPG_Projectile>();
        rocket.impactPrefab = explosion;
        rocket.explosionPrefab = explosion;
        rocket.HitLayer = mask;
        rocket.radius = 5;
        go.AddComponent<BulletController>().Speed = 20;
        return Prefab(go);
    }

    /// <summary>
    /// The grenade has an explosion radius of 5 and uses the shared explosion effect.
    /// </summary>
    static GameObject GrenadePrefab()
    {
        GameObject go = Projectile("Grenade");
        Grenade grenade = go.AddComponent<Grenade>();
        grenade.radius = 5;
        grenade.explosionEffect = explosion;
        return Prefab(go);
    }

    /// <summary>A person on the People layer: Animator, Rigidbody, body capsule, mesh capsule and health icon.</summary>
    static GameObject Person(string name, string tag, float foot)
    {
        // Foot shifts the body and Mesh capsule centres to foot + 1 and the hidden health icon to
        // foot + 2.5. At foot -3, these become -2 and -0.5.
        GameObject go = Make(name, null, Vector3.zero, tag, "People");
        go.AddComponent<Animator>();
        go.AddComponent<Rigidbody>();
        Shape<CapsuleCollider>(go, 0.5f, false, foot + 1);
        Shape<CapsuleCollider>(Make("Mesh", go.transform, Vector3.zero), 0.5f, false, foot + 1);
        GameObject icon = Make("HealthIcon", go.transform, new Vector3(0, foot + 2.5f, 0));
        icon.AddComponent<SpriteRenderer>().sprite = Art("HealthIcon");
        icon.SetActive(false);
        return go;
    }

    /// <summary>
    /// Every person starts at 1 health point. The content, fullColor and lowColor fields are
    /// written through Set, green full and red low.
    /// </summary>
    static void PeopleHealth(GameObject go, GameObject drop)
    {
        Health health = go.AddComponent<Health>();
        health.healthPoints = 1;
        health.blood = blood;
        health.dropPickUpWeapon = drop;
        health.peopleMesh = go.transform.Find("Mesh").gameObject;
        Set(health, "content", go.transform.Find("HealthIcon").GetComponent<SpriteRenderer>());
        Set(health, "fullColor", new Color(0, 1, 0));
        Set(health, "lowColor", Color.red);
    }

    /// <summary>The three guns of a gangster (Pistol, AssaultRifle, SubMachineGun), each with fire point and flash.</summary>
    static void GangArms(MonoBehaviour ai, GameObject go, float foot, GameObject[] bullets, GameObject[] drops)
    {
        // Each gun starts inactive, with its fire point and flash 1 up and 1 forward. Clone gives
        // this AI its own shallow copies of the bullet and drop arrays, so swapping an entry in
        // one copy leaves the shared arrays and other AIs alone.
        var firePoints = new Transform[3];
        var guns = new GameObject[3];
        var flashes = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            guns[i] = Make(GunNames[i], go.transform, new Vector3(0, foot, 0));
            firePoints[i] = Make("FirePoint", guns[i].transform, new Vector3(0, 1, 1)).transform;
            flashes[i] = Make("MuzzleFlash", guns[i].transform, new Vector3(0, 1, 1));
            flashes[i].AddComponent<ParticleSystem>();
            guns[i].SetActive(false);
        }
        Set(ai, "firePoint", firePoints);
        Set(ai, "Weapon", guns);
        Set(ai, "muzzleflare", flashes);
        Set(ai, "bullet", bullets.Clone());
        Set(ai, "dropPickUpWeapon", drops.Clone());
    }

    /// <summary>A car: trigger sphere, Rigidbody, Health with smoke and fire, the VehicleCollider child, and the
    /// player's CarController and CarSound, off until the player gets in. The caller adds its driver.</summary>
    static GameObject Car(string name, string tag, Vector3 pos)
    {
        // The root trigger has radius 2.5, and the VehicleCollider child, on the Vehicles layer,
        // has a radius-1.5 trigger. Smoke and fire start hidden, Health uses the smoke's
        // ParticleSystem, and the colours run from light to dark grey.
        GameObject go = Make(name, null, pos, tag);
        go.AddComponent<Rigidbody>();
        Shape<SphereCollider>(go, 2.5f, true);
        GameObject hitBox = Make("VehicleCollider", go.transform, Vector3.zero, "VehicleCollider", "Vehicles");
        Shape<SphereCollider>(hitBox, 1.5f, true, 1);
        hitBox.AddComponent<CollisionDetectionScript>();
        GameObject smoke = Make("Smoke", go.transform, new Vector3(0, 1.5f, 1));
        ParticleSystem particle = smoke.AddComponent<ParticleSystem>();
        smoke.SetActive(false);
        GameObject fire = Make("Fire", go.transform, new Vector3(0, 1.5f, 1));
        fire.AddComponent<ParticleSystem>();
        fire.SetActive(false);
        Health health = go.AddComponent<Health>();
        health.healthPoints = 1;
        health.smoke = smoke;
        health.fire = fire;
        health.explosion = explosion;
        health.waterSplash = waterSplash;
        Set(health, "particle", particle);
        Set(health, "fullColor", new Color(0.8f, 0.8f, 0.8f));
        Set(health, "lowColor", new Color(0.1f, 0.1f, 0.1f));
        go.AddComponent<CarController>().enabled = false;
        go.AddComponent<CarSound>().enabled = false;
        return go;
    }
}
