/*
 * Drives the city scenes through the GameTest harness and checks the state the game leaves behind.
 * Every test writes a save with SavedGame and PlayerPrefs before Load, so the scene opens on that
 * save. Tests then steer play with Do commands (sticks, clicks, keys and waits), built in part by
 * the Walk, Stick, Fire, ShootAt and Until helpers. They read results back through the static
 * lookups, scene objects and stored prefs, and many end by requiring Engine.Errors to be empty.
 * The cases cover restoring a save, movement and cameras, traffic caps, shooting and damage, the
 * shop and bribes, vehicles and pedestrian routes.
 */
using System;
using System.Globalization;
using System.Linq;
using ControlFreak2.Demos.Characters;
using TMPro;
using TrafficSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The city's jobs, then the rules they rest on.</summary>
public class CityTests : GameTest
{
    /// <summary>
    /// Each of these lookups calls Find on every read and keeps no reference, so after a scene
    /// change they give the new scene's objects.
    /// </summary>
    static TrafficSystemManager Traffic
    {
        get { return Find<TrafficSystemManager>(); }
    }

    static WeaponController Weapons
    {
        get { return Find<WeaponController>(); }
    }

    static PlayerHealth Body
    {
        get { return Find<PlayerHealth>(); }
    }

    /// <summary>
    /// True once the main camera's Animator has the CameraShakeTrigger bool set; blast tests read
    /// it before and after a blast to time the explosion.
    /// </summary>
    static bool CameraShaken
    {
        get { return Named("Main Camera").GetComponent<Animator>().GetBool("CameraShakeTrigger"); }
    }

    /// <summary>
    /// Spawned copies are told apart by the "(Clone)" suffix that Object.Instantiate gives their
    /// names, so objects placed in the scene with the same tag are left out.
    /// </summary>
    static GameObject[] Clones(string tag)
    {
        return Engine.AllObjects.Where(go => go.tag == tag && go.name.EndsWith("(Clone)")).ToArray();
    }

    /// <summary>A saved game past the tutorial, holding fists and at most one other weapon with its ammo.</summary>
    static void SavedGame(int weapon = 0, int ammo = 0, int tutorial = 5)
    {
        // There are nine weapon slots, with slot 0 the fists, and only the chosen slot gets ammo;
        // SavedGame(1, 40) stores [0, 40, 0, 0, 0, 0, 0, 0, 0]. The tutorial step defaults to 5,
        // and some tests pass 1 or 2 instead.
        var bullets = new int[9];
        bullets[weapon] = ammo;
        PlayerPrefs.SetInt("tutorialCondition", tutorial);
        // A slot counts as available when it is the fists or holds ammo, so a weapon given 0
        // rounds is saved as not owned.
        PlayerPrefsX.SetBoolArray("isAvailable", bullets.Select((b, i) => i == 0 || b > 0).ToArray());
        PlayerPrefsX.SetIntArray("bulletsCounter", bullets);
    }

    static void Stick(string name, Vector3 direction)
    {
        // Only the ground plane reaches the stick: y is dropped and the rest normalised, so (3, 5,
        // 4) is sent as "0.6 0.8". InvariantCulture keeps the dot as the decimal separator in
        // every locale.
        Vector3 flat = new Vector3(direction.x, 0, direction.z).normalized;
        Do(string.Format(CultureInfo.InvariantCulture, "stick {0} {1:0.###} {2:0.###}", name, flat.x, flat.z));
    }

    /// <summary>
    /// Centring the stick afterwards stops the movement before the next step; Walk(0, 1, 6) pushes
    /// north (+z) for six seconds.
    /// </summary>
    static void Walk(float x, float z, float seconds)
    {
        Stick("Move", new Vector3(x, 0, z));
        Do("wait " + seconds.ToString(CultureInfo.InvariantCulture));
        Do("stick Move 0 0");
    }

    /// <summary>Lets game time pass until done, at most the given seconds.</summary>
    static void Until(Func<bool> done, float seconds)
    {
        // Checks done before each 0.02 s wait and stops at the first true check or once about
        // seconds/0.02 steps have passed, so Until(done, 1) makes at most about 50 waits and none
        // when done already holds. A timeout is not reported; the assertions that follow catch it.
        for (float t = 0; t < seconds && !done(); t += 0.02f)
        {
            Do("wait 0.02");
        }
    }

    /// <summary>Holds Fire1 until the chosen weapon has spent that many rounds, then lets the shots land.</summary>
    static void Fire(int rounds)
    {
        // The target count is taken from the selected weapon before firing: with 10 rounds,
        // Fire(1) holds the trigger until the counter reaches 9 or less, or until 3 s pass.
        int left = Weapons.bulletsCounter[Weapons.selectedWeapon] - rounds;
        Do("hold Fire1");
        Until(() => Weapons.bulletsCounter[Weapons.selectedWeapon] <= left, 3);
        Do("release Fire1");
        Do("wait 0.2");
    }

    /// <summary>Fires at a moving target, turning the aim stick to it every frame, until done.</summary>
    static void ShootAt(GameObject target, Func<bool> done)
    {
        Do("hold Fire1");
        // The loop makes at most 300 re-aims and ends early once done holds. Each pass aims from
        // the player at the target's current position, so a fleeing target stays in the line of
        // fire.
        for (int i = 0; i < 300 && !done(); i++)
        {
            Stick("Aim", target.transform.position - Player.transform.position);
        }
        Do("release Fire1");
        Do("stick Aim 0 0");
    }

