using System.Collections.Generic;
using SkaterXL.Multiplayer;
using UnityEngine;
using UnityEngine.Rendering;

public static class NetworkPlayerUtlity
{
    public static void GetViewedAndCamPlayer(IPlayer thisPlayer, IPlayer targetPlayer, out IPlayer viewedPlayer, out IPlayer camPlayer)
    {
        List<IPlayer> spectateChain;
        GetViewedAndCamPlayer(thisPlayer, targetPlayer, out viewedPlayer, out camPlayer, out spectateChain);
    }
    
    /// <summary>
    /// Finds the players who's data will be used for a viewing player and the player
    /// it is spectating.
    /// </summary>
    /// <param name="thisPlayer">The localplayer or replay main character</param>
    /// <param name="targetPlayer">The player that thisPlayer is spectating or null if replay</param>
    /// <param name="viewedPlayer">The player who's model and statistics shall be used as of now inclusive own character</param>
    /// <param name="camPlayer">The player who's camera shall be used as of now inclusive own camera</param>
    public static void GetViewedAndCamPlayer(IPlayer thisPlayer, IPlayer targetPlayer, out IPlayer viewedPlayer, out IPlayer camPlayer, out List<IPlayer> spectateChain)
    {
        // Always returns an empty chain, and both viewed and camera player are targetPlayer
        // itself.
        spectateChain = new List<IPlayer>();

        camPlayer = targetPlayer;
        viewedPlayer = targetPlayer;
    }
}
