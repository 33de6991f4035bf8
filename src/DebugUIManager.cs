/*
 * Singleton debug canvas that hosts panels for players, creatures and droids. Awake publishes the
 * instance in Me and hides both the canvas and the debug camera, and F12 toggles them. Each spawn
 * method instantiates a panel prefab at the origin, gives it its target and parents it under this
 * canvas. Panels made while the canvas is hidden appear when it is toggled on.
 */
using UnityEngine;

public class DebugUIManager : MonoBehaviour
{
	public static DebugUIManager Me;

	public Camera 					m_debugCamera;
	public PlayerDebugPanel			playerDebugPanelPrefab;
	public CreatureDebugPanel 		creatureDebugPanelPrefab;
	public DroidDebugPanel			droidDebugPanelPrefab;

	Canvas m_canvas;
	//-------------------------------------
	void Awake()
	{
		// Me is set in Awake, so when several instances exist, the last one to wake is the one
		// kept.
		Me = this;
		m_canvas = GetComponent<Canvas>();
		m_debugCamera.enabled = false;
		m_canvas.enabled = false;
	}

	//-------------------------------------
	void Update()
	{
		if (Input.GetKeyDown(KeyCode.F12))
		{
			// Each flag is flipped from its own state, so they stay in step only because Awake
			// disables both.
			m_canvas.enabled 			= !m_canvas.enabled;
			m_debugCamera.enabled 	= !m_debugCamera.enabled;
		}
	}

	//-------------------------------------
	public void SpawnPlayerDebugUIPanel(PlayerHealth health, PlayerControl control)
	{
		PlayerDebugPanel debugPanel 	= Instantiate(playerDebugPanelPrefab, Vector3.zero, Quaternion.identity) as PlayerDebugPanel;
		debugPanel.SetPlayerTargets		(health, control);
		// Passing false keeps the panel's local position, rotation and scale as it is reparented
		// under the canvas.
		debugPanel.transform.SetParent	(transform, false);
	}

	//-------------------------------------
	public void SpawnCreatureDebugUIPanel(CreatureHealth creature)
	{
		CreatureDebugPanel debugPanel	= Instantiate(creatureDebugPanelPrefab, Vector3.zero, Quaternion.identity) as CreatureDebugPanel;
		// The target is assigned before Start runs, so the panel's Start can fill in its texts.
		debugPanel.creatureTarget 		= creature;
		debugPanel.transform.SetParent	(transform, false);
	}

	//-------------------------------------
	public void SpawnDroidDebugUIPanel(RepairDroidController droid)
	{
		DroidDebugPanel debugPanel 	= Instantiate(droidDebugPanelPrefab, Vector3.zero, Quaternion.identity) as DroidDebugPanel;
		debugPanel.droidTarget		= droid;
		debugPanel.transform.SetParent	(transform, false);
	}
}
