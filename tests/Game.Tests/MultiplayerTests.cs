/*
 * Checks multiplayer features against a local Photon room. These include chat messages reaching
 * the history list and speech bubbles, chat markers, the dpad chat wheel, the multiplayer menus,
 * syncer states, frame exchange between players, time-offset and latency statistics, signal cubes,
 * and player name and colour graphics. Room boots the world and registers an "Avatar" prefab,
 * which a builder may extend. It then creates a local room as "Me", adds the remote "Other" and
 * instantiates one avatar for each in front of the main camera. Chat and Menus build on Room and
 * wire UI objects while their root is inactive, so the components wake with every reference set.
 * Synced extends the prefab before instantiation, so both copies carry the syncer parts.
 */
using System;
using System.Linq;
using System.Reflection;
using BFS.ConsoleManagers.User;
using GameManagement;
using ModIO.UI;
using Photon.Pun;
using Photon.Realtime;
using PlayerServices;
using SkaterXL.Data;
using SkaterXL.Multiplayer;
using TMPro;
using UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using State = NetworkPlayerStateEnum;

namespace Game.Tests
{
    public class MultiplayerTests : EngineTest
    {
        /// <summary>
        /// Filled by Room: the remote player, the local avatar and the remote avatar. Chat fills
        /// chat.
        /// </summary>
        Player other;
        NetworkPlayerController me, them;
        MultiplayerChatManager chat;

        static GameObject Child(GameObject parent, string name) => Add<RectTransform>(name, parent).gameObject;

        static TMP_Text Text(GameObject parent, string name) => Add<TextMeshProUGUI>(name, parent);

        /// <summary>
        /// The item prefab has a label plus an "AuthorText" reference, which Rows reads from every
        /// item.
        /// </summary>
        static MVCListView List(GameObject parent)
        {
            var list = Add<MVCListView>(parent: parent);
            list.content = Add<RectTransform>("Content", list.gameObject);
            list.scrollRect = Add<ScrollRect>(parent: list.gameObject);
            GameObject item = EngineHost.CreatePrefab("Item");
            list.itemPrefab = item.AddComponent<MVCListItemView>();
            list.itemPrefab.label = Text(item, "Label");
            list.itemPrefab.References = new() { new ObjectReference { Key = "AuthorText", Value = Text(item, "Author") } };
            return list;
        }

        /// <summary>
        /// Lists only active items, as "author label" trimmed, so a row with an empty author is
        /// just its label, as in "Me (Master)".
        /// </summary>
        static string[] Rows(MVCListView list) => list.Items.Where(i => i.gameObject.activeSelf).Select(i => (i.GetObject<TMP_Text>("AuthorText").text + " " + i.label.text).Trim()).ToArray();

        // The world; a local room with a second player; both avatars.
        void Room(Action<GameObject> build = null)
        {
            Program.Boot();
            Add<MultiplayerManager>();
            const string prefab = "Avatar";
            var avatar = EngineHost.CreatePrefab(prefab);
            avatar.AddComponent<PhotonView>();
            avatar.AddComponent<NetworkPlayerController>();
            build?.Invoke(avatar);
            // Registered in Resources under its name so Photon can instantiate it by that name.
            Resources.Add(prefab, avatar);
            // The room's maximum player count is 0 here, which room info later shows as "-".
            PhotonNetwork.CreateLocalRoom("Room", 0, true, "Me");
            other = PhotonNetwork.AddRemotePlayer("Other");
            Transform cam = Camera.main.transform;
            // Six units in front of the camera. The remote avatar goes one unit to the right of
            // that point.
            Vector3 at = cam.position + cam.forward * 6f;
            me = PhotonNetwork.Instantiate(prefab, at, Quaternion.identity).Result.GetComponent<NetworkPlayerController>();
            them = PhotonNetwork.InstantiateAs(other, prefab, at + cam.right, Quaternion.identity).GetComponent<NetworkPlayerController>();
        }

        void Chat()
        {
            Room();
            // Four unlocalized templates, so indices 0 to 3 send "Hi", "Yes", "No" and "GG".
            Add<MultiplayerInteractionDatabase>().chatMessages = new[] { "Hi", "Yes", "No", "GG" }.Select(t => new MultiplayerInteractionDatabase.ChatMessageTemplate { text = t, localize = false }).ToArray();
            GameObject bubble = EngineHost.CreatePrefab("Bubble");
            // Each bubble is a full-screen canvas holding a small bubble rectangle and arrow,
            // loaded through the "bubble" addressable key.
            bubble.AddComponent<RectTransform>().sizeDelta = new Vector2(1920f, 1080f);
            var b = bubble.AddComponent<ChatSpeechBubble>();
            (b.canvas, b.canvasGroup) = (bubble.AddComponent<Canvas>(), bubble.AddComponent<CanvasGroup>());
            (b.bubble, b.arrow) = (Add<RectTransform>("Bubble", bubble), Add<RectTransform>("Arrow", bubble));
            b.bubble.sizeDelta = new Vector2(200f, 60f);
            (b.authorText, b.messageText) = (Text(b.bubble.gameObject, "Author"), Text(b.bubble.gameObject, "Message"));
            Addressables.Add("bubble", bubble);

            var go = new GameObject("Chat");
            // Kept inactive until every field is assigned and the manager is registered with
            // MultiplayerManager.
            go.SetActive(false);
            chat = go.AddComponent<MultiplayerChatManager>();
            chat.chatListCanvas = Child(go, "List");
            // Outside the manager's object, the wheel wakes and updates before the manager.
            chat.dpadController = Add<DpadWheelController>();
            chat.listView = List(chat.chatListCanvas);
            chat.speechBubblePrefab = new AssetReferenceGameObject("bubble");
            (chat.damping, chat.abForceFactor) = (5f, 500f);
            MultiplayerManager.Instance.chatManager = chat;
            go.SetActive(true);
            // One frame lets the manager and wheel run their start-up.
            Frames();
        }

