using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Something that offers the local player a menu of actions (PlayerTargetHUDDisplay) once the
/// player is within interactDistance of it. A chosen option's message name is sent to
/// messageObject.
/// </summary>
public interface IInteractable
{
	/// <summary>
	/// The options are offered only within this distance of the target.
	/// </summary>
	float interactDistance { get; }

	List<MenuOption> interactOptions { get; }

	/// <summary>
	/// Receives the chosen option's message.
	/// </summary>
	GameObject messageObject { get; }

	/// <summary>
	/// When true, the target display hides itself while the action menu is open.
	/// </summary>
	bool hudHideOnInteract { get; }

	/// <summary>
	/// Called when the action menu for this object opens.
	/// </summary>
	void OnActivateInteraction();

	/// <summary>
	/// Called when the action menu for this object closes.
	/// </summary>
	void OnDeactivateInteraction();
}
