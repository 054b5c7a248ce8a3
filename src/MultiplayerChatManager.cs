/*
 * Runs quick chat for a multiplayer room. A d-pad press opens a four-option wheel, and picking a
 * direction sends a message id to the whole room as a Photon event. Each client that receives the
 * event builds a chat message from the id. The message goes into a capped history that a list view
 * reads, and, unless its template hides it, into a speech bubble loaded through Addressables. Each
 * frame, Update runs the wheel's open and close logic and then a small force simulation that
 * places, stacks and sorts the bubbles. The class can also spawn a networked marker, and removes
 * the one it placed before.
 */
using Cinemachine;
using DG.Tweening;
using GameManagement;
using GameplayEvents;
using ModIO;
using ModIO.UI;
using Photon.Pun;
using Photon.Realtime;
using System;
using System.Collections.Generic;
using TMPro;
using UI;
using UnityEngine;
using SkaterXL.Multiplayer;
using UnityEngine.EventSystems;
using System.Linq;
using SkaterXL.Core;
using UnityEngine.AddressableAssets;
using ExitGames.Client.Photon;
using SkaterXL.Data;
using Input = BFSUtilities.LangInput;

/// <summary>
/// Extends MonoBehaviourPunCallbacks, whose OnEnable registers the object as a PUN callback target.
/// That registration is what delivers raw events to the IOnEventCallback.OnEvent method below, so
/// overrides must keep calling base.OnEnable and base.OnDisable.
/// </summary>
public class MultiplayerChatManager : MonoBehaviourPunCallbacks, IListViewDataSource, IOnEventCallback
{
    private void Awake()
    {
        // The object persists across scene loads, so the chat history and live bubbles carry over.
        // The list canvas starts hidden and is only toggled from Update.
        DontDestroyOnLoad(gameObject);
        chatListCanvas.SetActive(false);
    }

    /// <summary>
    /// Both send methods raise events with this code, and OnEvent only accepts events with it.
    /// Every client in a room has to use the same value.
    /// </summary>
    public static byte ChatMessageEventCode = 1;

    public static float ChatWheelHoldTime = 0.2f;


    public bool IsWheelOpen => dpadController.isActiveAndEnabled;
    /// <summary>
    /// True for about 0.2 s after lastChatOpenTime, which both opening and closing set. Update then
    /// skips open checks, so the press that closed the wheel can't reopen it at once. For example,
    /// after a close at 10.0 s it is still true at 10.15 s and false again at 10.25 s.
    /// </summary>
    public bool HasWheelClosedRecently => Time.unscaledTime - lastChatOpenTime < 0.2001f;

    public AssetReferenceGameObject speechBubblePrefab;

    /// <summary>
    /// AddArrowBubbleForce samples this curve at twice the distance to the arrow target divided by
    /// the bubble's diagonal. A positive value pushes the bubble away from its target and a
    /// negative one pulls it back. The default crosses zero where the distance is a quarter of the
    /// diagonal.
    /// </summary>
    public AnimationCurve arrowBubbleForce = AnimationCurve.Linear(0, 1, 1, -1);
    /// <summary>
    /// AddBubbleBubbleForce samples this curve with the axis gap divided by half the combined
    /// sizes. The default falls from 1 when the centers coincide to 0 when the edges just meet.
    /// </summary>
    public AnimationCurve bubbleBubbleForce = AnimationCurve.Linear(0, 1, 1, 0);

    /// <summary>
    /// The two force factors scale the curve outputs. damping is a per-second fraction of velocity
    /// removed from free-floating bubbles.
    /// </summary>
    public float bbForceFactor, abForceFactor, damping;
    /// <summary>
    /// Keeps free bubbles this far from the canvas edges. It also insets the top-right stack.
    /// </summary>
    public Vector2 canvasMargin = new Vector2(8, 8);

