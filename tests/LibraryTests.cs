/*
 * Tests the shared library pieces on the engine host. It covers CDTimer countdowns, the pooled
 * list filler in ContentListHelper and CoroutineDelegate's main-thread queue. It also covers
 * bindings between MethodCache and NotifyCenter, made by attribute and by hand, and the mask and
 * camera-shake message components. Probe is a component whose tagged method is bound by mark in
 * Awake, with ProbeMsg as its messages and ProbeMark as its marks. Several tests build objects
 * under an inactive root and activate it once wiring is done, and time moves only through explicit
 * frames.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CommonScripts.Common;
using CommonScripts.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public enum ProbeMsg
    {
        Ping,
        Pong,
    }

    public enum ProbeMark
    {
        Mine,
        Theirs,
    }

    public class Probe : MonoBehaviour
    {
        public int Sum;

        private void Awake()
        {
            // Binding in Awake with the mark Mine lets a message sent with Mine or with no mark
            // reach this probe, while one sent with Theirs does not.
            MethodCache.BindMethods(this, ProbeMark.Mine);
        }

        /// <summary>
        /// ON_ENABLE ties this binding to the enabled state: while the object is inactive, Ping
        /// does not reach OnPing.
        /// </summary>
        [DelegateReg(DelegateRegAttribute.InitType.ON_ENABLE, ProbeMsg.Ping)]
        private void OnPing(int value)
        {
            Sum += value;
        }
    }

    public class LibraryTests : EngineScene
    {
        [Fact]
        public void CdTimerCountsDownAndDeletesOnTheNextTick()
        {
            var values = new List<float>();
            // Timer 101 runs 0.5 seconds and calls back every 0.1 with the time left. Over 0.8
            // seconds it reports at least four positive values and last one at or below zero.
            CDTimer.SetCDTimer(101, 0.5f, 0.1f, t => values.Add(t));

            EngineHost.RunFor(0.8f);

            // After its final callback the id no longer counts as running.
            Assert.False(CDTimer.CheckCd(101));
            Assert.True(values.Count >= 4);
            Assert.True(values[^1] <= 0f);
            Assert.All(values.GetRange(0, values.Count - 1), v => Assert.True(v > 0f));

            int calls = 0;
            CDTimer.SetCDTimer(102, 0.3f, 0.05f, t => calls++);
            EngineHost.Frames(2);
            // DelCdTimer only marks the timer: CheckCd stays true until the next frame removes it,
            // and no callback follows.
            CDTimer.DelCdTimer(102);
            Assert.True(CDTimer.CheckCd(102));
            EngineHost.Frame();
            Assert.False(CDTimer.CheckCd(102));
            int afterDelete = calls;
            EngineHost.RunFor(0.5f);
            Assert.Equal(afterDelete, calls);

            // A completion callback restarts its own id and sets a new one; both run to their end.
            var ends = new List<string>();
            // Both new timers are set inside 103's completion callback. The asserted order shows
            // the restarted 103 is kept rather than dropped along with the finished one.
            CDTimer.SetCDTimer(103, 0.1f, 0f, t =>
            {
                ends.Add("103");
                CDTimer.SetCDTimer(103, 0.2f, 0f, t2 => ends.Add("103 again"));
                CDTimer.SetCDTimer(104, 0.2f, 0f, t2 => ends.Add("104"));
            });
            EngineHost.RunFor(0.5f);
            Assert.Equal(new[] { "103", "103 again", "104" }, ends);
            Assert.False(CDTimer.CheckCd(103) || CDTimer.CheckCd(104));
        }

        [Fact]
        public void CloneEnumeratorFillsOnePerFrameStopsTheOldFillAndReusesThePool()
        {
            GameObject template = new GameObject("Row", typeof(Image));
            var owner = new GameObject("ListOwner", typeof(Image)).GetComponent<Image>();
            var first = new GameObject("First");
            var second = new GameObject("Second");
            var calls = new List<(Image Item, string Arg, int Index)>();

            // Asked for five rows, the filler makes the first at once and one more per frame. Each
            // callback gets the row's Image, the argument and the row index.
            ContentListHelper.CloneEnumerator<Image, string, int>((c, a, i) => calls.Add((c, a, i)), "arg", owner, template, first.transform, 5);
            Assert.Equal(1, first.transform.childCount);
            EngineHost.Frame();
            Assert.Equal(2, first.transform.childCount);
            Assert.Equal(new[] { 0, 1 }, calls.ConvertAll(c => c.Index));
            Assert.Same(first.transform.GetChild(1).GetComponent<Image>(), calls[1].Item);
            Assert.Equal("arg", calls[1].Arg);

            // A new fill for the same owner stops the first one. After five more frames first
            // still has two rows, while second got its one.
            ContentListHelper.CloneEnumerator<Image, string, int>(null, "arg", owner, template, second.transform, 1);
            EngineHost.Frames(5);
            Assert.Equal(2, first.transform.childCount);
            Assert.Equal(1, second.transform.childCount);

            var pooled = new[] { first.transform.GetChild(0).gameObject, first.transform.GetChild(1).gameObject };
            // With a template given, ClearAll parks the rows as inactive objects for reuse instead
            // of leaving them as children.
            ContentListHelper.ClearAll(first.transform, template, owner);
            Assert.Equal(0, first.transform.childCount);
            Assert.False(pooled[0].activeSelf);

            ContentListHelper.CloneEnumerator<Image, string, int>(null, null, owner, template, first.transform, 2);
            EngineHost.Frame();
            // The next fill takes the parked rows back in the order they were parked and activates
            // them.
            Assert.Same(pooled[0], first.transform.GetChild(0).gameObject);
            Assert.Same(pooled[1], first.transform.GetChild(1).gameObject);
            Assert.True(pooled[1].activeSelf);

            // Without a template the children are only parked.
            ContentListHelper.ClearAll(first.transform, null, owner);
            Assert.Equal(0, first.transform.childCount);
        }

        [Fact]
        public void SwitchToMainThreadRunsTheActionOnTheMainThread()
        {
            CoroutineDelegate.Initialize();
            int mainThread = Environment.CurrentManagedThreadId;
            int ranOn = 0;

            // The action is queued from a pool thread and runs later inside an engine frame, on
            // the thread that called RunUntil.
            Task.Run(() => CoroutineDelegate.SwitchToMainThread(() => ranOn = Environment.CurrentManagedThreadId));

            Assert.True(EngineHost.RunUntil(() => ranOn != 0, 5f));
            Assert.Equal(mainThread, ranOn);

            // An action that throws is logged, and the ones queued after it still run.
            bool ranAfter = false;
            CoroutineDelegate.SwitchToMainThread(() => throw new InvalidOperationException("first fails"));
            CoroutineDelegate.SwitchToMainThread(() => ranAfter = true);
            // Logged captures Console.Out while the frames run, which is where the thrown message
            // shows up.
            string[] log = Logged(() => Assert.True(EngineHost.RunUntil(() => ranAfter, 5f)));
            Assert.Contains(log, line => line.Contains("first fails"));
        }

        [Fact]
        public void DelegateRegMethodIsReachedByItsMarkWhileEnabled()
        {
            var probe = new GameObject("Probe", typeof(Probe)).GetComponent<Probe>();

            // Mark null and Mine reach the probe (1+10=11). Theirs does not, so its 100 is not
            // added.
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, null, 1);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, ProbeMark.Mine, 10);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, ProbeMark.Theirs, 100);
            Assert.Equal(11, probe.Sum);

            probe.gameObject.SetActive(false);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, null, 1000);
            Assert.Equal(11, probe.Sum);

            // Once reactivated, the binding returns and 1000 brings Sum to 1011.
            probe.gameObject.SetActive(true);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, null, 1000);
            Assert.Equal(1011, probe.Sum);
        }

        private static int _staticSum;

        private static void OnStaticPong(int value)
        {
            _staticSum += value;
        }

        [Fact]
        public void HandBindsJoinTheTaggedOnesAndADestroyedComponentTakesOnlyItsOwn()
        {
            GameObject root = InactiveRoot();
            GameObject holder = Child("Probes", root);
            var first = holder.AddComponent<Probe>();
            var second = holder.AddComponent<Probe>();
            MethodInfo onPing = typeof(Probe).GetMethod("OnPing", BindingFlags.Instance | BindingFlags.NonPublic);
            // The hand bind adds Pong to first only, before the root wakes. Both probes still bind
            // Ping in their own Awake.
            MethodCache.BindMethod(DelegateRegAttribute.InitType.AWAKE, first, ProbeMsg.Pong, onPing);
            root.SetActive(true);

            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, null, 1);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Pong, null, 10);
            // first gets Ping 1 plus Pong 10, and second gets only Ping 1.
            Assert.Equal((11, 1), (first.Sum, second.Sum));

            // Dropping first's bindings leaves second's in place, so Ping 100 reaches only second
            // and gives 101.
            MethodCache.OnComponentDestroy(first);
            NotifyCenter.SendNotifyEvent(ProbeMsg.Ping, null, 100);
            Assert.Equal((11, 101), (first.Sum, second.Sum));

            // A static method bound twice is registered once.
            _staticSum = 0;
            try
            {
                // The second identical bind adds nothing, so Pong 5 adds 5 once rather than 10.
                MethodCache.BindMethod<int>(DelegateRegAttribute.InitType.STATIC, null, ProbeMsg.Pong, OnStaticPong);
                MethodCache.BindMethod<int>(DelegateRegAttribute.InitType.STATIC, null, ProbeMsg.Pong, OnStaticPong);
                NotifyCenter.SendNotifyEvent(ProbeMsg.Pong, null, 5);
                Assert.Equal(5, _staticSum);
            }
            finally
            {
                // The static binding would outlive this test, so finally removes it before later
                // tests, which the assembly setting runs one at a time.
                MethodCache.UnBindMethod<int>(ProbeMsg.Pong, OnStaticPong);
            }
        }

        [Fact]
        public void SendMaskMsgOpensAndClosesOnlyTheMaskWithItsMark()
        {
            GameObject root = InactiveRoot();
            var lobby = Child("Lobby", root).AddComponent<MaskAction>();
            var other = Child("Other", root).AddComponent<MaskAction>();
            // Other gets the mark OnMaskMsg. Lobby keeps its default mark, which the sender's
            // messages match.
            other.Mark = MaskAction.MaskMsg.OnMaskMsg;
            var sender = Child("Sender", root).AddComponent<SendMaskMsg>();
            var log = new List<string>();
            lobby.OnOpenMaskEvent.AddListener(() => log.Add("open"));
            lobby.OnCloseMaskEvent.AddListener(() => log.Add("close"));
            other.OnOpenMaskEvent.AddListener(() => log.Add("other"));
            other.OnCloseMaskEvent.AddListener(() => log.Add("other"));
            root.SetActive(true);

            // true opens the mask and false closes it.
            sender.SendMsg(true);
            sender.SendMsg(false);
            // The mask hears its messages while hidden too, and after it is shown again.
            lobby.gameObject.SetActive(false);
            sender.SendMsg(true);
            lobby.gameObject.SetActive(true);
            sender.SendMsg(false);

            // Other's listeners never fire, and lobby still logged open while it was hidden.
            Assert.Equal(new[] { "open", "close", "open", "close" }, log);
        }

        [Fact]
        public void ShakeMessageMovesTheCameraAndReturnsItToRest()
        {
            Transform camera = ShakeCamera(new Vector3(1f, 2f, -10f));
            var shake = camera.GetComponent<ShakeCameraWithCurve>();
            // Setting both min and max to 3 fixes the shake at three moves.
            shake.ShakeCountMin = shake.ShakeCountMax = 3;
            Vector3 rest = camera.position;

            NotifyCenter.SendNotifyEvent(ShakeCameraMsg.DefaultShakeCamera, null);

            // Each target is held until the next interval; the third move returns to rest.
            Assert.True(EngineHost.RunUntil(() => !camera.position.Equals(rest), 5f));
            Vector3 target = camera.position;
            EngineHost.RunFor(0.4f);
            Assert.True(camera.position.Equals(target));
            Assert.True(EngineHost.RunUntil(() => camera.position.Equals(rest), 5f));
        }

        [Fact]
        public void SendEnumMsgSendsTheNamedEnumValue()
        {
            Transform camera = ShakeCamera(new Vector3(0f, 1f, -5f));
            var sender = new GameObject("Sender", typeof(SendEnumMsg)).GetComponent<SendEnumMsg>();
            // The enum type is given by its full name and the value by index 0. InitEnumValue
            // resolves them before SendMsg sends the value.
            sender.EnumTypeString = "CommonScripts.Common.ShakeCameraMsg";
            sender.EnumTypeIndex = 0;

            sender.InitEnumValue();
            sender.SendMsg();

            // The rest position is read here, before MovedWithin runs any frame, and 60 frames
            // give the shake time to start.
            Assert.True(MovedWithin(camera, camera.position, 60));
        }

        private static Transform ShakeCamera(Vector3 position)
        {
            GameObject root = InactiveRoot();
            GameObject camera = Child("Camera", root);
            camera.AddComponent<Camera>();
            camera.AddComponent<ShakeCameraWithCurve>();
            camera.transform.position = position;
            root.SetActive(true);
            return camera.transform;
        }

        /// <summary> Runs the frames; true if the camera left the rest position on any of them. </summary>
        private static bool MovedWithin(Transform camera, Vector3 rest, int frames)
        {
            bool moved = false;
            for (int i = 0; i < frames; i++)
            {
                EngineHost.Frame();
                // |= keeps moved true once any frame differs, even if the camera has returned to
                // rest by the end.
                moved |= !camera.position.Equals(rest);
            }
            return moved;
        }
    }
}
