// Stand-in for the maker's sign-in service: no platform here, so signing in gives a DummyUser as the primary user.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BFS.ConsoleManagers.User
{
    public interface IConsoleUser
    {
        string UserID { get; }
        string UserDisplayName { get; }
    }

    public class DummyUser : IConsoleUser
    {
        public string UserID => "0";
        public string UserDisplayName => "Player";
    }

    public class ConsoleUserManager : MonoBehaviourSingletonPersistent<ConsoleUserManager>
    {
        public static event Action<IConsoleUser[]> OnConsoleUsersSignedOut;

        public IConsoleUser PrimaryUser { get; private set; }
        public List<string> BlockedUserIds { get; } = new List<string>();

        public void SignInPrimaryUser(Action<IConsoleUser> onSignedIn = null)
        {
            if (PrimaryUser == null)
            {
                PrimaryUser = new DummyUser();
            }
            onSignedIn?.Invoke(PrimaryUser);
        }

        // Stand-in (host/tests): the user signs out; the primary user is cleared first, then listeners hear of it.
        public void SignOutUser(IConsoleUser user)
        {
            if (user == PrimaryUser)
            {
                PrimaryUser = null;
            }
            OnConsoleUsersSignedOut?.Invoke(new[] { user });
        }

        // No platform dialog: the block is confirmed at once.
        public void ShowBlockUserDialog(IConsoleUser user, string userIdToBlock)
        {
            Debug.Log($"[Platform] {user?.UserDisplayName} blocks user {userIdToBlock}");
            if (!BlockedUserIds.Contains(userIdToBlock))
            {
                BlockedUserIds.Add(userIdToBlock);
            }
        }

        public static void ResetStandIn()
        {
            OnConsoleUsersSignedOut = null;
        }
    }
}

namespace BFS.ConsoleManagers.UserProfileDisplay
{
    using BFS.ConsoleManagers.User;

    public class UserProfileDisplayManager : MonoBehaviourSingletonPersistent<UserProfileDisplayManager>
    {
        // No platform profile page: the request is logged.
        public void ShowUserProfile(IConsoleUser user, string userIdToShow)
        {
            Debug.Log($"[Platform] {user?.UserDisplayName} views the profile of {userIdToShow}");
        }
    }
}
