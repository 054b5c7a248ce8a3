/*
 * Fills a panel with one room's name, visibility, map name, installed-map flag and player count.
 * Player rows are listed only when the viewed room is a joined Room, whose player dictionary is
 * available; for any other RoomInfo only the count is shown and the list has zero items.
 * ViewInfoFor sets the viewed room and the list's data source, then calls UpdateInfo to rebuild
 * the snapshot and refresh the list.
 */
using Photon.Pun;
using Photon.Realtime;
using System.Linq;
using TMPro;
using UnityEngine;

public class MultiplayerRoomInfo : MonoBehaviourPunCallbacks, IListViewDataSource
{
    public RoomInfo viewedRoom;

    public TMP_Text roomNameText;
    public TMP_Text mapNameText;
    public TMP_Text roomPlayerInfoText;
    public TMP_Text roomTypeText;
    public GameObject mapNotInstalledFlag;

    public MVCListView listView;

    public RectTransform panel;

    private Player[] players;

    /// <summary>
    /// Shows info about a particular room
    /// </summary>
    /// <param name="room">The Room to view</param>
    public void ViewInfoFor(RoomInfo room = null)
    {
        // Callers may pass nothing to view the room currently joined.
        if (room == null)
        {
            room = PhotonNetwork.CurrentRoom;
        }

        viewedRoom = room;

        roomNameText.SetText(room.Name);
        roomTypeText.SetText(room.IsVisible ? "PUBLIC" : "PRIVATE");

        var mapName = room.CustomProperties[MultiplayerManager.MAPNAME_PROP_KEY] as string;

        if (string.IsNullOrEmpty(mapName))
            mapName = "???";

        mapNameText.SetText(mapName);

        var mapID = room.CustomProperties[MultiplayerManager.MAPID_PROP_KEY] as string;

        // The map counts as installed only when an id exists and the level manager knows it, so a
        // missing id also raises the not-installed flag.
        var mapInstalled = !string.IsNullOrEmpty(mapID) && MonoBehaviourSingleton<LevelManager>.Instance.HashToLevelDict.ContainsKey(mapID);

        if (mapNotInstalledFlag != null)
        {
            mapNotInstalledFlag.SetActive(!mapInstalled);
        }

        listView.DataSource = this;

        UpdateInfo();
    }

    public override void OnPlayerLeftRoom(Player otherPlayer)
    {
        // Departures only change the display when the panel shows the room this client is in.
        if(viewedRoom != null && viewedRoom == PhotonNetwork.CurrentRoom)
        {
            UpdateInfo();
        }
    }

    public void UpdateInfo()
    {
        int count;

        if (viewedRoom is Room rm)
        {
            players = rm.Players.OrderBy(kvp => kvp.Key).Select(kvp => kvp.Value).ToArray();
            count = players.Length;
        }
        else
        {
            count = viewedRoom.PlayerCount;
        }

        listView.UpdateList(IndexPath.TopLevel);
        // A MaxPlayers of 0 is shown as "-", e.g. "3 / -"; otherwise e.g. "3 / 8".
        roomPlayerInfoText.SetText($"{count} / {(viewedRoom.MaxPlayers > 0 ? viewedRoom.MaxPlayers.ToString() : "-")}");
    }

    public void ConfigureHeaderView(IndexPath index, MVCListHeaderView itemView)
    {

    }

    public async void ConfigureListItemView(IndexPath index, MVCListItemView itemView)
    {
        var actualIndex = index[0];

        var player = players[actualIndex];

        itemView.SetText($"{player.NickName}{(player.IsMasterClient ? " (Master)" : "")}", true);
    }

    public int GetNumberOfItems(IndexPath index)
    {
        // The players array is only filled for a Room, so other rooms report no rows.
        if(viewedRoom is Room)
        {
            return players.Length;
        }

        return 0;
    }
}
