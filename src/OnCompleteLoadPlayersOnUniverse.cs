using System.Collections.Generic;

/// <summary>
/// Receives the players invited to a universe, or null when loading them failed.
/// </summary>
public delegate void OnCompleteLoadPlayersOnUniverse(List<PlayerInviteInfo> players);
