/*
 * Exercises the scene-object components in CommonScripts, with EngineHost advancing frames and
 * game time on demand. Most tests build their GameObjects directly, calling the component under
 * test and then checking hierarchy, activity, position or logged events. Several tests build under
 * an inactive root from EngineScene, so fields can be set before the components wake and
 * activation fires their enable logic once. Frame() is called wherever a result only shows after
 * the engine's end-of-frame step, such as a destroy, a pooled return or a visibility change.
 * RunFor advances game time for delay-based behaviour.
 */
using System.Collections.Generic;
using CommonScripts.Common;
using CommonScripts.Utility;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class ObjectTests : EngineScene
    {
        [Fact]
        public void SpawnerReusesAReturnedInstance()
        {
            // The prefab stays inactive, so the activeSelf checks below can only pass for a copy
            // that Spawn switched on.
            var prefab = new GameObject("Bullet");
            prefab.SetActive(false);
            // Caches are assigned while the root is inactive; activating it afterwards lets the
            // spawner wake with its cache of two already configured, and the frame completes its
            // start-up.
            GameObject root = InactiveRoot();
            var spawner = Child("Spawner", root).AddComponent<Spawner_c>();
            spawner.caches = new[] { new Spawner_c.ObjectCaches { m_Prefab = prefab, cacheSize = 2 } };
            root.SetActive(true);
            EngineHost.Frame();

            // Spawn is static and looks the pool up by prefab, returning an active instance placed
            // at the given position.
            GameObject shot = Spawner_c.Spawn(prefab, new Vector3(1f, 2f, 3f), Quaternion.identity);
            Assert.True(shot.activeSelf);
            Assert.Equal(new Vector3(1f, 2f, 3f), shot.transform.position);

            // Destroy is the pool's return: after a frame the instance still exists, is inactive
            // and sits back under the spawner rather than being destroyed.
            Spawner_c.Destroy(shot);
            EngineHost.Frame();
            Assert.True(shot != null);
            Assert.False(shot.activeSelf);
            Assert.Same(spawner.transform, shot.transform.parent);

            // The next Spawn of the same prefab hands back that returned instance instead of a new
            // copy.
            Assert.Same(shot, Spawner_c.Spawn(prefab, Vector3.zero, Quaternion.identity));
        }

        [Fact]
        public void DelayDestroyRemovesTheObjectAfterItsDelay()
        {
            var byDefault = new GameObject("Default", typeof(DelayDestroy));
            var changed = new GameObject("Changed", typeof(DelayDestroy));
            changed.GetComponent<DelayDestroy>().SetDelay(0.3f);

            // At 0.2 s the 0.3 s object survives and at 0.4 s it is gone, bracketing the delay set
            // above.
            EngineHost.RunFor(0.2f);
            Assert.True(changed != null);
            EngineHost.RunFor(0.2f);
            Assert.True(changed == null);
            // The default object survives to 0.9 s and is gone by 1.1 s, so its default delay lies
            // in that window.
            EngineHost.RunFor(0.5f);
            Assert.True(byDefault != null);
            EngineHost.RunFor(0.2f);
            Assert.True(byDefault == null);
        }

        [Fact]
        public void EffectInBonePlaysEffectsAtTheirBonesAndStopsThem()
        {
            var hand = new GameObject("Hand");
            hand.transform.position = new Vector3(1f, 2f, 0f);
            var foot = new GameObject("Foot");
            foot.transform.position = new Vector3(0f, -1f, 0f);
            // Effects name their bone by TransName; Hand and Foot are placed under Body, whose
            // EffectInBone resolves those names.
            var body = new GameObject("Body", typeof(EffectInBone));
            hand.transform.SetParent(body.transform);
            foot.transform.SetParent(body.transform);
            var effects = body.GetComponent<EffectInBone>();
            effects.Effects = new[]
            {
                new ObjInTrans { Obj = new GameObject("Spark"), TransName = "Hand" },
                new ObjInTrans { Obj = new GameObject("Dust"), TransName = "Foot" },
            };

            // Playing effect 0 puts a "(Clone)" copy of Spark under Hand at Hand's world position;
            // playing it again reuses that copy, so Hand still has one child.
            effects.PlayEffectId(0);
            Transform spark = hand.transform.GetChild(0);
            Assert.Equal("Spark(Clone)", spark.name);
            Assert.Equal(hand.transform.position, spark.position);
            effects.PlayEffectId(0);
            Assert.Same(spark, hand.transform.GetChild(0));
            Assert.Equal(1, hand.transform.childCount);

            // PlayEffectIds starts the listed effects and removes the Spark copy that was playing;
            // the frame lets that destruction take effect before the null check.
            effects.PlayEffectIds(new[] { 1 });
            EngineHost.Frame();
            Assert.True(spark == null);
            Transform dust = foot.transform.GetChild(0);
            Assert.Equal(foot.transform.position, dust.position);

            // Stopping effect 1 destroys its copy, leaving Foot with no children once the frame
            // has run.
            effects.StopEffectId(1);
            EngineHost.Frame();
            Assert.True(dust == null);
            Assert.Equal(0, foot.transform.childCount);
        }

        [Fact]
        public void TextureNumberShowsDigitsOnItselfAndSiblings()
        {
            // Ten one-pixel sprites, one per digit 0 to 9; only their identities matter, since the
            // checks compare them by reference.
            var sprites = new Sprite[10];
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i] = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), Vector2.zero);
            }
            var panel = new GameObject("Panel");
            // The component sits on a child of Panel, so the extra digit objects it creates become
            // Panel's children beside it.
            GameObject digit = Child("Digit", panel);
            var number = digit.AddComponent<TextureNumber>();
            number.NumberImage = digit.AddComponent<Image>();
            number.Numbers = sprites;

            // For 407 the first digit (4) goes on the component itself and two sibling copies show
            // 0 and 7; the third digit sits at local x 200, two digit steps from the first.
            number.ShowNumber(407);

            Assert.Same(sprites[4], number.NumberImage.sprite);
            Assert.Equal(3, panel.transform.childCount);
            var second = panel.transform.GetChild(1).GetComponent<TextureNumber>();
            var third = panel.transform.GetChild(2).GetComponent<TextureNumber>();
            Assert.Same(sprites[0], second.NumberImage.sprite);
            Assert.Same(sprites[7], third.NumberImage.sprite);
            Assert.Equal(new Vector3(200f, 0f, 0f), third.transform.localPosition);

            // A one-digit number reuses the first image and deactivates the extra siblings rather
            // than destroying them.
            number.ShowNumber(5);
            Assert.Same(sprites[5], number.NumberImage.sprite);
            Assert.False(second.gameObject.activeSelf);
            Assert.False(third.gameObject.activeSelf);
        }

        [Fact]
        public void CloneGoesUnderTheParentWithLocalPositionAndScaleReset()
        {
            // The source is inactive, offset and scaled by 2, so the checks show the clone resets
            // those values instead of copying them.
            var source = new GameObject("Source", typeof(Image));
            source.transform.position = new Vector3(5f, 5f, 5f);
            source.transform.localScale = new Vector3(2f, 2f, 2f);
            source.SetActive(false);
            var parent = new GameObject("Parent");
            parent.transform.position = new Vector3(10f, 0f, 0f);

            // Clone<Image> copies the source's GameObject under the given parent and returns the
            // Image on the copy.
            Image clone = source.Clone<Image>(parent.transform);

            Assert.NotSame(source.GetComponent<Image>(), clone);
            Assert.Same(parent.transform, clone.transform.parent);
            Assert.Equal(Vector3.zero, clone.transform.localPosition);
            Assert.Equal(Vector3.one, clone.transform.localScale);
            Assert.True(clone.gameObject.activeSelf);
        }

        [Fact]
        public void ChangeObjectCyclesTargetsHidingThePreviousOne()
        {
            // All targets start hidden, so any active one afterwards was shown by Change.
            var targets = new[] { new GameObject("A"), new GameObject("B"), new GameObject("C") };
            foreach (GameObject target in targets)
            {
                target.SetActive(false);
            }
            var changer = new GameObject("Changer", typeof(ChangeObject)).GetComponent<ChangeObject>();
            changer.TargetObjects = targets;
            var shown = new List<string>();

            // After each Change the names of the active targets are joined, so two visible targets
            // would show up as a comma list.
            for (int i = 0; i < 3; i++)
            {
                changer.Change();
                shown.Add(string.Join(",", targets.Where(t => t.activeSelf).Select(t => t.name)));
            }

            // The first Change moves past A to B and the third wraps round to A, with the
            // previously shown target hidden each time.
            Assert.Equal(new[] { "B", "C", "A" }, shown);
        }

        [Fact]
        public void SingleNameInstanceKeepsOneObjectPerName()
        {
            // Two objects share a name; after a frame the later one is destroyed and the first
            // kept.
            var first = new GameObject("OnlyOne", typeof(SingleNameInstance));
            var duplicate = new GameObject("OnlyOne", typeof(SingleNameInstance));
            EngineHost.Frame();
            Assert.True(first != null);
            Assert.True(duplicate == null);

            // Once the first is destroyed and a frame has passed, a new object with that name
            // survives, so the name is free again.
            UnityEngine.Object.Destroy(first);
            EngineHost.Frame();
            var next = new GameObject("OnlyOne", typeof(SingleNameInstance));
            EngineHost.Frame();
            Assert.True(next != null);
        }

        [Fact]
        public void EventTriggerListenerRaisesHandlersUntilCleared()
        {
            var button = new GameObject("Button");
            // GetListener returns the same component on repeated calls for one GameObject.
            EventTriggerListener listener = EventTriggerListener.GetListener(button);
            Assert.Same(listener, EventTriggerListener.GetListener(button));
            var clicks = new List<(GameObject Go, PointerEventData Data)>();
            int selects = 0;
            listener.onPointerClick += (go, data) => clicks.Add((go, data));
            listener.onSelect += (go, data) => selects++;
            // One event data object is reused so the recorded tuple can be matched by reference
            // against it.
            var click = new PointerEventData(null);

            // Handlers receive the listener's GameObject and the event data; after ClearAllEvents
            // the second click and select reach no handler, leaving one of each.
            listener.OnPointerClick(click);
            listener.OnSelect(new BaseEventData(null));
            EventTriggerListener.ClearAllEvents(listener);
            listener.OnPointerClick(click);
            listener.OnSelect(new BaseEventData(null));

            Assert.Equal(new[] { (button, click) }, clicks);
            Assert.Equal(1, selects);
        }

        [Fact]
        public void CommonHelpersAddOneBehaviourDestroyAndTellWhatIsActive()
        {
            // Get adds CommonBehaviour once and returns it on the next call; under the inactive
            // parent, GetActive is false for both the object and the behaviour.
            GameObject parent = InactiveRoot();
            GameObject child = Child("Child", parent);
            CommonBehaviour behaviour = CommonBehaviour.Get(child);
            Assert.Same(behaviour, CommonBehaviour.Get(child));
            Assert.Single(child.GetComponents<CommonBehaviour>());
            Assert.False(CommonFunc.GetActive(child));
            Assert.False(CommonFunc.GetActive(behaviour));

            // For a GameObject GetActive follows the hierarchy; for a behaviour it also needs the
            // enabled flag.
            parent.SetActive(true);
            Assert.True(CommonFunc.GetActive(child));
            Assert.True(CommonFunc.GetActive(behaviour));
            behaviour.enabled = false;
            Assert.False(CommonFunc.GetActive(behaviour));

            // Destroying through the transform detaches the child at once, so the parent's child
            // count drops before any frame runs.
            CommonFunc.Destroy(behaviour);
            CommonFunc.Destroy(child.transform);
            Assert.Equal(0, parent.transform.childCount);
            // After the frame, Unity's bool conversion reports the behaviour and child as
            // destroyed, GetActive on the destroyed object gives false, and the parent is
            // untouched.
            EngineHost.Frame();
            Assert.False(behaviour);
            Assert.False(child);
            Assert.False(CommonFunc.GetActive(child));
            Assert.True(parent);
        }

        [Fact]
        public void DontDestroyKeepsARootAcrossAnUnloadUntilDestroyObject()
        {
            // DontDestroy on a root object is accepted, while adding it to a child logs exactly
            // one warning line.
            var keeper = new GameObject("Keeper", typeof(DontDestroy)).GetComponent<DontDestroy>();
            var root = new GameObject("Root");
            GameObject child = Child("ChildKeeper", root);
            Assert.Single(Logged(() => child.AddComponent<DontDestroy>()), line => line.StartsWith("[Warning] "));

            // Unloading the scene keeps the keeper but removes Root and its child; the child's
            // DontDestroy does not save it.
            EngineHost.UnloadScene();
            Assert.True(keeper);
            Assert.False(root);
            Assert.False(child);

            // DestroyObject removes a kept object; it is gone after the next frame.
            keeper.DestroyObject();
            EngineHost.Frame();
            Assert.False(keeper);
        }

        [Fact]
        public void EnableAndVisibilityScriptsRaiseTheirEvents()
        {
            // Everything is added under the inactive root so enable fires once, on activation,
            // with listeners already attached; the Renderer gives VisibleEvent something to become
            // visible, and the Camera is what sees it.
            GameObject root = InactiveRoot();
            GameObject panel = Child("Panel", root);
            var animation = panel.AddComponent<Animation>();
            panel.AddComponent<EnablePlayAni>();
            var action = panel.AddComponent<EnableAction>();
            panel.AddComponent<Renderer>();
            var visible = panel.AddComponent<VisibleEvent>();
            var camera = Child("Camera", root).AddComponent<Camera>();
            var log = new List<string>();
            action.OnEnableEvent.AddListener(() => log.Add("enable"));
            action.OnDisableEvent.AddListener(() => log.Add("disable"));
            visible.OnBecameVisibleEvent.AddListener(() => log.Add("visible"));
            visible.OnBecameInvisibleEvent.AddListener(() => log.Add("invisible"));

            // Activation starts the animation and raises enable, the first frame renders the panel
            // (visible), disabling the camera makes the next frame report invisible, and
            // deactivating the panel raises disable and stops the animation; the log fixes that
            // order.
            root.SetActive(true);
            Assert.True(animation.isPlaying);
            EngineHost.Frame();
            camera.enabled = false;
            EngineHost.Frame();
            panel.SetActive(false);

            Assert.False(animation.isPlaying);
            Assert.Equal(new[] { "enable", "visible", "invisible", "disable" }, log);
        }
    }
}