    /// <summary>
    /// Weights the remaining lifetime against viewPortZ when bubble canvases are sorted.
    /// </summary>
    public float timeSortingFactor = 0.05f;


    public override void OnEnable()
    {
        base.OnEnable();
        wheelConfig = MultiplayerInteractionDatabase.Instance.defaultWheelConfig;
        // If another manager is already registered and sits in a loaded scene, this instance
        // destroys its object and never hooks the list view or the wheel selection handler.
        if (MonoBehaviourPunCallbacksSingleton<MultiplayerManager>.Instance.chatManager != null && MonoBehaviourPunCallbacksSingleton<MultiplayerManager>.Instance.chatManager != this)
        {
            // Another registered manager only blocks this one if its object belongs to a valid
            // scene.
            if (MonoBehaviourPunCallbacksSingleton<MultiplayerManager>.Instance.chatManager.gameObject.scene.IsValid())
            {
                Debug.LogError("Multiple ChatManagers!!! Destroying this one");
                Destroy(gameObject);
                return;
            }
        }
        
        // The list view pulls its rows from chatHistory through the IListViewDataSource members at
        // the bottom.
        listView.DataSource = this;
        MultiplayerInteractionDatabase.Instance.UpdateChatMessages();
        dpadController.onSelectedDirection += DpadController_onSelectedDirection;

    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Removing a handler that was never added is a no-op in C#. So this is harmless for an
        // instance that destroyed itself before subscribing.
        dpadController.onSelectedDirection -= DpadController_onSelectedDirection;
    }

    public GameObject chatListCanvas;

    public DpadWheelController dpadController;

    public MVCListView listView;

    public float messageDuration = 30;
    public float fadeOutSpeed = 2f;

    public int maxChatMessages = 32;

    /// <summary>
    /// Oldest message first. OnReceiveMessage trims it to maxChatMessages, and list rows index
    /// straight into it.
    /// </summary>
    List<ChatMessage> chatHistory = new List<ChatMessage>();

    /// <summary>
    /// Live bubble instances in the order they were spawned. They are released with
    /// Addressables.ReleaseInstance when removed, and the ordering decides which bubbles count as
    /// last or newest.
    /// </summary>
    private List<ChatSpeechBubble> chatBubbles = new List<ChatSpeechBubble>();

    private float lastChatOpenTime;

    /// <summary>
    /// Index of the open d-pad set, from 0 to 3, or -1 when the wheel is closed. While it is -1 the
    /// selection handler ignores input.
    /// </summary>
    private int currentSet = -1;

    private SelectionWheelConfig wheelConfig;

    /// <summary>
    /// While this stays near zero, a new message snaps the list to its newest row.
    /// </summary>
    private float scrollMove;

    public float scrollSpeed;

    public double chatVisibleTime;

    private double lastMessageTime = 0;

    private void Update()
    {
        bool allowChat = GameStateMachine.Instance.CurrentState.AllowChat();
        bool show = false;
        // When the state disallows chat, Update returns before UpdateSpeechBubbles runs. Bubbles
        // then neither move nor expire until chat is allowed again.
        if (!allowChat)
        {
            scrollMove = 0;
            show = false;
            CloseChatWheel();
            return;
        }
        else
        {
            if (MonoBehaviourPunCallbacksSingleton<MultiplayerManager>.Instance.InRoom)
            {
                if (dpadController.isActiveAndEnabled)
                {
                    // An open wheel closes on an unconsumed cancel, or 3 s after it was opened.
                    if (MyInputModule.CheckUnusedCancelEvent || (Time.unscaledTime - lastChatOpenTime > 3f))
                    {
                        CloseChatWheel();
                    }
                }
                else if (!HasWheelClosedRecently)
                {
                    CheckForWheelOpenInput();
                }
            }
            else
            {
                if (dpadController.isActiveAndEnabled)
                {
                    CloseChatWheel();
                }
            }

        }

        UpdateSpeechBubbles();

        // A vertical ScrollRect's normalized position of 0 is the bottom, so the list shows its
        // newest entries when it appears.
        if (chatListCanvas.activeSelf != show)
        {
            if (show)
            {
                listView.scrollRect.verticalNormalizedPosition = 0;
            }
            chatListCanvas.SetActive(show);
        }
    }
    void CheckForWheelOpenInput()
    {
        // The index into this array becomes the set index: Up is 0, Down 1, Left 2, Right 3. If
        // several are pressed in the same frame, the first in this order wins.
        int[] actions = { RewiredConsts.Action.DpadUp, RewiredConsts.Action.DpadDown, RewiredConsts.Action.DpadLeft, RewiredConsts.Action.DpadRight };
        for (int i = 0; i < actions.Length; i++)
        {
            if (RewiredInput.PrimaryPlayer.GetButtonDown(actions[i]))
            {
                OpenChatWheel(i);
                return;
            }
        }
    }

