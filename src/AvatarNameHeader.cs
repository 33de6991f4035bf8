/*
 * Fills a player header with the local player's name, faction, class, days survived, colony label
 * and credits, and runs a small colony menu used to create a colony or leave the current one.
 * OnEnable doubles as the refresh routine: each colony action calls it afterward, which closes the
 * menu and rewrites every label from PlayerControl.Me. Leaving goes through a confirmation box
 * that is handed this object and the method name OnConfirmLeaveColony.
 */
using UnityEngine;
using UnityEngine.UI;
using OsirisNewDawn.Core;

public class AvatarNameHeader : MonoBehaviour {

	public Text name;
	public Text textDescription;
	public Text textColony;
	public Text textCredits;

	public GameObject colonyMenu;
	public Text textColonyAction;
	public InputField inputColonyName;

	private enum ColonyOption { UPDATE, LEAVE, CREATE };
	private ColonyOption colonyOption { get; set; }
	
	void OnEnable()
	{
		// The menu is closed before the null check so it starts hidden even when no local player
		// exists yet.
		OnDeactivateColonyMenu();

		if (PlayerControl.Me == null)
			return;
		
		this.name.text = PlayerControl.Me.avatarSettings.name;

		this.textDescription.text = OsirisNewDawnCore.Concat(new object[] { "Faction: ", PlayerControl.Me.avatarSettings.faction,
                                                "\nClass: ", PlayerControl.Me.avatarSettings.avatarClass,
		                                        "\nDays Survived: ", PlayerControl.Me.avatarSettings.profile.daysSurvived });

		// A pending invite takes priority over membership; a colonyID of zero means no colony,
		// matching the zero that OnConfirmLeaveColony writes.
		if (PlayerControl.Me.hasColonyInvite)
			this.textColony.text = "Respond to Invite";
		else if (PlayerControl.Me.avatarSettings.colonyID > 0)
		{
			this.textColony.text = PlayerControl.Me.avatarSettings.colonyDisplayName;
		}
		else
			this.textColony.text = "Create";

		this.textCredits.text = OsirisNewDawnCore.Concat((object)"Credits: ", (object)PlayerControl.Me.avatarSettings.profile.credits);
	}

	public void ToggleColonyMenu()
	{
		if (this.colonyMenu.activeSelf)
		{
			this.OnDeactivateColonyMenu();
		}
		else
		{
			this.OnActivateColonyMenu();
		}
	}

	/// <summary>
	/// Chooses the menu action from the player's state; with a pending invite the invite dialog
	/// opens instead and the menu stays closed.
	/// </summary>
	public void OnActivateColonyMenu()
	{
		if (PlayerControl.Me.hasColonyInvite)
		{
			PlayerControl.Me.ActivateRespondToInviteDialog();
			return;
		}

		if (PlayerControl.Me.avatarSettings.colonyID > 0)
		{
			this.inputColonyName.text = PlayerControl.Me.avatarSettings.colonyDisplayName;
			
			if (PlayerControl.Me.avatarSettings.ownsCurrentColony)
				return;

			this.colonyOption = ColonyOption.LEAVE;
			this.inputColonyName.interactable = false;
			this.textColonyAction.text = "Leave Colony";
		}
		else
		{
			this.colonyOption = ColonyOption.CREATE;
			// The default colony name comes from the avatar ID, e.g. ID 42 gives "Colony 42", and
			// the field is locked so that name is the one saved.
			this.inputColonyName.text = OsirisNewDawnCore.Concat((object)"Colony ", (object)PlayerControl.Me.avatarSettings.ID);
			this.inputColonyName.interactable = false;
			this.textColonyAction.text = "Create";
		}

		this.colonyMenu.SetActive(true);
	}

	public void OnDeactivateColonyMenu()
	{
		this.colonyMenu.SetActive(false);
	}

	public void OnActivateColonyOption()
	{
		switch (this.colonyOption)
		{
			case ColonyOption.UPDATE:
				PlayerControl.Me.avatarSettings.colonyName = this.inputColonyName.text;
				break;
			case ColonyOption.LEAVE:
				// Returns without refreshing, because OnConfirmLeaveColony, named here as the
				// callback, performs the leave and the refresh itself.
				PlayerGUI.Me.ActivateConfirmBox(this.gameObject, "OnConfirmLeaveColony", string.Empty, OsirisNewDawnCore.Concat("Are you sure you want to leave ", PlayerControl.Me.avatarSettings.colonyDisplayName, "? You will lose access to all colony owned objects."), "Yes", "No");
				return;
			case ColonyOption.CREATE:
				// The avatar's own ID, cast to uint, becomes the new colony ID.
				PlayerControl.Me.avatarSettings.SetNewColony((uint)PlayerControl.Me.avatarSettings.ID, this.inputColonyName.text);
				PlayerControl.Me.SaveNewPlayerColony();
				break;
		}

		// Re-running OnEnable closes the menu and redraws the labels with the changed colony
		// state.
		this.OnEnable();
	}

	public void OnConfirmLeaveColony()
	{
		PlayerControl.Me.avatarSettings.SetNewColony(0, string.Empty);
		PlayerControl.Me.SaveNewPlayerColony();

		this.OnEnable();
	}
}
