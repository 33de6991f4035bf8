/// <summary>
/// Receives the player's own private universe, or null when there is none or loading failed.
/// </summary>
public delegate void OnCompleteLoadPrivateServer(PrivateServerInfo info);
