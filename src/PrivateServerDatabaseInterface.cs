/*
 * Talks to the web backend for private universes. Each public method stores a completion callback
 * and starts a coroutine that sends a GET request with WWW, waits for it, parses the plain-text
 * reply and invokes the callback. Replies are pipe-separated fields with one record per line, or a
 * single number for invite, create, update and delete. A network error shows a warning and reports
 * null or false, and parse errors are logged. PrivateServerInfo and PlayerInviteInfo carry the
 * parsed records to callers.
 */
using System.Collections.Generic;
using System.Collections;
using System;
using UnityEngine;
using Steamworks;

/// <summary>
/// Holds one universe. The identity fields are public and writable, while the nine option values
/// can only be set through the constructor.
/// </summary>
[Serializable]
public class PrivateServerInfo
{
	public ulong universeID;
	public string universeName;
	public string ownerName;

	/// <summary>
	/// Read from the server reply. PrivateServerButton shows one more than this as the room
	/// capacity.
	/// </summary>
	public int playersInvited;

    //universe options
    public int alienAmount { get; private set; }
    public int alienAttack { get; private set; }
    public int alienHealth { get; private set; }
    public int resourceModifier { get; private set; }
    public int resourceRecharge { get; private set; }
    public int specialDrop { get; private set; }
    public int playerXPModifier { get; private set; }
    public int playerProficiencyModifier { get; private set; }
    public int playerLevelPoints { get; private set; }

    /// <summary>
    /// Arguments map one to one onto the members in declaration order. Each fetch routine below
    /// passes the nine options in the same order it reads them from the reply.
    /// </summary>
    public PrivateServerInfo (ulong id, string name, string owner, int players,
        int alienAmount, int alienAttack, int alienHealth, int resourceModifier, 
        int resourceRecharge, int specialDrop, int playerXPModifier, int playerProficiencyModifier, int playerLevelPoints)
	{
		universeID = id;
		universeName = name;
		ownerName = owner;
		playersInvited = players;
        this.alienAmount = alienAmount;
        this.alienAttack = alienAttack;
        this.alienHealth = alienHealth;
        this.resourceModifier = resourceModifier;
        this.resourceRecharge = resourceRecharge;
        this.specialDrop = specialDrop;
        this.playerXPModifier = playerXPModifier;
        this.playerProficiencyModifier = playerProficiencyModifier;
        this.playerLevelPoints = playerLevelPoints;
    }
}

/// <summary>
/// Identifies an invited user by a 64-bit ID and a display name.
/// </summary>
public class PlayerInviteInfo
{
	public ulong userID;
	public string userName;

	public PlayerInviteInfo(ulong id, string name)
	{
		userID = id;
		userName = name;
	}
	/// <summary>
	/// Takes the raw 64-bit value out of a Steamworks CSteamID, so both constructors store the same
	/// kind of ID.
	/// </summary>
	public PlayerInviteInfo(CSteamID steamID, string name)
	{
		userID = steamID.m_SteamID;
		userName = name;
	}
}

public class PrivateServerDatabaseInterface : MonoBehaviour
{
    /// <summary>
    /// There is one event per request kind, each holding the callback of the latest call. Inside
    /// this class an event acts as a plain delegate field, so the methods below assign with '=' and
    /// replace any earlier subscriber. If a second request of the same kind starts before the first
    /// finishes, both results go to the newer callback.
    /// </summary>
    public event OnCompleteLoadPrivateServer onCompleteLoadPrivateServer;
	public event OnCompleteLoadInvitedServers onCompleteLoadInvitedServers;
	public event OnCompleteLoadPlayersOnUniverse onCompleteLoadPlayersOnUniverse;
	public event OnCompleteUninvitePlayerFromUniverse onCompleteUninvitePlayerFromUniverse;

    public event OnCompleteInviteToUniverse onCompleteInviteToUniverse;
    public event OnCompleteCreatePrivateUniverse onCompleteCreatePrivateUniverse;
    public event OnCompleteUpdatePrivateUniverse onCompleteUpdatePrivateUniverse;
    public event OnCompleteDeletePrivateUniverse onCompleteDeletePrivateUniverse;


