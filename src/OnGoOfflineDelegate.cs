/// <summary>
/// Parameterless void delegate type; any handler that takes no arguments can subscribe.
/// </summary>
public delegate void OnGoOfflineEvent();
