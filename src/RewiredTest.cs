/*
 * Logs Rewired input for one player: presses of Jump and Activate, and the two move axes when
 * their magnitude passes 0.1. Start looks up the player by playerId.
 */
using UnityEngine;
using Rewired;

public class RewiredTest : MonoBehaviour
{
	public int playerId;
	private Rewired.Player rewiredPlayer;
	
	public void Start()
	{
		rewiredPlayer = ReInput.players.GetPlayer( playerId );
	}

	public void Update()
	{
		if( rewiredPlayer.GetButtonDown( "Jump" ) )
			print( "Jump!" );
		
		if( rewiredPlayer.GetButtonDown( "Activate" ) )
			print( "Activate!" );
		
		// The 0.1 threshold keeps small axis noise out of the log.
		if( Mathf.Abs( rewiredPlayer.GetAxis( "Move Horizontal" ) ) > 0.1f )
			print( rewiredPlayer.GetAxis( "Move Horizontal" ) );
		
		if( Mathf.Abs( rewiredPlayer.GetAxis( "Move Vertical" ) ) > 0.1f )
			print( rewiredPlayer.GetAxis( "Move Vertical" ) );
	}
}
