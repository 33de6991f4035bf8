using System.Collections.Generic;

/// <summary>
/// Receives the universes the player is invited to, or null when loading them failed.
/// </summary>
public delegate void OnCompleteLoadInvitedServers(List<PrivateServerInfo> servers);
