/*
 * Passes each raised gameplay event to onGPEvent's subscribers, if there are any.
 */
using System;
using SkaterXL.Data;

public class EventManager : MonoBehaviourSingleton<EventManager>
{
	public Action<GPEvent> onGPEvent;

	public void RaiseEvent(GPEvent gpEvent)
	{
		onGPEvent?.Invoke(gpEvent);
	}
}
