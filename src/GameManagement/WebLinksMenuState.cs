/*
 * Menu state that shows the state machine's web links menu.
 */
using UnityEngine;

namespace GameManagement
{
	public class WebLinksMenuState : MenuGameState
	{
		protected override GameObject StateObject => StateMachine.WeblinksMenu;
	}
}
