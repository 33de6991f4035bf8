/*
 * Callback signature that receives the List of PlayerInviteInfo when an uninvite operation
 * completes.
 */
using System.Collections.Generic;

public delegate void OnCompleteUninvitePlayerFromUniverse(List<PlayerInviteInfo> players);