    void OpenChatWheel(int i)
    {
        currentSet = i;
        // Set i holds message ids 4i to 4i+3, passed in the same Up, Down, Left, Right order that
        // the selection handler adds as offsets. For example, Left (i = 2) shows ids 8 to 11.
        dpadController.SetTexts(
            MultiplayerInteractionDatabase.Instance.GetMessage(i * 4),
            MultiplayerInteractionDatabase.Instance.GetMessage(i * 4 + 1),
            MultiplayerInteractionDatabase.Instance.GetMessage(i * 4 + 2),
            MultiplayerInteractionDatabase.Instance.GetMessage(i * 4 + 3));
        dpadController.gameObject.SetActive(true);
        lastChatOpenTime = Time.unscaledTime;

    }

    void CloseChatWheel()
    {
        dpadController.gameObject.SetActive(false);
        currentSet = -1;
        // Setting the time on close starts the reopen lockout in HasWheelClosedRecently.
        lastChatOpenTime = Time.unscaledTime;
    }

    void DpadController_onSelectedDirection(DpadDirection dir)
    {
        if (currentSet < 0)
        {
            return;
        }
        // Example: with set 2 open, Right gives 8 + 3 = 11. An unknown direction returns without
        // sending and leaves the wheel open.
        ushort id = (ushort)(currentSet * 4);
        switch (dir)
        {
            case (DpadDirection.Up):
                id += 0;
                break;

            case (DpadDirection.Down):
                id += 1;
                break;

            case (DpadDirection.Left):
                id += 2;
                break;

            case (DpadDirection.Right):
                id += 3;
                break;

            default:
                return;
        }

        SendMessage(id);
        CloseChatWheel();
    }

    public override void OnJoinedRoom()
    {
        MultiplayerInteractionDatabase.Instance.UpdateChatMessages();
    }

    public void SendMessage(ushort id)
    {
        Debug.Log("Sending Message: " + id);
        // ReceiverGroup.All includes the sender, so the local player gets its own message back
        // through OnEvent and sees it in the history and bubbles. The gesture animation plays here
        // directly instead. A bare ushort payload marks an untargeted message.
        PhotonNetwork.RaiseEvent(
            ChatMessageEventCode,
            id, 
            new RaiseEventOptions { Receivers = ReceiverGroup.All },
            SendOptions.SendReliable);
        
        PlayMessageAnimation(id);
    }
    
    private static void PlayMessageAnimation(ushort id)
    {
        var message = MultiplayerInteractionDatabase.Instance.GetMessage(id);
        if (message != null && !string.IsNullOrEmpty(message.animationName))
        {
            PlayerController.Instance.animationController.gestureController.PlayAnimation(message.animationName);
        }
    }