        /// <summary>
        /// Raises the chat event as the given actor, to everyone. The data is either a template
        /// index or an object[] of index and target player.
        /// </summary>
        void Raise(int sender, object data) => PhotonNetwork.RaiseEventAs(sender, MultiplayerChatManager.ChatMessageEventCode, data, new RaiseEventOptions { Receivers = ReceiverGroup.All });

        ChatSpeechBubble[] Bubbles => chat.GetComponentsInChildren<ChatSpeechBubble>();

        string[] Said => Bubbles.Select(b => b.authorText.text + " " + b.messageText.text).ToArray();

        [Fact]
        public void MessagesOfBothPlayersReachHistoryAndBubbles()
        {
            Chat();
            // A second chat manager copied from the first is gone within a couple of frames, so
            // only one survives.
            var copy = UnityEngine.Object.Instantiate(chat.gameObject);
            Frames();
            // With a 2-second duration, the 120 frames at the end outlast every bubble.
            chat.messageDuration = 2f;
            // Index 1 from Other is "Yes", which appears both as a bubble and as a history row.
            Raise(other.ActorNumber, (ushort)1);
            Frames(2);
            Assert.True(copy == null);

            Assert.Equal(new[] { "Other Yes" }, Said);
            Assert.Equal(new[] { "Other Yes" }, Rows(chat.listView));
            var bubble = Bubbles[0];
            var start = bubble.bubble.anchoredPosition;
            // Twenty frames later the bubble is still visible but has moved from where it started.
            Frames(20);
            Assert.True(bubble.Visible);
            Assert.NotEqual(start, bubble.bubble.anchoredPosition);

            // The local player's own message (index 2, "No") goes through the same path and is
            // added after Other's.
            chat.SendMessage(2);
            Frames(2);
            Assert.Equal(new[] { "Other Yes", "Me No" }, Rows(chat.listView));
            Assert.Equal(new[] { "Other Yes", "Me No" }, Said);

            Frames(120);
            Assert.Empty(Bubbles);
        }

        [Fact]
        public void MarkerLandsOnGroundUnderBoardAndReplacesThePrevious()
        {
            Chat();
            MultiplayerInteractionDatabase.Instance.markers = new[] { new MultiplayerInteractionDatabase.ChatMarkerTemplate { prefabPath = "Marker" } };
            Resources.Add("Marker", EngineHost.CreatePrefab("Marker"));
            // A 0.2-thick box at the origin puts the ground's top at y 0.1.
            Add<BoxCollider>("Ground").size = new Vector3(10f, 0.2f, 10f);
            Transform board = PlayerController.Instance.boardController.boardTransform;
            GameObject[] Markers() => UnityEngine.Object.FindObjectsOfType<PhotonView>().Where(v => v.name.StartsWith("Marker")).Select(v => v.gameObject).ToArray();

            board.position = new Vector3(1f, 0.8f, 2f);
            // With the board 0.8 above the origin, the marker is placed on the ground directly
            // below it, at y 0.1.
            chat.PlaceMarker(0);
            Frames();
            GameObject first = Assert.Single(Markers());
            Assert.True(first.transform.position == new Vector3(1f, 0.1f, 2f));

            board.position = new Vector3(1f, 5f, 2f);
            // At height 5 no new marker appears and the existing one remains the only marker.
            chat.PlaceMarker(0);
            Frames();
            Assert.Same(first, Assert.Single(Markers()));

            board.position = new Vector3(-1f, 0.5f, 0f);
            // Over the ground again, a new placement leaves still just one marker, now under the
            // board at (-1, 0.1, 0).
            chat.PlaceMarker(0);
            Frames();
            Assert.True(Assert.Single(Markers()).transform.position == new Vector3(-1f, 0.1f, 0f));
        }

