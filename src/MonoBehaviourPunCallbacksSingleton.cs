/*
 * Photon callback base with a static Instance, set in Awake or else found in the scene.
 */
using Photon.Pun;

public class MonoBehaviourPunCallbacksSingleton<T> : MonoBehaviourPunCallbacks where T : MonoBehaviourPunCallbacks
{
	protected static T m_Instance;

	public static T Instance
	{
		get
		{
			if (m_Instance == null)
			{
				m_Instance = FindObjectOfType<T>();
			}
			return m_Instance;
		}
	}

	protected virtual void Awake()
	{
		m_Instance = this as T;
	}
}