    public void SendTargetedMessage(ushort id, Player targetedPlayer)
    {
        // OnEvent reads element 0 as the ushort id and element 1 as the Player. The order has to
        // match.
        object[] data = { id, targetedPlayer };
        PhotonNetwork.RaiseEvent(
            ChatMessageEventCode,
            data, 
            new RaiseEventOptions { Receivers = ReceiverGroup.All },
            SendOptions.SendReliable);
        
        PlayMessageAnimation(id);
    }

    /// <summary>
    /// Refused while a game mode runs. Otherwise the method works out a ground position,
    /// instantiates the template's prefab over the network, and then destroys the marker this
    /// manager placed before.
    /// </summary>
    public async void PlaceMarker(ushort id)
    {
        if (GameModeInstance.Current != null)
        {
            MessageSystem.QueueMessage(MessageDisplayData.Type.Error, "Can't place Marker while in GameMode");
            return;
        }
        MultiplayerInteractionDatabase.ChatMarkerTemplate template = MultiplayerInteractionDatabase.Instance.GetMarker(id);
        if (template == null)
        {
            Debug.LogError("Ping with id: " + id + " not found!");
            return;
        }

        Vector3 position;
        Quaternion rotation;

        // In pin movement, the marker goes at the pin mover's spawn pose, but only if it found
        // ground.
        if (GameStateMachine.Instance.CurrentState is PinMovementState)
        {
            if (PlayerController.Instance.pinMover.hasGround)
            {
                position = PlayerController.Instance.pinMover.spawnPosition;
                rotation = PlayerController.Instance.pinMover.spawnRotation;
            }
            else
            {
                UISounds.Instance.PlayOneShotTrickFailed();
                return;
            }
        }
        else if (PlayerController.Instance.boardController.boardTransform.gameObject.activeInHierarchy)
        {
            position = PlayerController.Instance.boardController.boardTransform.position;
            rotation = PlayerController.Instance.skaterController.skaterTransform.rotation;
            // The ray only reaches 1 unit below the board. A board higher than that above level
            // geometry fails with the failure sound.
            if (Physics.Raycast(new Ray(position, Vector3.down), out var hit, 1f, LayerUtility.LevelMask))
            {
                position = hit.point;
            }
            else
            {
                UISounds.Instance.PlayOneShotTrickFailed();
                return;
            }
        }
        else
        {
            Debug.LogError("Invalid State to create ping");
            UISounds.Instance.PlayOneShotTrickFailed();
            return;
        }
        if (template.hasGameModeAttatched)
        {
            // Markers that carry a game mode also move the local respawn point to the marker.
            PlayerController.Instance.respawn.SetSpawnPoint(position, rotation, false, Respawn.SpawnPointChangeMethod.Auto);
        }
        // The instantiation data is the template message, then the game mode or null. Code that
        // reads it on the spawned object relies on this order.
        GameObject obj = await PhotonNetwork.Instantiate(template.prefabPath, position, rotation, 0, new object[] { template.message, template.hasGameModeAttatched ? template.gameMode : null });


        // The old marker is destroyed only after the new one exists.
        if (currentPing != null)
        {
            PhotonNetwork.Destroy(currentPing);
        }
        currentPing = obj;
    }

    void IOnEventCallback.OnEvent(EventData photonEvent)
    {
        if (photonEvent.Code == ChatMessageEventCode)
        {
            if (PhotonNetwork.InRoom && photonEvent.Sender > 0)   //Ignore events from Server
            {
                ushort messageID;
                Player target = null;
                // There are two payload shapes: a bare ushort from SendMessage, or an [id, Player]
                // array from SendTargetedMessage.
                if (photonEvent.CustomData is ushort)
                {
                    messageID = (ushort)photonEvent.CustomData;
                }
                else if (photonEvent.CustomData is object[])
                {
                    var arr = (object[])photonEvent.CustomData;
                    messageID = (ushort)arr[0];
                    target = (Player)arr[1];
                }
                else
                {
                    Debug.LogError("Unknown custom data!");
                    return;
                }
                Player Sender = PhotonNetwork.CurrentRoom.GetPlayer(photonEvent.Sender);
                OnReceiveMessage(messageID, Sender, target);
            }
        }
    }