        [Fact]
        public void DroppedMessagesAndHistoryOfNewest32()
        {
            Chat();
            // Actor 0 is not a player in the room.
            Raise(0, (ushort)0);
            // Messages from a blocked user are dropped; the block is lifted right after.
            ConsoleUserManager.Instance.BlockedUserIds.Add(other.UserId);
            Raise(other.ActorNumber, (ushort)1);
            ConsoleUserManager.Instance.BlockedUserIds.Clear();
            // Third joins without an avatar, and its message is dropped as well.
            Raise(PhotonNetwork.AddRemotePlayer("Third").ActorNumber, (ushort)2);
            Frames(2);
            Assert.Empty(Rows(chat.listView));

            // Thirty-three messages cycle through the templates, but history keeps the newest 32,
            // oldest first. Message 0 ("Hi") falls out, so rows run from message 1 ("Yes") to
            // message 32 (32 % 4 = 0, "Hi").
            for (int i = 0; i < 33; i++)
            {
                Raise(other.ActorNumber, (ushort)(i % 4));
            }
            Frames(2);
            string[] rows = Rows(chat.listView);
            Assert.Equal((32, "Other Yes", "Other Hi"), (rows.Length, rows[0], rows[31]));
        }

        [Fact]
        public void OnlyMessagesAimedAtLocalPlayerLastFullDuration()
        {
            Chat();
            Player third = PhotonNetwork.AddRemotePlayer("Third");
            PhotonNetwork.InstantiateAs(third, "Avatar", Vector3.zero, Quaternion.identity);
            // Other aims its message at the local player, and that bubble lasts 30 seconds. Third
            // aims at Other, and that bubble gets 15.
            Raise(other.ActorNumber, new object[] { (ushort)0, PhotonNetwork.LocalPlayer });
            Raise(third.ActorNumber, new object[] { (ushort)1, other });
            Frames();

            Assert.Equal(new[] { 30, 15 }, Bubbles.Select(b => (int)MathF.Round(b.endTime - Time.unscaledTime)));
        }

        [Fact]
        public void NewBubbleShortensAuthorsOlderOnes()
        {
            Chat();
            // One local message is followed by four from Other, giving five bubbles in order.
            chat.SendMessage(0);
            for (ushort i = 0; i < 4; i++)
            {
                Raise(other.ActorNumber, i);
            }
            Frames();

            // In 64ths of a second; the local bubble is untouched.
            Assert.Equal(new[] { 960, 0, 30, 120, 960 }, Bubbles.Select(b => (int)MathF.Round((b.endTime - Time.unscaledTime) * 64f)));
        }

        [Fact]
        public void DpadOpensChatWheelAndNextPressSendsItsMessage()
        {
            Chat();
            var wheel = chat.dpadController;
            // A wheel slot, with the text object that shows the message assigned to it.
            VariableGraphic G()
            {
                var g = Add<VariableGraphic>(parent: wheel.gameObject);
                g.text = Text(g.gameObject, "Text");
                return g;
            }
            (wheel.graphicUp, wheel.graphicDown, wheel.graphicLeft, wheel.graphicRight) = (G(), G(), G(), G());
            // With the wheel hidden, DpadUp opens it and fills the slots, putting template 1
            // ("Yes") in the down slot.
            wheel.gameObject.SetActive(false);
            Rewired.Joystick pad = Rewired.ReInput.controllers.GetJoystick(0);
            pad.TapButton(RewiredConsts.Action.DpadUp);
            Frames();
            Assert.Equal("Yes", wheel.graphicDown.text.text);

            // While the wheel is open, DpadDown sends the down slot's message as Me and closes the
            // wheel.
            pad.TapButton(RewiredConsts.Action.DpadDown);
            Frames(2);
            Assert.Equal(new[] { "Me Yes" }, Rows(chat.listView));
            Assert.Equal(new[] { "Me Yes" }, Said);
            Assert.False(chat.IsWheelOpen);
            // After 12 frames a new dpad press opens the wheel again.
            Frames(12);
            pad.TapButton(RewiredConsts.Action.DpadLeft);
            Frames();
            Assert.True(chat.IsWheelOpen);
        }

