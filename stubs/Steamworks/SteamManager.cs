// Stand-in for the sign-in service's manager component: it is always initialised, and its Update
// delivers the service's pending callbacks (avatar loads), as the real manager does each frame.
// The first use creates one that survives scene loads when the scene has none.
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager s_instance;

	public static bool Initialized
	{
		get
		{
			EnsureInstance();
			return true;
		}
	}

	internal static void EnsureInstance()
	{
		if (s_instance != null) return;
		var go = new GameObject("SteamManager");
		s_instance = go.AddComponent<SteamManager>();
		DontDestroyOnLoad(go);
	}

	void Awake()
	{
		if (s_instance != null && s_instance != this)
		{
			Destroy(gameObject);
			return;
		}
		s_instance = this;
	}

	void Update()
	{
		Steamworks.SteamStandIn.RunCallbacks();
	}
}
