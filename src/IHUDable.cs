using UnityEngine;

/// <summary>
/// Something the local player's target display (PlayerTargetHUDDisplay) can show while it is
/// aimed at: a name, a subtitle and an owner, an optional health bar and secondary bar, and how it
/// relates to the local player. hudIsValid turns false once the object is gone or should no longer
/// be shown; interactableComponent is what offers the actions for it, or null for none.
/// </summary>
public interface IHUDable
{
	bool hudIsValid { get; }

	string hudName { get; }

	string hudSubtitle { get; }

	string hudOwnerName { get; }

	bool hudShowHealth { get; }

	float hudHealthAmount { get; }

	Relationship hudRelationship { get; }

	bool hudHasSecondary { get; }

	Color hudSecondaryColor { get; }

	float hudSecondaryAmount { get; }

	/// <summary>
	/// Targets that answer true are announced again when tool mode flips while they stay aimed at.
	/// </summary>
	bool refreshOnToolModeChange { get; }

	IInteractable interactableComponent { get; }

	/// <summary>
	/// Called when the display starts showing this target.
	/// </summary>
	void OnActivateHUD();

	/// <summary>
	/// Called when the display stops showing this target.
	/// </summary>
	void OnDeactivateHUD();
}