        /// <summary>
        /// Assembles the controller's six panels with their texts, lists and buttons under an
        /// inactive root. It registers the controller with MultiplayerManager and then activates
        /// the root.
        /// </summary>
        MultiplayerMenuController Menus()
        {
            Room();
            var go = new GameObject("Menus");
            go.SetActive(false);
            var menu = go.AddComponent<MultiplayerMenuController>();
            (menu.mainMenu, menu.roomList) = (Add<MultiplayerMainMenu>(parent: go), Add<MultiplayerRoomList>(parent: go));
            var room = menu.roomInfo = Add<MultiplayerRoomInfo>(parent: go);
            GameObject r = room.gameObject;
            (room.roomNameText, room.mapNameText, room.roomPlayerInfoText, room.roomTypeText) = (Text(r, "Name"), Text(r, "Map"), Text(r, "Count"), Text(r, "Type"));
            room.mapNotInstalledFlag = Child(r, "Not Installed");
            room.listView = List(r);
            room.panel = Add<RectTransform>("Panel", r);
            menu.playerListMenu = Add<MultiplayerPlayerListMenu>(parent: go);
            menu.playerListMenu.listView = List(menu.playerListMenu.gameObject);
            var info = menu.playerInfoMenu = Add<MultiplayerPlayerInfoMenu>(parent: go);
            GameObject i = info.gameObject;
            info.OfficialNameLabelLocalizer = Add<I2.Loc.Localize>(parent: i);
            (info.OfficialNameText, info.NickNameText) = (Text(i, "Official"), Text(i, "Nick"));
            (info.ShowProfileButton, info.AddFriendButton, info.BlockPlayerButton, info.TeleportButton) = (Button(i), Button(i), Button(i), Button(i));
            var modes = menu.gameModeMenu = Add<MultiplayerGameModeMenu>(parent: go);
            GameObject m = modes.gameModeListArea = Child(modes.gameObject, "List Area");
            modes.gameModeListView = List(m);
            var header = modes.gameModeListView.HeaderView = Add<MVCListHeaderView>("Header", m);
            header.label = Text(header.gameObject, "Label");
            modes.settingFieldsArea = Child(modes.gameObject, "Settings Area");
            modes.StartGameButton = Button(modes.gameObject);
            // Starts empty. Setting items are made from the prefab below once a mode is chosen.
            modes.settingItems = new GameModeSettingsItem[0];
            GameObject item = EngineHost.CreatePrefab("Setting");
            var setting = modes.settingsItemPrefab = item.AddComponent<GameModeSettingsItem>();
            (setting.nameText, setting.valueText) = (Text(item, "Name"), Text(item, "Value"));
            Add<Slider>(parent: item);
            MultiplayerManager.Instance.menuController = menu;
            go.SetActive(true);
            return menu;
        }

        static MenuButton Button(GameObject parent)
        {
            var button = Add<MenuButton>(parent: parent);
            button.label = Text(button.gameObject, "Label");
            return button;
        }

        /// <summary>
        /// Submits a list row as the EventSystem would.
        /// </summary>
        static void Select(MVCListView list, int row) => list.Items[row].OnSubmit(new BaseEventData(EventSystem.current));

        /// <summary>
        /// Taps UI cancel on the primary player and steps one frame so the menus react.
        /// </summary>
        static void Cancel()
        {
            RewiredInput.PrimaryPlayer.TapButton((int)ERMapEditorAction.UI_Cancel);
            Frames();
        }

        /// <summary>
        /// Names the active panels with the 11-letter "Multiplayer" prefix dropped, so
        /// MultiplayerMainMenu gives "MainMenu".
        /// </summary>
        static string Shown(MultiplayerMenuController m) => string.Join(", ", new MonoBehaviour[] { m.mainMenu, m.roomList, m.roomInfo, m.gameModeMenu, m.playerListMenu, m.playerInfoMenu }
            .Where(p => p.gameObject.activeSelf).Select(p => p.GetType().Name.Substring(11)));

        /// <summary>
        /// Room name, type, map, player count, and "missing" while the not-installed flag is shown.
        /// </summary>
        static string[] Texts(MultiplayerRoomInfo i) => new[] { i.roomNameText.text, i.roomTypeText.text, i.mapNameText.text, i.roomPlayerInfoText.text, i.mapNotInstalledFlag.activeSelf ? "missing" : "" };

        [Fact]
        public void PlayerListOpensPlayerInfoThatFollowsBlocking()
        {
            var menu = Menus();
            // Third has no avatar, so its row reads "Loading Player...".
            var third = PhotonNetwork.AddRemotePlayer("Third");
            Assert.Equal("MainMenu", Shown(menu));

            menu.ViewPlayersMenu();
            Assert.Equal("PlayerListMenu", Shown(menu));
            var list = menu.playerListMenu.listView;
            Assert.Equal(new[] { "Me (Master)", "Other", "Loading Player..." }, Rows(list));

            // Selecting a player who is still loading posts that text as a message and stays on
            // the list.
            Select(list, 2);
            Assert.Equal("Loading Player...", MessageSystem.queue.Last().message);
            Assert.Equal("PlayerListMenu", Shown(menu));
            Select(list, 1);
            Assert.Equal("PlayerInfoMenu", Shown(menu));
            var info = menu.playerInfoMenu;
            Assert.Equal(("Steam Name", "Show Steam Profile", "Other", "Other", "Block Player"), (info.OfficialNameLabelLocalizer.Term, info.ShowProfileButton.label.text, info.OfficialNameText.text, info.NickNameText.text, info.BlockPlayerButton.label.text));
            Assert.True(info.BlockPlayerButton.gameObject.activeSelf);

            // Blocking masks the nickname and turns the button into "Unblock Player"; the list row
            // shows the mask as well.
            info.BlockPlayer();
            Frames();
            Assert.Equal(("[Blocked Player]", "Unblock Player"), (info.NickNameText.text, info.BlockPlayerButton.label.text));

            Cancel();
            Assert.Equal("PlayerListMenu", Shown(menu));
            Assert.Equal(new[] { "Me (Master)", "[Blocked Player]", "Loading Player..." }, Rows(list));
            // Removing Third drops its row without any menu call.
            PhotonNetwork.RemoveRemotePlayer(third);
            Assert.Equal(new[] { "Me (Master)", "[Blocked Player]" }, Rows(list));
        }

