using UnityEngine;
using System;
using HighlightingSystem;

// avatar viewer is responsible for controlling the avatar in the avatar editor
// it also interfaces with the avatar settings
public class AvatarViewer : MonoBehaviour
{
    public Transform modelRoot = null;		//the game object that holds the avatar
    public Animator animator = null;		// reference to the avatar's animator
    public UnityEngine.UI.Text namePlateText = null;						   // reference to the name plate
    public PlayerMaterialManager.CharacterParts characterParts = new PlayerMaterialManager.CharacterParts();     // struct that holds references to each body part
    AvatarSettings m_currentSettings = null;     // the current avatar settings
    public bool setCharacterModelOnStart = false;
    public AvatarClass avatarClass;
    public AvatarFaction avatarFaction;

    bool m_init = false;

    /// <summary>
    /// Guarded so that Start, FullUpdate and UpdateFaction can each call it and only the first call
    /// sets up the parts and starts the idle animation.
    /// </summary>
    private void Init()
    {
        if (m_init)
        {
            return;
        }

        m_init = true;

        // initialize character parts
        characterParts.Init();

        // randomize avatar animation
        animator.Play("Idle", 0, UnityEngine.Random.value);
    }

    // set up the avatar
    void Start()
    {
        // Runs even when no models are set on start, so FullUpdate and UpdateFaction later find
        // the parts and animator already set up.
        Init();

        // we don't want to set all the avatar models if we're not using them!
        if (!setCharacterModelOnStart)
        {
            return;
        }

        // create default settings
        m_currentSettings = new AvatarSettings();
        // Start builds its own settings from the inspector faction and class, so SetFactionColor
        // below has non-null settings to colour from.
        m_currentSettings.faction = avatarFaction;

        // update all avatar models
        characterParts.SetBody(AvatarModels.GetBody(avatarClass, 0), AvatarMaterials.GetBody(avatarClass, 0), modelRoot);
        // Each part uses variant 0 of the class, both for the model and for its material.
        characterParts.SetBackPack(AvatarModels.GetBackPack(avatarClass, 0), AvatarMaterials.GetBackPack(avatarClass, 0), modelRoot);
        characterParts.SetLegs(AvatarModels.GetLegs(avatarClass, 0), AvatarMaterials.GetLegs(avatarClass, 0), modelRoot);
        characterParts.SetHelmet(AvatarModels.GetHelmet(avatarClass, 0), AvatarMaterials.GetHelmet(avatarClass, 0), modelRoot);
        characterParts.SetKneePads(AvatarModels.GetKneePads(avatarClass, 0), AvatarMaterials.GetKneePads(avatarClass, 0), modelRoot);
        characterParts.SetShoulderPads(AvatarModels.GetShoulderPads(avatarClass, 0), AvatarMaterials.GetShoulderPads(avatarClass, 0), modelRoot);
        characterParts.SetGloves(AvatarModels.GetGloves(avatarClass, 0), AvatarMaterials.GetGloves(avatarClass, 0), modelRoot);
        // Reverting restores the parts' own materials and then reapplies the faction colours from
        // m_currentSettings.
        RevertMaterial();
    }

    // sets the avatar to match a given set of settings
    public void FullUpdate(AvatarSettings newSettings)
    {
        Init();

        // update stored settings
        m_currentSettings = newSettings;

        // update all avatar models
        characterParts.SetBody(AvatarModels.GetBody(m_currentSettings.avatarClass, 0), AvatarMaterials.GetBody(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetBackPack(AvatarModels.GetBackPack(m_currentSettings.avatarClass, 0), AvatarMaterials.GetBackPack(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetLegs(AvatarModels.GetLegs(m_currentSettings.avatarClass, 0), AvatarMaterials.GetLegs(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetHelmet(AvatarModels.GetHelmet(m_currentSettings.avatarClass, 0), AvatarMaterials.GetHelmet(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetKneePads(AvatarModels.GetKneePads(m_currentSettings.avatarClass, 0), AvatarMaterials.GetKneePads(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetShoulderPads(AvatarModels.GetShoulderPads(m_currentSettings.avatarClass, 0), AvatarMaterials.GetShoulderPads(m_currentSettings.avatarClass, 0), modelRoot);
        characterParts.SetGloves(AvatarModels.GetGloves(m_currentSettings.avatarClass, 0), AvatarMaterials.GetGloves(m_currentSettings.avatarClass, 0), modelRoot);
        // Must come after m_currentSettings is replaced so the colours match the new settings.
        RevertMaterial();
    }

    // updates only the colors of the avatar
    public void SetColors(AvatarSettings newSettings)
    {
        // update stored settings
        m_currentSettings = newSettings;

        // change color of all body parts
        SetFactionColor();
    }

    /// <summary>
    /// Needs m_currentSettings to be set, either by Start with setCharacterModelOnStart or by
    /// FullUpdate or SetColors first.
    /// </summary>
    private void SetFactionColor()
    {
        // change color of all body parts
        characterParts.SetMaterialColors(m_currentSettings);
    }

    public void UpdateFaction(AvatarFaction newFaction)
    {
        Init();

        // Changes the stored settings object in place, so anyone holding the same AvatarSettings
        // sees the new faction.
        m_currentSettings.faction = newFaction;
        SetFactionColor();
    }

    // sets a new animator controller
    public void SetAnimatorController(RuntimeAnimatorController newController)
    {
        // A new controller restarts from its default state, so Idle is played again at a random
        // offset to keep several avatars out of step.
        animator.runtimeAnimatorController = newController;

        // start animation
        animator.Play("Idle", 0, UnityEngine.Random.value);
    }

    //Sets a material to all avatar body parts
    public void SetMaterial(Material newMat)
    {
        characterParts.SetTempMaterial(newMat);
    }

    public void RevertMaterial()
    {
        characterParts.RevertMaterial();
        SetFactionColor();
    }

    /// <summary>
    /// The default colour is all zeros, transparent black, and the 0.25 second fade is used both
    /// for turning on and turning off.
    /// </summary>
    public void SetHighlighterActive(bool value, Color color = new Color())
    {
        Highlighter components = GetComponent<Highlighter>();
        if (components != null)
        {
            if (value)
            {
                components.ConstantOn(color, 0.25f);
            }
            else
            {
                components.ConstantOff(0.25f);
            }
        }
    }

    public void SetNamePlate(string newName)
    {
        if (namePlateText != null)
        {
            namePlateText.text = newName;
        }
    }
}
