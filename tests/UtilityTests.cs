/*
 * Checks the CommonScripts utility components and static helpers: mesh gradient, camera view
 * geometry, screen capture, string and list helpers, camera scaling, sprite-sheet animation, value
 * setters, logging and look-at rotation. Components are created on fresh GameObjects and driven
 * either by a direct call or by EngineHost.Frame. Results are compared exactly, or within 1e-4 by
 * AssertNear for vectors from trigonometry.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using CommonScripts.Common;
using CommonScripts.Utility;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Holds a list so the clone check can show that the copy's list is separate from the
    /// original's.
    /// </summary>
    [System.Serializable]
    public class Record
    {
        public string Name;
        public List<int> Scores = new List<int>();
    }

    public class UtilityTests : EngineScene
    {
        [Fact]
        public void GradientColoursVerticesByHeight()
        {
            // Three vertices at heights 0, 10 and 5; Gradient colours them by their height between
            // the lowest and the highest.
            var gradient = new GameObject("Label", typeof(CommonScripts.Utility.Gradient)).GetComponent<CommonScripts.Utility.Gradient>();
            var mesh = new VertexHelper();
            mesh.AddUIVertexTriangleStream(new List<UIVertex>
            {
                new UIVertex { position = new Vector3(0f, 0f, 0f) },
                new UIVertex { position = new Vector3(0f, 10f, 0f) },
                new UIVertex { position = new Vector3(5f, 5f, 0f) },
            });

            gradient.ModifyMesh(mesh);

            var colours = new List<UIVertex>();
            mesh.GetUIVertexStream(colours);
            // The lowest vertex turns black, the highest white, and the one halfway up 127 on each
            // channel.
            Assert.Equal(new Color32(0, 0, 0, 255), colours[0].color);
            Assert.Equal(new Color32(255, 255, 255, 255), colours[1].color);
            Assert.Equal(new Color32(127, 127, 127, 255), colours[2].color);
        }

        [Fact]
        public void CameraViewCornersFollowFovAspectAndPose()
        {
            // A 60° field of view gives a half-height at distance 10 of h = 10·tan 30° ≈ 5.77, and
            // aspect 2 makes the half-width w ≈ 11.55. Turning 180° about Y points the camera
            // along -Z, so the plane at distance 10 is z = 3 - 10 = -7 and the camera's left is
            // world +X.
            var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            camera.fieldOfView = 60f;
            camera.aspect = 2f;
            camera.transform.position = new Vector3(1f, 2f, 3f);
            camera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
            var target = new GameObject("Target").transform;
            target.position = new Vector3(7f, -4f, -7f);
            float h = 10f * (float)System.Math.Tan(System.Math.PI / 6);
            float w = 2f * h;

            Vector3[] corners = CameraView.GetCorners(camera, 10f);

            // Corners come in the order left-top, right-top, left-bottom, right-bottom, each
            // offset from the camera's x and y by ±w and ±h.
            AssertNear(new Vector3(1f + w, 2f + h, -7f), corners[0]);
            AssertNear(new Vector3(1f - w, 2f + h, -7f), corners[1]);
            AssertNear(new Vector3(1f + w, 2f - h, -7f), corners[2]);
            AssertNear(new Vector3(1f - w, 2f - h, -7f), corners[3]);
            // GetCorner works at the target's distance, also 10 here, so LeftTop matches
            // corners[0]; the Left anchor keeps the target's y of -4 on the left edge.
            AssertNear(corners[0], CameraView.GetCorner(CommonDefine.AnchorType.LeftTop, camera, target));
            AssertNear(new Vector3(1f + w, -4f, -7f), CameraView.GetCorner(CommonDefine.AnchorType.Left, camera, target));
            // The camera-axis rect is centred on the view axis: it starts at (-w, -h) and spans 2w
            // by 2h.
            Rect rect = CameraView.GetCameraAxisRect(camera, target);
            AssertNear(new Vector3(-w, -h, 0f), new Vector3(rect.x, rect.y, 0f));
            AssertNear(new Vector3(2f * w, 2f * h, 0f), new Vector3(rect.width, rect.height, 0f));
        }

        [Fact]
        public void CaptureWritesAPngOfTheAskedSize()
        {
            // Both capture calls write Screenshot.png under Application.dataPath; the PNG read
            // back has the requested size, and the camera's target texture is cleared afterwards.
            string path = Application.dataPath + "/Screenshot.png";
            var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
            var image = new Texture2D(1, 1);

            CaptureScreen.CaptureScreenshotRect(new Rect(0f, 0f, 64f, 32f));
            Assert.True(image.LoadImage(File.ReadAllBytes(path)));
            Assert.Equal((64, 32), (image.width, image.height));

            CaptureScreen.CaptureCameraRect(camera, new Rect(0f, 0f, 20f, 10f));
            Assert.True(image.LoadImage(File.ReadAllBytes(path)));
            Assert.Equal((20, 10), (image.width, image.height));
            Assert.Null(camera.targetTexture);

            // An area away from the corner is read inside the camera's view.
            string[] log = Logged(() => CaptureScreen.CaptureCameraRect(camera, new Rect(100f, 50f, 20f, 10f)));
            Assert.DoesNotContain(log, line => line.Contains("out of bounds"));
        }

        [Fact]
        public void StringHelpersParseConvertHashAndClone()
        {
            // ToInt returns 0 for an unparsable field and the given default for an index past the
            // end; ToFloat gives 0 for text or an empty field; ToArrayInt turns a bad entry into 0
            // in place; the first IP octet becomes the highest byte.
            string[] fields = { "12", "x", "" };
            Assert.Equal(12, StringTool.ToInt(fields, 0));
            Assert.Equal(0, StringTool.ToInt(fields, 1));
            Assert.Equal(7, StringTool.ToInt(fields, 3, 7));
            Assert.Equal(0f, StringTool.ToFloat(fields, 1));
            Assert.Equal(0f, StringTool.ToFloat(fields, 2));
            Assert.Equal(new[] { 1, 0, 3 }, StringTool.ToArrayInt("1,x,3"));
            Assert.Equal(0x01020304u, StringTool.IpStringToUInt("1.2.3.4"));

            // A machine that writes decimal commas still reads back the vector it saved.
            CultureInfo culture = CultureInfo.CurrentCulture;
            var commas = (CultureInfo)CultureInfo.InvariantCulture.Clone();
            commas.NumberFormat.NumberDecimalSeparator = ",";
            CultureInfo.CurrentCulture = commas;
            try
            {
                Assert.Equal(new Vector3(1.5f, -2.25f, 3f), StringTool.ToVector3(StringTool.ToString(new Vector3(1.5f, -2.25f, 3f))));
            }
            finally
            {
                // The culture is restored in finally so a failed assert cannot leave decimal
                // commas in place for later code.
                CultureInfo.CurrentCulture = culture;
            }

            // Text already held as a .NET string comes back unchanged, and the MD5 digest is
            // written as uppercase hex.
            Assert.Equal("中文 abc", StringUtil.TransGB2312ToUTF8("中文 abc"));
            Assert.Equal("900150983CD24FB0D6963F7D28E17F72", StringUtil.MakeMD5PassString("abc"));

            // Changing the copy's name and list leaves the original as it was, so Clone copies
            // deeply, list included.
            var original = new Record { Name = "a", Scores = { 1, 2 } };
            Record copy = StringUtil.Clone(original);
            copy.Name = "b";
            copy.Scores.Add(3);
            Assert.Equal("a", original.Name);
            Assert.Equal(new[] { 1, 2 }, original.Scores);
            Assert.Equal(new[] { 1, 2, 3 }, copy.Scores);
        }

        [Fact]
        public void GetOutOfListKeepsWhatMoreHasBeyondSource()
        {
            // Each source item cancels one matching item in the second list: 1 and one 3 are
            // removed, leaving 2 and the extra 3.
            List<int> result = ListUtility<int>.GetOutOfList(new List<int> { 1, 3 }, new List<int> { 1, 2, 3, 3 });

            Assert.Equal(new[] { 2, 3 }, result);
        }

        [Fact]
        public void CameraScaleWidensTheViewOnlyOnATallerScreen()
        {
            var tall = new GameObject("Tall", typeof(Camera), typeof(CameraScale)).GetComponent<Camera>();
            EngineHost.Frame();
            // 1080x1920 against the 960x640 reference: 960 wide, the screen is 1707 high, not 640.
            Assert.Equal(60f * 1707f / 640f, tall.fieldOfView, 3);

            // A wide screen needs no extra height, so the field of view stays 60; the screen is
            // reset to 1080x1920 before the check, with no frame in between.
            EngineHost.SetScreen(1920, 1080);
            var wide = new GameObject("Wide", typeof(Camera), typeof(CameraScale)).GetComponent<Camera>();
            EngineHost.Frame();
            EngineHost.SetScreen(1080, 1920);
            Assert.Equal(60f, wide.fieldOfView);
        }

        [Fact]
        public void MultiTextureCyclesTheTopRowCells()
        {
            // Over twenty frames every vertical offset is 0.75 and the horizontal offset takes the
            // four values 0 to 0.75; with a 0.25 tile scale these are the four cells along the top
            // row of a 4x4 sheet.
            var renderer = new GameObject("Sprite", typeof(Renderer), typeof(MultiTexture)).GetComponent<Renderer>();
            var columns = new HashSet<float>();

            for (int i = 0; i < 20; i++)
            {
                EngineHost.Frame();
                Vector2 offset = renderer.material.GetTextureOffset("_MainTex");
                Assert.Equal(0.75f, offset.y);
                columns.Add(offset.x);
            }

            Assert.Equal(new[] { 0f, 0.25f, 0.5f, 0.75f }, columns.OrderBy(x => x));
            Assert.Equal(new Vector2(0.25f, 0.25f), renderer.material.GetTextureScale("_MainTex"));
        }

        [Fact]
        public void ValueScriptsSetAndClearTheirTextOrField()
        {
            // Components are added under the inactive root and wake together on activation; Loose
            // has a TextValue but no Text, and its calls below must run without throwing.
            GameObject root = InactiveRoot();
            var text = Child("Label", root).AddComponent<Text>();
            var textValue = text.gameObject.AddComponent<TextValue>();
            var input = Child("Input", root).AddComponent<InputField>();
            var inputValue = input.gameObject.AddComponent<InputFieldValue>();
            var loose = Child("Loose", root).AddComponent<TextValue>();
            root.SetActive(true);

            textValue.IntValue(42);
            Assert.Equal("42", text.text);
            textValue.Value("hi");
            Assert.Equal("hi", text.text);
            textValue.SetEmpty();
            Assert.Equal("", text.text);
            inputValue.Value("amy");
            Assert.Equal("amy", input.text);
            inputValue.SetEmpty();
            Assert.Equal("", input.text);
            loose.Value("nowhere");
            loose.SetEmpty();
        }

        [Fact]
        public void LoggerWritesErrorsAndWarningsToTheLog()
        {
            // Each call logs one line prefixed with its level, Format variants fill their
            // placeholders, and the logger's name does not appear in the lines.
            var logger = new CommonScripts.Utility.Logger("Rope");

            string[] lines = Logged(() =>
            {
                logger.Error("lost");
                logger.ErrorFormat("lost {0}", 1);
                logger.Warning("slow");
                logger.WarningFormat("slow {0}", 2);
            });

            Assert.Equal(new[] { "[Error] lost", "[Error] lost 1", "[Warning] slow", "[Warning] slow 2" }, lines);
        }

        [Fact]
        public void LookAtTargetFacesTheTargetOrTurnsOnlyAboutItsAxis()
        {
            // The target lies 45° up and to the right; Free turns fully toward it, while Turret,
            // constrained to the Y axis with world up, only yaws and so faces along +X.
            var target = new GameObject("Target").transform;
            target.position = new Vector3(10f, 10f, 0f);
            var free = new GameObject("Free", typeof(LookAtTarget)).GetComponent<LookAtTarget>();
            free.Target = target;
            var turret = new GameObject("Turret", typeof(LookAtTarget)).GetComponent<LookAtTarget>();
            turret.Target = target;
            turret.AxisConstraint = DG.Tweening.AxisConstraint.Y;
            turret.WorldUp = Vector3.up;

            EngineHost.Frame();

            AssertNear(new Vector3(1f, 1f, 0f).normalized, free.transform.forward);
            AssertNear(new Vector3(1f, 0f, 0f), turret.transform.forward);
        }

        /// <summary>
        /// Vectors from trigonometry differ by rounding, so they match when the difference is
        /// shorter than 1e-4; the message shows both values on failure.
        /// </summary>
        private static void AssertNear(Vector3 expected, Vector3 actual)
        {
            Assert.True((expected - actual).magnitude < 1e-4f, $"expected {expected}, got {actual}");
        }
    }
}
