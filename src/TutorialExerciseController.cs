/*
 * Holds a reference to the current tutorial info.
 */
using UnityEngine;

public class TutorialExerciseController : MonoBehaviour
{
	public TutorialInfo currentTutorial;
}
