/*
 * Builds, in code, every panel, text, input, button and toggle that GameMode and the panel
 * components point at, and stores each new part in their public fields or hooks it to their event
 * handlers. All parts go under a root that is switched off first, so the constructor only
 * assembles the tree and Activate has to come after it. Each part is made through the same three
 * helpers. Object names a part, parents it and sets its own active state. Add attaches a component
 * to it, and AddToggle also hooks a change handler. Parts under Prefabs stay inactive and serve
 * only as templates for list items.
 */
using ArduinoBluetoothAPI;
using Lean.Localization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The app's scene built in code, as a scene file would hold it: built under an inactive root,
/// its fields set, then activated.
/// </summary>
public class AppScene
{
    /// <summary>
    /// The parent of the whole tree. While it is inactive, nothing under it is activeInHierarchy,
    /// whatever its own state, and Program's Find, Press and Show all check that state.
    /// </summary>
    public readonly GameObject Root;
    public readonly GameMode GameMode;
    public readonly TargetController Target;
    public readonly BlueToothSearchPanel Search;
    public readonly ShareInfoPanel Share;
    public readonly UIInOutPanel MainPanel;

    public AppScene(string mainUrl, bool localTest)
    {
        Root = new GameObject("Scene");
        // The root is switched off before any child exists, so every component below is added to
        // an inactive hierarchy and becomes live only when Activate turns the root on.
        Root.SetActive(false);
        GameMode = Add<GameMode>(Root.transform, "GameMode");
        GameMode.MainUrl = mainUrl;
        GameMode.LocalTest = localTest;
        // The two entries have the same service, subscribe and write identifiers and differ only
        // in DeviceName and Mode.
        GameMode.Devices = new[]
        {
            new DeviceInfo { DeviceName = "JumpRope", ServiceUUID = "fff0", SubscribeCharacteristic = "fff1", WriteCharacteristic = "fff2", Mode = DeviceMode.JumpRope },
            new DeviceInfo { DeviceName = "Sport", ServiceUUID = "fff0", SubscribeCharacteristic = "fff1", WriteCharacteristic = "fff2", Mode = DeviceMode.Sport },
        };
        GameMode.Localization = Add<LeanLocalization>(Root.transform, "LeanLocalization");
        // The templates under this parent never count as active in the hierarchy, so a command
        // that looks for active objects by name finds only list items built from them, never the
        // templates themselves.
        Transform prefabs = Object("Prefabs", Root.transform, false).transform;

        GameMode.LanguagePanel = Object("LanguagePanel", Root.transform, false);
        foreach (string language in new[] { "English", "Chinese" })
        {
            // Each button is named after its language, so "press English" finds it by name. The
            // foreach variable is new on each pass, so each closure keeps its own language.
            Add<Button>(GameMode.LanguagePanel.transform, language).onClick.AddListener(() =>
            {
                // The panel is hidden before SetLanguage runs.
                GameMode.LanguagePanel.SetActive(false);
                GameMode.SetLanguage(language);
            });
        }

        GameMode.RegisterPanel = Object("RegisterPanel", Root.transform, false);
        GameMode.RegisterUserNameInputField = Add<InputField>(GameMode.RegisterPanel.transform, "RegisterUserNameInputField");
        GameMode.RegisterVerificationCodeInputField = Add<InputField>(GameMode.RegisterPanel.transform, "RegisterVerificationCodeInputField");

        GameMode.LoginPanel = Object("LoginPanel", Root.transform, false);
        GameMode.LoginUserNameInputField = Add<InputField>(GameMode.LoginPanel.transform, "LoginUserNameInputField");
        GameMode.LoginVerificationCodeInputField = Add<InputField>(GameMode.LoginPanel.transform, "LoginVerificationCodeInputField");
        // The panel is copied to a local, so the button opens this object even if
        // GameMode.RegisterPanel is later assigned again. It shows the register panel without
        // hiding the login panel.
        GameObject registerPanel = GameMode.RegisterPanel;
        Add<Button>(GameMode.LoginPanel.transform, "ToRegister").onClick.AddListener(() => registerPanel.SetActive(true));

        // MainPanel uses Add's default active state, unlike the other top-level panels, so it is
        // the one visible once the root is activated.
        MainPanel = Add<UIInOutPanel>(Root.transform, "MainPanel");
        MainPanel.IsMainPanel = true;
        GameMode.MainPanel = MainPanel.gameObject;
        GameMode.TextTodayCount = Add<Text>(MainPanel.transform, "TextTodayCount");
        GameMode.TextRecordToday = Add<Text>(MainPanel.transform, "TextRecordToday");
        GameMode.TextRecord7Day = Add<Text>(MainPanel.transform, "TextRecord7Day");
        GameMode.FindedDeviceName = Add<Text>(MainPanel.transform, "FindedDeviceName");
        // The handler is a method group bound to this GameMode instance now, so the toggle calls
        // that instance's ToggleToday with itself as the argument.
        AddToggle(MainPanel.transform, "ToggleToday", GameMode.ToggleToday);
        AddToggle(MainPanel.transform, "Toggle7Day", GameMode.Toggle7Day);
        GameMode.RankListContentTransform = Object("RankListContent", MainPanel.transform, true).transform;
        // The rank item template gets its four texts assigned to its fields here, under the
        // inactive Prefabs parent.
        UIRankListItem rankItem = Add<UIRankListItem>(prefabs, "RankListItem");
        rankItem.TextNo = Add<Text>(rankItem.transform, "TextNo");
        rankItem.TextUserName = Add<Text>(rankItem.transform, "TextUserName");
        rankItem.TextNums = Add<Text>(rankItem.transform, "TextNums");
        rankItem.TextCalorie = Add<Text>(rankItem.transform, "TextCalorie");
        GameMode.RankListItemPrefab = rankItem.gameObject;

        // This panel object is the UIInOutPanel itself. The Share, Search and Target panels
        // instead carry their own component with a UIInOutPanel added beside it.
        GameMode.PersonalDataPanel = Add<UIInOutPanel>(Root.transform, "PersonalDataPanel", false);
        Transform personal = GameMode.PersonalDataPanel.transform;
        GameMode.ImageUserInfoIcon = Add<RawImage>(personal, "ImageUserInfoIcon");
        GameMode.TextUserInfoNick = Add<InputField>(personal, "TextUserInfoNick");
        GameMode.DropdownUserInfoSex = Add<Dropdown>(personal, "DropdownUserInfoSex");
        // The caption Label shows the chosen option's text. The options are added in order, so
        // Male is index 0 and Female is index 1, and Program's "choose" command matches them by
        // this text.
        GameMode.DropdownUserInfoSex.captionText = Add<Text>(GameMode.DropdownUserInfoSex.transform, "Label");
        GameMode.DropdownUserInfoSex.options.Add(new Dropdown.OptionData("Male"));
        GameMode.DropdownUserInfoSex.options.Add(new Dropdown.OptionData("Female"));
        GameMode.InputFieldUserInfoAge = Add<InputField>(personal, "InputFieldUserInfoAge");
        GameMode.InputFieldUserInfoHeight = Add<InputField>(personal, "InputFieldUserInfoHeight");
        GameMode.InputFieldUserInfoWeight = Add<InputField>(personal, "InputFieldUserInfoWeight");

        Share = Add<ShareInfoPanel>(Root.transform, "ShareInfoPanel", false);
        Share.gameObject.AddComponent<UIInOutPanel>();
        Share.TextNick = Add<Text>(Share.transform, "TextNick");
        Share.TextNums = Add<Text>(Share.transform, "TextNums");
        Share.TextTime = Add<Text>(Share.transform, "TextTime");
        Share.TextCalorie = Add<Text>(Share.transform, "TextCalorie");
        GameMode.ShareInfoPanel = Share;

        Search = Add<BlueToothSearchPanel>(Root.transform, "BlueToothSearchPanel", false);
        Search.gameObject.AddComponent<UIInOutPanel>();
        // ScanningSign starts hidden. The panel's OnStartScan and OnStopScan switch it.
        Search.ScanningSign = Object("ScanningSign", Search.transform, false);
        Search.ConnectedDeviceName = Add<Text>(Search.transform, "ConnectedDeviceName");
        Search.DeviceListContentTransform = Object("DeviceListContent", Search.transform, true).transform;
        // The device item template needs a child Text, because OnCreateDeviceItem writes each
        // device's name through GetComponentInChildren<Text>.
        Button deviceItem = Add<Button>(prefabs, "DeviceItem");
        Add<Text>(deviceItem.transform, "TextDeviceName");
        Search.DeviceItemPrefab = deviceItem.gameObject;
        GameMode.BlueToothSearchPanel = Search.gameObject;
        GameMode.BTSearchPanel = Search;

        Target = Add<TargetController>(Root.transform, "TargetPanel", false);
        Target.gameObject.AddComponent<UIInOutPanel>();
        Target.ConnectBlueToothHint = Object("ConnectBlueToothHint", Target.transform, false);
        Target.TextCurrentBTDeviceCount = Add<Text>(Target.transform, "TextCurrentBTDeviceCount");
        // The three mode toggles each pass themselves to the matching GameMode handler.
        AddToggle(Target.transform, "ToggleTick", GameMode.TableTargetPanelTickChanged);
        AddToggle(Target.transform, "ToggleTime", GameMode.TableTargetPanelTimeChanged);
        AddToggle(Target.transform, "ToggleFree", GameMode.TableTargetPanelFreeChanged);
        // Of the three mode subpanels, only the timed one starts active.
        GameMode.TargetPanelTick = Object("TargetPanelTick", Target.transform, true);
        Target.InputFieldTickMinute = Add<InputField>(GameMode.TargetPanelTick.transform, "InputFieldTickMinute");
        Target.InputFieldTickSecond = Add<InputField>(GameMode.TargetPanelTick.transform, "InputFieldTickSecond");
        Target.TextTickCount = Add<Text>(GameMode.TargetPanelTick.transform, "TextTickCount");
        GameMode.TargetPanelTime = Object("TargetPanelTime", Target.transform, false);
        Target.InputFieldCountSet = Add<InputField>(GameMode.TargetPanelTime.transform, "InputFieldCountSet");
        Target.TextCountCount = Add<Text>(GameMode.TargetPanelTime.transform, "TextCountCount");
        GameMode.TargetPanelFree = Object("TargetPanelFree", Target.transform, false);
        Target.TextFreeCount = Add<Text>(GameMode.TargetPanelFree.transform, "TextFreeCount");
        GameMode.TargetPanel = Target;

        GameMode.ExceptionPanel = Object("ExceptionPanel", Root.transform, false);
    }

    public void Activate()
    {
        // The root is switched on before EngineHost.Load, so the whole tree is already active when
        // loading runs.
        Root.SetActive(true);
        EngineHost.Load();
    }

    static GameObject Object(string name, Transform parent, bool active)
    {
        GameObject go = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale relative to its new
        // parent.
        go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A toggle whose change calls the handler with the toggle, as the scene's event does.
    /// </summary>
    static void AddToggle(Transform parent, string name, System.Action<Toggle> handler)
    {
        Toggle toggle = Add<Toggle>(parent, name);
        // The listener ignores the new bool and passes the toggle itself, so the handler reads
        // isOn from the toggle.
        toggle.onValueChanged.AddListener(on => handler(toggle));
    }

    /// <summary>
    /// The active flag sets only the part's own state. A part that is active itself still stays
    /// hidden under an inactive ancestor.
    /// </summary>
    static T Add<T>(Transform parent, string name, bool active = true) where T : Component
    {
        return Object(name, parent, active).AddComponent<T>();
    }
}
