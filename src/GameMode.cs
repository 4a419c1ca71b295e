/*
 * Runs a Unity jump-rope app from a single scene singleton. It talks to a rope device over
 * Bluetooth LE and to an HTTP backend for accounts, profiles, skipping records and a monthly
 * ranking. Startup asks for a language, then for login or registration, then opens the Bluetooth
 * search panel. Each server call is a BestHTTP POST answered in a callback that parses a
 * JsonUtility envelope and reacts mainly to resultCode 200. After ConnectToDevice picks a
 * DeviceInfo entry and the helper connects, a protocol object chosen by the device mode sends
 * commands, and the decoding methods here turn byte payloads into counts. Counts that arrive
 * outside a target run form a free-jumping session, uploaded after five seconds without a new
 * count.
 */
using System;
using System.Linq;
using UnityEngine;
using CommonScripts;
using ArduinoBluetoothAPI;
using UnityEngine.UI;
using System.Text;
using System.Collections.Generic;
using CommonScripts.Common;
using Lean.Localization;
using System.Collections;
using BestHTTP;

/// <summary>
/// These envelope classes are filled by JsonUtility, which maps public fields by name, so each
/// field name must match its JSON key exactly; renaming a field silently leaves it at its default.
/// </summary>
[Serializable]
public class UploadFileResult
{
    public string name;
    public string url;
}

[Serializable]
public class UploadFileResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
    public UploadFileResult resultContent;
}

[Serializable]
public class RegisterResult
{
    public string loginToken;
    public string uid;
}

[Serializable]
public class RegisterOrLoginResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
    public RegisterResult resultContent;
}

[Serializable]
public class GetUserInfoResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
    public UserInfo resultContent;
}

[Serializable]
public class MsgResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
}

[Serializable]
public class RecordInfoResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
    public RecordInfoTotal resultContent;
}

/// <summary>
/// The ranking reply's resultContent is an object holding a "list" array; OnGetRankList reads its
/// Length and converts it to a List for the item builder.
/// </summary>
[Serializable]
public class RankInfoList
{
    public RankInfo[] list;
}

[Serializable]
public class RankInfoResultData
{
    public int resultCode;
    public string resultMsg;
    public string resultDetail;
    public RankInfoList resultContent;
}

public class GameMode : MonoBehaviour
{
    /// <summary>
    /// Stays -1 until ConnectToDevice finds a matching Devices entry; every protocol call indexes
    /// Devices with it, so those calls need a successful ConnectToDevice first.
    /// </summary>
    private int _deviceIndex = -1;
    public static GameMode Instance;

    /// <summary>
    /// When set, SetLanguage skips the login step and goes straight to Bluetooth, ShowRecord skips
    /// the login check, and SaveRecord(int, int, int) uploads nothing.
    /// </summary>
    public bool LocalTest; // 本地测试模式，不跳过蓝牙
    /// <summary>
    /// Order matters: GetDeviceInfoIndex returns the first entry whose DeviceName occurs in the
    /// advertised name.
    /// </summary>
    public DeviceInfo[] Devices;
    /// <summary>
    /// Null until OnConnected picks a protocol by device mode; SendGetCurrentCount and
    /// SendGet7DayCount check for null, the other forwarding methods do not.
    /// </summary>
    private BTCommunicate _btCommunicate;

    /// <summary>
    /// Each API path below is appended to this string as is, and every path starts with a slash.
    /// </summary>
    public string MainUrl = "https://service.jumprope.example";
    
    public string RegisterAPI = "/api/member/register";
    public string LoginAPI = "/api/member/login";
    public string GetUserInfoAPI = "/api/member/info";
    public string UpdateUserInfoAPI = "/api/member/update";
    public string WechatLoginAPI = "/api/member/wechatMiniLogin";
    public string SaveRecordAPI = "/api/ropeSkippingRecord/save";
    public string GetRecordAPI = "/api/ropeSkippingRecord/list";
    public string RankListRecordAPI = "/api/ropeSkippingRecord/rankList";
    public string GetHelpAPI = "/api/setting/getHelp";
    public string GetVersionAPI = "/api/setting/getVersion";
    public string UploadFileAPI = "/api/file/upload";


    bool _isBTConnected = false;

    /// <summary>
    /// Built in OnConnected from the selected device's service and write characteristic, and passed
    /// to every protocol command.
    /// </summary>
    private BluetoothHelperCharacteristic _writeCh;
    public BlueToothController BTController = new BlueToothController();
    public GameObject BlueToothSearchPanel;
    //蓝牙设备
    bool _isSecondDevice = false;

    public BlueToothSearchPanel BTSearchPanel;

    public GameObject TargetPanelFree;
    public GameObject TargetPanelTick;
    public GameObject TargetPanelTime;

    public TargetController TargetPanel;

    /// <summary>
    /// True when some Devices entry's DeviceName occurs within deviceName, the same match
    /// ConnectToDevice uses.
    /// </summary>
    internal bool IsValidDevice(string deviceName)
    {
        return (GetDeviceInfoIndex(deviceName) >= 0);
    }

    /// <summary>
    /// The last count reported by the rope; written only in UpdateBluetoothDeviceCount(int).
    /// </summary>
    public int CurrentBTDeviceCount
    {
        get;
        private set;
    }

    public GameObject RegisterPanel;
    public InputField RegisterUserNameInputField;
    public InputField RegisterVerificationCodeInputField;

    public GameObject LoginPanel;
    public InputField LoginUserNameInputField;
    public InputField LoginVerificationCodeInputField;

    /// <summary>
    /// Null until registration or login returns 200; authenticated requests send it as a Bearer
    /// token, and an empty value makes SetLanguage and ShowRecord prompt for login.
    /// </summary>
    string _loginToken = null;

    /// <summary>
    /// Captured when a register or login request is sent, so the reply callback can save or prefill
    /// the name that was submitted.
    /// </summary>
    string _currentLoginUserName = null;

    /// <summary>
    /// Posts the name and verification code as form fields; returns without a request if either
    /// input is missing or empty, and the reply is handled in OnRegisterFinished.
    /// </summary>
    public void Register()
    {
        if (!RegisterUserNameInputField)
        {
            Debug.LogError("RegisterUserNameInputField is null!");
            return;
        }
        if (!RegisterVerificationCodeInputField)
        {
            Debug.LogError("RegisterVerificationCodeInputField is null!");
            return;
        }

        if (string.IsNullOrEmpty(RegisterUserNameInputField.text) || string.IsNullOrEmpty(RegisterVerificationCodeInputField.text))
        {
            return;
        }
        var request = new HTTPRequest(new Uri(MainUrl + RegisterAPI), HTTPMethods.Post, OnRegisterFinished);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");

        request.AddField("username", RegisterUserNameInputField.text);
        request.AddField("verificationCode", RegisterVerificationCodeInputField.text);
        request.Send();

        // Captured after Send, but the reply always arrives in a later callback, so the name is
        // already set when OnRegisterFinished reads it.
        _currentLoginUserName = RegisterUserNameInputField.text;
    }