        [Fact]
        public void RoomInfoNamesPlayersOfJoinedRoomOnly()
        {
            var menu = Menus();
            var third = PhotonNetwork.AddRemotePlayer("Third");
            // Map name and id are set as room properties, and a level with that hash exists, so
            // the not-installed flag stays off.
            PhotonNetwork.CurrentRoom.CustomProperties[MultiplayerManager.MAPNAME_PROP_KEY] = "Park";
            PhotonNetwork.CurrentRoom.CustomProperties[MultiplayerManager.MAPID_PROP_KEY] = "park-hash";
            LevelManager.Instance.HashToLevelDict["park-hash"] = new LevelInfo();
            var info = menu.roomInfo;

            menu.ViewCurrentRoomInfo();
            // Opening the current room moves its panel to x -660.
            Assert.Equal(-660f, info.panel.anchoredPosition3D.x);
            // Three players out of a 0 maximum read "3 / -".
            Assert.Equal(new[] { "Room", "PUBLIC", "Park", "3 / -", "" }, Texts(info));
            Assert.Equal(new[] { "Me (Master)", "Other", "Third" }, Rows(info.listView));
            PhotonNetwork.RemoveRemotePlayer(third);
            Assert.Equal(new[] { "Me (Master)", "Other" }, Rows(info.listView));

            menu.ViewRoomList();
            // For a listed room, not joined and not visible: "PRIVATE", an unknown map shown as
            // "???", the missing flag on, and no player rows.
            menu.ViewRoomInfo(new RoomInfo("Listed", null, 5, 8) { IsVisible = false }, false);
            Assert.Equal("RoomInfo", Shown(menu));
            Assert.Equal(new[] { "Listed", "PRIVATE", "???", "5 / 8", "missing" }, Texts(info));
            Assert.Empty(Rows(info.listView));
        }

        [Fact]
        public void GameModeMenuBuildsSettingsOfChosenMode()
        {
            var menu = Menus();
            var modes = menu.gameModeMenu;
            menu.ViewGameModeMenu();
            Assert.Equal("GameModeMenu", Shown(menu));
            Assert.Equal(new[] { "Free Skate" }, Rows(modes.gameModeListView));
            Assert.Equal("Select a Game-Mode", modes.gameModeListView.HeaderView.label.text);

            // Choosing a mode hides the list, shows its settings and enables Start. The header now
            // names the mode, and one setting is built from the prefab.
            Select(modes.gameModeListView, 0);
            (bool, bool, bool) Areas() => (modes.gameModeListArea.activeSelf, modes.settingFieldsArea.activeSelf, modes.StartGameButton.interactable);
            Assert.Equal((false, true, true), Areas());
            Assert.Equal("Game Mode: Free Skate", modes.gameModeListView.HeaderView.label.text);
            Assert.Equal(new[] { "Time Limit 10" }, modes.settingFieldsArea.GetComponentsInChildren<GameModeSettingsItem>().Select(i => i.nameText.text + " " + i.valueText.text));

            // The first cancel returns to the mode list; the second leaves for the main menu.
            Cancel();
            Assert.Equal((true, false, false), Areas());
            Cancel();
            Assert.Equal("MainMenu", Shown(menu));
        }

        [Fact]
        public void StartedGameModeRunsAndRefusesMarkers()
        {
            var menu = Menus();
            var modes = menu.gameModeMenu;
            menu.ViewGameModeMenu();
            Select(modes.gameModeListView, 0);
            // Start on the joystick launches the chosen mode and returns to the main menu.
            Rewired.ReInput.controllers.GetJoystick(0).TapButton(RewiredConsts.Action.Start);
            Frames();
            var game = GameplayEvents.GameModeInstance.Current;
            Assert.Equal(("Free Skate", "MainMenu"), (game.gameMode.Name, Shown(menu)));
            // The game uses the very field objects of the menu's setting items.
            Assert.Same(modes.settingItems[0].field, game.settings.fields[0]);
            var chatObject = new GameObject("Chat");
            chatObject.SetActive(false);
            // A fresh, inactive chat manager refuses the marker while a game mode runs and posts a
            // message.
            chatObject.AddComponent<MultiplayerChatManager>().PlaceMarker(0);
            Assert.Equal("Can't place Marker while in GameMode", MessageSystem.queue.Last().message);

            modes.AbortGame();
            Assert.Null(GameplayEvents.GameModeInstance.Current);
        }

        /// <summary>
        /// A shader-less material whose name alone identifies it in signal-cube strings.
        /// </summary>
        static Material M(string name) => new Material((Shader)null) { name = name };

