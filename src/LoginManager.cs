/*
 * Signs the player in through Steam. When Steam is initialized and the user ID is valid, it stores
 * the ID and persona name in UserStats, tries to show the large avatar, and reports success to
 * MainMenu; otherwise it shows a single-button quit box. If the avatar is not ready yet, the
 * callback registered in OnEnable applies it once Steam reports it loaded.
 */
using UnityEngine;
using Steamworks;

public class LoginManager : MonoBehaviour
{
	protected Callback<AvatarImageLoaded_t> m_AvatarImageLoaded;

	private void OnEnable() {
		m_AvatarImageLoaded = Callback<AvatarImageLoaded_t>.Create (OnAvatarImageLoaded);
	}

	public void Login() {
		if (SteamManager.Initialized)
		{
			CSteamID user = SteamUser.GetSteamID ();
			
			if (user.IsValid ()) {
				ulong steamID = user.m_SteamID;
				string username = SteamFriends.GetPersonaName();
				UserStats.InitializeUser(steamID, username, false);

				SetIcon(user);

				MainMenu.Me.LoginSuccessful ();
			} else {
				MainMenu.Me.confirmBoxManager.ActivateSingle (MainMenu.Me.gameObject, "ConfirmQuit", "Steam initialization failed. Please launch Osiris: New Dawn through Steam.", "OK");
			}
		}
		else
		{
			MainMenu.Me.confirmBoxManager.ActivateSingle (MainMenu.Me.gameObject, "ConfirmQuit", "Steam initialization failed. Please launch Osiris: New Dawn through Steam.", "OK");
		}
	}

	void SetIcon(CSteamID steamID) {
		int imageID = SteamFriends.GetLargeFriendAvatar(steamID);
		uint width;
		uint height;
		
		bool success = SteamUtils.GetImageSize(imageID, out width, out height);
		
		if (success)
		{
			ApplyIcon(imageID, (int)width, (int)height);
		}
	}

	void ApplyIcon(int imageID, int imageWidth, int imageHeight)
	{
		if (imageWidth > 0 && imageHeight > 0)
		{
			Texture2D tex;
			// Four bytes per pixel for RGBA32, so a 64 by 64 avatar needs 16,384 bytes.
			byte[] avatarData = new byte[imageWidth * imageHeight * 4];
			bool success = SteamUtils.GetImageRGBA (imageID, avatarData, imageWidth * imageHeight * 4);
			if (success)
			{
				tex = new Texture2D (imageWidth, imageHeight, TextureFormat.RGBA32, false, true);
				tex.LoadRawTextureData (avatarData);
				tex.Apply ();
				MainMenu.Me.ApplyPlayerIcon(Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f)));
			}
		}
	}

	void OnAvatarImageLoaded(AvatarImageLoaded_t pCallback) {
		// Steam raises this callback for any user's avatar, so only the image for the signed-in ID
		// is applied.
		if (UserStats.ID == pCallback.m_steamID.m_SteamID)
		{
			ApplyIcon(pCallback.m_iImage, pCallback.m_iWide, pCallback.m_iTall);
		}
	}

}
