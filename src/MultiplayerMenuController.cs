/*
 * Switches the multiplayer menu between its panels: main menu, room list, game mode, player list
 * and player info, with the room info panel shown beside them. Each View method deactivates the
 * other panels first and activates its target last, so only one of those panels is visible
 * afterwards. The room info panel is handled apart: ViewRoomInfo either slides it left next to the
 * room list or centres it and hides the list. Other menus reach these methods through
 * MultiplayerManager.Instance.menuController. Enabling the controller resets to the main menu.
 */
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;

public class MultiplayerMenuController : MonoBehaviourPunCallbacks
{
    public MultiplayerMainMenu mainMenu;
    public MultiplayerRoomInfo roomInfo;
    public MultiplayerRoomList roomList;
    public MultiplayerGameModeMenu gameModeMenu;
    public MultiplayerPlayerListMenu playerListMenu;
    public MultiplayerPlayerInfoMenu playerInfoMenu;

    public override void OnEnable()
    {
        base.OnEnable();
        ViewMainMpMenu();
    }

    /// <summary>
    /// Player list, player info and game mode only make sense inside a room, so leaving one while
    /// any of them is visible falls back to the main menu; the room list and main menu are left
    /// alone.
    /// </summary>
    public override void OnLeftRoom()
    {
        if (playerListMenu.isActiveAndEnabled || playerInfoMenu.isActiveAndEnabled || gameModeMenu.isActiveAndEnabled)
        {
            ViewMainMpMenu();
        }
    }

    public void ViewSettings()
    {
        MonoBehaviourSingleton<SettingsMenuController>.Instance.SetCurrentCategory("Multiplayer Settings");
        MonoBehaviourSingleton<GameManagement.GameStateMachine>.Instance.RequestSettingsState();
    }

    public void ViewRoomList()
    {
        mainMenu.gameObject.SetActive(false);
        roomInfo.gameObject.SetActive(false);
        gameModeMenu.gameObject.SetActive(false);
        playerListMenu.gameObject.SetActive(false);
        playerInfoMenu.gameObject.SetActive(false);
        roomList.gameObject.SetActive(true);
    }

    public void ViewMainMpMenu()
    {
        roomList.gameObject.SetActive(false);
        roomInfo.gameObject.SetActive(false);
        gameModeMenu.gameObject.SetActive(false);
        playerListMenu.gameObject.SetActive(false);
        playerInfoMenu.gameObject.SetActive(false);
        mainMenu.gameObject.SetActive(true);
    }

    public void ViewPlayersMenu()
    {
        mainMenu.gameObject.SetActive(false);
        roomList.gameObject.SetActive(false);
        roomInfo.gameObject.SetActive(false);
        gameModeMenu.gameObject.SetActive(false);
        playerInfoMenu.gameObject.SetActive(false);
        playerListMenu.gameObject.SetActive(true);
    }

    public void ViewPlayerInfoMenu(NetworkPlayerController player)
    {
        mainMenu.gameObject.SetActive(false);
        roomList.gameObject.SetActive(false);
        roomInfo.gameObject.SetActive(false);
        gameModeMenu.gameObject.SetActive(false);
        playerListMenu.gameObject.SetActive(false);

        // The player is assigned before activation because the menu's OnEnable reads viewedPlayer
        // to fill its labels.
        playerInfoMenu.viewedPlayer = player;
        // If the menu is already showing another player, toggling it off and on forces OnEnable to
        // run again and redraw for the new player.
        if (playerInfoMenu.isActiveAndEnabled)
        {
            playerInfoMenu.gameObject.SetActive(false);
        }
        playerInfoMenu.gameObject.SetActive(true);
    }

    public void ViewGameModeMenu()
    {
        mainMenu.gameObject.SetActive(false);
        roomList.gameObject.SetActive(false);
        roomInfo.gameObject.SetActive(false);
        playerListMenu.gameObject.SetActive(false);
        playerInfoMenu.gameObject.SetActive(false);
        gameModeMenu.gameObject.SetActive(true);
    }

    public void HideRoomInfo()
    {
        roomInfo.gameObject.SetActive(false);

        // Only restores the main menu when nothing else would be visible, so closing an overlay on
        // the room list keeps the list showing.
        if (!roomList.isActiveAndEnabled && !mainMenu.isActiveAndEnabled)
        {
            mainMenu.gameObject.SetActive(true);
        }
    }

    public void ViewCurrentRoomInfo()
    {
        // Outside a room this silently does nothing; inside one, the info opens in modal (side)
        // layout.
        if (!PhotonNetwork.InRoom) return;

        ViewRoomInfo(PhotonNetwork.CurrentRoom, true);
    }

    public void ViewRoomInfo(RoomInfo room, bool modal)
    {
        // A null room acts as a close request.
        if (room == null)
        {
            HideRoomInfo();
            return;
        }

        roomInfo.gameObject.SetActive(true);

        // Modal moves the panel to x = -660 and keeps the room list visible; non-modal centres it
        // at x = 0 and hides the list, keeping y and z.
        if (modal)
        {
            roomInfo.panel.anchoredPosition3D = new Vector3(-660f, roomInfo.panel.anchoredPosition3D.y, roomInfo.panel.anchoredPosition3D.z);
        }
        else
        {
            roomInfo.panel.anchoredPosition3D = new Vector3(0f, roomInfo.panel.anchoredPosition3D.y, roomInfo.panel.anchoredPosition3D.z);
            roomList.gameObject.SetActive(false);
        }
        roomInfo.ViewInfoFor(room);
    }

    static void NotConnectedError()
    {
        MultiplayerManager.NotConnectedError();
    }
}