    private void OnReceiveMessage(ushort messageID, Player Sender, Player target = null)
    {
        // Messages from blocked users are logged and then dropped before they reach the history or
        // a bubble.
        bool blocked = MultiplayerManager.Instance.IsBlocked(Sender.UserId);
        Debug.Log("Received Message from " + Sender.NickName + (blocked ? "(blocked): " : ": ") + messageID);
        if (blocked)
        {
            return;
        }
        
        NetworkPlayerController playerController = MultiplayerManager.Instance.GetPlayerController(Sender.ActorNumber);
        NetworkPlayerController targetPlayerController = null;
        if (target != null)
        {
            targetPlayerController = MultiplayerManager.Instance.GetPlayerController(target.ActorNumber);
        }
        // A message is dropped when no controller exists for the sender's actor number. A target
        // without a controller still keeps its name through targetName.
        if(playerController == null)
        {
            return;
        }
        MultiplayerInteractionDatabase.ChatMessageTemplate template = MultiplayerInteractionDatabase.Instance.GetMessage(messageID);
        if (template == null)
        {
            Debug.LogError("No Message with id " + messageID + " found");
            return;
        }

        // authorName is kept as well as the controller, and ConfigureListItemView falls back to it
        // when author is null.
        ChatMessage chatMessage = new ChatMessage
        {
            messageID = messageID,
            messageTemplate = template,
            author = playerController,
            authorName = Sender.NickName,
            target = targetPlayerController,
            targetName = target?.NickName,
            sendTime = PhotonNetwork.Time
        };

        SpawnSpeechBubble(chatMessage);

        chatHistory.Add(chatMessage);

        // Trims from the front. For example, with a cap of 32 and 33 messages, the oldest one is
        // removed.
        if (chatHistory.Count > maxChatMessages)
        {
            chatHistory.RemoveRange(0, chatHistory.Count - maxChatMessages);
        }
        lastMessageTime = PhotonNetwork.Time;

        listView.UpdateList();
        if (Mathf.Abs(scrollMove) < 0.001f)
        {
            listView.scrollRect.verticalNormalizedPosition = 0;
        }
    }

    public async void SpawnSpeechBubble(ChatMessage chatMessage)
    {
        // The bubble is parented to this manager, and ShowMessage runs before the lifetime and
        // neighbor adjustments.
        if (!chatMessage.messageTemplate.hideSpeechBubble)
        {
            GameObject obj = await speechBubblePrefab.InstantiateAsync(transform, false);
            ChatSpeechBubble bubble = obj.GetComponent<ChatSpeechBubble>();
            bubble.ShowMessage(chatMessage);
            // A message aimed at the local player lasts the full messageDuration. Any other lasts
            // half, so 15 s with the default of 30.
            if(chatMessage.target != null && chatMessage.target.IsLocal)
            {
                bubble.endTime = Time.unscaledTime + messageDuration;
            }
            else
            {
                bubble.endTime = Time.unscaledTime + messageDuration / 2;
            }

            // Conversation case, when the local player is the author or the target. Bubbles whose
            // message targeted this message's author are found; older ones that have expired and
            // are already invisible are released. The last one is pinned to the top-right stack
            // and lives as long as the new bubble.
            if (chatMessage.target != null && chatMessage.author != null)
            {
                if (chatMessage.target.IsLocal || chatMessage.author.IsLocal)
                {
                    var messageBubbles = this.chatBubbles.Where(b => b.currentMessage.target == chatMessage.author);

                    ChatSpeechBubble last = messageBubbles.LastOrDefault();
                    if (last != null)
                    {
                        messageBubbles
                            .Take(messageBubbles.Count() - 1)
                            .Where(b => b.endTime < Time.unscaledTime && !b.Visible)
                            .ForEach(b => { this.chatBubbles.Remove(b); Addressables.ReleaseInstance(b.gameObject); });

                        last.endTime = bubble.endTime;
                        last.fixedInTopRight = true;
                    }

                }
            }

            // Cuts short the author's earlier bubbles that are still alive; the new one isn't in
            // the list yet. The last in the list keeps 1/8 of its remaining time, the one before
            // it keeps 1/4, and all older ones expire now. For example, 12 s remaining becomes 1.5
            // s or 3 s.
            List<ChatSpeechBubble> chatBubbles = this.chatBubbles.Where(b => b.currentMessage.author == chatMessage.author && b.endTime > Time.unscaledTime).ToList();
            for (int i = 0; i < chatBubbles.Count; i++)
            {
                if (i == chatBubbles.Count - 1)
                {
                    chatBubbles[i].endTime = Time.unscaledTime + (chatBubbles[i].endTime - Time.unscaledTime) * 0.125f;
                }
                else if (i == chatBubbles.Count - 2)
                {
                    chatBubbles[i].endTime = Time.unscaledTime + (chatBubbles[i].endTime - Time.unscaledTime) * 0.25f;
                }
                else
                {
                    chatBubbles[i].endTime = Time.unscaledTime;
                }
            }

            this.chatBubbles.Add(bubble);
        }
    }

