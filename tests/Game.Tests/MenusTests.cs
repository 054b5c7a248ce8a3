/*
 * Checks menu-side behaviour by building small component graphs, stepping frames and reading what
 * is visible between steps. The areas covered are the notification manager's priority queue, its
 * delay, fade and hiding; the popup queue and its close countdown; settings items that bind
 * sliders and toggles to getters and setters; the float-to-text and float-to-colour converters;
 * list index paths; GUI field caching and texture cloning; and a canvas alpha tween. Helpers such
 * as Notices, Slider and Enter set up only the parts each subject reads or writes. Many assertions
 * are frame counts, so they shift if durations or frame timing change.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using GUILayoutLib;
using GUILayoutLib.Extensions;
using SkaterXL.Core;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using Xunit;

namespace Game.Tests
{
    public class MenusTests : EngineTest
    {
        /// <summary>
        /// Gives the manager the three parts it draws with: a CanvasGroup on a child object named
        /// "Notice", whose alpha and active state the tests read, a TextMeshPro label and an I2
        /// localizer, both on that same child.
        /// </summary>
        static NotificationManager Notices()
        {
            var n = Add<NotificationManager>();
            n.NotificationRenderer = Add<CanvasGroup>("Notice", n.gameObject);
            n.NotificationLabel = n.NotificationRenderer.gameObject.AddComponent<TextMeshProUGUI>();
            n.NotificationLocalizer = n.NotificationRenderer.gameObject.AddComponent<I2.Loc.Localize>();
            return n;
        }

        /// <summary>
        /// Collects the label texts that become visible over the given frames, in order, with
        /// consecutive repeats collapsed. For example, visible A, A, then hidden, then A, then B
        /// yields [A, B].
        /// </summary>
        static List<string> Shown(NotificationManager n, int frames)
        {
            var seen = new List<string>();
            for (int i = 0; i < frames; i++)
            {
                Frames();
                // Null stands for nothing on screen, so a frame with the renderer inactive neither
                // adds an entry nor breaks a run of the same text.
                string s = n.NotificationRenderer.gameObject.activeSelf ? n.NotificationLabel.text : null;
                // LastOrDefault on an empty list is null, so the first visible text is always
                // recorded.
                if (s != null && seen.LastOrDefault() != s)
                {
                    seen.Add(s);
                }
            }
            return seen;
        }

        [Fact]
        public void NoticesShowByPriorityWithDelayThenFade()
        {
            var n = Notices();
            Add<SettingsManager>();
            n.ShowStanceNotification(Stance.Goofy);
            n.ShowLevelNotification(new LevelInfo { name = "Park", author = "Me" });
            // The stance notice was requested first, yet after one frame the level notice is on
            // screen, so level notices must outrank stance notices.
            Frames();
            // The level notice joins name and author as "name / by author" and aligns the label to
            // the top.
            Assert.Equal("Park / by Me", n.NotificationLabel.text);
            Assert.Equal(TextAlignmentOptions.Top, n.NotificationLabel.alignment);
            // Thirty frames in, the label is set but the group is still fully transparent: a delay
            // runs before any fade.
            Frames(30);
            Assert.Equal(0f, n.NotificationRenderer.alpha);
            // By frame 210 the alpha is halfway through a fade.
            Frames(180);
            Assert.Equal(0.5f, n.NotificationRenderer.alpha, 2);
            // After 362 frames in all, the level notice is over and the waiting stance notice has
            // taken its place.
            Frames(152);
            Assert.Equal("Goofy Stance", n.NotificationLabel.text);
            n.ShowMusicChangeNotification(new MusicTrackInfo { artistName = "A", trackName = "T" });
            // Removing by id takes the stance notice off at once, so the music notice queued just
            // before it is shown on the next frame.
            n.RemoveNotification("STANCE");
            Frames();
            Assert.StartsWith("A•T", n.NotificationLabel.text);
            // Removing the last notice, with nothing left in the queue, deactivates the renderer
            // object.
            n.RemoveNotification("MUSIC");
            Frames();
            Assert.False(n.NotificationRenderer.gameObject.activeSelf);
        }

        [Fact]
        public void HigherPriorityPreemptsOnlyABarelyStartedNotice()
        {
            var n = Notices();
            n.ShowNotification("a", "A", 1f);
            Frames();
            // A priority-5 notice sets the label within the call, with no frame stepped, because A
            // had only run for one frame.
            n.ShowNotification("b", "B", 1f, priority: 5);
            Assert.Equal("B", n.NotificationLabel.text);
            // Two frames later B is under way, so C and D queue instead of preempting. They play
            // by priority (D at 9 before C at 1), and the displaced A comes back last.
            Frames(2);
            n.ShowNotification("c", "C", 1f, priority: 1);
            n.ShowNotification("d", "D", 1f, priority: 9);
            Assert.Equal(new[] { "B", "D", "C", "A" }, Shown(n, 260));
        }

        [Fact]
        public void SameIdReplacesInPlaceAndInQueue()
        {
            var n = Notices();
            n.ShowNotification("a", "A", 1f);
            // Forty frames in, A is well under way.
            Frames(40);
            n.ShowNotification("q", "Q1", 1f);
            // The second "q" request replaces the queued Q1, so Q1 never appears.
            n.ShowNotification("q", "Q2", 1f);
            // Reusing the id of the notice on screen swaps its text immediately rather than
            // queueing it.
            n.ShowNotification("a", "A2", 1f);
            Assert.Equal("A2", n.NotificationLabel.text);
            // Fifty frames later A2 is still showing, so the in-place replacement did not end the
            // notice.
            Frames(50);
            Assert.Equal("A2", n.NotificationLabel.text);
            Assert.Equal(new[] { "A2", "Q2" }, Shown(n, 150));
        }

        [Fact]
        public void HiddenPausesTheTimer()
        {
            var n = Notices();
            n.ShowNotification("h", "H", 1f);
            // Sixteen visible frames elapse before the manager is hidden.
            Frames(16);
            n.Hidden = true;
            Assert.False(n.NotificationRenderer.gameObject.activeSelf);
            // These 120 hidden frames do not count. After unhiding and 15 more frames, the alpha
            // matches the 31 visible frames only.
            Frames(120);
            n.Hidden = false;
            Frames(15);
            Assert.True(n.NotificationRenderer.gameObject.activeSelf);
            Assert.Equal(0.5f, n.NotificationRenderer.alpha, 2);
            n.Hidden = true;
            // While hidden, a higher-priority notice still sets the label at once. After unhiding
            // it plays first, and then H resumes.
            n.ShowNotification("x", "X", 1f, priority: 1);
            Assert.Equal("X", n.NotificationLabel.text);
            n.Hidden = false;
            Assert.Equal(new[] { "X", "H" }, Shown(n, 150));
        }

        /// <summary>
        /// Holds Return for exactly one stepped frame and then releases it, giving one key press.
        /// </summary>
        static void Enter()
        {
            Input.SetKey(KeyCode.Return, true);
            Frames();
            Input.SetKey(KeyCode.Return, false);
        }

        [Fact]
        public void PopupsQueueAndCloseFromTheWorld()
        {
            // Queued before the world boots; the popup is already open once Boot returns.
            PopupManager.EnquePopup("First", "Hello", "OK", 0f, false);
            Rewired.Joystick joystick = Program.Boot();
            var p = PopupManager.Instance;
            Assert.True(p.popup.activeSelf);
            Assert.Equal("First", p.headerText.text);
            // While a popup is open, player controls and UI navigation are switched off.
            Assert.False(PlayerController.Instance.inputController.controlsActive);
            Assert.False(EventSystem.current.sendNavigationEvents);
            PopupManager.EnquePopup("Second", "Next", "OK", 0f, false);
            // B on the joystick closes the first popup, and within two frames the queued second
            // one is shown.
            joystick.TapButton(RewiredConsts.Action.B);
            Frames(2);
            Assert.Equal("Second", p.headerText.text);
            // Closing the last popup hides it and turns controls and navigation back on.
            Enter();
            Assert.False(p.popup.activeSelf);
            Assert.True(PlayerController.Instance.inputController.controlsActive);
            Assert.True(EventSystem.current.sendNavigationEvents);
            // The notification manager created by Boot shows a message by text alone.
            NotificationManager.Instance.ShowNotification("Saved");
            Frames();
            Assert.Equal("Saved", NotificationManager.Instance.NotificationLabel.text);
        }

        [Fact]
        public void PopupCountdownBlocksClosingUntilItEnds()
        {
            Program.Boot();
            var p = PopupManager.Instance;
            // The first popup starts its 3-second countdown at once, showing "3" with the close
            // overlay active. "Half" waits in the queue.
            PopupManager.EnquePopup("Three", "", "OK", 3f, false);
            PopupManager.EnquePopup("Half", "", "OK", 2.5f, false);
            Assert.Equal("3", p.countdownText.text);
            Assert.True(p.closeButtonOverlay.activeSelf);
            Frames(30);
            // Enter after 30 frames is ignored because the overlay still blocks closing.
            Enter();
            Assert.Equal("Three", p.headerText.text);
            // Seventy frames in, the display has dropped to "2".
            Frames(40);
            Assert.Equal("2", p.countdownText.text);
            // By frame 190 the countdown has ended, the overlay is gone and Enter closes the
            // popup.
            Frames(120);
            Assert.False(p.closeButtonOverlay.activeSelf);
            Enter();
            Assert.Equal("Half", p.headerText.text);
            // A 2.5-second countdown displays "3", so the shown number is rounded up, not
            // truncated.
            Assert.Equal("3", p.countdownText.text);
        }

        /// <summary>
        /// Chains a slider to a FloatToText set to string-list conversion, so every value the
        /// slider reports is converted and appended to shown. An existing slider can be passed in,
        /// as the addressable instance is below.
        /// </summary>
        static MenuSlider Slider(List<string> shown, MenuSlider slider = null)
        {
            slider ??= Add<MenuSlider>();
            slider.label = Add<TextMeshProUGUI>("Label", slider.gameObject);
            var text = slider.gameObject.AddComponent<FloatToText>();
            text.conversion = FloatToText.ConversionType.StringList;
            slider.onValueChanged.AddListener(text.UpdateValue);
            text.onValueChanged = new FloatToText.OnValueChanged();
            text.onValueChanged.AddListener(shown.Add);
            return slider;
        }

        [Fact]
        public void IntSliderItemBindsAndReleases()
        {
            var shown = new List<string>();
            // The slider is registered as an addressable and instantiated through Addressables so
            // that Release can later destroy the instance.
            Addressables.Add("slider", EngineHost.CreatePrefab("Slider").AddComponent<MenuSlider>().gameObject);
            var handle = Addressables.InstantiateAsync("slider");
            Frames();
            var slider = Slider(shown, handle.Result.GetComponent<MenuSlider>());
            var item = Add<IntSliderItem>();
            item.selectable = slider;
            item.label = "Volume";
            I2.Loc.LocalizationManager.Add("Volume", "Lautstärke");
            item.max = 10;
            item.format = "{0}%";
            int stored = 4;
            var set = new List<int>();
            item.getter = () => stored;
            item.setter = set.Add;
            // Called twice on purpose: the single setter call and the two texts asserted below
            // show that a second update neither stacks listeners nor calls the setter.
            item.UpdateItem();
            item.UpdateItem();
            Assert.Equal(4f, slider.value);
            // The label text comes from localizing the item's label as a term.
            Assert.Equal("Lautstärke", slider.label.text);
            // Moving the slider to 7 calls the setter once with 7, and the text is formatted
            // through "{0}%".
            slider.value = 7f;
            Assert.Equal(new[] { 7 }, set);
            Assert.Equal(new[] { "4%", "7%" }, shown);
            // Release destroys the instance by the next frame. Unity's overloaded == then reports
            // the destroyed component as null.
            item.Release();
            Frames();
            Assert.True(slider == null);
        }

        [Fact]
        public void SettingsItemsRefreshWithoutSetterOrStackedListeners()
        {
            var toggle = Add<MenuToggle>();
            toggle.label = Add<TextMeshProUGUI>("Label", toggle.gameObject);
            toggle.valueText = Add<TextMeshProUGUI>("Value", toggle.gameObject);
            var flags = new List<bool>();
            var t = Add<ToggleItem>();
            t.selectable = toggle;
            t.isOnText = "On";
            t.isOffText = "Off";
            t.localize = false;
            t.getter = () => true;
            t.setter = flags.Add;
            t.UpdateItem();
            // A repeated update must not stack a second submit listener, or the single toggle
            // below would reach the setter twice.
            t.UpdateItem();
            // Submitting flips the value read from the getter (true), so the setter receives false
            // once. With localize off, the raw "Off" is shown.
            toggle.OnSubmit(null);
            Frames();
            Assert.Equal(new[] { false }, flags);
            Assert.Equal("Off", toggle.valueText.text);

            var shown = new List<string>();
            var ints = new List<int>();
            var si = Add<StringListIntSliderItem>();
            si.selectable = Slider(shown);
            si.values = new List<string> { "Low", "Mid", "High" };
            si.getter = () => 2;
            si.setter = ints.Add;
            si.UpdateItem();
            // The getter value 2 is shown as "High" during update without reaching the setter.
            // Only the slider change to 1 calls it, and that shows "Mid".
            si.UpdateItem();
            si.selectable.value = 1f;
            Assert.Equal(new[] { 1 }, ints);
            Assert.Equal(new[] { "High", "Mid" }, shown);
        }

        [Fact]
        public void StringListItemShowsFirstForAMissingValue()
        {
            var shown = new List<string>();
            var strings = new List<string>();
            var item = Add<StringListSliderItem>();
            item.selectable = Slider(shown);
            item.values = new List<string> { "Low", "Mid", "High" };
            string stored = "High";
            item.getter = () => stored;
            item.setter = strings.Add;
            item.UpdateItem();
            // "Ultra" is not among the values, so the next update puts the slider at index 0
            // ("Low") and the setter is not called.
            stored = "Ultra";
            item.UpdateItem();
            Assert.Equal(0f, item.selectable.value);
            Assert.Empty(strings);
            // Index 2 maps back to "High", which is both passed to the setter and shown.
            item.selectable.value = 2f;
            Assert.Equal(new[] { "High" }, strings);
            Assert.Equal(new[] { "High", "Low", "High" }, shown);
        }

        /// <summary>
        /// The expected results are: Float keeps two decimals inside the format; Int turns 2.5 into
        /// 2; StringList turns 1.6 into index 2 ("c"); index 3 is past the three strings and yields
        /// an error text without the format; Func output also skips the format.
        /// </summary>
        [Theory]
        [InlineData(FloatToText.ConversionType.Float, 3.14159f, "[3.14]")]
        [InlineData(FloatToText.ConversionType.Int, 2.5f, "[2]")]
        [InlineData(FloatToText.ConversionType.StringList, 1.6f, "[c]")]
        [InlineData(FloatToText.ConversionType.StringList, 3f, "Error out of range")]
        [InlineData(FloatToText.ConversionType.Func, 2f, "f2")]
        public void FloatToTextConverts(FloatToText.ConversionType conversion, float value, string expected)
        {
            var text = Add<FloatToText>();
            text.conversion = conversion;
            text.DecimalPlaces = 2;
            text.format = "[{0}]";
            text.Strings = new[] { "a", "b", "c" };
            text.toStringFunc = f => "f" + f;
            string sent = null;
            text.onValueChanged = new FloatToText.OnValueChanged();
            text.onValueChanged.AddListener(s => sent = s);
            text.UpdateValue(value);
            Assert.Equal(expected, sent);
        }

        [Fact]
        public void FloatToColorWrapsHueAndReplacesOneChannel()
        {
            var c = Add<FloatToColor>();
            // OnValidate is non-public, so it is called through reflection, as the editor would
            // call it.
            var validate = typeof(FloatToColor).GetMethod("OnValidate", BindingFlags.Instance | BindingFlags.NonPublic);
            c.baseColorHSV = new Vector3(1.25f, 2f, 1f);
            // Hue 1.25 wraps to 0.25 and saturation 2 clamps to 1. Hue 0.25 at full saturation and
            // value is RGB (0.5, 1, 0).
            validate.Invoke(c, null);
            Assert.Equal(new Vector3(0.25f, 1f, 1f), c.baseColorHSV);
            Assert.Equal(new Color(0.5f, 1f, 0f), c.baseColor);
            // In the default conversion the value is taken as the hue, with the base saturation
            // and value, so 0 gives pure red.
            Assert.Equal(Color.red, c.GetColor(0f));
            c.conversion = FloatToColor.ConversionType.Green;
            c.baseColor = new Color(0.2f, 0.4f, 0.6f);
            // Validating after setting baseColor recomputes the HSV triple; its value part is the
            // largest channel, 0.6.
            validate.Invoke(c, null);
            Assert.Equal(0.6f, c.baseColorHSV.z, 4);
            Color sent = default;
            c.onValueChanged = new FloatToColor.OnValueChanged();
            c.onValueChanged.AddListener(x => sent = x);
            // Green conversion replaces only the green channel (0.4 becomes 0.9), and GetValue
            // reads that channel back.
            c.UpdateValue(0.9f);
            Assert.Equal(new Color(0.2f, 0.9f, 0.6f), sent);
            Assert.Equal(0.9f, c.GetValue(sent));
        }

        /// <summary>
        /// Three rows at the top level and two below any deeper path. Each label shows its
        /// IndexPath text, such as "[1, 0]".
        /// </summary>
        class Source : IListViewDataSource
        {
            public int GetNumberOfItems(IndexPath index) => index.depth == 0 ? 3 : 2;
            public void ConfigureListItemView(IndexPath index, MVCListItemView view) => view.GetObject<TMP_Text>("Label").text = index.ToString();
            public void ConfigureHeaderView(IndexPath index, MVCListHeaderView view) { }
        }

        [Fact]
        public void ListItemsReportTheirIndexPaths()
        {
            var events = Add<EventSystem>();
            var prefab = EngineHost.CreatePrefab("Item");
            var view = prefab.AddComponent<MVCListItemView>();
            var label = Add<TextMeshProUGUI>("Label", prefab);
            view.References = new List<ObjectReference> { new ObjectReference { Key = "Label", Value = label } };
            var list = Add<MVCListView>();
            list.itemPrefab = view;
            list.content = Add<RectTransform>("Content");
            // Depth 2 is the limit, so items at paths like [1, 0] are leaves.
            list.maxDepth = 2;
            list.DataSource = new Source();
            IndexPath chosen = null, lit = null, unlit = null;
            list.OnItemSelectedEvent += i => chosen = i;
            list.UpdateList(IndexPath.TopLevel);
            var items = list.Items;
            Assert.Equal(3, items.Count);
            Assert.Equal("[2]", items[2].GetObject<TMP_Text>("Label").text);
            Assert.Equal(2, items[2].transform.GetSiblingIndex());
            // Asking for an unknown reference key yields null.
            Assert.Null(items[0].GetObject<TMP_Text>("Icon"));
            items[1].OnHighlighted += i => lit = i;
            items[1].OnUnHighlightedItem += i => unlit = i;
            // Selecting item 1 and then item 0 fires item 1's highlight and then its unhighlight,
            // each with path [1].
            events.SetSelectedGameObject(items[1].gameObject);
            events.SetSelectedGameObject(items[0].gameObject);
            Assert.Equal("[1]", lit.ToString());
            Assert.Equal("[1]", unlit.ToString());
            // Submitting a top-level item reports no selection. The list descends into [1] and
            // rebuilds with its two children, deactivating the third item.
            ExecuteEvents.Execute(items[1].gameObject, new BaseEventData(events), ExecuteEvents.submitHandler);
            Assert.Null(chosen);
            Assert.False(items[2].gameObject.activeSelf);
            Assert.Equal("[1, 0]", items[0].GetObject<TMP_Text>("Label").text);
            // A click on a child at the depth limit reports it as chosen, with path [1, 1].
            ExecuteEvents.Execute(items[1].gameObject, new PointerEventData(events), ExecuteEvents.pointerClickHandler);
            Assert.Equal("[1, 1]", chosen.ToString());
        }

        [Fact]
        public void GuiFieldsTakeCachedValuesOfTheirExactTypeAndTexturesClone()
        {
            var cache = new GUIValueCache();
            cache.Add("f", 1.5f);
            cache.Add("i", 3);
            cache.Add("v", Vector3.up);
            float f = 0f;
            int i = 0;
            Vector3 v = default;
            new GUIFloatField { Name = "f", Setter = x => f = x }.ApplyCachedValue(cache);
            // A float field named after the cached int finds no float under that name and leaves f
            // at 1.5. The missing "none" entry also leaves i unchanged.
            new GUIFloatField { Name = "i", Setter = x => f = x }.ApplyCachedValue(cache);
            new GUIIntField { Name = "i", Setter = x => i = x }.ApplyCachedValue(cache);
            new GUIIntField { Name = "none", Setter = x => i = x }.ApplyCachedValue(cache);
            new GUIVector3Field { Name = "v", Setter = x => v = x }.ApplyCachedValue(cache);
            Assert.Equal((1.5f, 3, Vector3.up), (f, i, v));

            var texture = new Texture2D(2, 2);
            texture.SetPixels(new[] { Color.red, Color.green, Color.blue, Color.white });
            var active = new RenderTexture(4, 4, 0);
            RenderTexture.active = active;
            // Clone renders through a temporary target, yet it must put the caller's active
            // RenderTexture back.
            var copy = texture.Clone();
            Assert.NotSame(texture, copy);
            Assert.Equal(texture.GetPixels(), copy.GetPixels());
            Assert.Same(active, RenderTexture.active);
        }

        [Fact]
        public void CanvasPingPongsToFaintAndCheatsHideThemselves()
        {
            var group = Add<CanvasGroup>();
            var tween = group.gameObject.AddComponent<CanvasAlphaTween>();
            tween.canv = group;
            // At speed 0.5 the alpha falls to a low of 0.3 near frame 29, then climbs back to 1
            // within the following frames.
            tween.tweenSpeed = 0.5f;
            Add<ButtonControl>();
            var cheats = Add<DebugCheatsGameObject>();
            var alphas = new List<float>();
            for (int k = 0; k < 70; k++)
            {
                Frames();
                alphas.Add(group.alpha);
            }
            Assert.Equal(0.3f, alphas.Min(), 3);
            Assert.InRange(alphas.IndexOf(alphas.Min()), 28, 31);
            Assert.Equal(1f, alphas.Skip(40).Max(), 2);
            // Once frames have run, the cheats object has deactivated itself.
            Assert.False(cheats.gameObject.activeSelf);
        }
    }
}
