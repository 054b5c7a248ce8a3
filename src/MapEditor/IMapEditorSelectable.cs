/*
 * Anything the map editor can select, exposing a position.
 */
using UnityEngine;

namespace MapEditor
{
    public interface IMapEditorSelectable
    {
        Vector3 position { get; }
    }
}
