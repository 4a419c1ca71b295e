using System.Linq;
using ArduinoBluetoothAPI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// GameMode and its panels as the app joins them, with the rope on the Bluetooth stand-in.
    /// </summary>
    public class AppTests : EngineScene
    {
        private readonly AppScene _scene;
        private readonly GameMode _gameMode;

        public AppTests()
        {
            BluetoothStandIn.Reset();
            // Headphones is nearby, but the scan test expects only the other two devices, so the
            // app's search leaves it out of its list.
            BluetoothStandIn.Nearby.Add(new BluetoothDevice("Headphones", "AA:00"));
            BluetoothStandIn.Nearby.Add(new BluetoothDevice("JumpRope-01", "AA:01"));
            BluetoothStandIn.Nearby.Add(new BluetoothDevice("Sport-02", "AA:02"));
            _scene = new AppScene("http://127.0.0.1:1", true);
            _scene.Activate();
            _gameMode = _scene.GameMode;
            EngineHost.Frame();
        }

        /// <summary> The rope sends [code][length][data...][checksum]. </summary>
        internal static void RopeSends(byte code, params byte[] data)
        {
            // The checksum comes from the app's own GetCheckSumByte, so a test frame passes the
            // app's check whatever rule that method uses. The frames the app writes end in the sum
            // of the bytes before them: in 05-02-01-1E-26, 5+2+1+30=38, which is hex 26.
            byte[] frame = new byte[] { code, (byte)data.Length }.Concat(data).Concat(new[] { GameMode.Instance.GetCheckSumByte(code, (byte)data.Length, data) }).ToArray();
            BluetoothStandIn.Send(frame);
            // Two frames run so the sent bytes are handled before the caller asserts.
            EngineHost.Frames(2);
        }

        private string LastWritten()
        {
            // BitConverter.ToString renders the last write as upper-case hex pairs joined by
            // hyphens, so 01-00-01 is code 1, length 0 and checksum 1.
            return System.BitConverter.ToString(BluetoothStandIn.Written.Last());
        }

        /// <summary> Scans and presses the first rope listed. </summary>
        internal static void ConnectFirstRope(AppScene scene)
        {
            scene.GameMode.ShowSearchPanel();
            // Five frames let the scan fill the device list before its first item is pressed. Half
            // a second then lets the connection finish.
            EngineHost.Frames(5);
            scene.Search.DeviceListContentTransform.GetChild(0).GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFor(0.5f);
        }

        private void ScanAndConnect()
        {
            _gameMode.SetLanguage("en");
            ConnectFirstRope(_scene);
        }

        [Fact]
        public void FirstStartAsksTheLanguageAndTheNextAppliesTheSavedOne()
        {
            // On the first start no language is saved, so the language panel shows and
            // CurrentLanguage stays null until SetLanguage.
            Assert.True(_gameMode.LanguagePanel.activeSelf);
            Assert.Null(_gameMode.Localization.CurrentLanguage);
            _gameMode.SetLanguage("en");

            // The second scene uses the same prefs file that EngineScene set for this test, so it
            // finds the saved en and skips the panel.
            EngineHost.UnloadScene();
            var next = new AppScene("http://127.0.0.1:1", true);
            next.Activate();
            EngineHost.Frame();

            Assert.False(next.GameMode.LanguagePanel.activeSelf);
            Assert.Equal("en", next.GameMode.Localization.CurrentLanguage);
        }

        [Fact]
        public void ScanListsTheRopesAndAnItemConnectsAndPairs()
        {
            _gameMode.SetLanguage("en");
            Assert.True(_scene.Search.gameObject.activeSelf);
            _gameMode.ShowSearchPanel();
            Assert.True(_scene.Search.ScanningSign.activeSelf);
            EngineHost.Frames(5);

            Transform list = _scene.Search.DeviceListContentTransform;
            Assert.False(_scene.Search.ScanningSign.activeSelf);
            // Only two of the three nearby devices are listed, in the order they were added.
            Assert.Equal(new[] { "JumpRope-01", "Sport-02" }, list.Cast<Transform>().Select(item => item.GetComponentInChildren<Text>().text));

            list.GetChild(0).GetComponent<Button>().onClick.Invoke();
            EngineHost.RunFor(0.5f);
            Assert.Equal("JumpRope-01", _scene.Search.ConnectedDeviceName.text);
            // Connecting writes code 1 with no data.
            Assert.Equal("01-00-01", LastWritten());

            _gameMode.DisconnectService();
            // Disconnecting sets the connected name to the empty string.
            Assert.Equal("", _scene.Search.ConnectedDeviceName.text);
        }

        [Fact]
        public void DeviceCountFrameShowsTheCount()
        {
            ScanAndConnect();
            // The three data bytes form the count high byte first: 0x00, 0x01, 0x2C gives
            // 256+44=300.
            RopeSends(0x03, 0x00, 0x01, 0x2C);
            Assert.Equal("300", _gameMode.TextTodayCount.text);
            Assert.Equal(300, _gameMode.CurrentBTDeviceCount);
        }

        [Fact]
        public void TodayAnd7DayQueriesShowTheReplies()
        {
            Toggle today = _scene.MainPanel.transform.Find("ToggleToday").GetComponent<Toggle>();
            Toggle sevenDay = _scene.MainPanel.transform.Find("Toggle7Day").GetComponent<Toggle>();
            // Before a rope connects a toggle still switches the view and asks the rope nothing.
            sevenDay.isOn = true;
            Assert.True(_gameMode.TextRecord7Day.gameObject.activeSelf);
            Assert.Empty(BluetoothStandIn.Written);
            sevenDay.isOn = false;

            ScanAndConnect();

            today.isOn = true;
            // Turning Today on writes code 3 with no data. The reply ending in 0x2A fills the
            // today record with 42.
            Assert.Equal("03-00-03", LastWritten());
            RopeSends(0x03, 0x00, 0x00, 0x2A);
            Assert.Equal("42", _gameMode.TextRecordToday.text);
            Assert.True(_gameMode.TextRecordToday.gameObject.activeSelf);

            sevenDay.isOn = true;
            // Switching to 7Day writes code 4 and hides the today record.
            Assert.Equal("04-00-04", LastWritten());
            Assert.False(_gameMode.TextRecordToday.gameObject.activeSelf);
            for (byte day = 0; day < 3; day++)
            {
                // The first byte of each reply is its index and the last is a count. The text
                // stays empty after the first two replies and shows 33 after the third, the sum
                // 10+11+12 of their last bytes.
                RopeSends(0x04, day, 3, 12, (byte)(8 + day), 0x00, 0x00, (byte)(10 + day));
                Assert.Equal(day < 2 ? "" : "33", _gameMode.TextRecord7Day.text);
            }
            Assert.True(_gameMode.TextRecord7Day.gameObject.activeSelf);
        }

        [Fact]
        public void ResetCountTo0WritesItsFrame()
        {
            ScanAndConnect();
            _gameMode.ResetCountTo0();
            // Reset writes code 2 with no data, so its checksum is 2 as well.
            Assert.Equal("02-00-02", LastWritten());
        }

        [Fact]
        public void TimedAndCountModesCountBetweenEnterAndQuit()
        {
            ScanAndConnect();
            _gameMode.ShowTargetPanel();
            // With a rope connected, the connect hint stays hidden.
            Assert.False(_scene.Target.ConnectBlueToothHint.activeSelf);

            _scene.Target.InputFieldTickMinute.text = "1";
            _scene.Target.InputFieldTickSecond.text = "30";
            _scene.Target.OnTickGo();
            // 1 minute 30 seconds goes out as data bytes 01 and 1E (30), after code 5 and length
            // 2.
            Assert.Equal("05-02-01-1E-26", LastWritten());
            // A 0x25 frame whose first byte is 1 starts counting, and one with 0 stops it. Its
            // last byte 0x5A equals the 90 seconds set above, but only IsCounting is asserted.
            RopeSends(0x25, 1, 0x00, 0x5A);
            Assert.True(_scene.Target.IsCounting);
            // A 0x15 frame sets the timed count: 0x0A shows as 10.
            RopeSends(0x15, 0x00, 0x00, 0x0A);
            Assert.Equal("10", _scene.Target.TextTickCount.text);
            RopeSends(0x25, 0, 0x00, 0x5A);
            Assert.False(_scene.Target.IsCounting);

            _scene.Target.InputFieldCountSet.text = "200";
            _scene.Target.OnCountGo();
            // 200 goes out as 00 C8, high byte first, and D0 is 6+2+0+200=208.
            Assert.Equal("06-02-00-C8-D0", LastWritten());
            RopeSends(0x26, 1, 0x00, 0xC8);
            Assert.True(_scene.Target.IsCounting);
            // In count mode the 0x16 frame drives TextCountCount, here 7.
            RopeSends(0x16, 0x00, 0x00, 0x07);
            Assert.Equal("7", _scene.Target.TextCountCount.text);
            RopeSends(0x26, 0, 0x00, 0x14);
            Assert.False(_scene.Target.IsCounting);
        }

        [Fact]
        public void FreeModeCountsBetweenStartAndComplete()
        {
            ScanAndConnect();
            _scene.Target.OnFreeGo();
            Assert.Equal("07-00-07", LastWritten());
            RopeSends(0x17, 0x00, 0x00, 0x03);
            // A count frame that comes before the 0x27 start frame leaves the free count empty.
            Assert.Equal("", _scene.Target.TextFreeCount.text);
            // The free-mode start and stop frames carry one data byte and no count bytes.
            RopeSends(0x27, 1);
            Assert.True(_scene.Target.IsCounting);
            RopeSends(0x17, 0x00, 0x00, 0x05);
            Assert.Equal("5", _scene.Target.TextFreeCount.text);
            // OnFreeComplete writes code 8, but counting stops only when the rope replies with
            // 0x27 and 0.
            _scene.Target.OnFreeComplete();
            Assert.Equal("08-00-08", LastWritten());
            RopeSends(0x27, 0);
            Assert.False(_scene.Target.IsCounting);
        }

        [Fact]
        public void TargetPanelShowsTheConnectHintWhenNotConnected()
        {
            _gameMode.SetLanguage("en");
            _gameMode.ShowTargetPanel();
            Assert.True(_scene.Target.gameObject.activeSelf);
            // Without a connection the target panel still opens, with the connect hint showing.
            Assert.True(_scene.Target.ConnectBlueToothHint.activeSelf);
        }

        [Fact]
        public void ModeTabsShowTheirPanel()
        {
            // The target panel is pushed directly, without SetLanguage or a connection, before its
            // tabs are switched.
            _gameMode.PushPanel(_scene.Target.GetComponent<UIInOutPanel>());
            foreach (string mode in new[] { "Time", "Free", "Tick" })
            {
                _scene.Target.transform.Find("Toggle" + mode).GetComponent<Toggle>().isOn = true;
                // After each toggle exactly one of the three panels is active, the one the toggle
                // names.
                Assert.Equal(mode == "Tick", _gameMode.TargetPanelTick.activeSelf);
                Assert.Equal(mode == "Time", _gameMode.TargetPanelTime.activeSelf);
                Assert.Equal(mode == "Free", _gameMode.TargetPanelFree.activeSelf);
            }
        }

        [Fact]
        public void PushPanelGoesOverAndPopPanelReturns()
        {
            UIInOutPanel share = _scene.Share.GetComponent<UIInOutPanel>();
            _gameMode.PushPanel(_gameMode.PersonalDataPanel);
            _gameMode.PushPanel(share);
            Assert.Same(share, UIInOutPanel.CurrentPanel);
            // Pushing share keeps the panel beneath it active.
            Assert.True(_gameMode.PersonalDataPanel.gameObject.activeSelf);

            _gameMode.PopPanel();
            Assert.False(share.gameObject.activeSelf);
            Assert.Same(_gameMode.PersonalDataPanel, UIInOutPanel.CurrentPanel);
            // The second pop returns to the main panel. The third, with only the main panel left,
            // keeps it current and active.
            _gameMode.PopPanel();
            _gameMode.PopPanel();
            Assert.Same(_scene.MainPanel, UIInOutPanel.CurrentPanel);
            Assert.True(_scene.MainPanel.gameObject.activeSelf);
        }

        [Fact]
        public void NoBluetoothShowsTheExceptionPanel()
        {
            // Bluetooth is switched off before SetLanguage, and after SetLanguage the exception
            // panel shows in place of the search panel.
            BluetoothStandIn.HasBluetooth = false;
            _gameMode.SetLanguage("en");
            Assert.True(_gameMode.ExceptionPanel.activeSelf);
            Assert.False(_scene.Search.gameObject.activeSelf);
        }

        [Fact]
        public void UnknownFrameChangesNothing()
        {
            ScanAndConnect();
            RopeSends(0x03, 0x00, 0x00, 0x09);
            // 0x7F is no known code: the count stays at 9 from the frame before, and counting does
            // not start.
            RopeSends(0x7F, 0x00, 0x00, 0x01);
            Assert.Equal("9", _gameMode.TextTodayCount.text);
            Assert.False(_scene.Target.IsCounting);
        }
    }
}
