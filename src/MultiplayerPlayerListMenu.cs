/*
 * Lists the players of the current room for an MVC list view, acting as its data source. The
 * players array is a snapshot of the room's players ordered by dictionary key. It is rebuilt on
 * enable and whenever someone enters or leaves. The list view then pulls the count and each row's
 * text from that snapshot. Selecting a row opens the player info menu through the menu controller,
 * or shows a loading message if that player's controller is not available yet.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Linq;
using TMPro;
using UnityEngine;

public class MultiplayerPlayerListMenu : MonoBehaviourPunCallbacks, IListViewDataSource
{
    public MVCListView listView;

    private Player[] players;

    void Awake()
    {
        listView.DataSource = this;
    }

    public override void OnEnable()
    {
        base.OnEnable();
        // The snapshot is built before the handler is attached, so a selection can never index a
        // stale or unset array.
        UpdateList();
        listView.OnItemSelectedEvent += ListView_OnItemSelectedEvent;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        // Detaching here pairs with OnEnable so repeated enable/disable cycles never register the
        // handler twice.
        listView.OnItemSelectedEvent -= ListView_OnItemSelectedEvent;
    }

    public override void OnPlayerEnteredRoom(Player newPlayer)
    {
        // Players entering and players leaving both trigger a refresh.
        UpdateList();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        UpdateList();
    }

    void Update()
    {
        // Cancel input backs out to the main multiplayer menu.
        if (UnityEngine.EventSystems.MyInputModule.CheckUnusedCancelEvent)
        {
            MultiplayerManager.Instance.menuController.ViewMainMpMenu();
        }
    }

    private void ListView_OnItemSelectedEvent(IndexPath index)
    {
        var actualIndex = index.LastIndex;

        var player = players[actualIndex];

        var controller = MultiplayerManager.Instance.GetPlayerController(player);

        if (controller != null)
        {
            MultiplayerManager.Instance.menuController.ViewPlayerInfoMenu(controller);
        }
        else
        {
            ModIO.UI.MessageSystem.QueueMessage(ModIO.UI.MessageDisplayData.Type.Info, "Loading Player...", 1f);
        }
    }

    public void InviteFriends()
    {
        MultiplayerManager.Instance.ShowInviteUI();
    }

    public void ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView)
    {
        // Shows current over maximum, e.g. 3 players in an 8-slot room gives "3/8".
        itemView.GetObject<TMP_Text>("PlayerCountLabel").SetText($"{players.Length}/{PhotonNetwork.CurrentRoom.MaxPlayers}");
    }

    public void ConfigureListItemView(IndexPath index, MVCListItemView itemView)
    {
        var actualIndex = index.LastIndex;

        var player = players[actualIndex];

        var controller = MultiplayerManager.Instance.GetPlayerController(player);

        // A null controller means the player has joined but the manager has no controller for them
        // yet, so a loading placeholder is shown.
        if(controller != null)
        {
            string nickname = controller.NickName;
            if (MultiplayerManager.Instance.IsBlocked(controller.UserId)) {
                nickname = "[Blocked Player]";
            }

            itemView.SetText($"{nickname}{(controller.IsMasterClient ? " (Master)" : "")}", false);
        }
        else
        {
            if (player.IsMasterClient)
            {
                itemView.SetText($"Loading Master Player...", false);
            }
            else
            {
                itemView.SetText($"Loading Player...", false);
            }
        }
    }

    public int GetNumberOfItems(IndexPath index)
    {
        return players.Length;
    }

    public void UpdateList()
    {
        if (PhotonNetwork.CurrentRoom == null)
        {
            // Resetting to an empty array keeps GetNumberOfItems returning 0 instead of failing
            // when no room exists.
            players = new Player[0];
            if(isActiveAndEnabled)
                MultiplayerManager.Instance.menuController.ViewMainMpMenu();
            return;
        }

        players = PhotonNetwork.CurrentRoom.Players.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value).ToArray();

        // The view is only redrawn while visible; OnEnable rebuilds it anyway on the next show.
        if(isActiveAndEnabled)
            listView.UpdateList();
    }
}
