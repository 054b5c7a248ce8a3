/*
 * Singleton holding tutorial components, an exit confirmation object and a flag that is true by
 * default.
 */
using UnityEngine;

public class TutorialManager : MonoBehaviourSingleton<TutorialManager>
{
	public bool isAutoInitialTutorial = true;
	public FootControlTutorial footControlTutorial;
	public TutorialExerciseController exerciseController;
	public GameObject ExitTutorialConfirmation;
}
