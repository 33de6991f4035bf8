/// <summary>
/// Completion callback that reports success or failure as a single bool.
/// </summary>
public delegate void OnCompleteUpdatePrivateUniverse(bool success);
