/*
 * Menu state that adds nothing to the shared menu behaviour.
 */
using SkaterXL.Core;
using SkaterXL.Map;
using UnityEngine;

namespace MapEditor
{
    public class MapEditorMainMenu : MapEditorMenuState
    {
    }
}