    /// <summary>
    /// Works in four passes over chatBubbles: visibility and despawn, pairwise forces, movement or
    /// stacking, then canvas sort order.
    /// </summary>
    void UpdateSpeechBubbles()
    {
        SetCameraIfNeeded();

        for (int i = 0; i < this.chatBubbles.Count; i++)
        {
            ChatSpeechBubble chatBubble = this.chatBubbles[i];
            bool wasVisible = chatBubble.Visible;
            chatBubble.UpdateTarget(mainCamera);
            bool madeInvisible = (Time.unscaledTime > chatBubble.endTime);

            // check if bubble should despawn
            if (!chatBubble.validTarget && !chatBubble.targetingLocal || madeInvisible)
            {
                // Bubbles fade out first. Once invisible, expired ones are removed and released,
                // while ones that only lack a target keep their object with the canvas disabled,
                // so they can reappear. The i-- keeps the loop from skipping the element shifted
                // into slot i.
                chatBubble.Fadeout(true, fadeOutSpeed);
                if (!chatBubble.Visible)
                {
                    // destroy
                    if (madeInvisible)
                    {
                        // remove and destroy gameobject
                        chatBubbles.RemoveAt(i);
                        i--;
                        Addressables.ReleaseInstance(chatBubble.gameObject);
                    }
                    else
                    {
                        // disable canvas
                        chatBubble.canvas.enabled = false;
                    }
                }
            }
            else
            {
                chatBubble.canvas.enabled = true;
                if (chatBubble.validTarget)
                {
                    chatBubble.UpdateArrowTarget(mainCamera);
                }
                chatBubble.Fadeout(false, fadeOutSpeed);

                if (!wasVisible)
                {
                    // A bubble that becomes visible again starts just above its arrow target, at
                    // 0.6 of its height, so the simulation begins near the speaker.
                    chatBubble.bubblePosition = chatBubble.arrowTarget + Vector3.up * chatBubble.BubbleSize.y * 0.6f;
                }
            }
        }

        // Every bubble feels its arrow force, but only visible pairs push each other. The j > i
        // loop handles each pair once.
        for (int i = 0; i < chatBubbles.Count; i++)
        {
            ChatSpeechBubble bubble = chatBubbles[i];
            AddArrowBubbleForce(bubble);
            if (bubble.Visible)
            {
                for (int j = i + 1; j < chatBubbles.Count; j++)
                {
                    ChatSpeechBubble b = chatBubbles[j];
                    if (b.Visible)
                    {
                        AddBubbleBubbleForce(bubble, b);
                    }
                }
            }
        }

        float offsetLocal = 0f;

        foreach (ChatSpeechBubble b in chatBubbles)
        {
            // Bubbles are stacked in the top-right corner when pinned, when their author spectates
            // the local player or the same player the local player spectates, or when they target
            // the local player but have no valid target.
            if (b.fixedInTopRight
                || (b.currentMessage.author != null && b.currentMessage.author.SpectatedPlayer != null
                    && (b.currentMessage.author.SpectatedPlayer.IsLocal || b.currentMessage.author.SpectatedPlayer == MultiplayerManager.Instance.localPlayer.SpectatedPlayer))
                || !b.validTarget && b.targetingLocal)
            {
                // Eases toward a slot measured from the canvas's top-right corner, with each
                // stacked bubble moved down by the previous heights plus 8. For example, on a
                // 1920x1080 canvas with 200x60 bubbles and an 8-unit margin, the first center is
                // (1812, 1042) and the next is at y 974.
                b.bubblePosition = Vector3.Lerp(b.bubblePosition, (Vector3)(b.CanvasSize - (b.BubbleSize/2f) - canvasMargin) - new Vector3(0, offsetLocal), 10 * Time.unscaledDeltaTime);
                offsetLocal += b.BubbleSize.y + 8;
                b.MoveUiElements(false);
            }
            else
            {
                // Free bubbles move by their velocity and are clamped so the whole bubble stays
                // inside the margins. Damping then scales velocity by 1 - damping*dt; with damping
                // 5 and dt 0.02 that factor is 0.9.
                b.bubblePosition += b.bubbleVelocity * Time.unscaledDeltaTime;
                b.bubblePosition.x = Mathf.Clamp(b.bubblePosition.x, canvasMargin.x + b.BubbleSize.x / 2, b.CanvasSize.x - (canvasMargin.x + b.BubbleSize.x / 2));
                b.bubblePosition.y = Mathf.Clamp(b.bubblePosition.y, canvasMargin.y + b.BubbleSize.y / 2, b.CanvasSize.y - (canvasMargin.y + b.BubbleSize.y / 2));
                b.bubbleVelocity *= Mathf.Clamp01(1 - damping * Time.unscaledDeltaTime);
                b.MoveUiElements(true);
            }
        }
        // Visible bubbles are sorted by ascending key, and a higher sortingOrder draws on top. For
        // live bubbles the key is viewPortZ plus the remaining time times the factor. At equal
        // depth with the default factor, a bubble with 10 s left (+0.5) sorts above one with 2 s
        // left (+0.1).
        int sortingOrder = 0;
        foreach (ChatSpeechBubble b in chatBubbles
            .Where(b => b.Visible)
            .OrderBy(b => b.viewPortZ - (Time.unscaledTime - b.endTime) * timeSortingFactor))
        {
            b.canvas.sortingOrder = sortingOrder;
            sortingOrder++;
        }
    }

