/*
 * Looks up Rewired player 0 on first read once ReInput.players exists and keeps it; Initialized
 * only checks that stored value and never does the lookup itself.
 */
using UnityEngine;

public static class RewiredInput
{
    private static Rewired.Player _primaryPlayer;
    public static Rewired.Player PrimaryPlayer {
        get {
            if (_primaryPlayer == null && Rewired.ReInput.players != null)
            {
                _primaryPlayer = Rewired.ReInput.players.GetPlayer(0);
            }
            return _primaryPlayer;
        }
        set
        {
            _primaryPlayer = value;
        }
    }

    public static bool Initialized => _primaryPlayer != null;
}
