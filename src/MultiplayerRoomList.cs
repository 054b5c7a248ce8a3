/*
 * A component with no behaviour of its own.
 */
using UnityEngine;

public class MultiplayerRoomList : MonoBehaviour
{
}
