/*
 * Drives the loaded city scene through text commands and reads the results back from scene
 * objects, PlayerPrefs and the audio controller. Each test first builds its starting point: either
 * Saved, which writes a tutorial step, weapon slots, ammo and quiet traffic limits and then loads
 * the city, or a main-menu start that goes through the prison exit. After that, LeaveHome, WalkTo
 * and the shooting helpers move and fight the player one command at a time. Movement is timed
 * rather than checked, so every route assumes the player covers the distance in the wait that
 * WalkTo computes. Most tests end by asserting the engine logged no errors.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The city's world, then the rules they rest on: war, waves, income, pickups, tutorial steps.</summary>
public class CityWorldTests : GameTest
{
    /// <summary>
    /// A pickup counts as shown when its child named Body is active on its own (activeSelf, so
    /// parents are not considered); Named throws if no object has that name.
    /// </summary>
    static bool BodyShown(string pickUp)
    {
        return Named(pickUp).transform.Find("Body").gameObject.activeSelf;
    }

    /// <summary>
    /// Formats with the invariant culture, so a float such as 0.7071 always reaches the command
    /// string with a dot, whatever culture the test machine uses.
    /// </summary>
    static string Say(string format, params object[] args)
    {
        return string.Format(CultureInfo.InvariantCulture, format, args);
    }

    /// <summary>The traffic sliders set low before playing (one pedestrian, no cars), so the streets stay quiet.</summary>
    static void QuietStreets()
    {
        // These keys must be written before the city loads. Saved and the prison tests call this
        // ahead of Load, and the use-button test then finds exactly one pedestrian.
        PlayerPrefs.SetInt("PedSpawnLimit", 1);
        PlayerPrefs.SetInt("CarSpawnLimit", 0);
        PlayerPrefs.SetInt("ParkedCarSpawnLimit", 0);
    }

    /// <summary>A saved game at a tutorial step (from step 1 on the saved place is home) with fists and one weapon's ammo.</summary>
    static void Saved(int step, int weapon = 0, int ammo = 0)
    {
        PlayerPrefs.SetInt("tutorialCondition", step);
        // Only steps 1 and above get the home location; at step 0 no location key is written at
        // all.
        if (step >= 1)
        {
            PlayerPrefs.SetString("playerLocation", "Home");
        }
        // Both arrays have nine slots, and slot 0 (fists) is always available. For example,
        // Saved(5, 4, 300) marks slots 0 and 4 available and puts 300 bullets in slot 4. With the
        // default weapon 0, the ammo goes into the fists' slot. A weapon index outside 0 to 8
        // throws.
        var available = new bool[9];
        var bullets = new int[9];
        available[0] = true;
        available[weapon] = true;
        bullets[weapon] = ammo;
        PlayerPrefsX.SetBoolArray("isAvailable", available);
        PlayerPrefsX.SetIntArray("bulletsCounter", bullets);
        // The traffic limits and the game state are all in PlayerPrefs before Load, so the scene
        // starts with them.
        QuietStreets();
        Load("Blockburg");
    }

    /// <summary>Walks with the move stick in a straight line to (x, z).</summary>
    static void WalkTo(float x, float z)
    {
        // The height is dropped so the stick direction stays flat. If the player already stands on
        // the target, normalized gives a zero vector, the stick stays centred and the wait is
        // zero.
        Vector3 d = new Vector3(x, 0, z) - Player.transform.position;
        d.y = 0;
        Vector3 dir = d.normalized;
        Do(Say("stick Move {0} {1}", dir.x, dir.z));
        // The wait treats the walk speed as 6 units per second, trimmed by 0.02 s and floored at
        // zero. For example, a 12-unit walk holds the stick for 1.98 s, and any walk shorter than
        // 0.12 units gets no wait.
        Do(Say("wait {0}", Math.Max(0, d.magnitude / 6 - 0.02f)));
        // The stick is released so the player stops and the next command starts from rest.
        Do("stick Move 0 0");
    }

    /// <summary>From the saved place at home: to the door and out with the use button.</summary>
    static void LeaveHome()
    {
        // The use button acts on the spot the player reaches, so the walk must come first.
        WalkTo(-891.5f, 8);
        Do("click UseButton");
    }

    /// <summary>
    /// The sprite name tells which action the use button offers at the player's spot; the tests
    /// compare it with DoorIcon, ShopKeeperIcon and PrisonExitIcon.
    /// </summary>
    static string Icon
    {
        get { return Named("UseButton").GetComponent<Image>().sprite.name; }
    }

    /// <summary>
    /// A destroyed or missing object counts as dead, because Unity's == null is true for destroyed
    /// objects. A wave gangster reports through GangsterWaveAI. Any other object must carry
    /// RivalGangScript, or the lookup throws.
    /// </summary>
    static bool Dead(GameObject go)
    {
        GangsterWaveAI wave = go == null ? null : go.GetComponent<GangsterWaveAI>();
        return go == null || (wave != null ? wave.isDead : go.GetComponent<RivalGangScript>().isDead);
    }

    /// <summary>Holds the aim stick toward the target; true when the player already faces it.</summary>
    static bool AimAt(GameObject target)
    {
        // The direction is recomputed from current positions on every call, so a moving target is
        // followed. A dot product above 0.99 means the player faces within about 8 degrees of the
        // target.
        Vector3 d = target.transform.position - Player.transform.position;
        d.y = 0;
        d = d.normalized;
        Do(Say("stick Aim {0} {1}", d.x, d.z));
        return Vector3.Dot(Player.transform.forward, d) > 0.99f;
    }

    /// <summary>Aims at the nearest living gangster of those tags and fires while facing him, until that many of them died.</summary>
    static void Shoot(int kills, params string[] tags)
    {
        // Every gangster ever aimed at stays in the set, and kills are counted over that set. A
        // target that has since been destroyed still counts, because Dead treats null as dead. The
        // loop stops after 200 rounds of 0.1 s, about 20 s of game time, even if too few died.
        var targets = new HashSet<GameObject>();
        for (int i = 0; i < 200 && targets.Count(Dead) < kills; i++)
        {
            // Candidates come from all given tags. Dead gangsters and wave gangsters that are
            // running away are skipped, and the nearest remaining one is taken. A non-wave
            // gangster has no GangsterWaveAI, so ?? false keeps it.
            GameObject target = tags.SelectMany(GameObject.FindGameObjectsWithTag)
                .Where(g => !Dead(g) && !(g.GetComponent<GangsterWaveAI>()?.runAway ?? false))
                .OrderBy(g => (g.transform.position - Player.transform.position).magnitude).FirstOrDefault();
            if (target != null)
            {
                targets.Add(target);
            }
            // Fire is held only while the player faces the target; otherwise it is released, so no
            // shots go astray while turning.
            Do(target != null && AimAt(target) ? "hold Fire1" : "release Fire1");
            Do("wait 0.1");
        }
        // Both inputs are released so the next command starts with nothing held.
        Do("release Fire1");
        Do("stick Aim 0 0");
    }

    /// <summary>Takes the saved weapon and puts one shot into the nearest rival.</summary>
    static GameObject HitTheNearestRival()
    {
        Do("click WeaponButton");
        // First throws if no rival is left in the scene.
        GameObject rival = GameObject.FindGameObjectsWithTag("RivalGang")
            .OrderBy(r => (r.transform.position - Player.transform.position).magnitude).First();
        // The facing result is ignored; the following one-second wait lets the player turn before
        // a single 0.2 s burst of fire.
        AimAt(rival);
        Do("wait 1");
        Do("hold Fire1");
        Do("wait 0.2");
        Do("release Fire1");
        Do("wait 0.1");
        return rival;
    }

    /// <summary>Walks into the rival territory, takes the saved weapon and kills that many rivals there.</summary>
    static void KillRivalsInTheTerritory(int kills)
    {
        // The walk must end inside the rival territory, since kills made from outside it do not
        // count toward a war.
        WalkTo(20, 22);
        Do("click WeaponButton");
        Do("wait 0.02");
        Shoot(kills, "RivalGang");
    }

    /// <summary>Fights the waves until the war ends; gives the number of gangsters each wave brought.</summary>
    static List<int> FightTheWaves()
    {
        // A wave's size is recorded once, the first time waveNumber exceeds the list's length, so
        // entry 0 is wave 1. The loop ends when gangWarStart turns false or after 40 kills. The
        // war test expects the list 2, 3, 4.
        var waves = new List<int>();
        GangsterWaveSpawner spawner = Find<GangsterWaveSpawner>();
        for (int i = 0; i < 40 && Find<GameManagerScript>().gangWarStart; i++)
        {
            if (spawner.waveNumber > waves.Count)
            {
                waves.Add(spawner.enemiesAmount);
            }
            // Wave gangsters and the territory's own rivals are both valid targets; each round
            // waits for one more kill.
            Shoot(1, "WaveRivalGang", "RivalGang");
        }
        return waves;
    }

    [Fact]
    public void PickUpsGiveAmmoAndCashAndTheCashComesBack()
    {
        // Only fists are saved, so the pistol pickup must supply slot 1's 20 bullets. The cash
        // pickup gives 500.
        Saved(5);
        LeaveHome();
        WalkTo(-6, -12);
        WalkTo(10, -12);
        Do("click WeaponButton");

        Assert.Equal("20", Text("BulletText"));
        Assert.Equal(20, PlayerPrefsX.GetIntArray("bulletsCounter")[1]);
        Assert.False(Shown("PistolPickUp"));
        Assert.Equal("500", Money);
        Assert.Equal(500, PlayerPrefs.GetInt("money"));
        Assert.False(BodyShown("CashPickUp"));

        // The player steps off the cash spot before the 30-second wait, so the pickup that comes
        // back is only taken by the next walk, which brings the total to 1000.
        WalkTo(10, -6);
        Do("wait 30");
        Assert.True(BodyShown("CashPickUp"));
        WalkTo(10, -12);
        Assert.Equal("1000", Money);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HitRivalsAllComeCloseAndShoot()
    {
        // Pistol in slot 1 with 20 bullets. The range check below expects all five rivals to close
        // in to 9 to 10.5 units and shoot. The health bar between 1 and 95 means hurt but still
        // alive.
        Saved(5, 1, 20);
        LeaveHome();
        WalkTo(10, 10);
        GameObject[] rivals = GameObject.FindGameObjectsWithTag("RivalGang");
        Assert.Equal(5, rivals.Length);
        GameObject first = HitTheNearestRival();
        Assert.True(first.transform.Find("HealthIcon").gameObject.activeSelf);
        Assert.Equal("MusicTrack_4", AudioController.MusicId);

        Do("wait 6");
        foreach (GameObject rival in rivals)
        {
            Assert.InRange((rival.transform.position - Player.transform.position).magnitude, 9, 10.5f);
            Assert.True(rival.GetComponent<Animator>().GetBool("Shooting"));
        }
        Assert.InRange(Slider("HealthBar"), 1, 95);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FourRivalKillsInTheirTerritoryStartAWarThatThreeWavesLaterClaimsIt()
    {
        // Slot 4 with 300 bullets is enough for four rival kills and three waves. The first three
        // kills leave the status hidden, and only the fourth starts the war.
        Saved(5, 4, 300);
        LeaveHome();
        KillRivalsInTheTerritory(3);
        Assert.False(Shown("GangWarStatus"));
        Shoot(1, "RivalGang");
        Assert.Equal("Gang War Started", Text("GangWarStatus"));
        Assert.Equal("Wave:1", Text("WaveText"));

        Assert.Equal(new[] { 2, 3, 4 }, FightTheWaves());
        Assert.Equal("Gang War Over", Text("GangWarStatus"));
        Assert.Equal("PlayersTerritory", Named("RivalTerritory_1").GetComponent<SpriteRenderer>().sprite.name);
        Assert.True(Shown("IncomeText"));
        // Claiming the territory saves 1 under its key, while the tutorial step stays at 5.
        Assert.Equal(1, PlayerPrefs.GetInt("RivalTerritory_1"));
        Assert.Equal(5, PlayerPrefs.GetInt("tutorialCondition"));
        Assert.All(GameObject.FindGameObjectsWithTag("RivalGang"), r => Assert.True(r.GetComponent<RivalGangScript>().runAway));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void FullTerritoryIncomeIsCollectedIntoCash()
    {
        // The territory is saved as claimed before Load. The 12-second wait fills the income,
        // which is shown at 200 of 200 and paid only on the second walk.
        PlayerPrefs.SetInt("RivalTerritory_1", 1);
        Saved(5);
        Do("wait 12");
        LeaveHome();
        WalkTo(20, 25);
        Assert.Equal("$:200/200", Text("IncomeText"));
        Assert.Equal("0", Money);

        WalkTo(20, 30);
        Assert.Equal("200", Money);
        Assert.Equal(200, PlayerPrefs.GetInt("money"));
        // After collection the counter reads zero and then grows by 10 in the next second.
        Do("wait 2.1");
        Assert.Equal("$:0/200", Text("IncomeText"));
        Do("wait 1");
        Assert.Equal("$:10/200", Text("IncomeText"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AtHomeTheHomieGivesAFreeWeaponAndTheStepIsSaved()
    {
        // At step 1 the player starts at home. The homie's first line hides the move stick until
        // the free weapon is taken.
        Saved(1);
        WalkTo(-898, 8);
        Assert.Equal("Welcome home\nhomie", Text("HomieText"));
        Assert.False(Shown("Move"));
        Do("wait 15");
        Assert.Equal("Choose wisely", Text("HomieText"));
        Assert.True(Shown("StreetCloth"));
        Assert.True(Named("ShopButton").GetComponent<EMSimpleMotion>().isPlaying);

        Do("click PauseButton");
        Do("click ShopButton");
        Do("click WeaponTopic");
        // This is the PARENT/NAME form: the Buy object under the object named 6. It grants slot 6
        // with 100 bullets without spending money and saves step 2.
        Do("click 6/Buy");
        Assert.Equal(2, PlayerPrefs.GetInt("tutorialCondition"));
        Assert.Equal(100, PlayerPrefsX.GetIntArray("bulletsCounter")[6]);
        Assert.True(PlayerPrefsX.GetBoolArray("isAvailable")[6]);
        Assert.Equal("0", Money);
        Assert.False(Shown("PausePanel"));
        Assert.Equal("Good!\nTo start gang war", Text("HomieText"));
        Do("wait 6");
        Assert.Equal("Go and\nFight back\nour neighborhood", Text("HomieText"));
        Assert.True(Shown("Move"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void UseButtonTakesThePlayerOutOfTheHomeAndBackWithSpawnerAndMusic()
    {
        // The home has its own music, which changes outside. Outside, the traffic spawner rides on
        // the player, and back home it is unparented and left near the door.
        Saved(5);
        Assert.Equal("MusicTrack_3", AudioController.MusicId);
        LeaveHome();
        Assert.Equal(new Vector3(-16, 0, -5), Player.transform.position);
        Assert.Equal("MusicTrack_2", AudioController.MusicId);
        Assert.Equal("DoorIcon", Icon);
        Assert.Same(Player.transform, Named("Spawner").transform.parent);
        Assert.Single(GameObject.FindGameObjectsWithTag("Pedestrian"));

        WalkTo(-12, 19.5f);
        Assert.Equal("ShopKeeperIcon", Icon);
        WalkTo(-18.5f, -5);
        Assert.Equal("DoorIcon", Icon);
        Do("click UseButton");
        Assert.Equal(new Vector3(-894, 0, 8), Player.transform.position);
        Assert.Equal("MusicTrack_3", AudioController.MusicId);
        Assert.Null(Named("Spawner").transform.parent);
        Assert.InRange(Named("Spawner").transform.position.x, -19, -18);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void PauseHidesTheHudUntilResumedAndTheMiniMapExpands()
    {
        // Pausing hides the whole HUD, and resuming restores it. The mini map toggles between its
        // small and big forms and sets the camera's orthographic size to 45 or 200.
        Saved(5);
        Do("click PauseButton");
        Assert.True(Shown("PausePanel"));
        Assert.False(Shown("HealthBar"));
        Assert.False(Shown("Move"));
        Assert.False(Shown("CharacterUI"));
        Assert.False(Shown("PauseButton"));

        Do("click ResumeButton");
        Assert.False(Shown("PausePanel"));
        Assert.True(Shown("HealthBar"));
        Assert.True(Shown("Move"));
        Assert.True(Shown("CharacterUI"));
        Assert.True(Shown("PauseButton"));

        Do("click MiniMap");
        Assert.True(Shown("MiniMapBig"));
        Assert.False(Shown("MiniMap"));
        Assert.Equal(200, Named("MiniMapCamera").GetComponent<Camera>().orthographicSize);
        Do("click MiniMapBig");
        Assert.True(Shown("MiniMap"));
        Assert.False(Shown("MiniMapBig"));
        Assert.Equal(45, Named("MiniMapCamera").GetComponent<Camera>().orthographicSize);
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void KeeperGreetsSewersOpenAndTheHeightCameraFollows()
    {
        // Near the keeper, his bubble appears, the use icon switches to the shop, and within a
        // second he turns to face about 180 degrees. Walking away makes the bubble disappear. The
        // height camera stays exactly 40 units above the player.
        Saved(5);
        LeaveHome();
        WalkTo(-12, 19.5f);
        Animator bubble = Named("KeeperBubble").GetComponent<Animator>();
        Assert.True(bubble.GetBool("Appear"));
        Assert.Equal("ShopKeeperIcon", Icon);
        Do("wait 1");
        Assert.InRange(Named("WeaponShopKeeper").transform.rotation.eulerAngles.y, 179, 181);
        WalkTo(-31, 27);
        Assert.True(bubble.GetBool("Disappear"));
        Assert.True(Shown("Sewers"));
        Assert.False(Shown("SewersPointer"));
        Assert.Equal(Player.transform.position + new Vector3(0, 40, 0), Named("HeightCamera").transform.position);
        Assert.Empty(Engine.Errors);
    }

    // Rival gangsters

    [Fact]
    public void KilledRivalsStopShooting()
    {
        // All five rivals are hit and then killed. After a half-second settle the health bar is
        // sampled, and it must stay the same for five more seconds.
        Saved(5, 4, 300);
        LeaveHome();
        WalkTo(10, 10);
        HitTheNearestRival();
        Do("wait 5");
        Shoot(5, "RivalGang");
        Do("wait 0.5");
        float health = Slider("HealthBar");
        Do("wait 5");

        Assert.Equal(health, Slider("HealthBar"));
    }

    // Gang war

    [Fact]
    public void RivalsKilledFromOutsideTheTerritoryDoNotCountTowardTheWar()
    {
        // Three rivals are killed from outside the territory and the fourth from inside, so the
        // territory's count never reaches four and no war or wave appears.
        Saved(5, 4, 300);
        LeaveHome();
        WalkTo(20, 5);
        Do("click WeaponButton");
        Do("wait 0.02");
        Shoot(3, "RivalGang");
        WalkTo(20, 22);
        Shoot(1, "RivalGang");
        Do("wait 1");

        Assert.False(Shown("GangWarStatus"));
        Assert.False(Shown("WaveText"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("WaveRivalGang"));
    }

    [Fact]
    public void AClaimedTerritoryHasNoRivalsAndItsFourthKillStartsNoWar()
    {
        // A territory saved as claimed spawns no rivals, so none can be shot here.
        PlayerPrefs.SetInt("RivalTerritory_1", 1);
        Saved(5);
        LeaveHome();
        WalkTo(20, 22);
        Assert.Empty(GameObject.FindGameObjectsWithTag("RivalGang"));

        // No rival can come here to be killed, so the kill is counted by a direct call.
        GameManagerScript game = Find<GameManagerScript>();
        // Setting the counter to 3 stands for three earlier kills, so the call below is the
        // fourth.
        game.RivalGangKills = 3;
        game.CheckIfCanAddKills();
        Do("wait 1");
        Assert.False(Shown("GangWarStatus"));
        Assert.Empty(GameObject.FindGameObjectsWithTag("WaveRivalGang"));
    }

    [Fact]
    public void TenSecondsOutsideLoseTheWarAndComingBackInTimeKeepsIt()
    {
        // Stepping out starts a warning countdown, and going back in hides it. Staying outside for
        // the full time, walking time included, ends the war as lost: wave gangsters run away and
        // vanish, the territory's key goes to 0 and its income keeper disappears.
        Saved(5, 4, 300);
        LeaveHome();
        KillRivalsInTheTerritory(4);
        WalkTo(4, 16);
        Do("wait 2");
        Assert.StartsWith("You are leaving warzone: ", Text("GangWarStatus"));
        WalkTo(20, 22);
        Assert.False(Shown("GangWarStatus"));
        Do("wait 8");
        Assert.False(Shown("GangWarStatus"));

        WalkTo(-4, 16);
        Do("wait 8");
        Assert.Equal("Gang War Over", Text("GangWarStatus"));
        Assert.All(GameObject.FindGameObjectsWithTag("WaveRivalGang"), g => Assert.True(g.GetComponent<GangsterWaveAI>().runAway));
        Do("wait 3");
        Assert.Empty(GameObject.FindGameObjectsWithTag("WaveRivalGang"));
        Assert.Equal(0, PlayerPrefs.GetInt("RivalTerritory_1"));
        Assert.False(Shown("IncomeKeeper"));
        Assert.Empty(Engine.Errors);
    }

    // Use button

    [Fact]
    public void PrisonExitShowsItsIconAndFreesThePlayerWantedForTwoStars()
    {
        // Starting from the main menu places the player in prison with prison clothes. Leaving
        // through the prison exit sets a 700 price and two wanted stars, which appear a few
        // seconds later.
        QuietStreets();
        Load("MainMenuScene");
        Do("click PlayButton");
        Assert.Equal("PrisonExitIcon", Icon);
        Assert.True(Shown("PrisonCloth"));

        Do("click UseButton");
        Assert.Equal(new Vector3(0, 0, -31), Player.transform.position);
        Assert.Equal("700", Text("PriceForHeadText"));
        Assert.Equal("MusicTrack_4", AudioController.MusicId);
        Do("wait 3");
        Assert.True(Shown("Star1"));
        Assert.True(Shown("Star2"));
        Assert.False(Shown("Star3"));
        Assert.Empty(Engine.Errors);
    }

    // Territory income

    [Fact]
    public void IncomeIsNotPaidBeforeItIsFull()
    {
        // The territory is claimed but the income has not filled, so walking onto the collector
        // changes the counter and pays nothing.
        PlayerPrefs.SetInt("RivalTerritory_1", 1);
        Saved(5);
        LeaveHome();
        WalkTo(20, 30);
        string before = Text("IncomeText");
        Assert.Equal("0", Money);
        Do("wait 1");
        Assert.NotEqual(before, Text("IncomeText"));
        Assert.Equal("0", Money);
        Assert.Equal(0, PlayerPrefs.GetInt("money"));
    }

    // Pickups

    [Fact]
    public void StarAppearsOnlyAfterKillsAndTakesTheWantedLevelOneTierDown()
    {
        QuietStreets();
        Load("MainMenuScene");
        Do("click PlayButton");
        Do("click UseButton");
        // The star pickup appears only after kills, so the player paces back and forth up to 20
        // times until its body shows.
        for (int i = 0; i < 20 && !BodyShown("StarPickUp"); i++)
        {
            WalkTo(-20, -19);
            WalkTo(-20, -17);
        }
        Assert.True(BodyShown("StarPickUp"));

        // Taking the star drops the price from 700 to 500 and the wanted level from two stars to
        // one.
        WalkTo(-20, 18);
        Assert.False(BodyShown("StarPickUp"));
        Assert.Equal("500", Text("PriceForHeadText"));
        Do("wait 3");
        Assert.True(Shown("Star1"));
        Assert.False(Shown("Star2"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void HealthAndArmourPickUpsFillTheirBars()
    {
        Saved(5);
        LeaveHome();
        // The health value is set straight on the slider so that the health pickup has something
        // to fill.
        Named("HealthBar").GetComponent<Slider>().value = 40;
        WalkTo(-4, 16);
        Assert.Equal(100, Slider("HealthBar"));
        Assert.Equal(0, Slider("ArmorVest"));
        WalkTo(4, 16);
        Assert.Equal(100, Slider("ArmorVest"));
        Assert.False(BodyShown("HealthPickUp"));
        Assert.False(BodyShown("ArmorPickUp"));
    }

    [Fact]
    public void ARivalsDroppedGunGivesAmmoOfItsKindAndVanishesUntaken()
    {
        // Each of the five rivals drops one gun. The dictionary maps a drop's name to its weapon
        // slot; an unlisted name throws.
        Saved(5, 4, 300);
        LeaveHome();
        WalkTo(10, 10);
        Do("click WeaponButton");
        Do("wait 0.02");
        Shoot(5, "RivalGang");
        GameObject[] drops = Engine.AllObjects.Where(go => go.name.EndsWith("Drop(Clone)")).ToArray();
        Assert.Equal(5, drops.Length);

        var kinds = new Dictionary<string, int> { { "Pistol", 1 }, { "AssaultRifle", 2 }, { "SubMachineGun", 7 } };
        GameObject taken = drops.OrderBy(g => (g.transform.position - Player.transform.position).magnitude).First();
        int kind = kinds[taken.name.Replace("Drop(Clone)", "")];
        // Every drop of the nearest drop's kind is walked over, and each gives 20 rounds. For
        // example, two PistolDrop clones put 40 bullets in slot 1. Slot 4's saved ammo is not
        // among these slots.
        int rounds = drops.Count(g => g.name == taken.name) * 20;
        foreach (GameObject drop in drops.Where(g => g.name == taken.name))
        {
            WalkTo(drop.transform.position.x, drop.transform.position.z);
        }
        Assert.Equal(rounds, PlayerPrefsX.GetIntArray("bulletsCounter")[kind]);
        Assert.True(PlayerPrefsX.GetBoolArray("isAvailable")[kind]);

        // The drops of other kinds are left untaken and must be gone after 20 seconds.
        Do("wait 20");
        Assert.DoesNotContain(Engine.AllObjects, go => go.name.EndsWith("Drop(Clone)"));
    }

    // Tutorial steps

    [Fact]
    public void FirstChapterFromPrisonToHomeSavesStepOne()
    {
        // The tutorial runs from prison. The homie asks for the cash and the star, then for the
        // pause menu, where the weapon tab is hidden and a bribe spends 500 to clear the price.
        // The fence then opens and the homie moves home. The step stays 0 until the player reaches
        // home, which saves step 1 and the home location.
        QuietStreets();
        Load("MainMenuScene");
        Do("click PlayButton");
        Do("click UseButton");
        WalkTo(2, -29.5f);
        Assert.False(Shown("Move"));
        Do("wait 3");
        Assert.Equal("Now pick up\nmoney and star", Text("HomieText"));
        Assert.True(Shown("TutorialCash"));
        Assert.True(Shown("TutorialStar"));

        WalkTo(8, -21);
        Assert.Equal("1000", Money);
        WalkTo(-3, -22);
        Assert.Equal("500", Text("PriceForHeadText"));
        WalkTo(2, -29.5f);
        Do("wait 3");
        Assert.Equal("press menu button\nin left top corner\nof the screen", Text("HomieText"));
        Assert.True(Shown("PauseButton"));

        Do("click PauseButton");
        Do("click ShopButton");
        Assert.False(Shown("WeaponTopic"));
        Do("click PoliceTopic");
        Do("click BribeButton");
        Assert.Equal("500", Money);
        Assert.Equal("0", Text("PriceForHeadText"));
        Assert.False(Shown("PausePanel"));
        Assert.Equal("Good\nwe lost them", Text("HomieText"));
        Do("wait 6");
        Assert.Equal("FanceAnimation", Named("Fence").GetComponent<Animation>().lastPlayed);
        Assert.True(Shown("Move"));
        Do("wait 6");
        Assert.Equal(new Vector3(-901, 0, 8), Named("Homie").transform.position);
        Assert.Equal(0, PlayerPrefs.GetInt("tutorialCondition"));

        WalkTo(-18.5f, -5);
        Do("click UseButton");
        WalkTo(-898, 8);
        Assert.Equal("Welcome home\nhomie", Text("HomieText"));
        Assert.Equal(1, PlayerPrefs.GetInt("tutorialCondition"));
        Assert.Equal("Home", PlayerPrefs.GetString("playerLocation"));
        Assert.Empty(Engine.Errors);
    }

    [Fact]
    public void AGameResumedFromStepOneWearsTheStreetClothes()
    {
        // Resuming at step 1 dresses the player in street clothes, not prison clothes.
        Saved(1);
        Assert.True(Shown("StreetCloth"));
        Assert.False(Shown("PrisonCloth"));
    }

    [Fact]
    public void WinningTheMissionWarSavesStepFourAndTheHomieEndsTheTutorial()
    {
        // At step 2 the navigation arrow guides the player. Winning the war saves the territory
        // and step 4 with the pointer index at 0. Back home the homie speaks, and after about 12
        // seconds he saves step 5 and brings back the move stick.
        Saved(2, 4, 100);
        LeaveHome();
        Assert.True(Shown("NavigationArrow"));
        KillRivalsInTheTerritory(4);
        FightTheWaves();
        Assert.Equal(1, PlayerPrefs.GetInt("RivalTerritory_1"));
        Assert.Equal(4, PlayerPrefs.GetInt("tutorialCondition"));
        Assert.True(Shown("NavigationArrow"));
        Assert.Equal(0, Find<NavigationPointerScript>().Index);

        WalkTo(-18.5f, -5);
        Do("click UseButton");
        WalkTo(-898, 8);
        Assert.Equal("Good Job!", Text("HomieText"));
        Do("wait 12.1");
        Assert.Equal("Good luck Bro", Text("HomieText"));
        Assert.Equal(5, PlayerPrefs.GetInt("tutorialCondition"));
        Assert.True(Shown("Move"));
        Assert.Empty(Engine.Errors);
    }

    // Scenery

    [Fact]
    public void RocketFliesWithItsPushAndItsOwnSpeed()
    {
        // Slot 5 with 50 rounds. Frames are stepped one at a time, at most 20, until a projectile
        // exists.
        Saved(5, 5, 50);
        LeaveHome();
        Do("click WeaponButton");
        Do("stick Aim 1 0");
        Do("wait 1");
        Do("hold Fire1");
        RPG_Projectile rocket = null;
        for (int i = 0; i < 20 && rocket == null; i++)
        {
            Engine.Step();
            rocket = UnityEngine.Object.FindObjectOfType<RPG_Projectile>();
        }
        Do("release Fire1");
        float x = rocket.transform.position.x;
        Do("wait 0.1");
        // The comparison rounds both values to one decimal place. The rocket must move 8 units
        // along x in 0.1 s, that is 80 units per second, and the launch uses one round, leaving
        // 49.
        Assert.Equal(x + 8, rocket.transform.position.x, 1);
        Assert.Equal("49", Text("BulletText"));
    }
}