    private void AddArrowBubbleForce(ChatSpeechBubble bubble)
    {
        Vector3 diff = bubble.bubblePosition - bubble.arrowTarget;
        // Example: a 200x60 bubble has a diagonal of about 208.8. At 52 units from its target the
        // value is about 0.5, where the default curve gives no force. A zero diff normalizes to
        // zero, so no force acts exactly on the target.
        float normalizedValue = 2 * ((diff.magnitude / bubble.BubbleSize.magnitude));
        float force = arrowBubbleForce.Evaluate(normalizedValue);
        bubble.bubbleVelocity += (diff.normalized * force * abForceFactor * Time.unscaledDeltaTime);
    }

    /// <summary>
    /// Acts only when the centers are closer than 0.6 of the summed sizes on both axes. It then
    /// pushes the two bubbles equally and oppositely along the axis with the larger relative gap.
    /// Example: widths 400 combined with dx 150 (0.375), heights 120 with dy 20 (0.17); the push is
    /// horizontal, with a normalized value of 0.75 and a default force of 0.25.
    /// </summary>
    private void AddBubbleBubbleForce(ChatSpeechBubble a, ChatSpeechBubble b)
    {
        Vector3 diff = a.bubblePosition - b.bubblePosition;
        Vector2 combinedSizes = a.BubbleSize + b.BubbleSize;
        if(Mathf.Abs(diff.x) < 0.6f * combinedSizes.x && Mathf.Abs(diff.y) < 0.6f * combinedSizes.y)
        {
            if(Mathf.Abs(diff.x) / combinedSizes.x > Mathf.Abs(diff.y) / combinedSizes.y)
            {
                float normValue = Mathf.Abs(diff.x) / (0.5f * combinedSizes.x);
                float force = bubbleBubbleForce.Evaluate(normValue);
                float sign = Mathf.Sign(diff.x);
                if(Mathf.Abs(sign) < 0.5f)
                {
                    sign = 1;
                }
                a.bubbleVelocity += new Vector3(sign, 0) * force * bbForceFactor * Time.unscaledDeltaTime;
                b.bubbleVelocity += new Vector3(-sign, 0) * force * bbForceFactor * Time.unscaledDeltaTime;
            }
            else
            {
                float normValue = Mathf.Abs(diff.y) / (0.5f * combinedSizes.y);
                float force = bubbleBubbleForce.Evaluate(normValue);
                float sign = Mathf.Sign(diff.y);
                if (Mathf.Abs(sign) < 0.5f)
                {
                    sign = 1;
                }
                a.bubbleVelocity += new Vector3(0, sign) * force * bbForceFactor * Time.unscaledDeltaTime;
                b.bubbleVelocity += new Vector3(0, -sign) * force * bbForceFactor * Time.unscaledDeltaTime;
            }
        }
    }