	public void GetPrivateUniverse(OnCompleteLoadPrivateServer callback)
	{
		onCompleteLoadPrivateServer = callback;
		// Starts the coroutine by name. The string overload of StartCoroutine takes at most one
		// argument, so the requests that need two IDs pass an IEnumerator instead.
		StartCoroutine("FetchPrivateServerInfo");
	}

    public void GetInvitedUniverseList(OnCompleteLoadInvitedServers callback)
	{
		onCompleteLoadInvitedServers = callback;
		StartCoroutine("FetchInvitedServersInfo");
	}

	public void GetPlayersInvitedToUniverse(ulong universeID, OnCompleteLoadPlayersOnUniverse callback)
	{
		onCompleteLoadPlayersOnUniverse = callback;
		StartCoroutine("FetchPlayersOnUniverse", universeID);
	}

	public void UninvitePlayerToUniverse(ulong universeID, ulong userID, OnCompleteUninvitePlayerFromUniverse callback)
	{
		onCompleteUninvitePlayerFromUniverse = callback;
		// This request needs two IDs, so the IEnumerator is created directly instead of being
		// started by name.
		StartCoroutine(UninvitePlayerToUniverseRoutine(universeID, userID));
	}

    public void SendInviteToUniverse(ulong universeID, ulong userID, OnCompleteInviteToUniverse callback)
    {
        onCompleteInviteToUniverse = callback;
        StartCoroutine(SendInviteRoutine(universeID, userID));
    }

    public void CreatePrivateUniverse(OnCompleteCreatePrivateUniverse callback)
    {
        onCompleteCreatePrivateUniverse = callback;
        StartCoroutine("CreatePrivateServerRoutine");
    }

    public void UpdatePrivateUniverse(ulong universeID, OnCompleteUpdatePrivateUniverse callback)
    {
        onCompleteUpdatePrivateUniverse = callback;
        StartCoroutine("UpdatePrivateServerRoutine", universeID);
    }

    public void DeletePrivateUniverse(ulong universeID, OnCompleteDeletePrivateUniverse callback)
    {
        onCompleteDeletePrivateUniverse = callback;
        StartCoroutine("DeletePrivateServerRoutine", universeID);
    }

