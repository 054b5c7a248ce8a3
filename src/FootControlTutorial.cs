/*
 * Holds the controller stick display that the foot control tutorial uses.
 */
using UnityEngine;

public class FootControlTutorial : MonoBehaviour
{
	public TutorialControllerUI tutorialControllerUI;
}
