namespace UnityEngine.EventSystems
{
	// Sends submit and cancel to the selected object and tells menus about a cancel that no UI
	// handler used.
	public class MyInputModule : BaseInputModule
	{
		private int usedCancelFrame = -1;

		// True when UI cancel went down this frame and nothing used it yet; with this module on the
		// event system the first caller uses it up.
		public static bool CheckUnusedCancelEvent
		{
			get
			{
				if (!ButtonDown(ERMapEditorAction.UI_Cancel))
				{
					return false;
				}
				MyInputModule module = EventSystem.current != null ? EventSystem.current.GetComponent<MyInputModule>() : null;
				if (module == null)
				{
					return true;
				}
				if (module.usedCancelFrame == Time.frameCount)
				{
					return false;
				}
				module.usedCancelFrame = Time.frameCount;
				return true;
			}
		}

		private static bool ButtonDown(ERMapEditorAction action)
		{
			return RewiredInput.PrimaryPlayer != null && RewiredInput.PrimaryPlayer.GetButtonDown((int)action);
		}

		public override void Process()
		{
			GameObject selected = eventSystem.currentSelectedGameObject;
			if (selected == null)
			{
				return;
			}
			if (ButtonDown(ERMapEditorAction.UI_Submit))
			{
				ExecuteEvents.Execute(selected, GetBaseEventData(), ExecuteEvents.submitHandler);
			}
			if (ButtonDown(ERMapEditorAction.UI_Cancel) && usedCancelFrame != Time.frameCount)
			{
				BaseEventData data = GetBaseEventData();
				ExecuteEvents.Execute(selected, data, ExecuteEvents.cancelHandler);
				if (data.used)
				{
					usedCancelFrame = Time.frameCount;
				}
			}
		}
	}
}