    /// <summary>
    /// The shop opens from the pause menu, and tab names a button inside it, such as WeaponTopic or
    /// PoliceTopic.
    /// </summary>
    static void OpenShop(string tab)
    {
        Do("click PauseButton");
        Do("click ShopButton");
        Do("click " + tab);
    }

    /// <summary>
    /// Places the copy on the ground (y = 0) with no rotation and returns its Health component; the
    /// copy's name ends in (Clone), so Clones counts it.
    /// </summary>
    static Health Spawn(GameObject prefab, float x, float z)
    {
        return Object.Instantiate(prefab, new Vector3(x, 0, z), Quaternion.identity).GetComponent<Health>();
    }

    [Fact]
    public void CityOpensAsTheGameWasSaved()
    {
        // The save holds the pistol with 40 rounds, a home location, one rival territory marked
        // and traffic caps of 3 cars, 3 parked cars and 7 walkers, all checked once the city
        // opens.
        SavedGame(1, 40);
        PlayerPrefs.SetString("playerLocation", "Home");
        PlayerPrefs.SetInt("RivalTerritory_1", 1);
        PlayerPrefs.SetInt("CarSpawnLimit", 3);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", 3);
        PlayerPrefs.SetInt("PedSpawnLimit", 7);
        // The city is entered from the main menu, so the save must be restored along the path
        // through the play button.
        Load("MainMenuScene");
        Do("click PlayButton");
        Do("wait 3");

        Assert.Equal("MusicTrack_3", AudioController.MusicId);
        Assert.Equal(new Vector3(-895, 0, 8), Player.transform.position);
        Vector3 camera = Named("Main Camera").transform.position;
        // The camera is expected 20 units south of the player at (-895, 8), so near z = -12, to
        // one decimal place.
        Assert.Equal(-895, camera.x, 1);
        Assert.Equal(8 - 20, camera.z, 1);
        // A saved 1 for RivalTerritory_1 is expected to give that territory to the player's gang.
        Assert.Equal("PlayersGangTerritory", Named("RivalTerritory_1").tag);
        Assert.True(Shown("IncomeKeeper"));
        Assert.Equal(3, Traffic.maxCarSpawnLimit);
        Assert.Equal(7, Traffic.maxPedSpawnLimit);
        // The ammo text is read after WeaponButton is clicked and must show the pistol's saved 40.
        Do("click WeaponButton");
        Assert.Equal("40", Text("BulletText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void SticksMoveAndTurnThePlayerAndTheViewsFollow()
    {
        SavedGame(1, 100, 2);
        PlayerPrefs.SetString("playerLocation", "Home");
        Load("Blockburg");
        // After a short walk east, pressing Use is expected to place the player at exactly (-16,
        // 0, -5).
        Walk(1, 0, 0.6f);
        Do("click UseButton");
        Assert.Equal(new Vector3(-16, 0, -5), Player.transform.position);

        Do("stick Move 0 1");
        Assert.Equal(2, Player.GetComponent<Animator>().GetInteger("MoveState"));
        // Reads the joystick's private Pressed field by reflection to confirm that the stick
        // command counts as a touch on the Move control.
        Assert.True((bool)typeof(JoystickController).GetField("Pressed", System.Reflection.BindingFlags.NonPublic
            | System.Reflection.BindingFlags.Instance).GetValue(Named("Move").GetComponent<JoystickController>()));
        Do("wait 1");
        Do("stick Move 0 0");
        Stick("Aim", Vector3.right);
        Do("wait 1");
        Do("stick Aim 0 0");

        Vector3 player = Player.transform.position;
        // One second of north stick from z = -5 must end between z = 0.5 and 1.5. Aiming east
        // afterwards turns the player without moving it along x.
        Assert.Equal(-16, player.x, 1);
        Assert.InRange(player.z, 0.5f, 1.5f);
        Assert.True(Vector3.Dot(Player.transform.forward, Vector3.right) > 0.99f);
        Assert.Equal(0, Player.GetComponent<Animator>().GetInteger("MoveState"));
        // A precision of 0 requires the values to match once rounded to whole units. The minimap
        // camera is held to three decimals, directly above the player.
        Assert.Equal(player.x, Named("Main Camera").transform.position.x, 0);
        Assert.Equal(player.z - 20, Named("Main Camera").transform.position.z, 0);
        Assert.Equal(player.x, Named("MiniMapCamera").transform.position.x, 3);
        Assert.Equal(player.z, Named("MiniMapCamera").transform.position.z, 3);
        Transform arrow = Named("NavigationArrow").transform;
        Assert.True(arrow.gameObject.activeInHierarchy);
        // The arrow must point from the player toward (10, 0, 20); a dot product above 0.99 allows
        // about 8 degrees of error.
        Vector3 toGoal = new Vector3(10, 0, 20) - player;
        Assert.True(Vector3.Dot(arrow.forward, toGoal.normalized) > 0.99f);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TrafficSpawnsAroundThePlayerWithinItsCapsAndIsRemovedBehind()
    {
        SavedGame();
        PlayerPrefs.SetInt("CarSpawnLimit", 2);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", 2);
        PlayerPrefs.SetInt("PedSpawnLimit", 3);
        Load("Blockburg");
        // The first pedestrian clone is followed for one second: a distance of 1.8 to 2.2 means it
        // walks at about 2 units per second, and the first car must move at 10.
        GameObject walker = Clones("Pedestrian")[0];
        Vector3 start = walker.transform.position;
        Do("wait 1");
        Assert.InRange(Vector3.Distance(start, walker.transform.position), 1.8f, 2.2f);
        Assert.Equal(10, Clones("Vehicle")[0].GetComponent<Rigidbody>().velocity.magnitude, 1);

        int people = 0, cars = 0, parked = 0;
        // Walking north for 120 steps of 0.1 s (12 s) keeps reaching new ground, and the largest
        // count seen of each kind must equal its cap exactly: 3, 2 and 2.
        Stick("Move", Vector3.forward);
        for (int i = 0; i < 120; i++)
        {
            Do("wait 0.1");
            people = Math.Max(people, Clones("Pedestrian").Length);
            cars = Math.Max(cars, Clones("Vehicle").Length);
            parked = Math.Max(parked, Clones("ParkedCar").Length);
        }
        Do("stick Move 0 0");

        Assert.Equal(3, people);
        Assert.Equal(2, cars);
        Assert.Equal(2, parked);
        // Comparing with null uses Unity's equality, which is true for a destroyed object, so the
        // first walker must have been removed once it fell behind.
        Assert.True(walker == null);
        // Each manager counter must equal the number of clones still present, so every removal was
        // counted down.
        Assert.Equal(Clones("Pedestrian").Length, Traffic.curPedSpawned);
        Assert.Equal(Clones("Vehicle").Length, Traffic.curVehicleSpawned);
        Assert.Equal(Clones("ParkedCar").Length, Traffic.curParkedCarSpawned);
        Assert.Equal(Clones("RivalGang").Length, Traffic.curGangsterSpawned);
        Assert.Empty(Clones("PoliceCar"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void TheSceneCarLeavingFreesNoSlotUnderACarLimitOfOne()
    {
        // The caps are one car, no parked cars and one pedestrian; the player walks 13 s north and
        // then 13 s south.
        SavedGame();
        PlayerPrefs.SetInt("CarSpawnLimit", 1);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", 0);
        PlayerPrefs.SetInt("PedSpawnLimit", 1);
        Load("Blockburg");
        int cars = 0;
        foreach (float z in new[] { 1f, -1f })
        {
            Stick("Move", new Vector3(0, 0, z));
            for (int i = 0; i < 130; i++)
            {
                Do("wait 0.1");
                cars = Math.Max(cars, Clones("Vehicle").Length);
            }
        }
        Do("stick Move 0 0");

        // TutorialCar must be gone by the end, yet the spawned car count never exceeds 1, so its
        // leaving opened no slot for a second car.
        Assert.DoesNotContain(Engine.AllObjects, go => go.name == "TutorialCar");
        Assert.Equal(1, cars);
        Assert.Equal(Clones("Vehicle").Length, Traffic.curVehicleSpawned);
    }

    [Fact]
    public void ASpawnPointStaysBlockedWhileACarStandsOnItWhoeverElseIsThere()
    {
        SavedGame();
        Load("Blockburg");
        // Both bodies are placed at (-40, 10), where this waypoint must then report itself
        // occupied.
        WaypointsScript point = Named("Road_EW/0").GetComponent<WaypointsScript>();
        Health car = Spawn(Traffic.vehicles[0], -40, 10);
        Health walker = Spawn(Traffic.pedestrians[0], -40, 10);
        Do("wait 0.1");
        Assert.True(point.waypointOccupied);

        // With the car moved 20 units north and the walker 20 units south, the flag must clear
        // after one 0.1 s step.
        car.transform.position = new Vector3(-40, 0, 30);
        walker.transform.position = new Vector3(-40, 0, -10);
        Do("wait 0.1");
        Assert.False(point.waypointOccupied);
    }

    [Fact]
    public void EveryShooterPoolsItsShotsInactiveAndLeavesThePrefabsActive()
    {
        SavedGame();
        Load("Blockburg");
        // The shooters come from three sources: the officer that a police car carries, the first
        // gangster prefab and the wave spawner's gangster. Each is spawned at (0, -20).
        GameObject officer = Traffic.Law_Car[0].GetComponent<PoliceCar>().lawEnforcement;
        GameObject wave = Find<GangsterWaveSpawner>().gangsters;
        foreach (GameObject shooter in new[] { officer, Traffic.Gangster[0], wave })
        {
            Spawn(shooter, 0, -20);
        }
        Do("wait 0.02");

        // After one 0.02 s step every object on the Bullets layer must be inactive, while the
        // bullet prefabs that the shooters and the player's weapons refer to stay active.
        Assert.All(Engine.AllObjects.Where(go => go.layer == LayerMask.NameToLayer("Bullets")), go => Assert.False(go.activeSelf));
        Assert.True(officer.GetComponent<LawEnforcement>().bullet.activeSelf);
        Assert.All(wave.GetComponent<GangsterWaveAI>().bullet, b => Assert.True(b.activeSelf));
        Assert.All(Weapons.projectileList.Skip(1), p => Assert.True(p.bulletPrefab.activeSelf));
    }

    [Fact]
    public void Fire1ShootsThePistolWhileItHasAmmoAndESwitches()
    {
        // The save holds three pistol rounds; a one-second hold must spend all three and play the
        // Pistol sound once for each.
        SavedGame(1, 3);
        Load("Blockburg");
        Do("click WeaponButton");
        Assert.Equal("3", Text("BulletText"));
        Assert.True(Shown("Weapons/Pistol"));

        Do("hold Fire1");
        Do("wait 1");
        Do("release Fire1");
        Assert.Equal("0", Text("BulletText"));
        // The emptied counter must be saved to prefs as well as shown.
        Assert.Equal(0, PlayerPrefsX.GetIntArray("bulletsCounter")[1]);
        Assert.Equal(3, AudioController.Played.Count(id => id == "Pistol"));

        // After pressing E the selected slot must be 0, with only the fists model shown.
        Do("key E");
        Do("wait 0.1");
        Assert.Equal(0, Weapons.selectedWeapon);
        Assert.True(Shown("Weapons/Fists"));
        Assert.False(Shown("Weapons/Pistol"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotPedestrianRunsThenDiesAndRaisesTheWantedLevel()
    {
        SavedGame(1, 50);
        Load("Blockburg");
        Do("click WeaponButton");
        // A 1.5 s walk north brings pedestrians close, and the nearest clone becomes the target.
        Walk(0, 1, 1.5f);
        GameObject victim = Clones("Pedestrian").OrderBy(p => Vector3.Distance(p.transform.position, Player.transform.position)).First();
        Health health = victim.GetComponent<Health>();

        // A spawned pedestrian starts at 1 health, as the damage tests show. The first volley
        // stops as soon as health drops below 1, when the health icon and running away are
        // checked; the second keeps firing until health reaches 0.
        ShootAt(victim, () => health.healthPoints < 1);
        Assert.True(victim.transform.Find("HealthIcon").gameObject.activeSelf);
        Assert.True(victim.GetComponent<Pedestrian>().runAway);
        ShootAt(victim, () => health.healthPoints <= 0);

        Assert.True(victim.GetComponent<Animator>().GetBool("Death"));
        Assert.Contains(Engine.AllObjects, go => go.name == "Blood(Clone)");
        Assert.Equal(1, Find<ScoreManager>().totalKills);
        Assert.Equal(1, Traffic.currentKills);
        Assert.True(Shown("WantedLevel/Star1"));
        // One kill must show one star and a head price of 500.
        Assert.Equal("500", Text("PriceForHeadText"));
        Assert.Equal("MusicTrack_4", AudioController.MusicId);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotCarSmokesBurnsAndExplodes()
    {
        // The save holds slot 4 with 50 rounds. A 5 s walk north brings the player near
        // TutorialCar, which takes the fire while Fire1 is held.
        SavedGame(4, 50);
        Load("Blockburg");
        Do("click WeaponButton");
        Walk(0, 1, 5);
        GameObject car = Named("TutorialCar");

        Do("hold Fire1");
        // Smoke must appear within 1 s and before the fire. Once fire appears within a further 2 s
        // the smoke is hidden, and no explosion has shaken the camera yet.
        Until(() => Shown("TutorialCar/Smoke"), 1);
        Assert.False(Shown("TutorialCar/Fire"));
        Until(() => Shown("TutorialCar/Fire"), 2);
        Do("release Fire1");
        Assert.False(Shown("TutorialCar/Smoke"));
        Assert.False(CameraShaken);

        // Two seconds after catching fire the car has exploded and counted as a kill; ten seconds
        // later the car object must be destroyed.
        Do("wait 2");
        Assert.Contains(Engine.AllObjects, go => go.name == "Explosion(Clone)");
        Assert.True(CameraShaken);
        Assert.Equal(1, Traffic.currentKills);
        Do("wait 10");
        Assert.True(car == null);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PrisonEscapeBringsTwoBlinkingStarsAndPoliceWhoShoot()
    {
        SavedGame();
        Load("Blockburg");
        // Pressing Use at the start is expected to set off the prison escape, which puts the kills
        // at 11: a price of 700, four police cars and two stars.
        Do("click UseButton");
        Assert.Equal(11, Traffic.currentKills);
        Assert.Equal("700", Text("PriceForHeadText"));
        Assert.Equal(4, Traffic.maxLawCarsSpawnLimit);
        Assert.True(Shown("WantedLevel/Star1"));
        // The second star blinks: hidden at first, shown at 0.5 s, hidden at 1 s and shown again
        // by 2.6 s.
        Assert.False(Shown("WantedLevel/Star2"));
        Do("wait 0.5");
        Assert.True(Shown("WantedLevel/Star2"));
        Do("wait 0.5");
        Assert.False(Shown("WantedLevel/Star2"));
        Do("wait 1.6");
        Assert.True(Shown("WantedLevel/Star2"));

        Until(() => Clones("Police").Length > 0, 10);
        GameObject officer = Clones("Police")[0];
        // Waits up to 10 s for a police clone and then up to 10 s for the first hit. That hit must
        // take between 1 and 10 points, with the officer in its Shooting state.
        Until(() => Body.HealthBar.value < 100, 10);
        Assert.True(officer.GetComponent<Animator>().GetBool("Shooting"));
        Assert.InRange(Body.HealthBar.value, 90, 99);
        Assert.Equal("MusicTrack_4", AudioController.MusicId);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void RocketBlastsAtThePrisonWallKillThePlayerAndTheGameEnds()
    {
        // The save holds slot 5 with 10 rounds, aimed south at the prison wall. Four rockets fire
        // before death (10 down to 6 rounds): health goes 100, 70, 40, 10, and the fourth blast
        // brings it to 0.
        SavedGame(5, 10);
        Load("Blockburg");
        Do("click WeaponButton");
        Do("stick Aim 0 -1");
        Do("wait 0.5");
        Do("hold Fire1");
        Until(() => Body.HealthBar.value < 100, 1);
        Assert.Equal(70, Body.HealthBar.value);
        Assert.True(CameraShaken);
        Until(() => Body.isDead, 2);
        Do("release Fire1");

        Assert.Equal(0, Body.HealthBar.value);
        Assert.True(Player.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(6, PlayerPrefsX.GetIntArray("bulletsCounter")[5]);
        // Five seconds after death the main menu scene must be active again.
        Do("wait 5");
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PlayerGetsIntoTheCarDrivesAndGetsOut()
    {
        SavedGame();
        Load("Blockburg");
        // Six seconds north reaches TutorialCar, where the car button appears.
        Walk(0, 1, 6);
        Assert.True(Shown("CarButton"));
        GameObject car = Named("TutorialCar");
        Camera view = Named("Main Camera").GetComponent<Camera>();

        // Getting in must tag the car Player, hide the player object, swap the UI, widen the
        // orthographic view from 10 to 15 and start the engine sound.
        Do("click CarButton");
        Assert.Equal("Player", car.tag);
        Assert.False(Player.activeSelf);
        Assert.True(Shown("CarUI"));
        Assert.False(Shown("CharacterUI"));
        Assert.Equal(15, view.orthographicSize);
        Assert.True(AudioController.IsPlaying("CarEngine"));
        Walk(0, 1, 1);
        // One second of forward stick must move the car to somewhere between z = 5 and 40.
        Assert.InRange(car.transform.position.z, 5, 40);
        Do("wait 1");

        Do("click CarButton");
        Assert.True(Player.activeSelf);
        // Getting out must tag the car UsedCar and place the player level with it in z, with the
        // view back at 10 and the engine silent.
        Assert.Equal("UsedCar", car.tag);
        Assert.Equal(car.transform.position.z, Player.transform.position.z, 1);
        Assert.True(Shown("CharacterUI"));
        Assert.Equal(10, view.orthographicSize);
        Assert.False(AudioController.IsPlaying("CarEngine"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void CityShopTakesABribeSellsWeaponsAndArmsTheChosenOne()
    {
        SavedGame();
        // The player has 2000 cash. Use sets off the prison escape (11 kills), so the first bribe
        // costs 700, leaving 1 kill and a price of 500.
        PlayerPrefs.SetInt("money", 2000);
        Load("Blockburg");
        Do("click UseButton");
        OpenShop("PoliceTopic");
        Do("click BribeButton");
        Assert.Equal("1300", Money);
        Assert.Equal(1, Traffic.currentKills);
        Assert.Equal("500", Text("PriceForHeadText"));

        Do("click WeaponTopic");
        // Slots 1 and 7 cost 250 and 450, as in the price table below, so 1300 - 700 = 600 is
        // left; the last purchase must end up selected.
        Do("click 1/Buy");
        Do("click 7/Buy");
        Assert.Equal("600", Money);
        Assert.Equal(7, Weapons.selectedWeapon);
        // Clicking 1 must select the pistol, and clicking ShopButton must bring the selection back
        // to the fists.
        Do("click 1");
        Assert.Equal(1, Weapons.selectedWeapon);
        Assert.Equal("100", Text("BulletText"));
        Do("click ShopButton");
        Assert.Equal(0, Weapons.selectedWeapon);
        Assert.Equal("0", Text("BulletText"));
        Assert.Equal(600, PlayerPrefs.GetInt("money"));
        // Each purchase gives 100 rounds, saved in the bought slot.
        Assert.Equal(new[] { 0, 100, 0, 0, 0, 0, 0, 100, 0 }, PlayerPrefsX.GetIntArray("bulletsCounter"));
        Assert.Empty(Engine.Errors);
    }

    // Shop

    [Fact]
    public void TutorialWeaponIsFreeAndItsAmmoAddedOnce()
    {
        // The save is at tutorial step 1 with 1000 cash. After a walk west and 15.5 s of waiting,
        // buying slot 3 (700 in the table) must cost nothing, give 100 rounds and move the
        // tutorial to step 2.
        SavedGame(tutorial: 1);
        PlayerPrefs.SetString("playerLocation", "Home");
        PlayerPrefs.SetInt("money", 1000);
        Load("Blockburg");
        Walk(-1, 0, 0.6f);
        Do("wait 15.5");
        OpenShop("WeaponTopic");
        Do("click 3/Buy");

        Assert.Equal("1000", Money);
        Assert.Equal(1000, PlayerPrefs.GetInt("money"));
        Assert.Equal(100, Weapons.bulletsCounter[3]);
        Assert.False(Shown("InsufficientPanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("tutorialCondition"));
    }

    [Theory]
    [InlineData(10, 1, 2, "500", 0)]
    [InlineData(20, 2, 4, "700", 1)]
    [InlineData(30, 3, 8, "900", 11)]
    [InlineData(31, 4, 9, "1100", 21)]
    [InlineData(40, 5, 10, "1500", 31)]
    [InlineData(41, 5, 10, "1500", 31)]
    public void KillsSetStarsPoliceLimitAndPriceAndABribePaysItAndStepsBack(int kills, int stars, int police, string price, int killsAfter)
    {
        // Each row gives the kills, stars shown, police car cap, head price and kills left after
        // one bribe. Rows for 40 and 41 kills match, so the levels stop at five stars, 10 police
        // cars and 1500.
        SavedGame();
        PlayerPrefs.SetInt("money", 5000);
        Load("Blockburg");
        // Kills are added directly on the manager, and then 3 s pass before the stars and price
        // are read.
        for (int i = 0; i < kills; i++)
        {
            Traffic.AddKillsToCounter();
        }
        Do("wait 3");
        for (int n = 1; n <= 5; n++)
        {
            Assert.Equal(n <= stars, Shown("WantedLevel/Star" + n));
        }
        Assert.Equal(police, Traffic.maxLawCarsSpawnLimit);
        Assert.Equal(price, Text("PriceForHeadText"));

        OpenShop("PoliceTopic");
        Do("click BribeButton");
        // The bribe must take exactly the shown price from the 5000.
        Assert.Equal((5000 - int.Parse(price)).ToString(), Money);
        Assert.Equal(killsAfter, Traffic.currentKills);
        Assert.False(Shown("InsufficientPanel"));
    }

    [Fact]
    public void CashUnderTheLowestPriceShowsTheInsufficientPanel()
    {
        // The 400 cash is below the lowest price in the table (500), and the prison escape sets 11
        // kills, priced at 700.
        SavedGame();
        PlayerPrefs.SetInt("money", 400);
        Load("Blockburg");
        Do("click UseButton");
        OpenShop("PoliceTopic");
        Do("click BribeButton");

        Assert.True(Shown("InsufficientPanel"));
        Assert.Equal("400", Money);
        // The failed bribe must change nothing: cash stays 400 and kills stay at 11.
        Assert.Equal(11, Traffic.currentKills);
        Do("click CloseInsufficientButton");
        Assert.False(Shown("InsufficientPanel"));
    }

    [Theory]
    [InlineData(1, 250, 0, 100)]
    [InlineData(2, 500, 0, 100)]
    [InlineData(3, 700, 0, 100)]
    [InlineData(4, 0, 5, 100)]
    [InlineData(5, 0, 10, 50)]
    [InlineData(6, 850, 0, 100)]
    [InlineData(7, 450, 0, 100)]
    [InlineData(8, 750, 0, 100)]
    public void WeaponsCostTheirPriceAndGiveTheirAmmo(int index, int cash, int gems, int ammo)
    {
        // Each row funds exactly the price, in cash or in gems, so both must reach 0. Slots 4 and
        // 5 cost 5 and 10 gems, and slot 5 gives 50 rounds while the others give 100.
        SavedGame();
        PlayerPrefs.SetInt("money", cash);
        PlayerPrefs.SetInt("gems", gems);
        Load("Blockburg");
        OpenShop("WeaponTopic");
        Do("click " + index + "/Buy");

        Assert.Equal(0, PlayerPrefs.GetInt("money"));
        Assert.Equal(0, PlayerPrefs.GetInt("gems"));
        Assert.Equal(ammo, PlayerPrefsX.GetIntArray("bulletsCounter")[index]);
        Assert.True(PlayerPrefsX.GetBoolArray("isAvailable")[index]);
        Assert.False(Shown("InsufficientPanel"));
    }

    [Theory]
    [InlineData(3, 699, 0)]
    [InlineData(5, 0, 9)]
    public void OneShortOfThePriceShowsTheInsufficientPanelAndGivesNothing(int index, int cash, int gems)
    {
        // Each row is one short of its price (slot 3: 700 cash, slot 5: 10 gems), so nothing is
        // taken and the slot stays empty and locked.
        SavedGame();
        PlayerPrefs.SetInt("money", cash);
        PlayerPrefs.SetInt("gems", gems);
        Load("Blockburg");
        OpenShop("WeaponTopic");
        Do("click " + index + "/Buy");

        Assert.True(Shown("InsufficientPanel"));
        Assert.Equal(cash, PlayerPrefs.GetInt("money"));
        Assert.Equal(gems, PlayerPrefs.GetInt("gems"));
        Assert.Equal(0, Weapons.bulletsCounter[index]);
        Assert.False(Weapons.isAvailable[index]);
    }

    [Fact]
    public void ClearingTheWantedLevelSendsThePoliceAway()
    {
        // Two bribes from 11 kills cost 700 and then 500, leaving 800 cash and no kills.
        SavedGame();
        PlayerPrefs.SetInt("money", 2000);
        Load("Blockburg");
        Do("click UseButton");
        Until(() => Clones("Police").Length > 0, 10);
        OpenShop("PoliceTopic");
        Do("click BribeButton");
        Do("click BribeButton");

        Assert.Equal("800", Money);
        Assert.Equal(0, Traffic.currentKills);
        Assert.Equal(0, Traffic.maxLawCarsSpawnLimit);
        Assert.Equal("0", Text("PriceForHeadText"));
        Assert.False(Shown("WantedLevel/Star1"));
        // Police already in the city are not removed here but must be set to run away, and the
        // music goes back to track 2.
        Assert.All(Clones("Police"), go => Assert.True(go.GetComponent<LawEnforcement>().runAway));
        Assert.All(Clones("PoliceCar"), go => Assert.True(go.GetComponent<PoliceCar>().runAway));
        Assert.Equal("MusicTrack_2", AudioController.MusicId);
    }

    // Damage

    [Theory]
    [InlineData(1, 0.2f, 0.08f)]
    [InlineData(2, 0.1f, 0.02f)]
    [InlineData(4, 0.5f, 0.2f)]
    public void PlayerBulletsHurtPeopleAndCarsByType(int weapon, float people, float cars)
    {
        // Each row gives the slot, the damage one shot does to a pedestrian and the damage it does
        // to a car. Health starts at 1, so the pistol row expects 0.8 and 0.92.
        SavedGame(weapon, 10);
        Load("Blockburg");
        Do("click WeaponButton");
        // The walker at (0, -34) is hit first with the starting aim; the aim then turns east for
        // the car at (6, -40).
        Health walker = Spawn(Traffic.pedestrians[0], 0, -34);
        Health car = Spawn(Traffic.vehicles[0], 6, -40);
        Do("wait 0.1");
        Fire(1);
        // Comparing to four decimals absorbs float error in values such as 1 - 0.08.
        Assert.Equal(1 - people, walker.healthPoints, 4);
        Do("stick Aim 1 0");
        Do("wait 0.5");
        Fire(1);
        Assert.Equal(1 - cars, car.healthPoints, 4);
    }

    [Theory]
    [InlineData(0, 2)]
    [InlineData(1, 1)]
    public void PoliceBulletsHitTheArmourFirstThenTheHealthByType(int gun, int damage)
    {
        // Gun 0 officers do 2 per hit and gun 1 officers do 1. An armour value of 1 must be used
        // up by the first hit while health stays at 100, so damage beyond the remaining armour
        // does not carry over; only the next hit reaches health.
        SavedGame();
        Load("Blockburg");
        Body.ArmorVest.value = 1;
        Spawn(Traffic.Law_Car[gun].GetComponent<PoliceCar>().lawEnforcement, 0, -32);
        Until(() => Body.ArmorVest.value < 1, 3);
        Assert.Equal(0, Body.ArmorVest.value);
        Assert.Equal(100, Body.HealthBar.value);
        Until(() => Body.HealthBar.value < 100, 3);
        Assert.Equal(100 - damage, Body.HealthBar.value);
    }

    [Fact]
    public void BlastsTakeThirtyFromTheArmourWhileItLasts()
    {
        // Armour of 20 is less than one blast's 30, yet the first blast only empties it and leaves
        // health at 100; the second blast takes the full 30.
        SavedGame(5, 10);
        Load("Blockburg");
        Body.ArmorVest.value = 20;
        Do("click WeaponButton");
        Do("stick Aim 0 -1");
        Do("wait 0.5");
        Fire(1);
        Assert.Equal(0, Body.ArmorVest.value);
        Assert.Equal(100, Body.HealthBar.value);
        Fire(1);
        Assert.Equal(70, Body.HealthBar.value);
    }

    [Fact]
    public void GrenadeBlowsUpAfterThreeSecondsWhereItLanded()
    {
        // The save holds grenade slot 8 with 3 rounds. The walker at (0, -28) is inside the blast
        // and the one at (0, -35) outside it. With Fire's 0.2 s after release, no damage at about
        // 2.8 s and a blast by about 3.0 s put the fuse near three seconds.
        SavedGame(8, 3);
        Load("Blockburg");
        Health near = Spawn(Traffic.pedestrians[0], 0, -28);
        Health passed = Spawn(Traffic.pedestrians[0], 0, -35);
        Do("click WeaponButton");
        Fire(1);
        Do("wait 2.6");
        Assert.Equal(1, near.healthPoints);
        Assert.False(CameraShaken);
        Do("wait 0.2");
        Assert.True(CameraShaken);

        Assert.True(near.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(1, passed.healthPoints);
        Assert.Equal(1, Traffic.currentKills);
    }

    [Fact]
    public void KilledOfficerDropsHisGunAndCountsAKill()
    {
        // Slot 4 with 20 rounds: two shots must kill an officer from the second police car, who
        // drops an assault rifle.
        SavedGame(4, 20);
        Load("Blockburg");
        Health officer = Spawn(Traffic.Law_Car[1].GetComponent<PoliceCar>().lawEnforcement, 0, -32);
        Do("click WeaponButton");
        Fire(2);

        Assert.True(officer.GetComponent<LawEnforcement>().isDead);
        Assert.Contains(Engine.AllObjects, go => go.name == "AssaultRifleDrop(Clone)");
        Assert.Equal(1, Traffic.currentKills);
        Assert.Equal(1, Find<ScoreManager>().totalKills);
    }

    [Theory]
    [InlineData(1)]
    [InlineData(5)]
    public void AReusedBulletOrRocketSweepsOnlyFromItsFirePoint(int weapon)
    {
        // The first shot goes west, and the car is spawned only afterwards, west of the player;
        // the second shot goes east. The car's health must be unchanged, so the reused shot does
        // not cross the west side.
        SavedGame(weapon, 10);
        Load("Blockburg");
        Do("click WeaponButton");
        Do("stick Aim -1 0");
        Do("wait 0.5");
        Fire(1);
        Do("wait 1");
        Health car = Spawn(Traffic.vehicles[0], -10, -40);
        float health = car.healthPoints;
        Do("stick Aim 1 0");
        Do("wait 0.5");
        Fire(1);
        Do("wait 1");

        Assert.Equal(health, car.healthPoints);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void ShotgunSpendsOneRoundOnFivePellets()
    {
        // One shotgun round spent (10 down to 9) must leave exactly five active pellet clones.
        SavedGame(6, 10);
        Load("Blockburg");
        Do("click WeaponButton");
        Do("hold Fire1");
        Until(() => Weapons.bulletsCounter[6] < 10, 1);
        Do("release Fire1");

        Assert.Equal(9, Weapons.bulletsCounter[6]);
        Assert.Equal(5, Engine.AllObjects.Count(go => go.name == "ShotgunPellet(Clone)" && go.activeSelf));
    }

    // Vehicles

    [Fact]
    public void AWreckedCarBurnsThenExplodesAndSetsItsNeighbourOnFire()
    {
        // The two cars stand 3 units apart, with the walker 3 units north of the first. Two Damage
        // calls at 0.5 each take the first car from 1 to smoking and then to burning.
        SavedGame();
        Load("Blockburg");
        Health car = Spawn(Traffic.vehicles[0], -5, -30);
        Health next = Spawn(Traffic.vehicles[0], -8, -30);
        Health walker = Spawn(Traffic.pedestrians[0], -5, -27);
        Do("wait 0.1");
        car.damageDealing = 0.5f;
        car.Damage();
        Assert.True(car.smoke.activeSelf);
        car.Damage();
        Do("wait 0.1");
        Assert.True(car.fire.activeSelf);
        Assert.False(car.smoke.activeSelf);
        Assert.False(next.fire.activeSelf);

        // Two seconds on, the blast must kill the walker and set the neighbour alight, making 2
        // kills (car and walker); two seconds later the neighbour's own blast makes 3.
        Do("wait 2");
        Assert.Contains(Engine.AllObjects, go => go.name == "Explosion(Clone)");
        Assert.True(next.fire.activeSelf);
        Assert.True(walker.GetComponent<Animator>().GetBool("Death"));
        Assert.Equal(2, Traffic.currentKills);
        Do("wait 2");
        Assert.Equal(3, Traffic.currentKills);
    }

    [Fact]
    public void ACarWreckedWhileThePlayerDrivesAnotherIsRemovedAndCounted()
    {
        // While the player drives TutorialCar, a spawned car is wrecked; it must still count as a
        // kill and be destroyed within 10 s.
        SavedGame();
        Load("Blockburg");
        Walk(0, 1, 6);
        Do("click CarButton");
        Health car = Spawn(Traffic.vehicles[0], -20, -35);
        Do("wait 0.1");
        car.damageDealing = 0.5f;
        car.Damage();
        car.Damage();
        Do("wait 2.1");

        Assert.Equal(1, Traffic.currentKills);
        Do("wait 10");
        Assert.True(car == null);
        Assert.Empty(Engine.Errors);
    }

    [Theory]
    [InlineData(10, false)]
    [InlineData(30, true)]
    public void ACarOverFourKnocksPeopleDownAndOverTwentyFiveKillsThem(float speed, bool killed)
    {
        // The car starts 6 units south of the walker and moves along +z at the given speed. A car
        // at 10 must knock the walker down without a kill, and a car at 30 must kill it and count
        // one kill.
        SavedGame();
        Load("Blockburg");
        Health walker = Spawn(Traffic.pedestrians[0], 0, -25);
        Health car = Spawn(Traffic.vehicles[0], 0, -31);
        car.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, speed);
        Do("wait 0.5");

        Animator body = walker.GetComponent<Animator>();
        Assert.True(body.GetBool(killed ? "Death" : "Falling"));
        Assert.Equal(killed ? 1 : 0, Traffic.currentKills);
    }

    [Fact]
    public void DrivingIntoTheWaterSinksTheCarAndEndsTheGame()
    {
        // While the player drives, the car is moved to (42, 0, -30). Within 0.5 s the player must
        // be dead with a splash, and the menu must return after 5 s.
        SavedGame();
        Load("Blockburg");
        Walk(0, 1, 6);
        Do("click CarButton");
        Named("TutorialCar").transform.position = new Vector3(42, 0, -30);
        Do("wait 0.5");

        Assert.True(Body.isDead);
        Assert.Contains(Engine.AllObjects, go => go.name == "WaterSplash(Clone)");
        Do("wait 5");
        Assert.Equal("MainMenuScene", SceneManager.GetActiveScene().name);
    }

    // Traffic

    [Fact]
    public void PedestrianTurnsRoundAtTheEndOfItsSidewalk()
    {
        // The walker is placed on Sidewalk_North at waypoint 3, 25 units east. After 2 s it must
        // be reversed, heading for waypoint 2, with x between 20 and 22.
        SavedGame();
        Load("Blockburg");
        WayRoad sidewalk = Named("Sidewalk_North").GetComponent<WayRoad>();
        Pedestrian walker = Spawn(Traffic.pedestrians[0], 25, 14).GetComponent<Pedestrian>();
        walker.Waypoints = sidewalk;
        walker.currentWaypoint = 3;
        Do("wait 2");

        Assert.True(walker.reverseDirection);
        Assert.Equal(2, walker.currentWaypoint);
        Assert.InRange(walker.transform.position.x, 20, 22);
    }
}
