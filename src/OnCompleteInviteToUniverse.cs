/// <summary>
/// The success flag reports whether the invite to the universe was sent.
/// </summary>
public delegate void OnCompleteInviteToUniverse(bool success);
