/*
 * Exposes a lazily created singleton whose only query returns a jump event built from constant
 * zero, false and PopType.None values.
 */
using System;
using SkaterXL.Data;
using SkaterXL.Core;
using UnityEngine;

[Obsolete("Needed only for StatsMenu Mod to work")]
public class RunManager
{
    [Obsolete("Needed only for StatsMenu Mod to work")]
    private static RunManager _instance;

    [Obsolete("Needed only for StatsMenu Mod to work")]
    public static RunManager Instance
    {
        get
        {
            if (_instance == null)
            {
                // Creation happens on first access, not at type load.
                _instance = new RunManager();
            }
            return _instance;
        }
    }

    [Obsolete("Needed only for StatsMenu Mod to work")]
    public JumpEvent GetLastJumpEvent()
    {
        // Each call allocates a new event, so callers never share one instance.
        return new JumpEvent(
            0f,
            Vector3.zero,
            false,
            PopType.None,
            false,
            Vector3.zero,
            0f
        );
    }
}
