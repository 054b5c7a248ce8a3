/*
 * Holds the templates for multiplayer chat messages and markers. Messages are looked up by id in
 * availableChatMessages, which UpdateChatMessages fills as a copy of chatMessages. Markers are
 * looked up directly in markers.
 */
using System;
using UnityEngine;

public class MultiplayerInteractionDatabase : MonoBehaviourSingleton<MultiplayerInteractionDatabase>
{
	[Serializable]
	public class ChatMessageTemplate
	{
		public string text;
		public bool localize = true;
		public string animationName;
		public bool hideSpeechBubble;

		/// <summary>
		/// Translated only when localize is set, falling back to the raw text.
		/// </summary>
		public string Text => text.LocalizedIf(localize);
	}

	[Serializable]
	public class ChatMarkerTemplate
	{
		public string prefabPath;
		public string message;
		public bool hasGameModeAttatched;
		public string gameMode;
	}

	public SelectionWheelConfig defaultWheelConfig;
	public ChatMessageTemplate[] chatMessages = new ChatMessageTemplate[0];
	public ChatMarkerTemplate[] markers = new ChatMarkerTemplate[0];

	// A message's id is its position here.
	public ChatMessageTemplate[] availableChatMessages = new ChatMessageTemplate[0];

	public void UpdateChatMessages()
	{
		// Clone copies only the array, so the template objects are shared with chatMessages.
		availableChatMessages = (ChatMessageTemplate[])chatMessages.Clone();
	}

	public ChatMessageTemplate GetMessage(int id)
	{
		// An id out of range gives null instead of throwing.
		return id >= 0 && id < availableChatMessages.Length ? availableChatMessages[id] : null;
	}

	public ChatMarkerTemplate GetMarker(int id)
	{
		return id >= 0 && id < markers.Length ? markers[id] : null;
	}

	public string GetText(int id)
	{
		// An unknown id gives null text.
		return GetMessage(id)?.Text;
	}
}
