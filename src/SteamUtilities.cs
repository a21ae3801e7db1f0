using Steamworks;

/// <summary>
/// Steam's client state that the game asks about: whether the Steam overlay is open.
/// </summary>
public class SteamUtilities
{
	private bool overlayActive;
	private Callback<GameOverlayActivated_t> gameOverlayActivated;

	/// <summary>
	/// Registers the callback, so it must be made after SteamAPI.Init.
	/// </summary>
	public SteamUtilities()
	{
		gameOverlayActivated = Callback<GameOverlayActivated_t>.Create(OnGameOverlayActivated);
	}

	public bool IsOverlayActive
	{
		get
		{
			return overlayActive;
		}
	}

	private void OnGameOverlayActivated(GameOverlayActivated_t pCallback)
	{
		overlayActive = pCallback.m_bActive != 0;
	}
}
