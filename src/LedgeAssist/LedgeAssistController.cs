using UnityEngine;

namespace LedgeAssist
{
	public class LedgeAssistController : MonoBehaviour
	{
	}
}
