/// <summary>
/// Latency, jitter and downloaded byte count for one remote player, refreshed periodically by
/// NetworkPlayerState.
/// </summary>
public struct NetworkStats
{
	public int averageLatency;
	public int jitter;
	public int bytesDownloaded;

	public NetworkStats(int averageLatency, int jitter, int bytesDownloaded)
	{
		this.averageLatency = averageLatency;
		this.jitter = jitter;
		this.bytesDownloaded = bytesDownloaded;
	}
}