    /// <summary>
    /// Loads the universe owned by the current user (UserStats.ID). The callback gets a
    /// PrivateServerInfo, or null on a network error, an empty reply or any parse failure.
    /// </summary>
    IEnumerator FetchPrivateServerInfo()
	{
		string info = null;
		WWW info_get = null;

		string url = Config.PHP.GetPrivateUniverse + "?userOwnerID=" + UserStats.ID;

		print("Fetching Owned Server - " + url);

		info_get = new WWW(url);
		// Yielding a WWW suspends the coroutine until the download finishes, so error and text are
		// complete when read below.
		yield return info_get;

		if (!string.IsNullOrEmpty(info_get.error))
		{
			print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteLoadPrivateServer != null)
                onCompleteLoadPrivateServer(null);
        }
		else
		{
			print("Returned " + info_get.text);
			info = info_get.text;
			// Trim strips white space and line breaks from both ends, so a reply that holds only a
			// newline counts as empty below.
			info = info.Trim();

            // An empty reply reports null without showing a warning, unlike the network-error
            // branch.
            if (info.Length == 0)
            {
                if (onCompleteLoadPrivateServer != null)
                    onCompleteLoadPrivateServer(null);
            }
            else
			{
				// Expected layout is id|name|playersInvited followed by the nine option values in
				// constructor order. This reply has no owner field, so UserStats.Username is used
				// as the owner.
				string[] parms = info.Split('|');
				int idx = 0;

				try
				{
					// ulong.Parse and int.Parse throw on bad text, and reading past the end of
					// parms throws when fields are missing. Both cases land in the catch and
					// report null.
					ulong universeID = ulong.Parse(parms[idx++]);
					string universeName = parms[idx++];
					
					int playersInvited = int.Parse(parms[idx++]);

                    // On failure TryParse writes 0 to the out variable, and the conditional then
                    // picks the default instead. A non-numeric field gives 3 here, 2 for the next
                    // five options and 1 for the last three. Only a non-numeric field falls back
                    // this way; a missing field still throws.
                    int alienAmount = int.TryParse(parms[idx++], out alienAmount) ? alienAmount : 3;
                    int alienAttack = int.TryParse(parms[idx++], out alienAttack) ? alienAttack : 2;
                    int alienHealth = int.TryParse(parms[idx++], out alienHealth) ? alienHealth: 2;
                    int resourceModifier = int.TryParse(parms[idx++], out resourceModifier) ? resourceModifier : 2;
                    int resourceRecharge = int.TryParse(parms[idx++], out resourceRecharge) ? resourceRecharge : 2;
                    int specialDrop = int.TryParse(parms[idx++], out specialDrop) ? specialDrop : 2;
                    int playerXPModifier = int.TryParse(parms[idx++], out playerXPModifier) ? playerXPModifier : 1;
                    int playerProficiencyModifier = int.TryParse(parms[idx++], out playerProficiencyModifier) ? playerProficiencyModifier : 1;
                    int playerLevelPoints = int.TryParse(parms[idx++], out playerLevelPoints) ? playerLevelPoints : 1;

					PrivateServerInfo serverInfo = new PrivateServerInfo(
                        universeID, universeName, UserStats.Username, playersInvited,
                        alienAmount, alienAttack, alienHealth, resourceModifier, resourceRecharge, specialDrop, 
                        playerXPModifier, playerProficiencyModifier, playerLevelPoints);

					if (onCompleteLoadPrivateServer != null)
						onCompleteLoadPrivateServer(serverInfo);
				}
				catch (Exception e)
				{
					Debug.LogError("Error parsing data: " + e);
					if (onCompleteLoadPrivateServer != null)
						onCompleteLoadPrivateServer(null);
				}
			}
		}
	}

    /// <summary>
    /// Loads every universe the current user is invited to, one record per line. Each line is
    /// parsed on its own, and a bad line is logged and skipped. The callback can therefore get a
    /// list shorter than the reply, or even an empty one, while null is kept for network errors and
    /// empty replies.
    /// </summary>
    IEnumerator FetchInvitedServersInfo()
    {
        string info = null;
        WWW info_get = null;

        string url = Config.PHP.GetUniverseInvites + "?userID=" + UserStats.ID;

        print("Fetching Invited Servers - " + url);

        info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
        {
            print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteLoadInvitedServers != null)
                onCompleteLoadInvitedServers(null);
        }
        else
        {
            print("Returned " + info_get.text);
            info = info_get.text;
            info = info.Trim();

            if (info.Length == 0)
            {
                if (onCompleteLoadInvitedServers != null)
                    onCompleteLoadInvitedServers(null);
            }
            else
            {
                // Trim only cleaned the ends of the reply. With CRLF line ends, each line keeps a
                // '\r' on its last field, which int.TryParse accepts as trailing white space.
                // Blank lines are skipped.
                string[] lines = info.Split('\n');
                List<PrivateServerInfo> servers = new List<PrivateServerInfo>();

                for (int i = 0; i < lines.Length; ++i)
                {
                    if (string.IsNullOrEmpty(lines[i]))
                        continue;

                    string[] parms = lines[i].Split('|');

                    // idx advances by one on each read, so the order of the reads below must match
                    // the field order of each line.
                    int idx = 0;

                    try
                    {
                        ulong universeID = ulong.Parse(parms[idx++]);
                        string universeName = parms[idx++];
                        // Unlike the owned-universe reply, each line carries the creator as its
                        // third field, giving id|name|creator|playersInvited followed by the nine
                        // options.
                        string creator = parms[idx++];
                        int playersInvited = int.Parse(parms[idx++]);

                        int alienAmount = int.TryParse(parms[idx++], out alienAmount) ? alienAmount : 3;
                        int alienAttack = int.TryParse(parms[idx++], out alienAttack) ? alienAttack : 2;
                        int alienHealth = int.TryParse(parms[idx++], out alienHealth) ? alienHealth : 2;
                        int resourceModifier = int.TryParse(parms[idx++], out resourceModifier) ? resourceModifier : 2;
                        int resourceRecharge = int.TryParse(parms[idx++], out resourceRecharge) ? resourceRecharge : 2;
                        int specialDrop = int.TryParse(parms[idx++], out specialDrop) ? specialDrop : 2;
                        int playerXPModifier = int.TryParse(parms[idx++], out playerXPModifier) ? playerXPModifier : 1;
                        int playerProficiencyModifier = int.TryParse(parms[idx++], out playerProficiencyModifier) ? playerProficiencyModifier : 1;
                        int playerLevelPoints = int.TryParse(parms[idx++], out playerLevelPoints) ? playerLevelPoints : 1;

                        PrivateServerInfo serverInfo = new PrivateServerInfo(
                            universeID, universeName, creator, playersInvited,
                            alienAmount, alienAttack, alienHealth, resourceModifier, resourceRecharge, specialDrop,
                            playerXPModifier, playerProficiencyModifier, playerLevelPoints);
                        servers.Add(serverInfo);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("Error parsing data: " + e);
                    }
                }
                  

                if (onCompleteLoadInvitedServers != null)
                    onCompleteLoadInvitedServers(servers);
            }
        }
    }

    /// <summary>
    /// Lists the user IDs invited to a universe, one ID per line. Names are not in the reply, so
    /// each entry gets the fixed name "Unknown". A line that fails ulong.Parse, for example "abc",
    /// is logged and dropped.
    /// </summary>
    IEnumerator FetchPlayersOnUniverse(ulong universeID)
	{
		string info = null;
		WWW info_get = null;

		string url = Config.PHP.GetPlayerInviteListForUniverse + "?universeID=" + universeID;

		print("Fetching Invited Players - " + url);

		info_get = new WWW(url);
		yield return info_get;

		if (!string.IsNullOrEmpty(info_get.error))
		{
			print("There was an error: " + info_get.error);
			MainMenu.Me.ShowWarning("There was a network error. Please try again.");

			if (onCompleteLoadPlayersOnUniverse != null)
				onCompleteLoadPlayersOnUniverse(null);
		}
		else
		{
			print("Returned " + info_get.text);
			info = info_get.text;
			info = info.Trim();

			if (info.Length == 0)
			{
				if (onCompleteLoadPlayersOnUniverse != null)
					onCompleteLoadPlayersOnUniverse(null);
			}
			else
			{
				string[] lines = info.Split('\n');
				List<PlayerInviteInfo> players = new List<PlayerInviteInfo>();

				for (int i = 0; i < lines.Length; ++i)
				{
					if (string.IsNullOrEmpty(lines[i]))
						continue;

					try
					{
						PlayerInviteInfo playerInfo = new PlayerInviteInfo(ulong.Parse(lines[i]), "Unknown");
						players.Add(playerInfo);
					}
					catch (Exception e)
					{
						Debug.LogError("Error parsing data: " + e);
					}
				}


				if (onCompleteLoadPlayersOnUniverse != null)
					onCompleteLoadPlayersOnUniverse(players);
			}
		}
	}

	/// <summary>
	/// Removes one user's invite, then parses the reply the same way as FetchPlayersOnUniverse. The
	/// callback gets the reply's ID lines as PlayerInviteInfo entries, or null on a network error
	/// or an empty reply.
	/// </summary>
	IEnumerator UninvitePlayerToUniverseRoutine(ulong universeID, ulong userID)
	{
		string info = null;
		WWW info_get = null;

		string url = Config.PHP.PostUninviteToUniverse + "?universeID=" + universeID + "&userID=" + userID;

		print("Uninviting Player - " + url);

		info_get = new WWW(url);
		yield return info_get;

		if (!string.IsNullOrEmpty(info_get.error))
		{
			print("There was an error: " + info_get.error);
			MainMenu.Me.ShowWarning("There was a network error. Please try again.");

			if (onCompleteUninvitePlayerFromUniverse != null)
				onCompleteUninvitePlayerFromUniverse(null);
		}
		else
		{
			print("Returned " + info_get.text);
			info = info_get.text;
			info = info.Trim();

			if (info.Length == 0)
			{
				if (onCompleteUninvitePlayerFromUniverse != null)
					onCompleteUninvitePlayerFromUniverse(null);
			}
			else
			{
				string[] lines = info.Split('\n');
				List<PlayerInviteInfo> players = new List<PlayerInviteInfo>();

				for (int i = 0; i < lines.Length; ++i)
				{
					if (string.IsNullOrEmpty(lines[i]))
						continue;

					try
					{
						PlayerInviteInfo playerInfo = new PlayerInviteInfo(ulong.Parse(lines[i]), "Unknown");
						players.Add(playerInfo);
					}
					catch (Exception e)
					{
						Debug.LogError("Error parsing data: " + e);
					}
				}


				if (onCompleteUninvitePlayerFromUniverse != null)
					onCompleteUninvitePlayerFromUniverse(players);
			}
		}
	}

    /// <summary>
    /// Sends an invite while the loader is shown. No branch returns early, so DismissLoader at the
    /// end closes the loader on both success and failure.
    /// </summary>
    IEnumerator SendInviteRoutine(ulong universeID, ulong userID)
    {
        MainMenu.Me.BringInLoader("Sending Invite");

        string info = null;
        WWW info_get = null;

        // The invited user goes in the inviteeID parameter here, while the uninvite request uses
        // userID.
        string url = Config.PHP.PostInviteToUniverse + "?universeID=" + universeID + "&inviteeID=" + userID;

        print("Sending Invite - " + url);

        info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
        {
            print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteInviteToUniverse != null)
                onCompleteInviteToUniverse(false);
        }
        else
        {
            print("Returned " + info_get.text);
            info = info_get.text;
            info = info.Trim();

            ulong result;
            // The reply must be a whole number. "0" means the user already has an invite and gives
            // false with a warning. Any other number gives true. Text such as "error" gives false
            // with a communication warning.
            if (ulong.TryParse(info, out result))
            {
                bool success = true;
                if (result == 0)
                {
                    success = false;
                    MainMenu.Me.ShowWarning("This user has already received an invite for this universe");
                }

                if (onCompleteInviteToUniverse != null)
                    onCompleteInviteToUniverse(success);
            }
            else
            {
                MainMenu.Me.ShowWarning("There was a error communicating with the server. Please try again.");

                if (onCompleteInviteToUniverse != null)
                    onCompleteInviteToUniverse(false);
            }
        }

        MainMenu.Me.DismissLoader();
    }

    /// <summary>
    /// Creates a universe from the values in UniverseOptionsManager. The creator and universe names
    /// are URL-escaped because they are free text, while the options are integers and are added as
    /// they are.
    /// </summary>
    IEnumerator CreatePrivateServerRoutine()
    {
        
        MainMenu.Me.BringInLoader("Creating Private Universe");

        string info = null;
        WWW info_get = null;

        string url = Config.PHP.PostCreatePrivateUniverse + "?userOwnerID=" + UserStats.ID +
           "&creatorName=" + WWW.EscapeURL(UserStats.Username) +
           "&universeName=" + WWW.EscapeURL(UniverseOptionsManager.UniverseName) +
            "&alienAmount=" + UniverseOptionsManager.AlienAmount +
            "&alienAttack=" + UniverseOptionsManager.AlienAttack +
            "&alienHealth=" + UniverseOptionsManager.AlienHealth +
            "&resourceModifier=" + UniverseOptionsManager.ResourceModifier +
            "&resourceRecharge=" + UniverseOptionsManager.ResourceRecharge +
            "&specialDrop=" + UniverseOptionsManager.SpecialDrop +
            "&playerXPModifier=" + UniverseOptionsManager.PlayerXPModifier +
            "&playerProficiencyModifier=" + UniverseOptionsManager.PlayerProficiencyModifier +
            "&playerLevelPoints=" + UniverseOptionsManager.PlayerLevelPoints;


        print("Creating Private Universe - " + url);

        info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
        {
            print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteCreatePrivateUniverse != null)
                onCompleteCreatePrivateUniverse(null);
        }
        else
        {
            print("Returned " + info_get.text);
            info = info_get.text;
            info = info.Trim();

            ulong universeID;


            // A numeric reply is the new universe's ID. The returned record has 0 invited players,
            // and it reads the option values from UniverseOptionsManager again after the wait
            // instead of reusing the ones sent.
            if(ulong.TryParse(info, out universeID))
            {

                PrivateServerInfo serverInfo = new PrivateServerInfo(universeID, UniverseOptionsManager.UniverseName, UserStats.Username, 0, 
                    UniverseOptionsManager.AlienAmount, UniverseOptionsManager.AlienAttack, UniverseOptionsManager.AlienHealth, UniverseOptionsManager.ResourceModifier,
                    UniverseOptionsManager.ResourceRecharge, UniverseOptionsManager.SpecialDrop, UniverseOptionsManager.PlayerXPModifier, UniverseOptionsManager.PlayerProficiencyModifier,
                    UniverseOptionsManager.PlayerLevelPoints);

                if (onCompleteCreatePrivateUniverse != null)
                    onCompleteCreatePrivateUniverse(serverInfo);
            }
            else
            {
                // Any non-numeric reply is reported as a taken name; the reply text itself is only
                // printed.
                MainMenu.Me.ShowWarning("Universe name is already taken");
                if (onCompleteCreatePrivateUniverse != null)
                    onCompleteCreatePrivateUniverse(null);
            }
        }

        MainMenu.Me.DismissLoader();
    }

    /// <summary>
    /// Sends new option values for an existing universe; the name is not part of this request.
    /// Success means the reply parses as a ulong, and that value is not compared with universeID. A
    /// non-numeric reply gives false without a warning, unlike a network error.
    /// </summary>
    IEnumerator UpdatePrivateServerRoutine(ulong universeID)
    {

        MainMenu.Me.BringInLoader("Updating Private Universe");

        string info = null;
        WWW info_get = null;

        string url = Config.PHP.PostUpdatePrivateUniverse + "?universeID=" + universeID +
            "&alienAmount=" + UniverseOptionsManager.AlienAmount +
            "&alienAttack=" + UniverseOptionsManager.AlienAttack +
            "&alienHealth=" + UniverseOptionsManager.AlienHealth +
            "&resourceModifier=" + UniverseOptionsManager.ResourceModifier +
            "&resourceRecharge=" + UniverseOptionsManager.ResourceRecharge +
            "&specialDrop=" + UniverseOptionsManager.SpecialDrop +
            "&playerXPModifier=" + UniverseOptionsManager.PlayerXPModifier +
            "&playerProficiencyModifier=" + UniverseOptionsManager.PlayerProficiencyModifier +
            "&playerLevelPoints=" + UniverseOptionsManager.PlayerLevelPoints;

        print("Updating Private Universe - " + url);

        info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
        {
            print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteUpdatePrivateUniverse != null)
                onCompleteUpdatePrivateUniverse(false);
        }
        else
        {
            print("Returned " + info_get.text);
            info = info_get.text;
            info = info.Trim();

            ulong returnUniverseID;


            if (ulong.TryParse(info, out returnUniverseID))
            {

                if (onCompleteUpdatePrivateUniverse != null)
                    onCompleteUpdatePrivateUniverse(true);
            }
            else
            {

                if (onCompleteUpdatePrivateUniverse != null)
                    onCompleteUpdatePrivateUniverse(false);
            }
        }

        MainMenu.Me.DismissLoader();
    }

    /// <summary>
    /// Deletes a universe using the same reply rule as the update: any whole-number reply counts as
    /// success and anything else as failure. The loader is dismissed on every path.
    /// </summary>
    IEnumerator DeletePrivateServerRoutine(ulong universeID)
    {
        MainMenu.Me.BringInLoader("Deleting Private Universe");

        string info = null;
        WWW info_get = null;

        string url = Config.PHP.PostDeletePrivateUniverse + "?universeID=" + universeID;

        print("Delete Private Universe - " + url);

        info_get = new WWW(url);
        yield return info_get;

        if (!string.IsNullOrEmpty(info_get.error))
        {
            print("There was an error: " + info_get.error);
            MainMenu.Me.ShowWarning("There was a network error. Please try again.");

            if (onCompleteDeletePrivateUniverse != null)
                onCompleteDeletePrivateUniverse(false);
        }
        else
        {
            print("Returned " + info_get.text);
            info = info_get.text;
            info = info.Trim();

            ulong returnUniverseID;


            if (ulong.TryParse(info, out returnUniverseID))
            {

                if (onCompleteDeletePrivateUniverse != null)
                    onCompleteDeletePrivateUniverse(true);
            }
            else
            {

                if (onCompleteDeletePrivateUniverse != null)
                    onCompleteDeletePrivateUniverse(false);
            }
        }

        MainMenu.Me.DismissLoader();
    }
}