        /// <summary>
        /// Adds to the avatar prefab a syncer with live playback, a skater with one bone, a pin,
        /// five state components and a signal controller. The controller has four cubes, an orange
        /// band from 100 ms and a red band from 200 ms. It also sets the local root that the
        /// owner's frames are read from.
        /// </summary>
        void Synced()
        {
            Room(avatar =>
            {
                var s = Add<NetworkPlayerSyncer>("Syncer", avatar);
                s.livePlayback = Add<LivePlaybackController>(parent: s.gameObject);
                s.SkaterObject = Add<MeshRenderer>("Skater", s.livePlayback.gameObject).gameObject;
                (s.livePlayback.transformReference = s.SkaterObject.AddComponent<PlayerTransformReference>()).root = s.SkaterObject.transform;
                s.livePlayback.transformReference.transforms = new[] { Child(s.SkaterObject, "Bone").transform };
                (MultiplayerManager.Instance.playerGameplayReference = Add<PlayerTransformReference>("Local")).root = new GameObject("Local Skater").transform;
                s.PinObject = Add<MeshRenderer>("Pin", s.gameObject).gameObject;
                GameObject g = s.gameObject;
                (s.gameplayState, s.mapEditorState, s.pinState) = (Add<NPS_GamePlayState>(parent: g), Add<NPS_MapEditorState>(parent: g), Add<NPS_PinMoverState>(parent: g));
                (s.replayState, s.spectateState) = (Add<NPS_ReplayState>(parent: g), Add<NPS_SpectateState>(parent: g));
                var signal = Add<SignalController>(parent: s.gameObject);
                (signal.greenMaterial, signal.orangeMaterial, signal.redMaterial, signal.greyMaterial) = (M("g"), M("o"), M("r"), M("-"));
                signal.orangeLatencyValue = 100;
                signal.redLatencyValue = 200;
                signal.signalCubes = Enumerable.Range(0, 4).Select(i => Add<MeshRenderer>(parent: signal.gameObject)).ToArray();
            });
        }

        [Fact]
        public void OwnerSyncerFollowsGameState()
        {
            Synced();
            var s = me.syncer;
            Assert.Equal(State.GamePlay, s.currentStateEnum);
            // Each game state maps to a syncer state and to which of skater and pin is shown.
            // Pausing maps to None, with neither shown.
            foreach ((Type game, State state, bool skater, bool pin) in new[]
            {
                (typeof(PinMovementState), State.PinMover, false, true),
                (typeof(MapEditorGameState), State.MapEditor, false, false),
                (typeof(ReplayState), State.Replay, true, false),
                (typeof(SpectateState), State.Spectate, false, false),
                (typeof(PauseState), State.None, false, false),
                (typeof(PlayState), State.GamePlay, true, false)
            })
            {
                GameStateMachine.Instance.RequestTransitionTo(game);
                Assert.Equal(state, s.currentStateEnum);
                Assert.Equal((skater, pin), (s.SkaterObject.activeSelf, s.PinObject.activeSelf));
            }
        }

        static ReplayPlayerFrameHalf At(float time) => new ReplayPlayerFrameHalf { time = time };

        [Fact]
        public void RemoteCopyTakesStateWithNewestFrames()
        {
            Synced();
            var s = them.syncer;
            Frames();
            // The remote copy starts in None before any frame arrives.
            Assert.Equal(State.None, s.currentStateEnum);
            s.SetHidden(true);
            // Posing at a spawn point shows the skater there even while hidden. Once posing stops,
            // it stays hidden until frames come.
            s.PoseAtSpawnPoint(new RespawnInfo { position = Vector3.one });
            Assert.Equal((true, Vector3.one), (s.SkaterObject.activeSelf, s.SkaterObject.transform.position));
            s.StopPosing();
            s.SetHidden(false);
            Assert.False(s.SkaterObject.activeSelf);
            NetworkPlayerUtlity.GetViewedAndCamPlayer(me, them, out var viewed, out var cam);
            Assert.Equal((them, them), (viewed, cam));

            float t = PlayTime.time;
            // The gameplay frame is newer than the replay frame, so the copy enters GamePlay and
            // shows the skater.
            s.replayState.frameInterpolator.Add(At(t + 1f));
            s.gameplayState.frameInterpolator.Add(At(t + 2f));
            Frames();
            Assert.Equal(State.GamePlay, s.currentStateEnum);
            Assert.True(s.SkaterObject.activeSelf);

            // A newer pin frame does not switch state on the next frame. The pin state has taken
            // over only after another 150 frames.
            s.pinState.frameInterpolator.Add(At(t + 3f));
            Frames();
            Assert.Equal(State.GamePlay, s.currentStateEnum);
            Frames(150);
            Assert.Equal(State.PinMover, s.currentStateEnum);
            Assert.Equal((false, true), (s.SkaterObject.activeSelf, s.PinObject.activeSelf));
        }

