/// <summary>
/// The success flag reports whether the private universe was deleted.
/// </summary>
public delegate void OnCompleteDeletePrivateUniverse(bool success);
