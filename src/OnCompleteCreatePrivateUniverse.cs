/// <summary>
/// Receives the new private universe once it is created, or null when the creation failed.
/// </summary>
public delegate void OnCompleteCreatePrivateUniverse(PrivateServerInfo info);