        /// <summary>
        /// Calls the private stats update with a message stamped lagMs before the current server
        /// time, plus a byte count.
        /// </summary>
        static void Received(NetworkPlayerSyncer s, int lagMs, int bytes) => typeof(NetworkPlayerSyncer).GetMethod("updateNetStats", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(s, new object[] { new PhotonMessageInfo(s.photonView.Owner, PhotonNetwork.ServerTimestamp - lagMs, s.photonView), bytes });

        [Fact]
        public void TimeOffsetLatencyAndJitterFromReceivedData()
        {
            Synced();
            var s = them.syncer;
            var info = new PhotonMessageInfo(other, PhotonNetwork.ServerTimestamp, s.photonView);
            float t = PlayTime.time;
            float Lag(float lag) => s.AdjustTimeOffset(t - lag, false, 10f, info) - t;
            // A remote time 0.2 s behind sets the offset to 0.5 (lag plus 0.3), and the adjusted
            // time lands 0.3 ahead of now.
            Assert.Equal(0.3f, Lag(0.2f), 3);
            Assert.Equal(0.5f, s.timeOffset, 3);
            // A smaller lag leaves the offset at 0.5, while a larger lag of 0.5 raises it to 0.8.
            Lag(0f);
            Assert.Equal(0.5f, s.timeOffset, 3);
            Lag(0.5f);
            Assert.Equal(0.8f, s.timeOffset, 3);
            // An override pins the offset at 1.5 whatever the lag. Resetting then gives 3.3,
            // derived from the 3-second lag seen during the override.
            s.OverrideTimeOffset(1.5f);
            Assert.Equal(-1.5f, Lag(3f), 3);
            s.ResetTimeOffset();
            Assert.Equal(3.3f, s.timeOffset, 3);

            Assert.Equal(0, s.GetAverageLatency());
            // Lags of 100 and 300 ms give an average of 200, and the byte counts sum to 800.
            Received(s, 100, 500);
            Received(s, 300, 300);
            (int, int, int, int, int) Stats() => (s.GetAverageLatency(), s.GetJitter(), s.GetRecentAverageLatency(), s.GetRecentJitter(), s.GetBytesDownloaded());
            Assert.Equal((200, 150, 200, 150, 800), Stats());
            // Only the recent list and the byte count are cleared: the overall average of 100, 300
            // and 200 stays 200, and the recent figures come from 200 alone.
            s.clearLatencyList();
            s.resetBytes();
            Received(s, 200, 10);
            Assert.Equal((200, 133, 200, 100, 10), Stats());
        }

        [Theory]
        [InlineData(100, "gggg")]
        [InlineData(200, "ooo-")]
        [InlineData(201, "rr--")]
        public void SignalShowsLatencyBand(int latency, string cubes)
        {
            Synced();
            them.syncer.networkStats = new NetworkStats(latency, 0, 0);
            // Sixty-one frames let the signal controller refresh. At 100 ms all four cubes are
            // green; at 200, three orange; past 200, two red. The rest are grey.
            Frames(61);
            Assert.Equal(cubes, string.Concat(them.GetComponentInChildren<SignalController>().signalCubes.Select(c => c.sharedMaterial.name)));
        }

        static void Validate(Component c) => c.GetType().GetMethod("OnValidate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, null);

        [Fact]
        public void NameAndColourGraphicsShowThePlayer()
        {
            var text = Add<TextMeshProUGUI>();
            var tmp = text.gameObject.AddComponent<PlayerNameTMP_Text>();
            var mesh = Add<PlayerNameTextMesh>();
            var renderer = Add<MeshRenderer>();
            var shared = renderer.sharedMaterial = M("body");
            var body = renderer.gameObject.AddComponent<PlayerColorRenderer>();
            var line = Add<LineRenderer>();
            // Setting the start colour leaves an alpha of 0.5 at the start, which the colour-key
            // change below keeps.
            line.startColor = new Color(1f, 1f, 1f, 0.5f);
            var gradient = line.colorGradient;
            gradient.colorKeys = new[] { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.blue, 0.5f), new GradientColorKey(Color.white, 1f) };
            line.colorGradient = gradient;
            var trail = line.gameObject.AddComponent<PlayerColorLineRenderer>();
            foreach (var c in new Component[] { tmp, mesh, body, trail })
            {
                Validate(c);
                ((IPlayerColorGraphic)c).SetColor(Color.red);
                (c as IPlayerNameGraphic)?.SetName("Me");
            }

            Assert.Equal("<color=#FF0000>Me</color>", text.text);
            Assert.Equal(("Me", Color.red), (mesh.GetComponent<TextMesh>().text, mesh.GetComponent<TextMesh>().color));
            // Colouring uses the renderer's own material instance, so the shared material keeps
            // its default colour. The line keeps its start alpha.
            Assert.Equal((Color.red, default(Color), new Color(1f, 0f, 0f, 0.5f)), (renderer.material.color, shared.color, line.startColor));
            // The middle key turns red, and its alpha 0.75 lies between the start's 0.5 and the
            // opaque end.
            Assert.Equal(new Color(1f, 0f, 0f, 0.75f), line.colorGradient.Evaluate(0.5f));

            // With player colour off, the name is written without the colour tag.
            tmp.applyPlayerColor = false;
            tmp.SetName("You");
            Assert.Equal("You", text.text);
        }

        /// <summary>
        /// Sends a frame as the syncer's owner: the target view id, the GamePlay state, 10, and a
        /// serialized frame. The frame's server time is 0.25 s in the past, and x sets both its
        /// ground position and its single bone.
        /// </summary>
        static void RaiseFrame(NetworkPlayerSyncer s, int view, float x) => PhotonNetwork.RaiseEventAs(s.photonView.Owner.ActorNumber, NetworkPlayerState.FrameEventCode, new object[] { view, (byte)State.GamePlay, 10f,
            new ReplayPlayerFrameHalfJobified(new ReplayPlayerFrameHalf { time = PlayTime.time, serverTime = PhotonNetwork.Time - 0.25, groundPosition = Vector3.right * x, positions = new[] { Vector3.up * x }, rotations = new[] { Quaternion.identity } }).CompleteSerializeJob() }, new RaiseEventOptions());

        [Fact]
        public void FramesTravelBetweenPlayersAndMoveTheRemoteAvatar()
        {
            // A Respawn-tagged object sets where the remote copy's ground position starts.
            var spawn = new GameObject("Spawn") { tag = "Respawn" }.transform;
            spawn.position = new Vector3(3f, 0f, 5f);
            Synced();
            var s = them.syncer;
            Assert.Equal(spawn.position, s.currentTransformState.groundPosition);
            // The local player's own avatar does not render its skater.
            Assert.False(me.syncer.SkaterObject.GetComponent<MeshRenderer>().enabled);

            var sent = new System.Collections.Generic.List<object[]>();
            PhotonNetwork.OthersReceived += e => sent.Add((object[])e.CustomData);
            Transform local = MultiplayerManager.Instance.playerGameplayReference.root;
            // The local root moves every frame for 60 frames, yet only ten distinct positions are
            // sent.
            for (int i = 0; i < 60; i++)
            {
                local.position = Vector3.right * i;
                Frames();
            }
            Assert.Equal(10, sent.Select(c => ReplayPlayerFrameHalfJobified.DeserializeJobified((byte[])c[3], 0).frame.groundPosition).Distinct().Count());
            // Each sent frame carries the local view id, GamePlay and 10.
            Assert.Equal((me.photonView.ViewID, (byte)State.GamePlay, 10f), ((int)sent[9][0], (byte)sent[9][1], (float)sent[9][2]));

            // A frame for another view id is ignored.
            RaiseFrame(s, s.photonView.ViewID + 1, 0f);
            Assert.Equal(0, s.GetFramesCount());
            // Ten frames arrive six frames apart. Three frames after the last, the bone sits at
            // 7.5, between frames 7 and 8, trailing the newest.
            for (int i = 0; i < 10; i++)
            {
                RaiseFrame(s, s.photonView.ViewID, i);
                Frames(6);
            }
            Frames(3);
            Assert.Equal(State.GamePlay, s.currentStateEnum);
            Transform bone = s.transformReference.transforms[0];
            Assert.Equal((7.5f, 7.5f), (MathF.Round(bone.position.x, 2), MathF.Round(bone.position.y, 2)));
            // The 0.25 s server-time lag makes about 250 ms, above the 200 ms red band, giving two
            // red cubes.
            Frames(61);
            Assert.Equal("rr--", string.Concat(them.GetComponentInChildren<SignalController>().signalCubes.Select(c => c.sharedMaterial.name)));

            // Left within a frame, before the avatars' updates; they go at its end.
            var logs = new System.Collections.Generic.List<LogType>();
            Application.logMessageReceived += (m, trace, type) => logs.Add(type);
            // Posted to the synchronization context so the room is left during the next frame.
            System.Threading.SynchronizationContext.Current.Post(_ => PhotonNetwork.LeaveRoom(), null);
            Frames();
            // Both avatars are gone and no exception was logged.
            Assert.Equal((true, 0), (me == null, logs.Count(t => t == LogType.Exception)));
        }

        [Fact]
        public void NewcomerGetsTheFrameOfAnIdlePlayerAtOnce()
        {
            Synced();
            int sent = 0;
            PhotonNetwork.OthersReceived += e => sent++;
            // Entering the map editor sends one frame.
            GameStateMachine.Instance.RequestTransitionTo(typeof(MapEditorGameState));
            Frames();
            Assert.Equal(1, sent);
            // A newcomer triggers one more frame at once, and the force flag is clear again
            // afterwards.
            PhotonNetwork.AddRemotePlayer("Third");
            Frames();
            Assert.Equal((2, false), (sent, me.forceTransformUpdate));

            object[] frame = null;
            PhotonNetwork.OthersReceived += e => frame = (object[])e.CustomData;
            // While paused, the frame sent to a newcomer still carries GamePlay and the moved
            // local root.
            GameStateMachine.Instance.RequestTransitionTo(typeof(PauseState));
            MultiplayerManager.Instance.playerGameplayReference.root.position = Vector3.one;
            PhotonNetwork.AddRemotePlayer("Fourth");
            Frames();
            Assert.Equal((3, (byte)State.GamePlay), (sent, (byte)frame[1]));
            // The newcomer's copy of this player, played by the other player's copy here.
            frame[0] = them.photonView.ViewID;
            // Replayed by Other, that frame shows the skater at the paused position.
            PhotonNetwork.RaiseEventAs(other.ActorNumber, NetworkPlayerState.FrameEventCode, frame, new RaiseEventOptions());
            Frames(2);
            Assert.Equal((true, Vector3.one), (them.syncer.SkaterObject.activeSelf, them.syncer.SkaterObject.transform.position));
        }
    }
}
