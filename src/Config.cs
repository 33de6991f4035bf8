/*
 * Turns each backend endpoint name into a full request address. Each property of the nested PHP
 * class calls Address, which calls BaseURL, which reads the environment. Nothing is cached, so
 * every property access repeats that lookup and builds a new string. No call order or setup is
 * needed.
 */
using System;

/// <summary>
/// Where the game's web backend lives. Every address is the backend's base address followed by
/// "&lt;Endpoint&gt;.php"; the base comes from the environment variable GAME_BACKEND_URL (default
/// http://127.0.0.1:8099/) and is read on each use, so a changed variable takes effect at once.
/// </summary>
public static class Config
{
	/// <summary>
	/// BaseURL is the only reader of this variable's name.
	/// </summary>
	const string BackendVariable = "GAME_BACKEND_URL";
	/// <summary>
	/// Used when the variable is unset or empty. It already ends in a slash, so the check below
	/// leaves it unchanged.
	/// </summary>
	const string DefaultBackend = "http://127.0.0.1:8099/";

	/// <summary>
	/// The properties are grouped by feature, and each passes its own name to Address. A caller
	/// that keeps a returned string keeps the old base even if the variable later changes.
	/// </summary>
	public static class PHP
	{
		// Avatars
		public static string GetAvatar { get { return Address("GetAvatar"); } }
		public static string GetAvatars { get { return Address("GetAvatars"); } }
		public static string PostAvatar { get { return Address("PostAvatar"); } }
		public static string PostAvatarRemove { get { return Address("PostAvatarRemove"); } }
		public static string PostAvatarProfileUpdate { get { return Address("PostAvatarProfileUpdate"); } }
		public static string PostAvatarUpdateColony { get { return Address("PostAvatarUpdateColony"); } }
		public static string PostAvatarUpdateLocation { get { return Address("PostAvatarUpdateLocation"); } }

		// Menus
		public static string GetLatestBuildVersion { get { return Address("GetLatestBuildVersion"); } }
		public static string GetNews { get { return Address("GetNews"); } }

		// Private universes
		public static string GetPrivateUniverse { get { return Address("GetPrivateUniverse"); } }
		public static string GetUniverseInvites { get { return Address("GetUniverseInvites"); } }
		public static string GetPlayerInviteListForUniverse { get { return Address("GetPlayerInviteListForUniverse"); } }
		public static string PostCreatePrivateUniverse { get { return Address("PostCreatePrivateUniverse"); } }
		public static string PostUpdatePrivateUniverse { get { return Address("PostUpdatePrivateUniverse"); } }
		public static string PostDeletePrivateUniverse { get { return Address("PostDeletePrivateUniverse"); } }
		public static string PostInviteToUniverse { get { return Address("PostInviteToUniverse"); } }
		public static string PostUninviteToUniverse { get { return Address("PostUninviteToUniverse"); } }

		// Structures and utilities
		public static string GetStructureObjects { get { return Address("GetStructureObjects"); } }
		public static string GetUtilityObjects { get { return Address("GetUtilityObjects"); } }
		public static string PostStructureObject { get { return Address("PostStructureObject"); } }
		public static string PostStructureObjectUpdate { get { return Address("PostStructureObjectUpdate"); } }
		public static string PostStructureObjectRemove { get { return Address("PostStructureObjectRemove"); } }
		public static string PostStructureFragmentInfo { get { return Address("PostStructureFragmentInfo"); } }

		// Furniture
		public static string GetFurnitureObjects { get { return Address("GetFurnitureObjects"); } }
		public static string PostFurnitureObject { get { return Address("PostFurnitureObject"); } }
		public static string PostFurnitureObjectUpdate { get { return Address("PostFurnitureObjectUpdate"); } }
		public static string PostFurnitureObjectDestroy { get { return Address("PostFurnitureObjectDestroy"); } }

		// Vehicles
		public static string GetVehicles { get { return Address("GetVehicles"); } }
		public static string PostVehicle { get { return Address("PostVehicle"); } }
		public static string PostVehicleUpdate { get { return Address("PostVehicleUpdate"); } }
		public static string PostVehicleRemove { get { return Address("PostVehicleRemove"); } }

		// Pickups
		public static string GetPickupObjects { get { return Address("GetPickupObjects"); } }
		public static string PostPickupObjectUpdate { get { return Address("PostPickupObjectUpdate"); } }
		public static string PostPickupObjectDestroy { get { return Address("PostPickupObjectDestroy"); } }

		/// <summary>
		/// The endpoint text is joined as given, without escaping. With a base of "backend/",
		/// GetNews returns "backend/GetNews.php".
		/// </summary>
		static string Address(string endpoint)
		{
			return BaseURL + endpoint + ".php";
		}
	}

	/// <summary>
	/// The backend's base address, always ending in a slash.
	/// </summary>
	static string BaseURL
	{
		get
		{
			// GetEnvironmentVariable returns null for an unset variable, and IsNullOrEmpty treats
			// that the same as an empty value.
			string url = Environment.GetEnvironmentVariable(BackendVariable);
			if (string.IsNullOrEmpty(url))
			{
				url = DefaultBackend;
			}
			// Address puts the endpoint name straight after the base, so without this slash
			// "backend" and "GetNews" would run together as "backendGetNews.php". Only a missing
			// trailing slash is added. Any other text in the value is kept as it is.
			if (!url.EndsWith("/"))
			{
				url += "/";
			}
			return url;
		}
	}
}
