// Stand-in for the Steamworks manager component: there is no Steam client here, so it never initializes.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    public static bool Initialized => false;
}
