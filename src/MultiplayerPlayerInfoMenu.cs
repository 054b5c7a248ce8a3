/*
 * Shows one networked player's details: official name, nickname and a block/unblock button. The
 * controller sets viewedPlayer and then activates the object, so OnEnable fills the labels through
 * UpdateInfo. Each frame, Update polls the player. It returns to the player list when the
 * reference becomes null or cancel input arrives. It rewrites the button and nickname when the
 * blocked state differs from the cached value.
 */
using I2.Loc;
using TMPro;
using UnityEngine;

public class MultiplayerPlayerInfoMenu : MonoBehaviour
{
    public Localize OfficialNameLabelLocalizer;
    public TMP_Text OfficialNameText;
    public TMP_Text NickNameText;

    public MenuButton ShowProfileButton;
    public MenuButton AddFriendButton;
    public MenuButton BlockPlayerButton;
    public MenuButton TeleportButton;

    public NetworkPlayerController viewedPlayer;

    private bool cachedBlockedState;

    void OnEnable()
    {
        UpdateInfo();
    }

    public void UpdateInfo()
    {
        // The label term and profile button text are set before the null check, so they update
        // even when no player is assigned.
        string officialNameKey = "Steam Name";

        OfficialNameLabelLocalizer.SetTerm(officialNameKey);
        ShowProfileButton.SetText("Show Steam Profile", false);

        if(viewedPlayer == null)
        {
            Debug.LogError("viewedPlayer is null!!!");
            return;
        }

        OfficialNameText.SetText(viewedPlayer.Username);
        string nickname = viewedPlayer.NickName;

        // The nickname mask uses the manager's block list by user id, while the button text below
        // reads the player's own IsBlocked.
        if (MultiplayerManager.Instance.IsBlocked(viewedPlayer.UserId))
        {
            nickname = "[Blocked Player]";
        }

        NickNameText.SetText(nickname);
        // The local player cannot block themselves, so the button is hidden for them.
        BlockPlayerButton.gameObject.SetActive(!viewedPlayer.IsLocal);
        AddFriendButton.gameObject.SetActive(false);
        TeleportButton.gameObject.SetActive(false);

        BlockPlayerButton.SetText(viewedPlayer.IsBlocked ? "Unblock Player" : "Block Player", false);

        // Caching lets Update redraw only when the state flips, instead of every frame.
        cachedBlockedState = viewedPlayer.IsBlocked;
    }

    void Update()
    {
        // Unity objects compare equal to null once destroyed, so this also catches a player whose
        // controller was removed.
        if(viewedPlayer == null)
        {
            Debug.Log("Viewed player left the room. Returning to player list");
            MultiplayerManager.Instance.menuController.ViewPlayersMenu();
            return;
        }

        if(viewedPlayer.IsBlocked != cachedBlockedState)
        {
            BlockPlayerButton.SetText(viewedPlayer.IsBlocked ? "Unblock Player" : "Block Player", false);
            NickNameText.SetText(viewedPlayer.IsBlocked ? "[Blocked Player]" : viewedPlayer.NickName);
            cachedBlockedState = viewedPlayer.IsBlocked;
        }

        if (UnityEngine.EventSystems.MyInputModule.CheckUnusedCancelEvent)
        {
            MultiplayerManager.Instance.menuController.ViewPlayersMenu();
        }
    }

    public void ShowProfile()
    {
        BFS.ConsoleManagers.UserProfileDisplay.UserProfileDisplayManager
            .Instance.ShowUserProfile(BFS.ConsoleManagers.User.ConsoleUserManager
            .Instance.PrimaryUser, viewedPlayer.UserId);
    }

    public void AddAsFriend()
    {
    }

    public void BlockPlayer()
    {
        // For an already blocked player this opens their profile rather than a dialog; otherwise
        // the block dialog opens on behalf of the primary console user.
        if(viewedPlayer.IsBlocked)
        {
            ShowProfile();
        }
        else
        {
            BFS.ConsoleManagers.User.ConsoleUserManager
                .Instance.ShowBlockUserDialog(BFS
                .ConsoleManagers.User.ConsoleUserManager
                .Instance.PrimaryUser, viewedPlayer.UserId);
        }
    }
}
