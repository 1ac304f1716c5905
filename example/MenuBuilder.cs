/*
 * Builds the menu hierarchy in code and registers the scene builders with Engine: MainMenuScene
 * maps to BuildMainMenu and Blockburg to CityBuilder.Build. BuildMenu creates the EventSystem and
 * one Menu object that carries the menu scripts. Node, AddButton and AddSlider hang the panels,
 * texts, buttons and sliders under it, and each one is stored in the script fields that use it.
 * The city flag decides what differs between the scenes: whether the pause panel starts shown, the
 * first button's name, the traffic sliders and the sample store. Several objects are stored in two
 * scripts at once, so the controller and the shop act on the same panels and buttons.
 */
using CompleteProject;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Builds the menu that both scenes hold: one object with the menu scripts, its panels, texts and buttons,
/// wired as the game's scenes wire them. Registers the two scene builders.
/// </summary>
public static class MenuBuilder
{
    /// <summary>
    /// Only records the builders. Main calls this before its first LoadScene, so both scene names
    /// are known when a scene is requested.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("MainMenuScene", BuildMainMenu);
        Engine.RegisterScene("Blockburg", CityBuilder.Build);
    }

    public static void BuildMainMenu()
    {
        // The main menu gets its own camera, tagged MainCamera so that Camera.main finds it,
        // placed 1 unit up and 10 units back from the origin.
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        camera.transform.position = new Vector3(0, 1, -10);

        BuildMenu(false);
    }

    /// <summary>
    /// The menu object with MainMenuController, ShopScript, ScoreManager, AdsController, AdsBanner, IAPManager,
    /// SettingsMenu, MusicController and GooglePlayManager. In the city the pause panel starts hidden and its
    /// first button resumes the game.
    /// </summary>
    public static GameObject BuildMenu(bool city)
    {
        // Created first and stored in EventSystem.current, which Program's click and stick
        // commands read for selection and pointer data.
        var eventSystem = new GameObject("EventSystem");
        EventSystem.current = eventSystem.AddComponent<EventSystem>();

        var menu = new GameObject("Menu");
        var controller = menu.AddComponent<MainMenuController>();
        var shop = menu.AddComponent<ShopScript>();
        var score = menu.AddComponent<ScoreManager>();
        var ads = menu.AddComponent<AdsController>();
        menu.AddComponent<AdsBanner>();
        var iap = menu.AddComponent<IAPManager>();
        var settings = menu.AddComponent<SettingsMenu>();
        menu.AddComponent<MusicController>();
        menu.AddComponent<GooglePlayManager>();

        // Money and Gems each get a motion component first and then the TextMeshPro text that
        // ScoreManager is given to write into.
        controller.money = Node("Money", menu, typeof(EMOpenCloseMotion));
        controller.crystal = Node("Gems", menu, typeof(EMOpenCloseMotion));
        score.moneyText = controller.money.AddComponent<TextMeshProUGUI>();
        score.gemsText = controller.crystal.AddComponent<TextMeshProUGUI>();

        GameObject pause = Node("PausePanel", menu);
        // In the city the pause panel starts hidden and its first button is named ResumeButton. In
        // the main menu the panel starts shown and the button is PlayButton. Both names call
        // controller.StartGame.
        pause.SetActive(!city);
        controller.pausePanel = pause;
        controller.playButton = AddButton(city ? "ResumeButton" : "PlayButton", pause, controller.StartGame, typeof(EMOpenCloseMotion));
        controller.settingsButton = AddButton("SettingsButton", pause, controller.Settings, typeof(EMOpenCloseMotion));
        // This button gets two motion components, and the same object is handed to the shop
        // further down.
        controller.shopButton = AddButton("ShopButton", pause, controller.ShopButton, typeof(EMOpenCloseMotion), typeof(EMSimpleMotion));
        controller.ExitButton = AddButton("ExitButton", pause, controller.ExitGame, typeof(EMOpenCloseMotion));
        controller.Achivements = AddButton("AchievementsButton", pause, controller.ShowAchivements, typeof(EMOpenCloseMotion));
        controller.leaderBoard = AddButton("LeaderboardButton", pause, controller.ShowLeaderboards, typeof(EMOpenCloseMotion));
        // Social is a plain node, not a button. Only its Facebook and YouTube children respond to
        // clicks.
        controller.Social = Node("Social", pause, typeof(EMOpenCloseMotion));
        AddButton("FacebookButton", controller.Social, controller.FaceBook);
        AddButton("YouTubeButton", controller.Social, controller.YouTube);
        AddButton("VideoButton", pause, ads.ShowNonRewardedAd);
        shop.shopButton = controller.shopButton;

        // The settings and shop panels are children of the pause panel. While the pause panel is
        // hidden, every button inside them is inactive in the hierarchy, so the click command
        // cannot reach them.
        GameObject settingsPanel = Node("SettingsPanel", pause, typeof(EMOpenCloseMotion));
        settingsPanel.SetActive(false);
        controller.settingPanel = settingsPanel;
        // Volume sliders run from 0 to 1 and start at 1. AddSlider sets the value before attaching
        // the listener, so building fires no callback.
        settings.soundGlobalSlider = AddSlider("GlobalVolume", settingsPanel, 1f, 1f, settings.SetGlobalVolume);
        settings.soundMusicSlider = AddSlider("MusicVolume", settingsPanel, 1f, 1f, settings.SetMusicVolume);
        settings.soundFXSlider = AddSlider("FXVolume", settingsPanel, 1f, 1f, settings.SetAFXVolume);
        // The traffic limits belong to the city's TrafficSystemManager: in the menu these sliders are hidden and unwired.
        settings.carTrafficSlider = AddSlider("CarTraffic", settingsPanel, 20f, 10f, city ? settings.SetCarTraffic : null);
        settings.pedestrianTrafficSlider = AddSlider("PedestrianTraffic", settingsPanel, 20f, 10f, city ? settings.SetPedestrianTraffic : null);
        settings.carTrafficSlider.gameObject.SetActive(city);
        settings.pedestrianTrafficSlider.gameObject.SetActive(city);
        AddButton("ResetButton", settingsPanel, settings.ResetSavings);

        GameObject shopPanel = Node("ShopPanel", pause, typeof(EMOpenCloseMotion));
        controller.shopPanel = shopPanel;
        AddButton("MoneyTopic", shopPanel, shop.MoneyTopic);
        AddButton("GemsTopic", shopPanel, shop.CrystalTopic);
        // Chained assignment: the shop and the controller hold the same button object, as they do
        // for the panels below.
        shop.policeTopic = controller.policeTopic = AddButton("PoliceTopic", shopPanel, shop.PoliceTopic, typeof(EMSimpleMotion));
        shop.weaponTopic = controller.weaponTopic = AddButton("WeaponTopic", shopPanel, shop.WeaponTopic, typeof(EMSimpleMotion));

        // Of the four shop sub-panels, GemsPanel is the only one not deactivated here.
        shop.gemsPanel = Node("GemsPanel", shopPanel);
        AddButton("GemOffer1", shop.gemsPanel, iap.BuyOffer_1);
        AddButton("GemOffer2", shop.gemsPanel, iap.BuyOffer_2);
        AddButton("GemOffer3", shop.gemsPanel, iap.BuyOffer_3);
        AddButton("RestoreButton", shop.gemsPanel, iap.RestorePurchases);

        shop.moneyPanel = controller.moneyPanel = Node("MoneyPanel", shopPanel);
        shop.moneyPanel.SetActive(false);
        // The first money offer calls the rewarded ad instead of a shop method.
        AddButton("MoneyOffer1", shop.moneyPanel, ads.ShowRewardedAd);
        AddButton("MoneyOffer2", shop.moneyPanel, shop.MoneyOffer_2);
        AddButton("MoneyOffer3", shop.moneyPanel, shop.MoneyOffer_3);

        shop.policePanel = controller.policePanel = Node("PolicePanel", shopPanel, typeof(EMOpenCloseMotion));
        shop.policePanel.SetActive(false);
        shop.bribeButton = AddButton("BribeButton", shop.policePanel, shop.BribePolice, typeof(EMSimpleMotion));
        GameObject stars = Node("WantedStars", shop.policePanel);
        // Five nodes, Star1 to Star5, all inactive at first. The array index is one less than the
        // number in the name.
        shop.starts = new GameObject[5];
        for (int i = 0; i < shop.starts.Length; i++)
        {
            shop.starts[i] = Node("Star" + (i + 1), stars);
            shop.starts[i].SetActive(false);
        }

        shop.weaponPanel = controller.weaponPanel = Node("WeaponPanel", shopPanel);
        shop.weaponPanel.SetActive(false);
        // Nine selector buttons, named 0 to 8, all share shop.WeaponIndex as their listener.
        for (int i = 0; i <= 8; i++)
        {
            AddButton(i.ToString(), shop.weaponPanel, shop.WeaponIndex);
        }
        // Eight item nodes named 1 to 8, each with its own Buy button; shopItems[i - 1] holds item
        // i, so shopItems[2] is item 3. The names 1 to 8 appear twice under WeaponPanel, but only
        // the selector has a Button. So click 3 reaches the selector and click 3/Buy reaches the
        // item's Buy.
        shop.shopItems = new GameObject[8];
        for (int i = 1; i <= 8; i++)
        {
            shop.shopItems[i - 1] = Node(i.ToString(), shop.weaponPanel);
            AddButton("Buy", shop.shopItems[i - 1], shop.Buy);
        }

        // Hung on the menu root instead of the pause panel, so it can be active while the pause
        // panel is hidden.
        shop.insufficientPanel = Node("InsufficientPanel", menu);
        shop.insufficientPanel.SetActive(false);
        AddButton("CloseInsufficientButton", shop.insufficientPanel, shop.CloseInsufficientPanel);

        if (!city)
        {
            // Only the main menu gets the sample store, with its own Purchaser and four buttons.
            GameObject sample = Node("StoreSample", menu);
            var purchaser = sample.AddComponent<Purchaser>();
            AddButton("BuyConsumableButton", sample, purchaser.BuyConsumable);
            AddButton("BuyNonConsumableButton", sample, purchaser.BuyNonConsumable);
            AddButton("BuySubscriptionButton", sample, purchaser.BuySubscription);
            AddButton("SampleRestoreButton", sample, purchaser.RestorePurchases);
        }
        return menu;
    }

    static GameObject Node(string name, GameObject parent, params System.Type[] components)
    {
        var go = new GameObject(name);
        // Passing false for worldPositionStays keeps the default local position, rotation and
        // scale relative to the parent.
        go.transform.SetParent(parent.transform, false);
        foreach (System.Type type in components)
        {
            go.AddComponent(type);
        }
        return go;
    }

    static GameObject AddButton(string name, GameObject parent, UnityAction action, params System.Type[] components)
    {
        // The extra components are added in the given order, before the Button.
        GameObject go = Node(name, parent, components);
        go.AddComponent<Button>().onClick.AddListener(action);
        return go;
    }

    static Slider AddSlider(string name, GameObject parent, float max, float value, UnityAction action)
    {
        var slider = Node(name, parent).AddComponent<Slider>();
        slider.minValue = 0f;
        slider.maxValue = max;
        slider.value = value;
        if (action != null)
        {
            // The listener drops the new value and calls the action with no argument. A null
            // action leaves the slider holding its value with nothing wired.
            slider.onValueChanged.AddListener(v => action());
        }
        return slider;
    }
}
