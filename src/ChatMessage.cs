/// <summary>
/// Holds one chat message: its id, template, author and target with their names, and send time.
/// </summary>
public class ChatMessage
{
	public ushort messageID;
	public MultiplayerInteractionDatabase.ChatMessageTemplate messageTemplate;
	public NetworkPlayerController author;
	public string authorName;
	public NetworkPlayerController target;
	public string targetName;
	public double sendTime;
}
