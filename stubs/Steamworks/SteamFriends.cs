// Stand-in for Steamworks.NET's SteamFriends, SteamUser and SteamUtils (the signed-in user, avatars and the
// Steam overlay). Every avatar is the same blank placeholder image; the overlay prints what it would open.
namespace Steamworks
{
	public static class SteamFriends
	{
		// The handle of the placeholder image that stands for every user's avatar.
		internal const int PlaceholderAvatar = 1;

		/// <summary>STEAM_STANDIN_USER, or the OS user name.</summary>
		public static string GetPersonaName()
		{
			return Server.Name;
		}

		public static int GetMediumFriendAvatar(CSteamID steamIDFriend)
		{
			return steamIDFriend.IsValid() ? PlaceholderAvatar : 0;
		}

		public static void ActivateGameOverlay(string pchDialog)
		{
			UnityEngine.Engine.Print("[steam] overlay: " + pchDialog);
		}

		public static void ActivateGameOverlayToWebPage(string pchURL)
		{
			UnityEngine.Engine.Print("[steam] overlay: " + pchURL);
		}

		/// <summary>Prints the launch argument that the invited friend's game starts with to join the lobby.</summary>
		public static void ActivateGameOverlayInviteDialog(CSteamID steamIDLobby)
		{
			UnityEngine.Engine.Print("[steam] invite: +connect_lobby " + steamIDLobby);
		}
	}

	public static class SteamUser
	{
		/// <summary>Derived from the persona name: the same name gives the same id in every process.</summary>
		public static CSteamID GetSteamID()
		{
			return Server.User;
		}
	}

	public static class SteamUtils
	{
		const uint AvatarSize = 64;

		public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
		{
			bool known = iImage == SteamFriends.PlaceholderAvatar;
			pnWidth = known ? AvatarSize : 0;
			pnHeight = known ? AvatarSize : 0;
			return known;
		}

		/// <summary>Fills the buffer with the placeholder: opaque grey, 4 bytes a pixel.</summary>
		public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
		{
			int size = (int)(AvatarSize * AvatarSize * 4);
			if (iImage != SteamFriends.PlaceholderAvatar || nDestBufferSize < size) return false;
			for (int i = 0; i < size; i++) pubDest[i] = (byte)(i % 4 == 3 ? 255 : 128);
			return true;
		}
	}
}
