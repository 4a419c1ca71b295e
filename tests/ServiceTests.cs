/*
 * Drives GameMode's register, login, profile, record, share and rank flows against a web service
 * built by ServiceStandIn on a free loopback port, with rope devices supplied by BluetoothStandIn.
 * xUnit creates a new instance per test, so each test gets a fresh service and app: the
 * constructor resets Bluetooth, starts the service and then the app, and Dispose stops the service
 * before the base scene cleanup. A test fills input fields, calls a GameMode action, then uses
 * EngineHost.RunUntil to poll frames until the panel or text showing the reply appears. Settle
 * instead waits a fixed second for replies that nothing visible reflects.
 */
using System.IO;
using ArduinoBluetoothAPI;
using Microsoft.AspNetCore.Builder;
using UnityEngine;
using WebService;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GameMode's jobs that talk to the web service, against the service stand-in on a free
    /// loopback port.
    /// </summary>
    public class ServiceTests : EngineScene, System.IDisposable
    {
        /// <summary>
        /// _scene and _gameMode are replaced by each StartApp, so tests read them only after it has
        /// run.
        /// </summary>
        private readonly WebApplication _service;
        private AppScene _scene;
        private GameMode _gameMode;

        public ServiceTests()
        {
            // Port 0 lets the OS choose a free port; Wait blocks until the service listens, so the
            // app started next can reach it at ServiceStandIn.Address. The language is set once,
            // before any test reads on-screen text.
            BluetoothStandIn.Reset();
            _service = ServiceStandIn.Build(0);
            _service.StartAsync().Wait();
            StartApp();
            _gameMode.SetLanguage("en");
        }

        /// <summary> Starts the app; a second start sees what the first saved. </summary>
        private void StartApp()
        {
            // The previous scene is unloaded first so only one app's objects are live; the frame
            // lets the new app run its start-up before a test touches it.
            EngineHost.UnloadScene();
            _scene = new AppScene(ServiceStandIn.Address(_service), false);
            _scene.Activate();
            _gameMode = _scene.GameMode;
            EngineHost.Frame();
        }

        private void RestartAndLogin()
        {
            StartApp();
            // Code 1234 is the one the tests enter; the wait ends when the reply closes the login
            // panel.
            _gameMode.LoginVerificationCodeInputField.text = "1234";
            _gameMode.Login();
            Assert.True(EngineHost.RunUntil(() => !_gameMode.LoginPanel.activeSelf));
        }

        /// <summary>
        /// Declared new because EngineScene has its own Dispose; the service stops first, then the
        /// base cleanup runs.
        /// </summary>
        public new void Dispose()
        {
            _service.StopAsync().Wait();
            base.Dispose();
        }

        /// <summary> Lets replies that nothing on screen waits for arrive. </summary>
        private static void Settle()
        {
            // The condition is never true, so this runs frames for the full one-second limit.
            EngineHost.RunUntil(() => false, 1f);
        }

        private void Register(string name)
        {
            _gameMode.RegisterUserNameInputField.text = name;
            _gameMode.RegisterVerificationCodeInputField.text = "1234";
            _gameMode.Register();
            // Registration counts as done once the reply has stored the name in PlayerPrefs.
            Assert.True(EngineHost.RunUntil(() => PlayerPrefs.GetString("UserName") == name));
        }

        private void ShowShareTotals(string nums)
        {
            _gameMode.ShowShareInfoPanel();
            // On failure the message shows the total text actually on screen.
            Assert.True(EngineHost.RunUntil(() => _scene.Share.TextNums.text == nums), _scene.Share.TextNums.text);
        }

        [Fact]
        public void RegisterStoresTheTokenAndTheName()
        {
            Register("amy");
            // The profile button, after registration, opens the personal data panel showing the
            // registered nick.
            _gameMode.ShowUserInfoOrLoginOrRegister();
            Assert.True(EngineHost.RunUntil(() => _gameMode.PersonalDataPanel.gameObject.activeSelf));
            Assert.Equal("amy", _gameMode.TextUserInfoNick.text);
        }

        [Fact]
        public void RegisterATakenNameOpensTheLoginPanel()
        {
            // The fields still hold amy and 1234, so a second Register hits a taken name; the
            // reply swaps the register panel for login with the name filled in.
            Register("amy");
            _gameMode.LoginPanel.SetActive(false);
            _gameMode.RegisterPanel.SetActive(true);
            _gameMode.Register();
            Assert.True(EngineHost.RunUntil(() => _gameMode.LoginPanel.activeSelf));
            Assert.False(_gameMode.RegisterPanel.activeSelf);
            Assert.Equal("amy", _gameMode.LoginUserNameInputField.text);
        }

        [Fact]
        public void AnEmptyFieldSendsNothing()
        {
            // Register is called with no verification code and Login with no user name; no logged
            // line mentions a response, so neither request went out.
            string[] lines = Logged(() =>
            {
                _gameMode.RegisterUserNameInputField.text = "amy";
                _gameMode.Register();
                _gameMode.LoginUserNameInputField.text = "";
                _gameMode.LoginVerificationCodeInputField.text = "1234";
                _gameMode.Login();
                Settle();
            });
            Assert.DoesNotContain(lines, line => line.Contains("response"));
        }

        [Fact]
        public void LoginClosesThePanelAndShowsTheSearchPanel()
        {
            // After a restart the app opens on the login panel with the registered name prefilled;
            // a successful login closes it and shows the search panel.
            Register("amy");
            StartApp();
            Assert.True(_gameMode.LoginPanel.activeSelf);
            Assert.Equal("amy", _gameMode.LoginUserNameInputField.text);
            _gameMode.LoginVerificationCodeInputField.text = "1234";
            _gameMode.Login();
            Assert.True(EngineHost.RunUntil(() => !_gameMode.LoginPanel.activeSelf));
            Assert.True(_scene.Search.gameObject.activeSelf);
        }

        [Fact]
        public void UpdateUserInfoSavesWhatTheFieldsHold()
        {
            Register("amy");
            // Dropdown value 1 is the option the later check reads back as Female.
            _gameMode.TextUserInfoNick.text = "Amy";
            _gameMode.DropdownUserInfoSex.value = 1;
            _gameMode.InputFieldUserInfoAge.text = "30";
            _gameMode.InputFieldUserInfoHeight.text = "170";
            _gameMode.InputFieldUserInfoWeight.text = "60";
            _gameMode.UpdateUserInfo();
            Settle();
            // Nick, age and sex caption are cleared so their checks after GetUserInfo can only
            // pass on data fetched from the service.
            _gameMode.TextUserInfoNick.text = _gameMode.InputFieldUserInfoAge.text = _gameMode.DropdownUserInfoSex.captionText.text = "";

            _gameMode.GetUserInfo();
            Assert.True(EngineHost.RunUntil(() => _gameMode.TextUserInfoNick.text == "Amy"));
            Assert.Equal("Female", _gameMode.DropdownUserInfoSex.captionText.text);
            Assert.Equal(new[] { "30", "170", "60" }, new[] { _gameMode.InputFieldUserInfoAge.text, _gameMode.InputFieldUserInfoHeight.text, _gameMode.InputFieldUserInfoWeight.text });

            // On a later start the fetched profile is saved again as it stands.
            RestartAndLogin();
            _gameMode.GetUserInfo();
            Assert.True(EngineHost.RunUntil(() => _gameMode.TextUserInfoNick.text == "Amy"));
            _gameMode.UpdateUserInfo();
            Settle();
            _gameMode.GetUserInfo();
            Settle();
            Assert.Equal("Female", _gameMode.DropdownUserInfoSex.captionText.text);
        }

        [Fact]
        public void AnUploadedAvatarIsSentByTheNextUpdateAndShowsOnInfo()
        {
            Register("amy");
            // A 4x3 PNG goes to a unique temp file; PickHeadIcon opens the picker, HostAnswer
            // answers it with that path, and a loaded texture marks the pick as done.
            string path = Path.Combine(Path.GetTempPath(), System.Guid.NewGuid() + ".png");
            File.WriteAllBytes(path, new Texture2D(4, 3).EncodeToPNG());
            _gameMode.PickHeadIcon();
            NativeFilePicker.HostAnswer(path);
            Assert.True(EngineHost.RunUntil(() => _gameMode.ImageUserInfoIcon.texture != null));
            Settle();
            _gameMode.UpdateUserInfo();
            Settle();
            // The texture is cleared so only the avatar fetched by GetUserInfo can end the wait;
            // width 4 ties it to the uploaded image.
            _gameMode.ImageUserInfoIcon.texture = null;

            _gameMode.GetUserInfo();
            Assert.True(EngineHost.RunUntil(() => _gameMode.ImageUserInfoIcon.texture != null));
            Assert.Equal(4, _gameMode.ImageUserInfoIcon.texture.width);
            File.Delete(path);
        }

        [Fact]
        public void SharePanelShowsTheNickAndTodaysTotals()
        {
            Register("amy");
            // Totals add both records: the first arguments 10+5 give calorie 15, the second 60+30
            // give time 90, and the third 100+50 give the count 150.
            _gameMode.SaveRecord(10, 60, 100);
            _gameMode.SaveRecord(5, 30, 50);
            Settle();
            ShowShareTotals("150");
            Assert.True(EngineHost.RunUntil(() => _scene.Share.TextNick.text == "amy"));
            Assert.Equal("90", _scene.Share.TextTime.text);
            Assert.Equal("15", _scene.Share.TextCalorie.text);

            // After the share panel closes, the profile button opens the personal data panel.
            _gameMode.PopPanel();
            _gameMode.ShowUserInfoOrLoginOrRegister();
            Assert.True(EngineHost.RunUntil(() => _gameMode.PersonalDataPanel.gameObject.activeSelf));
        }

        [Fact]
        public void RankListShowsOneItemPerUserMostJumpsFirst()
        {
            // amy saves two records of 100 and ben one of 300; the list holds one row per user,
            // amy's summed to 200 and ranked below ben's 300.
            Register("amy");
            _gameMode.SaveRecord(10, 60, 100);
            _gameMode.SaveRecord(10, 60, 100);
            Settle();
            Register("ben");
            _gameMode.SaveRecord(30, 90, 300);
            Settle();
            _gameMode.GetRankList();
            Transform list = _gameMode.RankListContentTransform;
            Assert.True(EngineHost.RunUntil(() => list.childCount == 2));
            UIRankListItem first = list.GetChild(0).GetComponent<UIRankListItem>();
            UIRankListItem second = list.GetChild(1).GetComponent<UIRankListItem>();
            Assert.Equal(new[] { "1", "ben", "300" }, new[] { first.TextNo.text, first.TextUserName.text, first.TextNums.text });
            Assert.Equal(new[] { "2", "amy", "200" }, new[] { second.TextNo.text, second.TextUserName.text, second.TextNums.text });
        }

        [Fact]
        public void FreeAndTimedSessionsAddToTheRecordTotals()
        {
            // A nearby rope device is added before the restart so ConnectFirstRope can find and
            // connect it.
            BluetoothStandIn.Nearby.Add(new BluetoothDevice("JumpRope-01", "AA:01"));
            Register("amy");
            RestartAndLogin();
            AppTests.ConnectFirstRope(_scene);

            // Two frames arrive from the rope and 5.1 s of game time pass before the totals are
            // read; the shared count then reads 11.
            AppTests.RopeSends(0x03, 0x00, 0x00, 10);
            AppTests.RopeSends(0x03, 0x00, 0x00, 20);
            EngineHost.RunFor(5.1f);
            Settle();
            ShowShareTotals("11");

            // A 30-second timed session started from the target panel adds 30, taking the total
            // from 11 to 41.
            _gameMode.ShowTargetPanel();
            _scene.Target.InputFieldTickMinute.text = "0";
            _scene.Target.InputFieldTickSecond.text = "30";
            _scene.Target.OnTickGo();
            AppTests.RopeSends(0x25, 1, 0x00, 30);
            AppTests.RopeSends(0x15, 0x00, 0x00, 30);
            AppTests.RopeSends(0x25, 0, 0x00, 30);
            Settle();
            ShowShareTotals("41");

            // Two more frames, then the target panel opens again; the total reaches 47, six above
            // the previous 41.
            AppTests.RopeSends(0x03, 0x00, 0x00, 100);
            AppTests.RopeSends(0x03, 0x00, 0x00, 105);
            _gameMode.ShowTargetPanel();
            Settle();
            ShowShareTotals("47");
        }

        [Fact]
        public void ADeadAddressLogsAndChangesNothing()
        {
            // Port 1 on loopback has no service. Console output is captured in a StringWriter
            // until an exception line appears, then restored to standard output before the
            // asserts. The logged exception is a NullReferenceException, the register panel stays
            // open and no name is stored.
            _gameMode.MainUrl = "http://127.0.0.1:1";
            var log = new StringWriter();
            System.Console.SetOut(log);
            _gameMode.RegisterPanel.SetActive(true);
            _gameMode.RegisterUserNameInputField.text = "amy";
            _gameMode.RegisterVerificationCodeInputField.text = "1234";
            _gameMode.Register();
            EngineHost.RunUntil(() => log.ToString().Contains("Exception"));
            System.Console.SetOut(new StreamWriter(System.Console.OpenStandardOutput()) { AutoFlush = true });
            Assert.Contains("NullReferenceException", log.ToString());
            Assert.True(_gameMode.RegisterPanel.activeSelf);
            Assert.Equal("", PlayerPrefs.GetString("UserName"));
        }
    }
}