    private void SetCameraIfNeeded()
    {
        // Looks up Camera.main again when the cached camera is missing or inactive. If no main
        // camera exists, the old reference stays.
        if(mainCamera == null || !mainCamera.gameObject.activeInHierarchy)
        {
            if(Camera.main != null)
            {
                mainCamera = Camera.main;
            }
        }
    }

    void IListViewDataSource.ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView)
    {

    }

    int IListViewDataSource.GetNumberOfItems(IndexPath index)
    {
        // Returns the history count whatever the index, so the list has a single section.
        return chatHistory.Count;
    }

    void IListViewDataSource.ConfigureListItemView(IndexPath index, MVCListItemView itemView)
    {
        // LastIndex is used directly as the row into chatHistory, whose order is oldest first.
        int idx = index.LastIndex;
        ChatMessage chatMessage = chatHistory[idx];
        TMP_Text text = itemView.GetObject<TMP_Text>("AuthorText");
        if (chatMessage.author != null)
        {
            text.SetText(chatMessage.author.NickName);
        }
        else
        {
            text.SetText(chatMessage.authorName);
        }
        // The id is range-checked against the database array before GetText is called.
        // Out-of-range rows show an error text.
        if (chatMessage.messageID < 0 || chatMessage.messageID >= MultiplayerInteractionDatabase.Instance.availableChatMessages.Length)
        {
            Debug.LogError("Unknown MessageID: " + chatMessage.messageID);
            itemView.SetText("Unknown MessageID: " + chatMessage.messageID, false);
            return;
        }
        itemView.SetText(MultiplayerInteractionDatabase.Instance.GetText(chatMessage.messageID), false);
    }

    /// <summary>
    /// The marker this manager placed last. PlaceMarker destroys it over the network when a new one
    /// is spawned.
    /// </summary>
    GameObject currentPing;

    /// <summary>
    /// Used to project bubble targets. SetCameraIfNeeded refreshes it each bubble update.
    /// </summary>
    private Camera mainCamera;
}
