/*
 * Tests the DalviRia UI widgets under xUnit. Each test opens a Game in a using block, so it is
 * disposed even when an assert throws. It then builds the hierarchy the widget expects with Ui,
 * lets frames pass or sends pointer input as command strings through game.Run, and checks
 * positions, toggle states and callbacks. Run takes several commands in order and returns the log
 * text, which the network tests search. Nothing is shared between tests except what each Game sets
 * up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using DalviRia;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // Widgets that prefabs carry: each built as the small hierarchy its code expects, under the UI root of a started game
    public class WidgetTests
    {
        /// <summary>
        /// Creates a UI object. With a null parent, it goes under the form root found by path; if
        /// no Game has created that path, Find returns null and reading its transform throws.
        /// Components are added in the given order, and AddComponent on an active object runs each
        /// new component's Awake at once, so a later component already sees the earlier ones.
        /// </summary>
        private static GameObject Ui(string name, Transform parent, params Type[] components)
        {
            GameObject go = new GameObject(name, typeof(RectTransform));
            // Passing false keeps the new object's local position, rotation and scale, instead of
            // adjusting them to keep its world placement.
            go.transform.SetParent(parent ?? GameObject.Find("UI/UI Form Instances").transform, false);
            foreach (Type type in components)
            {
                go.AddComponent(type);
            }
            return go;
        }

        private static void Near(Vector3 expected, Vector3 actual)
        {
            // Float layout math won't land exactly, so positions only need to be within 0.01 world
            // units; the message prints both vectors when they aren't.
            Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", got " + actual);
        }

        [Fact]
        public void TabKeepsOneToggleOnSelectsByNameAndIndexAndCallsBack()
        {
            using (Game game = new Game())
            {
                GameObject root = Ui("Tabs", null);
                Toggle[] toggles = new[] { "Story", "Endless", "Friends" }.Select(n => Ui(n, root.transform, typeof(Toggle)).GetComponent<Toggle>()).ToArray();
                // Set before Tab is added, so the test checks that Tab takes its first selection
                // from a toggle that is already on.
                toggles[1].isOn = true;
                Tab tab = root.AddComponent<Tab>();
                List<string> got = new List<string>();
                tab.AddSelectedListener((name, index) => got.Add("+" + name + index));
                tab.AddUnselectedListener((name, index) => got.Add("-" + name + index));
                Assert.Equal("Endless", tab.GetSelectedName());
                // Get returns a zero-based index, while the listeners receive positions counted
                // from 1.
                Assert.Equal(1, tab.GetSelectedIndex());

                // callbacks get the name and the index counted from 1, the one left first
                tab.SetSelectedName("Friends");
                tab.SetSelectedIndex(0);
                // An unknown name and an out-of-range index (5 of 3) are ignored: they add nothing
                // to got and leave Story selected.
                tab.SetSelectedName("Nothing");
                tab.SetSelectedIndex(5);
                Assert.Equal(new[] { "-Endless2", "+Friends3", "-Friends3", "+Story1" }, got);
                Assert.Equal(new[] { true, false, false }, toggles.Select(t => t.isOn));

                // a toggle added later takes part as the others do
                Toggle added = Ui("Added", root.transform, typeof(Toggle)).GetComponent<Toggle>();
                // Returns 4, the new toggle's position counted from 1; adding the same toggle
                // again is refused with -1.
                Assert.Equal(4, tab.AddToggle(added));
                Assert.Equal(-1, tab.AddToggle(added));
                got.Clear();
                tab.SetSelectedIndex(3);
                Assert.Equal(new[] { "-Story1", "+Added4" }, got);
                Assert.Equal("Added", tab.GetSelectedName());
                tab.RemoveToggle(toggles[0]);
                // With Story removed, the list is Endless, Friends, Added, so Added's zero-based
                // index drops from 3 to 2.
                Assert.Equal(2, tab.GetSelectedIndex());
                tab.RemoveAllSelectedListeners();
                got.Clear();
                tab.SetSelectedIndex(0);
                // Only the selected listeners were removed, so leaving Added, now third, still
                // fires "-Added3", while selecting Endless reports nothing.
                Assert.Equal(new[] { "-Added3" }, got);
            }
        }

        [Fact]
        public void CircleSlidingTurnsTheRingOfButtonsOnVerticalDrags()
        {
            using (Game game = new Game())
            {
                GameObject ring = Ui("Ring", null, typeof(Image));
                Transform center = Ui("Center", ring.transform).transform;
                Button[] buttons = Enumerable.Range(0, 6).Select(i => Ui("Level" + i, ring.transform, typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
                CircleSliding sliding = ring.AddComponent<CircleSliding>();
                sliding.CenterPos = center;
                sliding.PropBtns = buttons;
                // Lets the widget lay out its buttons before any position is read.
                game.Run("wait 0.1");
                Vector3 At(int i) => buttons[i].transform.position - center.position;

                // four buttons from the top (0°) to the bottom (180°) of the half circle, the rest hidden
                Near(new Vector3(0f, 0.5f), At(0));
                // Buttons sit 60° apart: slot 1 at 60°, slot 3 at 180°, with a radius of 0.5 as
                // the top and bottom checks show.
                Near(sliding.GetPosXYByAngle(60f), At(1));
                Near(new Vector3(0f, -0.5f), At(3));
                // Only slots 0 to 3 fit on the half circle, so buttons 4 and 5 start inactive.
                Assert.False(buttons[4].gameObject.activeSelf);

                // two steps up and two back down: the ring is at its start again
                game.Run("drag Ring 0 30", "drag Ring 0 -30");
                Assert.Equal(0f, sliding.CurrentAngle);
                Near(new Vector3(0f, 0.5f), At(0));
                Near(new Vector3(0f, -0.5f), At(3));

                // each drag event up turns it 10°; after 60° the top button leaves and the next comes in at the bottom
                game.Run("drag Ring 0 70");
                Assert.Equal(0f, sliding.CurrentAngle);
                Assert.False(buttons[0].gameObject.activeSelf);
                Near(new Vector3(0f, 0.5f), At(1));
                Near(new Vector3(0f, -0.5f), At(4));

                // one step down brings the top button back, 50° past the top
                game.Run("drag Ring 0 -20");
                // After the shift, one 10° step back shows button 0 again at -50° and puts button
                // 1 at 10°, 10° off its slot, while CurrentAngle reads 50.
                Assert.Equal(50f, sliding.CurrentAngle);
                Assert.True(buttons[0].gameObject.activeSelf);
                Near(sliding.GetPosXYByAngle(-50f), At(0));
                Near(sliding.GetPosXYByAngle(10f), At(1));

                // back down to the start, and slots up and down again: the ring stays on its slots
                game.Run("drag Ring 0 -60");
                // Three full rounds of 70 up and 70 down must each end with the ring back on its
                // start slots.
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(0f, sliding.CurrentAngle);
                    Near(new Vector3(0f, 0.5f), At(0));
                    Near(new Vector3(0f, -0.5f), At(3));
                    game.Run("drag Ring 0 70", "drag Ring 0 -70");
                }

                // the right-hand ring is the mirror image
                sliding.IsRight(true);
                // No wait runs after IsRight, so this compares with the button's position in the
                // same frame.
                Near(sliding.GetPosXYByAngle(-60f), At(1));
            }
        }

        [Fact]
        public void AutoAdsorptiontoEdgeSnapsTheDraggedButtonToTheNearerEdgeAndFansThePropsOut()
        {
            using (Game game = new Game())
            {
                GameObject select = Ui("PropSelect", null, typeof(Image));
                Button shop = Ui("ShopBtn", select.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
                Button[] props = Enumerable.Range(0, 3).Select(i => Ui("Prop" + i, select.transform, typeof(Image), typeof(Button)).GetComponent<Button>()).ToArray();
                AutoAdsorptiontoEdge edge = select.AddComponent<AutoAdsorptiontoEdge>();
                edge.ShopBtn = shop;
                edge.PropButtons = props;
                // After a frame, the props fan around the shop button at 0.5 units: up, right and
                // down.
                game.Run("wait 0.1");
                Near(shop.transform.position + new Vector3(0f, 0.5f), props[0].transform.position);
                Near(shop.transform.position + new Vector3(0.5f, 0f), props[1].transform.position);
                Near(shop.transform.position + new Vector3(0f, -0.5f), props[2].transform.position);

                // released left of the middle: slides to 1/15 of the width from the left edge, the props hidden until it is there
                game.Run("drag PropSelect -400 300", "wait 0.2");
                // 0.2 s in, the slide is still running, so the props are still hidden.
                Assert.False(props[0].gameObject.activeSelf);
                game.Run("wait 0.4");
                Near(new Vector3(1080f / 15f - 540f, 300f), select.transform.position);
                Assert.True(props.All(p => p.gameObject.activeSelf));
                Near(shop.transform.position + new Vector3(0.5f, 0f), props[1].transform.position);

                // released right, near the bottom: kept 1/15 of the height above it, at the right edge, the fan opening to the left
                game.Run("drag PropSelect 900 -1200", "wait 0.6");
                // Released at x = 900, right of the middle, the widget goes to 1008 - 540 = 468. y
                // = -1200 is below the 1920 / 15 = 128 margin, so it is held at 128 - 960 = -832.
                Near(new Vector3(1080f * 14f / 15f - 540f, 1920f / 15f - 960f), select.transform.position);
                Near(shop.transform.position + new Vector3(0f, 0.5f), props[0].transform.position);
                Near(shop.transform.position + new Vector3(-0.5f, 0f), props[1].transform.position);
                Near(shop.transform.position + new Vector3(0f, -0.5f), props[2].transform.position);
            }
        }

        [Fact]
        public void EventTriggerListenerHandsEachPointerEventToItsDelegate()
        {
            using (Game game = new Game())
            {
                GameObject pad = Ui("Pad", null, typeof(Image));
                EventTriggerListener listener = EventTriggerListener.Get(pad);
                // A second Get on the same object returns the listener already there rather than
                // adding another.
                Assert.Same(listener, EventTriggerListener.Get(pad));
                List<string> got = new List<string>();
                listener.onEnter = (go, data) => got.Add("enter");
                listener.onDown = (go, data) => got.Add("down");
                listener.onUp = (go, data) => got.Add("up");
                listener.onClick = (go, data) => got.Add("click " + go.name);
                listener.onExit = (go, data) => got.Add("exit");
                listener.onDrag = (go, data) => got.Add("drag");

                game.Run("click Pad");
                Assert.Equal(new[] { "enter", "down", "up", "click Pad", "exit" }, got);
                got.Clear();
                game.Run("drag Pad 0 30");
                // Only the first six events are checked; whatever follows the up event is not.
                Assert.Equal(new[] { "enter", "down", "drag", "drag", "drag", "up" }, got.Take(6));

                // OnMouseDrag comes to a collider held under the finger
                GameObject virus = new GameObject("Virus3D");
                // A 3D collider with no RectTransform, reached by OnMouseDrag rather than by UI
                // raycasts.
                virus.AddComponent<BoxCollider>().size = new Vector3(4f, 1f, 4f);
                int mouseDrags = 0;
                EventTriggerListener.Get(virus).onMouseDrag = () => mouseDrags++;
                game.Run("down 540 960", "wait 0.1", "up 540 960");
                // OnMouseDrag fires once per frame while the press is held, so the count depends
                // on how many frames fit in 0.1 s; only a range is checked.
                Assert.InRange(mouseDrags, 3, 10);
            }
        }

        [Fact]
        public void IrregulaButtonAndCanvaConfigApplyThePrefabsSettings()
        {
            using (Game game = new Game())
            {
                GameObject button = Ui("Odd", null, typeof(Image), typeof(IrregulaButton));
                // Adding IrregulaButton after Image sets the hit test threshold to its default of
                // 0.5.
                Assert.Equal(0.5f, button.GetComponent<Image>().alphaHitTestMinimumThreshold);
                button.GetComponent<IrregulaButton>().alpahThreshold = 0.2f;
                // The field set on the original is carried into the copy, and the copy's Image
                // gets 0.2.
                Assert.Equal(0.2f, UnityEngine.Object.Instantiate(button).GetComponent<Image>().alphaHitTestMinimumThreshold);
                // Adding the component to an object with no Image; nothing is asserted here.
                Ui("NoImage", null, typeof(IrregulaButton));

                CanvaConfig config = Ui("AdCanvas", null, typeof(Canvas), typeof(CanvaConfig)).GetComponent<CanvaConfig>();
                Assert.Equal(GroupType.Middle, config.Group);
                config.Group = GroupType.TopMost;
                // The copy keeps the Group value set on the original, instead of going back to the
                // Middle default.
                Assert.Equal(GroupType.TopMost, UnityEngine.Object.Instantiate(config).Group);
            }
        }

        [Fact]
        public void UIPolygonTakesTapsInsideItsPolygonOnly()
        {
            using (Game game = new Game())
            {
                GameObject shape = Ui("Shape", null, typeof(UIPolygon), typeof(Button));
                // An override canvas with sorting order 30000 puts the shape above the other UI,
                // so it gets the raycast.
                Canvas canvas = shape.AddComponent<Canvas>();
                canvas.overrideSorting = true;
                canvas.sortingOrder = 30000;
                // a triangle over the lower left half of its 100 x 100 rect, at the middle of the screen
                shape.GetComponent<PolygonCollider2D>().points = new[] { new Vector2(-50f, -50f), new Vector2(50f, -50f), new Vector2(-50f, 50f) };
                int taps = 0;
                shape.GetComponent<Button>().onClick.AddListener(() => taps++);

                // Screen middle is (540, 960), and the tap points take one pixel as one local
                // unit. (520, 940) is (-20, -20) from it; since x + y = -40 < 0, it lies inside
                // the triangle, whose long edge is x + y = 0.
                game.Run("down 520 940", "up 520 940");
                Assert.Equal(1, taps);
                // (570, 990) is (30, 30): inside the rect but past the long edge, since 30 + 30 >
                // 0. (700, 960) is outside the rect. Neither counts.
                game.Run("down 570 990", "up 570 990", "down 700 960", "up 700 960");
                Assert.Equal(1, taps);

                // on an overlay canvas, which has no event camera
                GameObject overlay = new GameObject("Overlay", typeof(RectTransform), typeof(Canvas));
                // Passing false keeps the shape's local layout under the new canvas, so the same
                // screen points test the same spots.
                shape.transform.SetParent(overlay.transform, false);
                game.Run("down 520 940", "up 520 940", "down 570 990", "up 570 990");
                Assert.Equal(2, taps);
            }
        }

        [Fact]
        public void ADNetworkLoadsTextAndImageFromTheContentServer()
        {
            using (Game game = new Game())
            {
                ADNetwork network = new GameObject("network").AddComponent<ADNetwork>();
                Text policy = Ui("Policy", null, typeof(Text)).GetComponent<Text>();
                Image face = Ui("Face", null, typeof(Image)).GetComponent<Image>();
                List<string> done = new List<string>();
                network.LoadRequest("https://cdn.example/Privacy/PrivacyPolicy.json", RemoteType.Text, policy.gameObject, () => done.Add("text"));
                network.LoadRequest("https://cdn.example/SDK/SDKImage_1_0/PrivacyRes/confirm.png", RemoteType.Image, face.gameObject, () => done.Add("image"));
                // The two requests may finish in either order, which is why the callbacks are
                // sorted before comparing.
                game.Run("wait 0.5");
                Assert.StartsWith("Privacy policy (stand-in text", policy.text);
                // The image request shows up as a sprite whose texture is 1 pixel wide.
                Assert.Equal(1, face.sprite.texture.width);
                Assert.Equal(new[] { "image", "text" }, done.OrderBy(d => d));

                // a failed request leaves the text and calls nothing back
                Text other = Ui("Other", null, typeof(Text)).GetComponent<Text>();
                other.text = "before";
                network.LoadRequest("https://cdn.example/Privacy/Missing.json", RemoteType.Text, other.gameObject, () => done.Add("missing"));
                string log = game.Run("wait 0.5");
                Assert.Equal("before", other.text);
                Assert.Equal(2, done.Count);
                // Run returns the log, in which the failed request reports its 4xx status line.
                Assert.Contains("request error: HTTP/1.1 4", log);
            }
        }

        [Fact]
        public void UnityWebRequestAsyncSettlesEachTaskByItsRequest()
        {
            using (Game game = new Game())
            {
                UnityWebRequestAsync web = new GameObject("web").AddComponent<UnityWebRequestAsync>();
                int first = web.AddTaskId();
                Task<bool> found = web.DownloadAsync("https://cdn.example/Privacy/PrivacyPolicy.json");
                // Ids are consecutive, and each DownloadAsync takes the id made just before it:
                // requestDic[first] holds the first download's request.
                int second = web.AddTaskId();
                Task<bool> missing = web.DownloadAsync("https://cdn.example/Privacy/Missing.json");
                // Kept before the wait, since the dictionary is empty once both tasks settle.
                UnityEngine.Networking.UnityWebRequest request = web.requestDic[first];
                Assert.Equal(first + 1, second);
                // A task only settles after frames pass, so none is complete before Run.
                Assert.False(found.IsCompleted);
                game.Run("wait 0.5");
                Assert.True(found.Result);
                Assert.Contains("\"content\"", request.downloadHandler.text);
                // A failed request faults its task; the error message is the inner exception of
                // the task's AggregateException.
                Assert.StartsWith("request error: HTTP/1.1 4", missing.Exception.InnerException.Message);
                Assert.Empty(web.requestDic);
            }
        }
    }
}