    /// <summary>
    /// On 200 the token is kept and the register panel closes; on 40003 the user is moved to the
    /// login panel with the name prefilled; any other code is only logged.
    /// </summary>
    private void OnRegisterFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.StatusCode);
        Debug.Log("response.StatusCode is " + response);

        var resultData = JsonUtility.FromJson<RegisterOrLoginResultData>(response.DataAsText);
        if (resultData.resultCode == 200)
        {
            _loginToken = resultData.resultContent.loginToken;
            if (RegisterPanel)
            {
                RegisterPanel.SetActive(false);
            }
            // Saved so that ShowLoginOrRegister can prefill the name on a later start.
            PlayerPrefs.SetString("UserName", _currentLoginUserName);
        }
        else if (resultData.resultCode == 40003)
        {
            // Switching panels keeps the submitted name in the login field, so the user only needs
            // to enter a code.
            if (RegisterPanel)
            {
                RegisterPanel.SetActive(false);
            }
            if (LoginPanel)
            {
                LoginPanel.SetActive(true);
                LoginUserNameInputField.text = _currentLoginUserName;
            }
        }
        else
        {
            Debug.Log("resultCode is " + resultData.resultCode);
            Debug.Log("resultMsg is " + resultData.resultMsg);
        }
    }

    /// <summary>
    /// Does nothing once a token exists; otherwise opens the login panel, prefilled with the saved
    /// name when one was stored.
    /// </summary>
    public void ShowLoginOrRegister()
    {
        if (string.IsNullOrEmpty(_loginToken))
        {
            string name = PlayerPrefs.GetString("UserName");
            if (string.IsNullOrEmpty(name))
            {
                if (LoginPanel)
                {
                    LoginPanel.SetActive(true);
                }
            }
            else
            {
                if (LoginPanel)
                {
                    LoginPanel.SetActive(true);
                    LoginUserNameInputField.text = name;
                }
            }
        }
    }

    public ShareInfoPanel ShareInfoPanel;
    /// <summary>
    /// Set by ShowShareInfoPanel and cleared by ShowUserInfoOrLoginOrRegister; OnGetUserInfo and
    /// OnGetRecord read it to pick their target panel.
    /// </summary>
    bool _sharing = false;

    public void ShowShareInfoPanel()
    {
        if (ShareInfoPanel)
        {
            _sharing = true;
            // An unfetched profile has no name yet, so it is fetched for the share panel.
            if (string.IsNullOrEmpty(_userInfo.name))
            {
                GetUserInfo();
            }
            // This reply fills the share panel with today's totals through OnGetRecord; it and the
            // profile reply arrive independently, in either order.
            GetRecordToday();
            PushPanel(ShareInfoPanel.GetComponent<UIInOutPanel>());
        }
    }

    /// <summary>
    /// Without a token this behaves like ShowLoginOrRegister; with one it fetches the profile, and
    /// the reply opens the personal data panel.
    /// </summary>
    public void ShowUserInfoOrLoginOrRegister()
    {
        if (string.IsNullOrEmpty(_loginToken))
        {
            string name = PlayerPrefs.GetString("UserName");
            if (string.IsNullOrEmpty(name))
            {
                if (LoginPanel)
                {
                    LoginPanel.SetActive(true);
                }
            }
            else
            {
                if (LoginPanel)
                {
                    LoginPanel.SetActive(true);
                    LoginUserNameInputField.text = name;
                }
            }
        }
        else
        {
            // The profile is for the personal data panel now, not for a share opened earlier.
            _sharing = false;
            GetUserInfo();
        }
    }

    /// <summary>
    /// Same flow as Register but against the login path; the reply goes to OnLoginFinished.
    /// </summary>
    public void Login()
    {
        if (!LoginUserNameInputField)
        {
            Debug.LogError("RegisterUserNameInputField is null!");
            return;
        }
        if (!LoginVerificationCodeInputField)
        {
            Debug.LogError("RegisterVerificationCodeInputField is null!");
            return;
        }

        if (string.IsNullOrEmpty(LoginUserNameInputField.text) || string.IsNullOrEmpty(LoginVerificationCodeInputField.text))
        {
            return;
        }
        var request = new HTTPRequest(new Uri(MainUrl + LoginAPI), HTTPMethods.Post, OnLoginFinished);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddField("username", LoginUserNameInputField.text);
        request.AddField("verificationCode", LoginVerificationCodeInputField.text);
        request.Send();

        _currentLoginUserName = LoginUserNameInputField.text;
    }

    /// <summary>
    /// Parsing and handling are wrapped in try/catch, so a reply that can't be parsed is logged
    /// rather than thrown out of the callback.
    /// </summary>
    private void OnLoginFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.ToString());
        try
        {
            var resultData = JsonUtility.FromJson<RegisterOrLoginResultData>(response.DataAsText);
            if (resultData.resultCode == 200)
            {
                _loginToken = resultData.resultContent.loginToken;
                if (LoginPanel)
                {
                    LoginPanel.SetActive(false);
                }
                // After a successful login the app moves on to Bluetooth: it initializes the
                // helper if needed and shows the search panel unless a rope is already connected.
                CheckBlueToothConnectedAndShow();
                PlayerPrefs.SetString("UserName", _currentLoginUserName);
            }
            else
            {
                Debug.Log("resultCode is " + resultData.resultCode);
                Debug.Log("resultMsg is " + resultData.resultMsg);
            }
        }
        catch (Exception e) {
            Debug.LogError(e.ToString());
        }
    }

    public RawImage ImageUserInfoIcon;
    public InputField TextUserInfoNick;
    public Dropdown DropdownUserInfoSex;
    public InputField InputFieldUserInfoAge;
    public InputField InputFieldUserInfoHeight;
    public InputField InputFieldUserInfoWeight;

    public UIInOutPanel PersonalDataPanel;
    /// <summary>
    /// Last profile received from the server; ShowShareInfoPanel and OnGetRecord read its name.
    /// </summary>
    UserInfo _userInfo;
    /// <summary>
    /// URL of the last uploaded head image; set only by OnUploadImageFinished and sent by
    /// UpdateUserInfo when non-empty.
    /// </summary>
    string _headImageIcon = null;

    /// <summary>
    /// Posts only the Bearer header; the profile comes back in OnGetUserInfo.
    /// </summary>
    public void GetUserInfo()
    {
        var request = new HTTPRequest(new Uri(MainUrl + GetUserInfoAPI), HTTPMethods.Post, OnGetUserInfo);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        request.Send();
    }

    /// <summary>
    /// On 200 it stores the profile, loads the head image when a URL is present, and copies name,
    /// sex, age, height and weight into the input fields that UpdateUserInfo later sends.
    /// </summary>
    private void OnGetUserInfo(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.StatusCode);
        Debug.Log(response.DataAsText);

        var resultData = JsonUtility.FromJson<GetUserInfoResultData>(response.DataAsText);
        Debug.Log("resultCode is " + resultData.resultCode);
        Debug.Log("resultMsg is " + resultData.resultMsg);
        if (resultData.resultCode == 200)
        {
            _userInfo = resultData.resultContent;
            // The image loads in a coroutine, so the icon may change after the fields are already
            // filled.
            if (!string.IsNullOrEmpty(_userInfo.img))
            {
                UpdateImageIcon(_userInfo.img);
            }
            TextUserInfoNick.text = _userInfo.name;
            if (!string.IsNullOrEmpty(_userInfo.sex))
            {
                // The matching option is selected too, so a later update sends the stored sex.
                int sexIndex = DropdownUserInfoSex.options.FindIndex(option => option.text == _userInfo.sex);
                if (sexIndex >= 0)
                {
                    DropdownUserInfoSex.value = sexIndex;
                }
                DropdownUserInfoSex.captionText.text = _userInfo.sex;
            }
            InputFieldUserInfoAge.text = _userInfo.age;
            InputFieldUserInfoHeight.text = _userInfo.height;
            InputFieldUserInfoWeight.text = _userInfo.weight;
            // _sharing decides where profile data goes: it is shown on the share panel if set,
            // otherwise the personal data panel is opened. The personal data button resets it.
            if (_sharing)
            {
                if (ShareInfoPanel)
                {
                    ShareInfoPanel.SetNick(_userInfo.name);
                }
            }
            else
            {
                if (PersonalDataPanel)
                {
                    PushPanel(PersonalDataPanel);
                }
            }
        }
    }

    /// <summary>
    /// Sends every profile field from the UI, mapping a null text to an empty value; the reply is
    /// only logged in OnUpdateUserInfo.
    /// </summary>
    public void UpdateUserInfo()
    {
        var request = new HTTPRequest(new Uri(MainUrl + UpdateUserInfoAPI), HTTPMethods.Post, OnUpdateUserInfo);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        if (TextUserInfoNick.text == null)
        {
            request.AddField("name", "");
        }
        else
        {
            request.AddField("name", TextUserInfoNick.text);
        }

        // The sex sent is the text of the currently selected option, so what the dropdown shows as
        // caption alone has no effect here.
        if (DropdownUserInfoSex.options[DropdownUserInfoSex.value].text == null)
        {
            request.AddField("sex", "");
        }
        else
        {
            request.AddField("sex", DropdownUserInfoSex.options[DropdownUserInfoSex.value].text);
        }

        // The image field is sent only after an upload has returned a URL, so a picked icon is
        // stored on the profile only if this runs after OnUploadImageFinished.
        if (!string.IsNullOrEmpty(_headImageIcon))
        {
            request.AddField("img", _headImageIcon);
        }

        if (InputFieldUserInfoAge.text == null)
        {
            request.AddField("age", "");
        }
        else
        {
            request.AddField("age", InputFieldUserInfoAge.text);
        }

        if (InputFieldUserInfoWeight.text == null)
        {
            request.AddField("weight", "");
        }
        else
        {
            request.AddField("weight", InputFieldUserInfoWeight.text);
        }

        if (InputFieldUserInfoHeight.text == null)
        {
            request.AddField("height", "");
        }
        else
        {
            request.AddField("height", InputFieldUserInfoHeight.text);
        }
        request.Send();
    }

    private void OnUpdateUserInfo(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.StatusCode);
        Debug.Log(response.DataAsText);

        var resultData = JsonUtility.FromJson<MsgResultData>(response.DataAsText);
        Debug.Log("resultCode is " + resultData.resultCode);
        Debug.Log("resultMsg is " + resultData.resultMsg);
    }

    /// <summary>
    /// Posts calorie, time and nums as decimal strings with the Bearer token.
    /// </summary>
    public void SaveRecord(RopeSkippingRecord record)
    {
        var request = new HTTPRequest(new Uri(MainUrl + SaveRecordAPI), HTTPMethods.Post, OnSaveRecord);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        request.AddField("calorie", string.Format("{0}", record.calorie));
        request.AddField("time", string.Format("{0}", record.time));
        request.AddField("nums", string.Format("{0}", record.nums));

        // The date field is today's date from the local clock, not record.date.
        request.AddField("date", DateTime.Today.ToString("yyyy-MM-dd"));
        request.Send();
    }

    /// <summary>
    /// The reply is parsed but nothing acts on it.
    /// </summary>
    private void OnSaveRecord(HTTPRequest originalRequest, HTTPResponse response)
    {
        var resultData = JsonUtility.FromJson<MsgResultData>(response.DataAsText);
    }

    public RopeSkippingRecord Record;

    /// <summary>
    /// 获取跳绳记录
    /// </summary>
    public int GetRecordType;
    public DateTime GetRecordBeginTime;
    public DateTime GetRecordEndTime;
    /// <summary>
    /// Asks the server for records of the kind given by GetRecordType; the reply goes to
    /// OnGetRecord.
    /// </summary>
    public void GetRecord()
    {
        var request = new HTTPRequest(new Uri(MainUrl + GetRecordAPI), HTTPMethods.Post, OnGetRecord);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        request.AddField("type", string.Format("{0}", GetRecordType));
        request.Send();
    }

    public Text TextRecordToday;
    public Text TextRecord7Day;

    /// <summary>
    /// Requests records from midnight today up to now with type 0; OnGetRecord uses the reply only
    /// while sharing.
    /// </summary>
    public void GetRecordToday()
    {
        var request = new HTTPRequest(new Uri(MainUrl + GetRecordAPI), HTTPMethods.Post, OnGetRecord);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        request.AddField("beginDate", DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00");
        request.AddField("endDate", DateTime.Now.ToString("yyyy-MM-dd  HH:mm:ss"));
        Debug.Log("GetRecordBeginTime is " + DateTime.Today.ToString("yyyy-MM-dd") + " 00:00:00");
        Debug.Log("GetRecordEndTime is " + DateTime.Now.ToString("yyyy-MM-dd  HH:mm:ss"));
        request.AddField("type", "0");
        request.Send();
    }

    /// <summary>
    /// Reply handler for both record queries; on 200 it fills the share panel with totals only when
    /// _sharing is set, and otherwise the data is only logged.
    /// </summary>
    private void OnGetRecord(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.StatusCode);
        Debug.Log(response.DataAsText);

        var resultData = JsonUtility.FromJson<RecordInfoResultData>(response.DataAsText);
        if (resultData.resultCode == 200)
        {
            var recordTotalInfo = resultData.resultContent;
            if (_sharing)
            {
                if (ShareInfoPanel)
                {
                    ShareInfoPanel.SetInfo(_userInfo.name,recordTotalInfo.totalNums,recordTotalInfo.totalTime,recordTotalInfo.totalCalorie);
                }
            }
        }
    }

    public GameObject RankListItemPrefab;
    public Transform RankListContentTransform;


    /// <summary>
    /// Requests the ranking for the current month up to now; the reply rebuilds the rank list in
    /// OnGetRankList.
    /// </summary>
    public void GetRankList()
    {
        var request = new HTTPRequest(new Uri(MainUrl + RankListRecordAPI), HTTPMethods.Post, OnGetRankList);
        request.AddHeader("content-type", "application/x-www-form-urlencoded");
        request.AddHeader("charset", "UTF-8");
        request.AddHeader("Authorization", "Bearer " + _loginToken);

        DateTime now = DateTime.Now;
        // now.Day - 1 days back lands on the first day of the current month. Example: on the 17th
        // it adds -16 days. Together the two dates span month start to now.
        DateTime monthStart = now.AddDays(1 - now.Day);

        string stStr = monthStart.ToString("yyyy-MM-dd") + " 00:00:00";
        string etStr = now.ToString("yyyy-MM-dd HH:mm:ss");
        Debug.Log("GetRankList ...... st is " + stStr + ", et is " + etStr);

        request.AddField("beginDate", monthStart.ToString("yyyy-MM-dd") + " 00:00:00");
        request.AddField("endDate", now.ToString("yyyy-MM-dd HH:mm:ss"));
        
        request.Send();
    }

    /// <summary>
    /// On 200 with at least one entry it clears the list content and clones one item per entry,
    /// calling OnCreateRankListItem with each index.
    /// </summary>
    private void OnGetRankList(HTTPRequest originalRequest, HTTPResponse response)
    {
        Debug.Log("response.StatusCode is " + response.StatusCode);
        Debug.Log("response.DataAsText is " + response.DataAsText);

        var resultData = JsonUtility.FromJson<RankInfoResultData>(response.DataAsText);
        if (resultData.resultCode == 200)
        {
            // An empty ranking leaves the previously shown items in place rather than clearing
            // them.
            if (resultData.resultContent.list.Length > 0)
            {
                ContentListHelper.ClearAll(RankListContentTransform, RankListItemPrefab, this);
                ContentListHelper.CloneEnumerator<UIRankListItem, List<RankInfo>, int>(OnCreateRankListItem, resultData.resultContent.list.ToList(), this, RankListItemPrefab, RankListContentTransform, resultData.resultContent.list.Length, true);
            }
        }
        else
        {
            Debug.Log("resultCode is " + resultData.resultCode);
            Debug.Log("resultMsg is " + resultData.resultMsg);
        }
    }

    /// <summary>
    /// Per-item callback from ContentListHelper; index runs over rankInfos, so it is always valid
    /// for that list.
    /// </summary>
    public void OnCreateRankListItem(UIRankListItem item, List<RankInfo> rankInfos, int index)
    {
        item.SetData(rankInfos[index]);
    }

    /// <summary>
    /// Makes this the scene singleton; a second instance only logs an error and then replaces
    /// Instance.
    /// </summary>
    private void Awake()
    {
        if (Instance)
        {
            Debug.LogError("Allready has GameMode Instance, Check scene...");
        }
        Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // With no saved language the language panel is shown and the flow waits for SetLanguage;
        // otherwise SetLanguage runs now and continues to login or Bluetooth.
        string language = PlayerPrefs.GetString("Language");
        if (string.IsNullOrEmpty(language))
        {
            if (LanguagePanel)
            {
                LanguagePanel.SetActive(true);
            }
        }
        else {
            SetLanguage(language);
        }
    }

    /// <summary>
    /// Tab handlers: each acts only when its toggle turns on, leaving exactly one of the three
    /// target panels active; a toggle turning off changes nothing.
    /// </summary>
    public void TableTargetPanelFreeChanged(Toggle value)
    {
        if (value.isOn)
        {
            if (TargetPanelFree)
            {
                TargetPanelFree.SetActive(true);
            }
            if (TargetPanelTick)
            {
                TargetPanelTick.SetActive(false);
            }
            if (TargetPanelTime)
            {
                TargetPanelTime.SetActive(false);
            }
        }
    }
    public void TableTargetPanelTickChanged(Toggle value)
    {
        Debug.Log(string.Format("TableTargetPanelTickChanged {0}", value));

        if (value.isOn)
        {
            if (TargetPanelFree)
            {
                TargetPanelFree.SetActive(false);
            }
            if (TargetPanelTick)
            {
                TargetPanelTick.SetActive(true);
            }
            if (TargetPanelTime)
            {
                TargetPanelTime.SetActive(false);
            }
        }
    }
    public void TableTargetPanelTimeChanged(Toggle value)
    {
        Debug.Log(string.Format("TableTargetPanelTimeChanged {0}", value));

        if (value.isOn)
        {
            if (TargetPanelFree)
            {
                TargetPanelFree.SetActive(false);
            }
            if (TargetPanelTick)
            {
                TargetPanelTick.SetActive(false);
            }
            if (TargetPanelTime)
            {
                TargetPanelTime.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Asks the rope for today's count and shows the today label; the count arrives later through
    /// UpdateBluetoothDeviceCount.
    /// </summary>
    public void ToggleToday(Toggle toggle)
    {
        if (toggle.isOn)
        {
            GetTodayRecord();
            if (TextRecordToday)
            {
                TextRecordToday.gameObject.SetActive(true);
            }
            if (TextRecord7Day)
            {
                TextRecord7Day.gameObject.SetActive(false);
            }
        }
    }
    public void Toggle7Day(Toggle toggle)
    {
        if (toggle.isOn)
        {
            GetRecord(7);
            if (TextRecordToday)
            {
                TextRecordToday.gameObject.SetActive(false);
            }
            if (TextRecord7Day)
            {
                TextRecord7Day.gameObject.SetActive(true);
            }
        }
    }

    public void GetTodayRecord()
    {
        GetRecord(1);
    }

    /// <summary>
    /// Remembers the last chosen period so ShowRecord can repeat it.
    /// </summary>
    bool _showToday = true;
    /// <summary>
    /// Asks the rope over Bluetooth, not the server: a days value above 1 requests the 7-day
    /// records, and 1 or less requests the current count.
    /// </summary>
    public void GetRecord(int days)
    {
        if (days > 1)
        {
            _showToday = false;
            SendGet7DayCount();
        }
        else {
            _showToday = true;
            SendGetCurrentCount();
        }
    }

    /// <summary>
    /// 用于个人数据按钮响应
    /// </summary>
    public void ShowRecord()
    {
        // Without a token, and outside LocalTest, the user is sent to login instead of reading
        // records.
        if (!LocalTest && string.IsNullOrEmpty(_loginToken))
        {
            ShowUserInfoOrLoginOrRegister();
            return;
        }
        if (_showToday)
        {
            GetRecord(1);
        }
        else
        {
            GetRecord(7);
        }
    }

    public Lean.Localization.LeanLocalization Localization;
    public GameObject LanguagePanel;

    /// <summary>
    /// Saves and applies the language only when a localization object is set, then continues
    /// startup: Bluetooth in LocalTest, otherwise login if no token is held.
    /// </summary>
    public void SetLanguage(string language)
    {
        if (Localization)
        {
            PlayerPrefs.SetString("Language", language);
            Localization.SetCurrentLanguage(language);
        }
        if (LocalTest)
        {
            CheckBlueToothConnectedAndShow();
        }
        else {
            if (string.IsNullOrEmpty(_loginToken))
            {
                ShowLoginOrRegister();
            }
        }
    }

    /// <summary>
    /// Calls InitializeDevice and discards its result.
    /// </summary>
    public void InitializeDeviceNormal()
    {
        InitializeDevice();
    }

    /// <summary>
    /// 初始化蓝牙设备
    /// </summary>
    public bool InitializeDevice()
    {
        // BLE mode is set before GetInstance so the helper is created in that mode.
        BluetoothHelper.BLE = true;
        try
        {
            _bluetoothHelper = BluetoothHelper.GetInstance();
            if (_bluetoothHelper == null)
            {
                ShowExceptionPanel();
                return false;
            }
            // Handlers are attached each time this succeeds; CheckBlueToothConnectedAndShow calls
            // it only while the helper is still null.
            _bluetoothHelper.OnConnected += OnConnected;
            _bluetoothHelper.OnConnectionFailed += OnConnectionFailed;
            _bluetoothHelper.OnDataReceived += OnMessageReceived;
            _bluetoothHelper.OnScanEnded += OnScanEnded;
            _bluetoothHelper.OnCharacteristicChanged += OnCharacteristicChanged;
            return true;
        }
        catch (Exception e)
        {
            Debug.LogError(e.ToString());
            ShowExceptionPanel();
            return false;
        }
    }

    public GameObject ExceptionPanel;
    public GameObject MainPanel;

    public void ShowExceptionPanel()
    {
        if (ExceptionPanel)
        {
            ExceptionPanel.SetActive(true);
        }
    }

    public void TestSaveRecord()
    {
    }

    /// <summary>
    /// 重置计数
    /// </summary>
    public void ResetCountTo0()
    {
        // Needs a completed connection, since the protocol object, the device index and the write
        // characteristic are all set up by ConnectToDevice and OnConnected.
        _btCommunicate.ResetCountTo0(this, _bluetoothHelper, Devices[_deviceIndex],_writeCh);
    }
    
    /// <summary>
    /// 断开连接
    /// </summary>
    public void DisconnectService()
    {
        // The search panel is told about the disconnect even if the helper was not connected.
        if (_bluetoothHelper.isConnected())
        {
            _bluetoothHelper.Disconnect();
        }
        if (BTSearchPanel)
        {
            BTSearchPanel.OnDisconnected();
        }
    }

    public void SaveSkippingFree()
    {
    }

    public void SaveSkippingTick()
    {
    }

    public void SaveSkippingCount()
    {
    }

    public void SaveSkippingAuto()
    {
    }

    /// <summary>
    /// A null panel is ignored; otherwise the panel is pushed onto the stack held by the current
    /// panel.
    /// </summary>
    public void PushPanel(UIInOutPanel panel)
    {
        if (panel)
        {
            UIInOutPanel.CurrentPanel.PushPanel(panel);
        }
    }

    public void PopPanel()
    {
        UIInOutPanel.CurrentPanel.PopPanel();
    }



    /// <summary>
    /// Runs once the helper connects: it subscribes to the device's notify characteristic, prepares
    /// the write characteristic and picks the protocol object for the device mode.
    /// </summary>
    void OnConnected(BluetoothHelper helper)
    {
        if (BTSearchPanel)
        {
            BTSearchPanel.OnConnectedToDevice(_bluetoothHelper.getDeviceName());
        }
        BluetoothHelperCharacteristic subCh = new BluetoothHelperCharacteristic(Devices[_deviceIndex].SubscribeCharacteristic);
        subCh.setService(Devices[_deviceIndex].ServiceUUID);
        _bluetoothHelper.Subscribe(subCh);
        _writeCh = new BluetoothHelperCharacteristic(Devices[_deviceIndex].WriteCharacteristic);
        _writeCh.setService(Devices[_deviceIndex].ServiceUUID);
        // Any mode other than Sport, including unknown ones, uses the jump-rope protocol.
        switch (Devices[_deviceIndex].Mode)
        {
            case DeviceMode.JumpRope:
                {
                    _btCommunicate = new BTCommunicateJumpRope();
                }
                break;
            case DeviceMode.Sport:
                {
                    _btCommunicate = new BTCommunicateSport();
                }
                break;
            default:
                {
                    _btCommunicate = new BTCommunicateJumpRope();
                }
                break;
        }
        // The pair code is sent 0.1 s later by name through Invoke, after the protocol object has
        // been set above.
        Invoke("SendPairCode", 0.1f);
    }

    /// <summary>
    /// 发送配对码
    /// </summary>
    void SendPairCode()
    {
        _btCommunicate.SendPairCode(this, _bluetoothHelper, Devices[_deviceIndex],_writeCh);
    }

    void OnConnectionFailed(BluetoothHelper helper)
    {
    }

    /// <summary>
    /// Writes diagnostic text about the received data into the found-device label; if the read
    /// throws, the label text is replaced with the error.
    /// </summary>
    void OnMessageReceived(BluetoothHelper helper)
    {
        byte[] bytes = _bluetoothHelper.ReadBytes();
        Debug.Log("OnMessageReceived****************"+bytes.ToString());
        if (FindedDeviceName)
        {
            FindedDeviceName.text = "OnMessageReceived:";
            FindedDeviceName.text += bytes.ToString();
        }
        try
        {
            char[] readchars = _bluetoothHelper.Read().ToCharArray();
            if (FindedDeviceName)
            {
                FindedDeviceName.text += readchars.ToString();
            }
        }
        catch (Exception be)
        {
            if (FindedDeviceName)
            {
                FindedDeviceName.text = "Read Error.:" + be.ToString();
            }
        }
    }

    internal void SendFreeComplete()
    {
        // Like the other forwarding methods, this needs OnConnected to have run.
        _btCommunicate.SendFreeComplete(this, _bluetoothHelper, Devices[_deviceIndex],_writeCh);
    }

    /// <summary>
    /// Initializes the helper on first use and shows the search panel whenever no rope is
    /// connected; if initialization fails, only the exception panel is shown.
    /// </summary>
    public void CheckBlueToothConnectedAndShow()
    {
        if (_bluetoothHelper == null)
        {
            if (InitializeDevice())
            {
                if (BlueToothSearchPanel)
                {
                    BlueToothSearchPanel.SetActive(true);
                }
            }
        }
        else
        {
            if (!_bluetoothHelper.isConnected())
            {
                if (BlueToothSearchPanel)
                {
                    BlueToothSearchPanel.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// MIME type or UTI for png; ConvertExtensionToFileType returns a value that depends on the
    /// platform.
    /// </summary>
    string _fileIconType = null;
    bool _isPickingIconFile = false;
    /// <summary>
    /// Returns at once while the picker is busy; a picked file is loaded and uploaded, while a
    /// cancel (null path) is only logged.
    /// </summary>
    public void PickHeadIcon()
    {
        if (NativeFilePicker.IsFilePickerBusy())
            return;

        _fileIconType = NativeFilePicker.ConvertExtensionToFileType("png"); // Returns "image/png" on Android and "public.png" on iOS

        Debug.Log("png's MIME/UTI is: " + _fileIconType);
        NativeFilePicker.FilePickedCallback pc = (path) =>
        {
            if (path == null)
            {
                Debug.Log("Operation cancelled");
            }
            else
            {
                StartUploadImage("file://" + path);
                Debug.Log("Picked file: " + path);
            }
        };
        NativeFilePicker.PickFile(pc, new string[] { _fileIconType });
    }

    void StartUploadImage(string path)
    {
        StartCoroutine(UploadImage(path));
    }

    /// <summary>
    /// Loads the picked file; on success it shows the icon at once and uploads a fresh PNG
    /// encoding, and a failed load uploads nothing.
    /// </summary>
    IEnumerator UploadImage(string path)
    {
        yield return LoadImageMgr.instance.DownloadImage(path,
            (result, texture) =>
            {
                if (result)
                {
                    SetImageIcon(texture);
                    byte[] bytes = texture.EncodeToPNG();
                    var request = new HTTPRequest(new Uri(MainUrl + UploadFileAPI), HTTPMethods.Post, OnUploadImageFinished);
                    request.AddHeader("Authorization", "Bearer " + _loginToken);
                    request.AddBinaryData("file", bytes);
                    request.Send();
                }
            });
    }

    public Texture2D TestTexture;
    public void UpdateImageTest()
    {
        if (TestTexture)
        {
            UploadImageTexture(TestTexture);
        }
    }

    /// <summary>
    /// Same upload as UploadImage, but for a texture already in memory, and it leaves the shown
    /// icon unchanged.
    /// </summary>
    public void UploadImageTexture(Texture2D texture)
    {
        byte[] bytes = texture.EncodeToPNG();
        var request = new HTTPRequest(new Uri(MainUrl + UploadFileAPI), HTTPMethods.Post, OnUploadImageFinished);
        request.AddHeader("Authorization", "Bearer " + _loginToken);
        request.AddBinaryData("file", bytes);
        request.Send();
    }

    /// <summary>
    /// On 200 it keeps the returned URL for the next UpdateUserInfo; parse errors are caught and
    /// logged.
    /// </summary>
    private void OnUploadImageFinished(HTTPRequest originalRequest, HTTPResponse response)
    {
        try
        {
            var resultData = JsonUtility.FromJson<UploadFileResultData>(response.DataAsText);
            if (resultData.resultCode == 200)
            {
                Debug.Log("resultData  is " + resultData.resultContent.url);
                _headImageIcon = resultData.resultContent.url;
            }
            else
            {
                Debug.Log(string.Format("resultCode is {0}", resultData.resultCode));
                Debug.Log("resultMsg is " + resultData.resultMsg);
            }
        }
        catch (Exception e) { 
            Debug.LogError(e.ToString());
        }
    }

    /// <summary>
    /// Loads a profile image URL into the icon in a coroutine; a failed download leaves the old
    /// icon in place.
    /// </summary>
    void UpdateImageIcon(string httpUrl)
    {
        StartCoroutine(UpdateImageIconFromHttpUrl(httpUrl));
    }

    IEnumerator UpdateImageIconFromHttpUrl(string path)
    {
        yield return LoadImageMgr.instance.DownloadImage(path,
            (result, texture) =>
            {
                if (result)
                {
                    SetImageIcon(texture);
                }
            });
    }

    void SetImageIcon(Texture2D texture)
    {
        ImageUserInfoIcon.texture = texture;
    }

    /// <summary>
    /// Every notification is forwarded to the protocol object together with this instance.
    /// </summary>
    void OnCharacteristicChanged(BluetoothHelper helper, byte[] value, BluetoothHelperCharacteristic characteristic)
    {
        _btCommunicate.OnCharacteristicChanged(this, helper, value, characteristic);
    }

    /// <summary>
    /// 保存记录
    /// </summary>
    /// <param name="calorie"></param>
    /// <param name="tick"></param>
    /// <param name="count"></param>
    public void SaveRecord(int calorie, int tick, int count)
    {
        // Builds a record from one finished session and uploads it; in LocalTest nothing is sent.
        Debug.Log(string.Format("SaveRecord: calorie is {0}, tick is {1}, count is {2}", calorie, tick, count));
        if (LocalTest)
        {
            return;
        }
        RopeSkippingRecord record = new RopeSkippingRecord();
        record.calorie = calorie;
        record.time = tick;
        record.nums = count;
        // record.date is filled in, but the upload takes its date field from today's clock
        // instead.
        record.date = DateTime.Now;
        SaveRecord(record);
    }

    /// <summary>
    /// Reads payload bytes 2 to 4 as a big-endian 24-bit count: they fill countBytes[1..3], and
    /// after the reverse a little-endian ToInt32 reads them back. Example: 00 01 2C gives 0x2C +
    /// 0x01*256 = 300.
    /// </summary>
    internal void UpdateCountCount(byte[] value)
    {
        byte[] countBytes = new byte[4];
        Array.Copy(value, 2, countBytes, 1, 3);
        Array.Reverse(countBytes);
        int count = BitConverter.ToInt32(countBytes, 0);
        TargetPanel.UpdateDeviceCountCount(count);
    }

    public void UpdateCountCount(int count) {
        TargetPanel.UpdateDeviceCountCount(count);
    }

    /// <summary>
    /// Same 3-byte big-endian layout at offset 2 as UpdateCountCount, used here for the tick value.
    /// </summary>
    internal void UpdateTickCount(byte[] value)
    {
        byte[] countBytes = new byte[4];
        Array.Copy(value, 2, countBytes, 1, 3);
        Array.Reverse(countBytes);
        int tick = BitConverter.ToInt32(countBytes, 0);
        TargetPanel.UpdateDeviceTickCount(tick);
    }

    public void UpdateTickCount(int count)
    {
        TargetPanel.UpdateDeviceTickCount(count);
    }

    /// <summary>
    /// Byte 2 is a one-byte flag read as an int, and bytes 3 and 4 form a big-endian 16-bit tick.
    /// Example: bytes 01 01 2C give enterOrQuit 1 and tick 0x012C = 300.
    /// </summary>
    internal void EnterOrQuitTickCount(byte[] value)
    {
        byte[] countBytes = new byte[4];
        Array.Copy(value, 2, countBytes, 3, 1);
        Array.Reverse(countBytes);
        int enterOrQuit = BitConverter.ToInt32(countBytes, 0);

        byte[] tickBytes = new byte[4];
        Array.Copy(value, 3, tickBytes, 2, 2);
        Array.Reverse(tickBytes);
        int tick = BitConverter.ToInt32(tickBytes, 0);

        TargetPanel.EnterOrQuitTickCount(enterOrQuit, tick);
    }

    public void EnterOrQuitTickCount(int enterOrQuit, int tick)
    {
        TargetPanel.EnterOrQuitTickCount(enterOrQuit, tick);
    }

    /// <summary>
    /// Same payload layout as EnterOrQuitTickCount, forwarded to the count-mode handler of the
    /// target panel.
    /// </summary>
    internal void EnterOrQuitCountCount(byte[] value)
    {
        byte[] countBytes = new byte[4];
        Array.Copy(value, 2, countBytes, 3, 1);
        Array.Reverse(countBytes);
        int enterOrQuit = BitConverter.ToInt32(countBytes, 0);

        byte[] tickBytes = new byte[4];
        Array.Copy(value, 3, tickBytes, 2, 2);
        Array.Reverse(tickBytes);
        int tick = BitConverter.ToInt32(tickBytes, 0);
        TargetPanel.EnterOrQuitCountCount(enterOrQuit, tick);
    }

    public void EnterOrQuitCountCount(int enterOrQuit, int tick)
    {
        TargetPanel.EnterOrQuitCountCount(enterOrQuit, tick);
    }

    /// <summary>
    /// Each record holds a big-endian 24-bit count at bytes 6 to 8, and the counts are summed.
    /// Example: two records with 00 00 64 and 00 00 C8 give 100 + 200 = 300.
    /// </summary>
    internal void Update7DayCount(List<byte[]> values)
    {
        int total = 0;
        foreach (byte[] bs in values)
        {
            byte[] countBytes = new byte[4];
            Array.Copy(bs, 6, countBytes, 1, 3);
            Array.Reverse(countBytes);
            int count = BitConverter.ToInt32(countBytes, 0);
            total += count;
        }
        Update7DayCount(total);
    }

    public void Update7DayCount(int count)
    {
        if (TextRecord7Day)
        {
            TextRecord7Day.text = count.ToString();
        }
    }

    /// <summary>
    /// Decodes the same 3-byte big-endian count at offset 2 as UpdateCountCount.
    /// </summary>
    internal void UpdateBluetoothDeviceCount(byte[] value)
    {
        byte[] countBytes = new byte[4];
        Array.Copy(value, 2, countBytes, 1, 3);
        Array.Reverse(countBytes);
        int count = BitConverter.ToInt32(countBytes, 0);
        UpdateBluetoothDeviceCount(count);
    }

    /// <summary>
    /// Counts reach the target panel only while it is counting; at other times they are dropped
    /// here.
    /// </summary>
    public void UpdateFreeCount(int count)
    {
        if (TargetPanel && TargetPanel.IsCounting)
        {
            TargetPanel.UpdateDeviceFreeCount(count);
        }
    }

    /// <summary>
    /// Updates both count labels and CurrentBTDeviceCount; with no target run active the count
    /// feeds the free-jumping session, and with no TargetPanel it doesn't.
    /// </summary>
    public void UpdateBluetoothDeviceCount(int count)
    {
        if (TextTodayCount)
        {
            TextTodayCount.text = count.ToString();
        }
        if (TextRecordToday)
        {
            TextRecordToday.text = count.ToString();
        }
        CurrentBTDeviceCount = count;
        if (TargetPanel)
        {
            if (TargetPanel.IsCounting)
            {
                TargetPanel.UpdateCurrentBTDeviceCount(count);
            }
            else
            {
                FreeCounting(count);
            }
        }
    }

    public void StartTime()
    {
        if (TargetPanel)
        {
            TargetPanel.StartTime();
        }
    }

    public void CompleteTime()
    {
        if (TargetPanel)
        {
            TargetPanel.CompleteTime();
        }
    }

    /// <summary>
    /// State of the free-jumping session: whether one is open, its start time and start count, and
    /// the latest count.
    /// </summary>
    bool _isCounting = false;
    float _startCountingTime = 0;
    int _startCountingCount = 0;
    int _currentCountingCount = 0;

    /// <summary>
    /// The first count opens a session and records its start; every later count restarts the
    /// 5-second timer, so the session ends 5 s after the last count.
    /// </summary>
    void FreeCounting(int count)
    {
        _currentCountingCount = count;
        if (!_isCounting)
        {
            _isCounting = true;
            _startCountingTime = Time.time;
            _startCountingCount = count;
            Invoke("EndFreeCounting", 5f);
        }
        else {
            CancelInvoke("EndFreeCounting");
            Invoke("EndFreeCounting", 5f);
        }
    }

    void CompelEndFreeCounting()
    {
        // Only a session in progress is saved; one ended by the idle timer is already saved.
        if (!_isCounting)
        {
            return;
        }
        CancelInvoke("EndFreeCounting");
        _isCounting = false;
        int addCount = _currentCountingCount - _startCountingCount;
        if (addCount > 0)
        {
            float time = Time.time - _startCountingTime;
            float cal = 0;
            // The loop runs addCount + 1 times at 0.8 to 1.2 each. Example: start 100, current 130
            // gives addCount 30, 31 draws, roughly 25 to 37 calories, and 31 saved as nums.
            for (int i = 0; i <= addCount; i++)
            {
                cal += UnityEngine.Random.Range(0.8f, 1.2f);
            }
            SaveRecord(Convert.ToInt32(cal), Convert.ToInt32(time), addCount + 1);
        }
    }

    /// <summary>
    /// Runs when the idle timer expires; it closes the session and saves it only if the count rose
    /// since the session opened.
    /// </summary>
    void EndFreeCounting()
    {
        CancelInvoke("EndFreeCounting");
        _isCounting = false;
        int addCount = _currentCountingCount - _startCountingCount;
        if (addCount > 0)
        {
            // The 5 s idle wait before this fired is subtracted. Example: started at Time.time 10,
            // fired at 50, so 35 s is saved.
            float time = Time.time - _startCountingTime - 5;
            float cal = 0;
            for (int i = 0; i <= addCount; i++)
            {
                cal += UnityEngine.Random.Range(0.8f, 1.2f);
            }
            SaveRecord(Convert.ToInt32(cal), Convert.ToInt32(time), addCount + 1);
        }
    }

    /// <summary>
    /// Clears the scanning flag so ScanDevices can start again, and passes the found devices to the
    /// search panel.
    /// </summary>
    void OnScanEnded(BluetoothHelper helper, LinkedList<BluetoothDevice> nearbyDevices)
    {
        _isScanning = false;
        if (BTSearchPanel)
        {
            BTSearchPanel.GetComponent<BlueToothSearchPanel>().OnScanEnded(nearbyDevices);
        }
    }

    public void DeInitializeDevice()
    {
    }

    /// <summary>
    /// Needs the helper to be initialized; it does not check for null.
    /// </summary>
    public bool IsConnected()
    {
        return _bluetoothHelper.isConnected();
    }

    bool _isScanning = false;
    BluetoothHelperService _service;
    /// <summary>
    /// 扫描设备
    /// </summary>
    public void ScanDevices()
    {
        // The flag is set when a scan starts and cleared in OnScanEnded, so overlapping scans are
        // ignored; a scan starts only while no rope is connected.
        if (_isScanning)
        {
            return;
        }
        if (!_bluetoothHelper.isConnected())
        {
            _bluetoothHelper.ScanNearbyDevices();
            _isScanning = true;
            if (BTSearchPanel)
            {
                BTSearchPanel.OnStartScan();
            }
        }
    }

    public void StopScanDevices()
    {

    }

    public void StopDevices()
    {
        if (BTSearchPanel)
        {
            BTSearchPanel.OnStopScan();
        }
    }


    /// <summary>
    /// Unity calls Reset in the editor when the component is reset; it clears the
    /// connection-tracking fields and tells the search panel to stop scanning.
    /// </summary>
    private void Reset()
    {
        _connected = false;
        _timeout = 0f;
        _state = States.None;
        _deviceAddress = null;
        _foundSubscribeID = false;
        _foundWriteID = false;
        _dataBytes = null;
        _rssi = 0;
        StopDevices();
    }

    public void ShowTargetPanel()
    {
        // Any open free-jumping session is saved first, so its counts are not mixed into the
        // target run.
        CompelEndFreeCounting();
        if (TargetPanel)
        {
            PushPanel(TargetPanel.GetComponent<UIInOutPanel>());
            // The connect hint shows while there is no helper or no connection.
            if (_bluetoothHelper == null || !_bluetoothHelper.isConnected())
            {
                TargetPanel.ShowConnectBlueTooth(true);
            }
            else
            {
                TargetPanel.ShowConnectBlueTooth(false);
            }
        }
    }

    /// <summary>
    /// Starts a scan when not connected, then pushes the search panel; the helper must already
    /// exist here.
    /// </summary>
    public void ShowSearchPanel()
    {
        if (BTSearchPanel)
        {
            if (!_bluetoothHelper.isConnected())
            {
                ScanDevices();
                BTSearchPanel.OnStartScan();
            }
            PushPanel(BTSearchPanel.GetComponent<UIInOutPanel>());
        }
    }

    /// <summary>
    /// 根据名字去查找设备属性
    /// </summary>
    /// <param name="deviceName"></param>
    /// <returns></returns>
    int GetDeviceInfoIndex(string deviceName)
    {
        // Linear search in Devices order that returns the first entry whose DeviceName is
        // contained in deviceName, or -1 when none matches.
        for (int i = 0; i < Devices.Length; i++)
        {
            if (deviceName.Contains(Devices[i].DeviceName))
            {
                return i;
            }
        }
        return -1;
    }

    DeviceInfo GetDeviceInfo(int index)
    {
        return Devices[index];
    }

    /// <summary>
    /// Ignored while connected; an unknown device name leaves nothing started, but _deviceIndex is
    /// still overwritten with -1.
    /// </summary>
    public void ConnectToDevice(string deviceName, string deviceAddress)
    {
        if (_bluetoothHelper.isConnected())
        {
            return;
        }
        // The chosen index is what OnConnected and every later protocol call read.
        _deviceIndex = GetDeviceInfoIndex(deviceName);
        if (_deviceIndex >= 0)
        {
            _bluetoothHelper.setDeviceName(deviceName);
            _bluetoothHelper.Connect();
        }
    }

    /// <summary>
    /// Places a 4-character short UUID into the standard Bluetooth base UUID to form the full
    /// 128-bit string.
    /// </summary>
    string FullUUID(string uuid)
    {
        return "0000" + uuid + "-0000-1000-8000-00805f9b34fb";
    }

    /// <summary>
    /// Expands any 4-character side and compares case-insensitively. Example: "abcd" equals
    /// "0000ABCD-0000-1000-8000-00805F9B34FB".
    /// </summary>
    bool IsEqual(string uuid1, string uuid2)
    {
        if (uuid1.Length == 4)
        {
            uuid1 = FullUUID(uuid1);
        }
        if (uuid2.Length == 4)
        {
            uuid2 = FullUUID(uuid2);
        }
        return (uuid1.ToUpper().CompareTo(uuid2.ToUpper()) == 0);
    }

    private enum States
    {
        None,
        Scan,
        ScanRSSI,
        Connect,
        Subscribe,
        Unsubscribe,
        Disconnect
    }

    bool _connected = false;
    float _timeout = 0f;
    States _state = States.None;
    string _deviceAddress;
    string _deviceName;

    bool _foundSubscribeID = false;
    bool _foundWriteID = false;
    byte[] _dataBytes = null;
    bool _rssiOnly = false;
    int _rssi = 0;
    BluetoothHelper _bluetoothHelper;

    public Text TextTodayCount;
    public Text FindedDeviceName;

    bool _scanning = false;
    /// <summary>
    /// Asks the rope for its current count; the answer arrives later as a notification.
    /// </summary>
    public void SendGetCurrentCount()
    {
        Debug.Log("SendGetCurrentCount************");
        // No rope has connected yet, so there is nothing to ask.
        if (_btCommunicate == null)
        {
            return;
        }
        _btCommunicate.SendGetCurrentCount(this, _bluetoothHelper, Devices[_deviceIndex], _writeCh);
    }

    /// <summary>
    /// Returns the low byte of code + length + all data bytes, that is the sum mod 256. Example:
    /// code 0x10, length 2, data F0 20 gives 290, and 290 &amp; 0xFF = 0x22.
    /// </summary>
    public byte GetCheckSumByte(byte code, byte length, byte[] data)
    {
        int sum = code + length;
        foreach (byte b in data)
        {
            sum += b;
        }
        sum = sum & 0x000000FF;
        // On a little-endian machine the bytes are reversed so that index 3 holds the low byte; on
        // a big-endian machine it is already there.
        byte[] b1 = BitConverter.GetBytes(sum);
        if (BitConverter.IsLittleEndian)
        {
            Array.Reverse(b1);
        }
        return b1[3];
    }

    public void SendGet7DayCount()
    {
        // The list is emptied before each request, so a new 7-day query starts from an empty list.
        _7DayByteRecords.Clear();
        if (_btCommunicate == null)
        {
            return;
        }
        _btCommunicate.SendGet7DayCount(this, _bluetoothHelper, Devices[_deviceIndex], _writeCh);
    }

    IEnumerator ReadCurrentCount()
    {
        BluetoothHelperCharacteristic subCh = new BluetoothHelperCharacteristic(Devices[_deviceIndex].SubscribeCharacteristic);
        subCh.setService(Devices[_deviceIndex].ServiceUUID);
        while (_bluetoothHelper.isConnected())
        {
            _bluetoothHelper.ReadCharacteristic(subCh);
            yield return new WaitForSeconds(0.5f);
        }
    }

    internal void CountDownTickGo(int tickMinuteSet,int tickSecondSet)
    {
        // Forwards the chosen minutes and seconds to the protocol object; like the other countdown
        // starts, it needs an active connection.
        _btCommunicate.CountDownTickGo(this, _bluetoothHelper, Devices[_deviceIndex], _writeCh,tickMinuteSet,tickSecondSet);
    }

    internal void CountDownCountGo(int countCountSet)
    {
        _btCommunicate.CountDownCountGo(this, _bluetoothHelper, Devices[_deviceIndex], _writeCh, countCountSet);
    }

    internal void CountDownFreeGo()
    {
        _btCommunicate.CountDownFreeGo(this, _bluetoothHelper, Devices[_deviceIndex], _writeCh);
    }

    /// <summary>
    /// Raw 7-day payload records; Update7DayCount(List&lt;byte[]&gt;) sums a list of this shape,
    /// and SendGet7DayCount clears this one.
    /// </summary>
    internal List<byte[]> _7DayByteRecords = new List<byte[]>();
}
