using UnityEngine;
using Steamworks;

/// <summary>
/// Starts Steam and the game's services. Its Awake runs after the rest of the scene's Awakes and
/// before any Start: Steam is initialised, the scene's SteamPlatform becomes the current platform,
/// and the engine and the multiplayer manager are set up. Steam's callbacks run every frame.
/// </summary>
public class SteamManager : MonoBehaviour
{
	private static bool initialized;

	public static bool Initialized
	{
		get { return initialized; }
	}

	private void Awake()
	{
		initialized = SteamAPI.Init();
		if (!initialized)
		{
			Debug.Log("SteamAPI.Init() failed.");
			return;
		}

		SteamPlatform platform = FindObjectOfType(typeof(SteamPlatform)) as SteamPlatform;
		Platform.Current = platform;
		platform.Initialize();

		GameEngine.Instance.OnSteamInitialized();
		MultiplayerManager.Instance.Initialize();
	}

	private void Update()
	{
		if (initialized)
		{
			SteamAPI.RunCallbacks();
		}
	}
}
