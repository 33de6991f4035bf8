using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class PlayerInviteButton : MonoBehaviour {
	
	#region Variables
	public Image imageIcon;
	public Text textUsername;
	
	protected Callback<AvatarImageLoaded_t> m_AvatarImageLoaded;
	
	public PrivateServerManager serverManager;
	public PlayerInviteInfo playerInfo;
	
	#endregion
	
	#region Loading Icon
	
	/// <summary>
	/// The callback is created on every enable, so icons that load after Set still reach this
	/// button.
	/// </summary>
	private void OnEnable() {
		
		// Set up callback to refresh icon
		m_AvatarImageLoaded = Callback<AvatarImageLoaded_t>.Create (OnAvatarImageLoaded);
	}
	#endregion
	
	#region Methods
	
	// Set
	// Called by parent script to set all the fields on the invite button.
	public void Set(PrivateServerManager manager, PlayerInviteInfo newPlayerInfo) {
		
		serverManager = manager;
		playerInfo = newPlayerInfo;
		textUsername.text = playerInfo.userName;
		SetIcon ();
	}
	
	// SetIcon
	// Called to set the icon of whats in this button.
	private void SetIcon() {
		CSteamID steamID = new CSteamID(playerInfo.userID);
		int imageID = SteamFriends.GetLargeFriendAvatar(steamID);
		uint width;
		uint height;
		
		bool success = SteamUtils.GetImageSize(imageID, out width, out height);
		
		if (success)
		{
			ApplyIcon(imageID, (int)width, (int)height);
		}
	}
	
	// ApplyIcon
	// Applies the texture to the image icon.
	private void ApplyIcon(int imageID, int imageWidth, int imageHeight)
	{
		// The buffer size matches GetImageRGBA: width × height × 4 bytes.
		if (imageWidth > 0 && imageHeight > 0)
		{
			
			byte[] avatarData = new byte[imageWidth * imageHeight * 4];
			bool success = SteamUtils.GetImageRGBA (imageID, avatarData, imageWidth * imageHeight * 4);
			if (success)
			{
				Texture2D tex = new Texture2D (imageWidth, imageHeight, TextureFormat.RGBA32, false, true);
				tex.LoadRawTextureData (avatarData);
				tex.Apply ();
				imageIcon.sprite = Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), new Vector2(0.5f, 0.5f));
				// Flips the image vertically to correct the row order of the raw data. The login
				// icon gets no such flip in this code.
				imageIcon.transform.localScale = new Vector3(1f,-1f,1f);
			}
		}
	}
	
	// OnAvatarImageLoaded
	// Called by steam when the image is completely loaded
	void OnAvatarImageLoaded(AvatarImageLoaded_t pCallback) {
		// Every button gets every avatar load event, so each one keeps only its own player's
		// image.
		if (playerInfo.userID == pCallback.m_steamID.m_SteamID)
		{
			ApplyIcon(pCallback.m_iImage, pCallback.m_iWide, pCallback.m_iTall);
		}
	}
	
	// OnSelectPlayer
	// Called when button is clicked
	public void OnSelectPlayer() {
		print ("Selected " + playerInfo.userName);
		serverManager.OnSelectPlayer(this);
	}
	#endregion
}
