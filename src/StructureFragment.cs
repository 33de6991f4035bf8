/*
 * One piece of a structure that lives under a StructureObject, keeps its own hit points, and wears
 * one of several FragmentVariation mesh and material sets picked by variantID. Damage, repair and
 * rebuild requests are not applied locally but passed to the parent through UpdateFragmentHealth
 * and RebuildStructureFragment. UpdateHealth, SetRebuild, Destroy and Restore change the local
 * state and switch visibility and collision through SetActive. Initialize caches the highlighter
 * and renderer once and must run before renderer or variation data is used; Start, SetActive,
 * SetVariantType and ShowVariantBlueprint call it. Menu and build entries pair a label with the
 * name of a method on this object, such as RequestRepair, Remove or ShowVariantBlueprint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using HighlightingSystem;

[RequireComponent(typeof(Highlighter))]
public class StructureFragment : MonoBehaviour, IDamageable, ICustomizable, IHUDable, IInteractable {

    /// <summary>
    /// Its IInteractable is what interactableComponent returns outside tool mode; when left null,
    /// normal mode offers no interaction.
    /// </summary>
    public GameObject interactObjectInNormalMode;
    /// <summary>
    /// Indexed by variantID; ActivateInitColor, SetColor and the interaction methods index it
    /// without a range check, so variantID must already be valid when they run.
    /// </summary>
    public FragmentVariation[] fragmentVariations;

    /// <summary>
    /// When set, child objects are switched on and off together with the renderer in SetActive,
    /// ShowVariantBlueprint and HideBlueprint.
    /// </summary>
    public bool turnOffChildrenWhenDestroyed = false;
    public bool showBuildingAsMainTitle = false;
    public bool showBuildingAsSubtitle = true;
    /// <summary>
    /// Put back into the MeshCollider when the fragment is deactivated; the MeshFilter keeps
    /// whatever mesh it had.
    /// </summary>
    public Mesh defaultMesh;
    /// <summary>
    /// Must stay above zero so healthPercentage and ChangeCapToJoint give a fraction; UpdateHealth
    /// clamps hitPoints into 0..maxHitPoints.
    /// </summary>
    public int maxHitPoints = 10;
    public int hitPoints = 10;
    /// <summary>
    /// Palette indices handed to AvatarColors together with the structure's faction; SetColor
    /// stores the packet id here and ResetColors sets all three to 0.
    /// </summary>
    public int primaryColor { get; set; }
    public int secondaryColor { get; set; }
    public int detailColor { get; set; }

    /// <summary>
    /// In the shown code this only keeps isDamaged false.
    /// </summary>
    public bool isBeingFixed = false;

    public int ID;			                                //Unique ID of a StructureFragment (STructre_ID-FragmentPrefabIndex)
    public int variantID;                                        //Variant type of this structure fragment (Preset in the ID of the prefab and also included in all shader variations)
    /// <summary>
    /// Variant index handed to RebuildStructureFragment by ChangeCapToJoint.
    /// </summary>
    public int jointID;                                         //Used for caps to convert them to joint connections

    /// <summary>
    /// Parallel to each variation's activateSpecificObject array: slot i is active only when that
    /// array holds true at index i.
    /// </summary>
    public GameObject[] variantSpecificObject;
    
    private bool m_init = false;

    /// <summary>
    /// Local direction that forward turns into world space through seekTargetTransform.
    /// </summary>
    public Vector3 targetForwardDirection = Vector3.forward;

    /// <summary>
    /// These three flags choose whether the matching target offsets below are read in the parent
    /// structure's space or in this fragment's own space.
    /// </summary>
    public bool useStructureTransformForCenterTarget = false;
    public bool useStructureTransformForSeekTarget = false;
    public bool useStructureTransformForSiteTargets = false;

    /// <summary>
    /// Local-space offsets; the Get...Position methods turn them into world points with the
    /// transform chosen by the flags above.
    /// </summary>
    public Vector3 centerTargetPosition;
    public Vector3 seekTargetPosition;
    public Vector3[] targetPositions;

    public float gizmoSize = 0.25f;

    private Highlighter m_highlighter;
    /// <summary>
    /// Overwritten by Initialize with this GameObject's own Renderer, so any value set in the
    /// inspector is replaced.
    /// </summary>
    public Renderer renderer;
    private StructureObject m_structureObject;
    public StructureObject structureObject {
        get {
            // Unity's overloaded == also treats a destroyed parent as null, so the lookup is
            // repeated; with no parent this stays null and Start returns early.
            if (m_structureObject == null) {
                m_structureObject = GetComponentInParent<StructureObject>();
            }
            return m_structureObject;
        }
    }

    public string displayName {
        get {
            // A living fragment with a valid variant shows either the building name or the
            // variation's name; a destroyed fragment or one with an out-of-range variant falls
            // back to the GameObject's name.
            if (hitPoints > 0 && variantID >= 0 && variantID < fragmentVariations.Length) {
                if (showBuildingAsMainTitle)
                    return structureObject.displayName;
                else
                    return fragmentVariations[variantID].name;
            } else {
                return gameObject.name;
            }
        }
    }
    public float healthPercentage {
        // Example: 7 of 10 hit points gives 0.7.
        get { return (float)hitPoints / (float)maxHitPoints; }
    }
    public Transform centerTargetTransform {
        get { return (useStructureTransformForCenterTarget) ? structureObject.transform : transform; }
    }
    public Transform seekTargetTransform {
        get { return (useStructureTransformForSeekTarget) ? structureObject.transform : transform; }
    }
    public Transform siteTargetTransform {
        get { return (useStructureTransformForSiteTargets) ? structureObject.transform : transform; }
    }
    public Vector3 forward {
        get { return seekTargetTransform.TransformDirection(targetForwardDirection);  }
    }
    public bool hasNoHealth {
        get { return hitPoints <= 0; }
    }
    public bool hasFullHealth {
        get { return hitPoints >= maxHitPoints; }
    }
    public bool isDamaged {
        // True only strictly between 0 and maxHitPoints while no repair is running, e.g. 5 of 10.
        get { return !isBeingFixed && !hasNoHealth && !hasFullHealth; }
    }

    // IHUDable Interface Members and Accessors
    public bool hudIsValid {
        // Unity's overloaded != makes this false once the component is destroyed, even while the
        // HUD still holds the reference.
        get { return this != null; }
    }
    public string hudName {
        get {
            // Tool mode names this fragment; normal mode names the whole structure.
            return PlayerTargetHUDDisplay.Me.toolMode ? displayName : structureObject.worldName;
        }
    }
    public string hudSubtitle {
        get {
            return (PlayerTargetHUDDisplay.Me.toolMode && showBuildingAsSubtitle) ? structureObject.worldName : "Overview";
        }
    }
    public string hudOwnerName {
        get { return structureObject.ownershipString; }
    }
    public bool hudShowHealth {
        get { return true; }
    }
    public float hudHealthAmount {
        // Tool mode shows this fragment's health fraction, normal mode the health of the whole
        // structure.
        get { return PlayerTargetHUDDisplay.Me.toolMode ? healthPercentage : structureObject.overallHealthPercentage; }
    }
    public Relationship hudRelationship {
        get {
            // A controlling player sees the structure as friendly, a player of the same faction as
            // neutral, and anyone else as enemy.
            return structureObject.canControl ? Relationship.FRIENDLY :
                   (structureObject.IsInFaction(UserStats.Faction) ? Relationship.NEUTRAL :
                   Relationship.ENEMY);
        }
    }
    public bool hudHasSecondary {
        get { return PlayerTargetHUDDisplay.Me.toolMode ? false : !structureObject.isUtilityObject; }
    }
    public Color hudSecondaryColor {
        get { return FXManager.Me.energyColor; }
    }
    public float hudSecondaryAmount {
        get { return structureObject.remainingEnergyPercentage; }
    }
    public bool refreshOnToolModeChange {
        get { return true; }
    }

    public IInteractable interactableComponent {
        get {
            // Players who cannot control the structure get nothing; in tool mode the fragment
            // itself handles interaction, otherwise the delegate object does.
            if (structureObject.canControl) {
                if (PlayerTargetHUDDisplay.Me.toolMode) {
                    return this;
                } else {
                    return interactObjectInNormalMode != null ? interactObjectInNormalMode.GetComponent<IInteractable>() : null;
                }
            } else {
                return null;
            }
        }
    }
    public GameObject messageObject {
        get { return gameObject; }
    }
    public List<MenuOption> interactOptions {
        get {
            // The second string of each option is the name of a method on this object, so renaming
            // one of those methods requires changing the string too.
            List<MenuOption> opts = new List<MenuOption>();
            opts.Add(new HoldMenuOption("Repair", "RequestRepair"));
            opts.Add(new MenuOption("Customize", "Customize"));
            // Inflatable domes offer packing up in place of destruction; both routes end in
            // Remove.
            if (structureObject.type == "InflatableDome") {
                opts.Add(new MenuOption("Pack up", "PackUp"));
            } else {
                opts.Add(new MenuOption("Destroy", "Remove"));
            }
            // Offered only when the structure has no colony owner yet and the user belongs to a
            // colony, which here means a ColonyID above zero.
            if (!structureObject.hasColonyOwner && UserStats.ColonyID > 0)
                opts.Add(new MenuOption("Make Public to Colony", "ConvertToColony"));
            return opts;
        }
    }
    public float interactDistance {
        get { return structureObject.interactThreshold; }
    }
    public bool hudHideOnInteract {
        get { return false; }
    }

    #region StructureFragment Methods

    void Initialize() {
        // m_init makes repeated calls harmless, so callers can invoke this before any use of
        // renderer or variation data.
        if ( m_init ) {
            return;
        }

        m_highlighter = GetComponent<Highlighter>();
        // The renderer is cached before the variations run their own Initialize, because
        // FragmentVariation.Initialize reads fragmentInstance.renderer.
        renderer = GetComponent<Renderer>();

        for ( int i = 0; i < fragmentVariations.Length; ++i ) {
            fragmentVariations[i].Initialize( this );
        }

        m_init = true;
    }

    void Start() {
        // Without a parent structure no initialization happens here; SetActive, SetVariantType or
        // ShowVariantBlueprint will still initialize on first use.
        if ( structureObject == null ) {
            return;
        }

        Initialize();

        // In this game mode the serialized variantID is applied to mesh, materials and colours at
        // start.
        if ( MainMenu.CurrentGameMode == GameMode.ONLINE_COLONYDEFENSE ) {
            SetVariantType( variantID );
        }
    }

    public void ActivateInitColor() {
        int mainMaterialID = fragmentVariations[variantID].mainMaterialID;
        // Returns without painting when there is no renderer or the main material index lies
        // beyond the renderer's material array.
        if ( renderer == null || mainMaterialID >= renderer.materials.Length ) {
            return;
        }

        // Renderer.materials gives this renderer its own material instances, so the colours apply
        // to this fragment only; decal and detail share the detail palette entry.
        renderer.materials[mainMaterialID].SetColor( "_Primary", AvatarColors.GetPrimary( structureObject.faction, primaryColor ) );
        renderer.materials[mainMaterialID].SetColor( "_Secondary", AvatarColors.GetSecondary( structureObject.faction, secondaryColor ) );
        renderer.materials[mainMaterialID].SetColor( "_DetailColor", AvatarColors.GetDetail( structureObject.faction, detailColor ) );
        renderer.materials[mainMaterialID].SetColor( "_DecalColor", AvatarColors.GetDetail( structureObject.faction, detailColor ) );
    }

    public void SetColor( ColorPacket colorPkt ) {
        MonoBehaviour.print( "SET COLOR: " + colorPkt.colorType + ", " + colorPkt.id + ", " + colorPkt.color );

        // The packet carries both a palette id, which is stored, and a resolved colour, which is
        // painted; if the guard below returns, neither changes.
        int mainMaterialID = fragmentVariations[variantID].mainMaterialID;
        if ( renderer == null || mainMaterialID >= renderer.materials.Length ) {
            return;
        }


        // A colorType matching none of the three cases changes no colour, but the customize sound
        // still plays.
        switch ( (ColorType)colorPkt.colorType ) {
        case ColorType.Primary:
            primaryColor = colorPkt.id;
            renderer.materials[mainMaterialID].SetColor( "_Primary", colorPkt.color );
            break;
        case ColorType.Secondary:
            secondaryColor = colorPkt.id;
            renderer.materials[mainMaterialID].SetColor( "_Secondary", colorPkt.color );
            break;
        case ColorType.Detail:
            detailColor = colorPkt.id;
            renderer.materials[mainMaterialID].SetColor( "_DetailColor", colorPkt.color );
            renderer.materials[mainMaterialID].SetColor( "_DecalColor", colorPkt.color );
            break;
        }

        //Makes sounds
        if ( structureObject.soundController != null ) {
            structureObject.soundController.OnCustomizeFragment( this );
        }
    }

    public void SetActive( bool value ) {
        // Visibility is handled by layer, renderer and optional children rather than by disabling
        // this GameObject, so the component keeps running while destroyed.
        Initialize();

        if ( value ) {
            // Activation does not re-enable variant-specific objects; SetVariantType decides which
            // of those are shown.
            this.gameObject.layer = LayerMask.NameToLayer( "Structure" );

            if ( renderer != null ) {
                renderer.enabled = true;
            }

            if ( turnOffChildrenWhenDestroyed ) {
                for ( int i = 0; i < transform.childCount; ++i ) {
                    transform.GetChild( i ).gameObject.SetActive( true );
                }
            }
        } else {
            this.gameObject.layer = LayerMask.NameToLayer( "NoCollisionTrigger" );

            if ( renderer != null ) {
                renderer.enabled = false;
            }

            if ( defaultMesh != null ) {
                // Needs a MeshCollider on this object whenever defaultMesh is set.
                this.GetComponent<MeshCollider>().sharedMesh = defaultMesh;
            }

            if ( turnOffChildrenWhenDestroyed ) {
                for ( int i = 0; i < transform.childCount; ++i ) {
                    transform.GetChild( i ).gameObject.SetActive( false );
                }
            }

            //deactivate possible variant specific objects (e.g. electricity strings for extenders)
            for ( int i = 0; i < variantSpecificObject.Length; ++i ) {
                variantSpecificObject[i].SetActive( false );
            }

            // Sent to this object and all its children; DontRequireReceiver avoids an error when
            // none of them handles the message.
            BroadcastMessage( "DestroyFadeObject", SendMessageOptions.DontRequireReceiver );
        }
    }

    /// <returns>true if damage was taken. false otherwise</returns>
    public bool TakeDamage( DamagePacket pkt ) {
        // Damage applies only when the source neither owns the structure as an avatar nor through
        // its colony; otherwise the call returns false.
        if ( !structureObject.IsOwnedByAvatar( pkt.avatarID ) && !structureObject.IsOwnedByColony( pkt.colonyID ) ) {
            TakeDamage( pkt.damage );
            return true;
        }

        return false;
    }

    /// <param name='damageAmount'> positive value </param>
    public void TakeDamage( int damageAmount ) {
        // Local hit points are not changed here; the structure receives a negative delta, e.g. a
        // damage of 3 becomes -3.
        structureObject.UpdateFragmentHealth( ID, -damageAmount );
    }
    public void Customize() {
        PlayerGUI.Me.ActivateCustomizationMenu(this);
    }

    public void Remove() {
        // A destroyed fragment cannot be removed again.
        if ( hasNoHealth ) {
            return;
        }

        // The wording names the whole structure when it goes with this fragment, and a single
        // panel otherwise; the confirm box receives this GameObject and the OnConfirmRemove method
        // name.
        if ( structureObject.isUtilityObject || structureObject.destroyOnLastFragment ) {
            PlayerGUI.Me.ActivateConfirmBox( this.gameObject, "OnConfirmRemove", string.Empty, "Are you sure you want to destroy this " + structureObject.displayName + "?", "Yes", "No" );
        } else {
            PlayerGUI.Me.ActivateConfirmBox( this.gameObject, "OnConfirmRemove", string.Empty, "Are you sure you want to destroy this " + structureObject.displayName + " panel?", "Yes", "No" );
        }
    }

    public void OnConfirmRemove() {
        // Checked again because the fragment may have been destroyed while the confirm box was
        // open.
        if ( hasNoHealth ) {
            return;
        }

        if ( structureObject.type == "InflatableDome" ) {
            // The kit appears one unit above the structure's origin with a random rotation.
            God.Me.SpawnNewItem( "InflatableDomeKit", structureObject.transform.position + Vector3.up * 1.0f, UnityEngine.Random.rotation, 1, 1.0f, string.Empty, false, false );
        }

        // fire and forget
        TakeDamage( maxHitPoints );
    }

    public void ConvertToColony() {
        PlayerGUI.Me.ActivateConfirmBox( this.gameObject, "OnConfirmConvertToColony", string.Empty, "Are you sure you want to make this " + structureObject.displayName + " public? Once it's registered to your current colony, it cannot be changed." , "Yes", "No" );
    }

    public void OnConfirmConvertToColony() {
        structureObject.ConvertToColony( UserStats.ColonyID, UserStats.ColonyName );
    }

    public void PackUp() {
        // The kit is spawned in OnConfirmRemove, so it appears only if the player answers Yes.
        Remove();
    }

    public void RequestRepair() {
        if ( hasNoHealth ) {
            return;
        }

        // A destroyed fragment cannot be repaired; the request passes this GameObject to the
        // weapon controller.
        PlayerWeaponController.Me.RequestRepair( this.gameObject );
    }

    public void Repair( int repairAmount ) {
        // The positive amount is sent to the structure as a health delta; nothing is sent while at
        // zero or full.
        if ( hasNoHealth || hasFullHealth ) { // already dead or already healed, wiating for interaction to finish
            return;
        }

        structureObject.UpdateFragmentHealth( ID, repairAmount );
    }


    public void Rebuild( int variantID, float percentage ) {

        // The parameter hides the variantID field, so the field keeps its value here and changes
        // only when SetVariantType runs.
        if ( variantID < 0 || variantID >= fragmentVariations.Length ) {
            return;
        }

        // Local state is not touched; the structure is asked to rebuild this fragment.
        structureObject.RebuildStructureFragment( ID, variantID, percentage );
        
        //Makes sounds
        if ( structureObject.soundController != null ) {
            structureObject.soundController.OnBuildFragment( this );
        }
    }
    public void ChangeCapToJoint() {
        // Keeps the current health fraction, e.g. 4 of 10 rebuilds the joint at 0.4; jointID is
        // not range-checked here.
        structureObject.RebuildStructureFragment( ID, jointID, (float)hitPoints / maxHitPoints );
    }

    public void UpdateHealth( int amount ) {
        // Example: with maxHitPoints 10, 3 plus -10 clamps to 0 and destroys the fragment, and 9
        // plus 5 clamps to 10.
        hitPoints = Mathf.Clamp( hitPoints + amount, 0, maxHitPoints );

        if ( hitPoints <= 0 ) {
            structureObject.DestroyStructureFragment( this );

            //this needs to be in the same order or else most of the effect gets screwed up
            SetActive( false );
        }
    }

    public void SetRebuild( int variantID, float percentage ) {
        // Colours are reset before SetVariantType so ActivateInitColor paints palette entry 0.
        // Restore must follow SetVariantType, because the HideBlueprint call inside it hides a
        // fragment still at zero health, and Restore then raises hit points and shows it again
        // before the structure is told.
        ResetColors();
        SetVariantType( variantID );
        Restore( percentage );
        structureObject.RepairStructureFragment( this );
    }
    public void ResetColors() {
        primaryColor = 0;
        secondaryColor = 0;
        detailColor = 0;
    }
    public void SetVariantType( int id ) {
        // Out-of-range ids are ignored and leave the fragment unchanged.
        if ( id < 0 || id >= fragmentVariations.Length ) {
            return;
        }

        if ( !m_init ) {
            Initialize();
        }

        if ( fragmentVariations[id].mesh != null ) {
            // A variation without a mesh keeps the current one; when one is set, both a MeshFilter
            // and a MeshCollider are required.
            GetComponent<MeshFilter>().mesh = fragmentVariations[id].mesh;
            GetComponent<MeshCollider>().sharedMesh = fragmentVariations[id].mesh;
        }

        if ( fragmentVariations[id].materials != null && fragmentVariations[id].materials.Length > 0 ) {
            renderer.materials = fragmentVariations[id].materials;
        }

        //deactivate p variant specific objects (e.g. electricity strings for extenders, antennae)
        for ( int i = 0; i < variantSpecificObject.Length; ++i ) {
            // A missing flag array, a shorter array or a false entry all switch the slot off.
            if ( fragmentVariations[id].activateSpecificObject == null || i >= fragmentVariations[id].activateSpecificObject.Length || !fragmentVariations[id].activateSpecificObject[i] ) {
                variantSpecificObject[i].SetActive( false );
            } else {
                variantSpecificObject[i].SetActive( true );
            }
        }

        // Set before ActivateInitColor, which reads the main material index from the variation
        // selected by variantID.
        variantID = id;
        ActivateInitColor();
        HideBlueprint();
    }

    public void Destroy() {
        // Only local: unlike UpdateHealth, this does not report the destruction to the structure.
        hitPoints = 0;
        SetActive( false );
    }

    public void Restore( float percentage ) {
        // Example with maxHitPoints 10: 0.26 rounds 2.6 up to 3, and 0.01 rounds to 0 but is
        // raised to 1, so a restored fragment never has zero health.
        hitPoints = Math.Max( Mathf.RoundToInt( maxHitPoints * percentage ), 1 );
        SetActive( true );
    }

    public void ShowVariantBlueprint( BuildState buildState ) {
        if ( buildState.id < 0 || buildState.id >= fragmentVariations.Length ) {
            return;
        }

        if ( !m_init ) {
            Initialize();
        }

        // Only the visible mesh changes; the collider keeps its current mesh during the preview.
        if ( GetComponent<MeshFilter>() != null ) {
            GetComponent<MeshFilter>().mesh = fragmentVariations[buildState.id].mesh;
        }

        if ( fragmentVariations[buildState.id].materials != null && fragmentVariations[buildState.id].materials.Length > 0 ) {
            // Blueprint materials are used whenever the variant has normal materials, and the loop
            // below tints only slots present in both material lists.
            Material[] newMats = new Material[fragmentVariations[buildState.id].blueprintMaterials.Length];
            for ( int i = 0; i < newMats.Length; ++i ) {
                newMats[i] = fragmentVariations[buildState.id].blueprintMaterials[i];
            }

            renderer.materials = newMats;

            PulseColor pulsator = GetComponent<PulseColor>();
            if ( pulsator != null ) {
                if ( buildState.costIsSatisfied ) {
                    pulsator.colorStart = FXManager.Me.blueprintValidColor;
                    pulsator.colorEnd = FXManager.Me.blueprintValidColor;
                    // For an affordable build, start and end share the valid colour and only the
                    // start alpha is lowered to 0.4, so the pulse varies in transparency.
                    pulsator.colorStart.a = 0.4f;
                    pulsator.SetPulseToOn();
                } else {
                    pulsator.SetPulseOffNoColor();
                }

                // Only slots present in both the normal and the blueprint material lists are
                // tinted, and only when a PulseColor exists; the emission is half the tint.
                for ( int i = 0; i < Mathf.Min( fragmentVariations[buildState.id].materials.Length, newMats.Length ); ++i ) {
                    renderer.materials[i].SetColor( "_Color", (buildState.costIsSatisfied) ? FXManager.Me.blueprintValidColor : FXManager.Me.blueprintInvalidColor );
                    renderer.materials[i].SetColor( "_EmissionColor", (buildState.costIsSatisfied) ? FXManager.Me.blueprintValidColor * 0.5f : FXManager.Me.blueprintInvalidColor * 0.5f );
                }
            }
        }


        // Shown regardless of hit points, so a destroyed fragment can be previewed before it is
        // rebuilt.
        if ( renderer != null ) {
            renderer.enabled = true;
        }

        if ( turnOffChildrenWhenDestroyed ) {
            for ( int i = 0; i < transform.childCount; ++i ) {
                transform.GetChild( i ).gameObject.SetActive( true );
            }
        }

        if ( m_highlighter != null ) {
            // The immediate highlight colour tells at once whether the build cost is met.
            m_highlighter.ConstantOnImmediate( buildState.costIsSatisfied ? FXManager.Me.validColor : FXManager.Me.invalidColor );
        }
    }

    public void HideBlueprint() {
        // The pulse is always stopped; a living fragment gets its real materials back only through
        // SetVariantType.
        if ( GetComponent<PulseColor>() != null ) {
            GetComponent<PulseColor>().SetPulseOffNoColor();
        }

        // if the hitpoints are not 0, it was not destroyed so it exists as an object
        if ( hitPoints <= 0 ) {
            if ( renderer != null ) {
                renderer.enabled = false;
            }

            if ( turnOffChildrenWhenDestroyed ) {
                for ( int i = 0; i < transform.childCount; ++i ) {
                    transform.GetChild( i ).gameObject.SetActive( false );
                }
            }
            if ( m_highlighter != null ) {
                m_highlighter.ConstantOffImmediate();
            }
        }
    }

    #endregion

    #region IHUDable Implementation

    public void OnActivateHUD() {
        // In tool mode this fragment is highlighted on its own, with a fade; outside tool mode the
        // whole structure handles the HUD.
        if ( PlayerTargetHUDDisplay.Me.toolMode ) {
            if ( m_highlighter != null ) {
                m_highlighter.ConstantOn( FXManager.Me.validColor, FXManager.Me.highlightFadeTime );
            }
        } else {
            structureObject.OnActivateHUD();
        }
    }
    
    public void OnDeactivateHUD() {
        if ( PlayerTargetHUDDisplay.Me.toolMode ) {
            if ( m_highlighter != null ) {
                m_highlighter.ConstantOff( FXManager.Me.highlightFadeTime );
            }
        } else {
            structureObject.OnDeactivateHUD();
        }
    }

    #endregion

    #region IInteractable Implementation

    public void OnActivateInteraction() {
        // Without a PulseColor on this object nothing changes. The loop indexes the renderer's
        // material array by the variant's material count, so the renderer needs at least that many
        // materials.
        PulseColor pcolr = GetComponent<PulseColor>();
        if ( pcolr != null ) {
            pcolr.setEmissive = true;
            pcolr.colorStart = Color.white;
            pcolr.colorEnd = FXManager.Me.blueprintValidColor;
            pcolr.SetPulseToOn();

            for ( int i = 0; i < fragmentVariations[variantID].materials.Length; i++ ) {
                renderer.materials[i].EnableKeyword( "_EMISSION" );
            }

            // Only the main material receives full emission strength; OnDeactivateInteraction sets
            // it back to 0.
            renderer.materials[fragmentVariations[variantID].mainMaterialID].SetFloat( "_EmissionAmount", 1f );
        }
    }

    public void OnDeactivateInteraction() {
        PulseColor pColr = GetComponent<PulseColor>();
        if ( pColr != null ) {
            pColr.colorStart = Color.white;
            pColr.colorEnd = Color.white;
            pColr.SetPulseToOff();
            pColr.setEmissive = false;

            for ( int i = 0; i < fragmentVariations[variantID].materials.Length; i++ ) {
                renderer.materials[i].DisableKeyword( "_EMISSION" );
            }

            renderer.materials[fragmentVariations[variantID].mainMaterialID].SetFloat( "_EmissionAmount", 0f );
        }
    }

    #endregion

    #region Public Accessors
    
    public BuildInfo GetBuildInfo() {
        // Returns null when there are no variations to offer.
        if ( fragmentVariations == null || fragmentVariations.Length <= 0 ) {
            return null;
        }

        List<BuildOption> buildOptions = new List<BuildOption>();
        for ( int i = 0; i < fragmentVariations.Length; ++i ) {
            // The option id is the variation index, so skipped variations leave gaps, e.g. with
            // only variants 0 and 2 buildable the ids are 0 and 2.
            if ( fragmentVariations[i].buildable ) {
                buildOptions.Add( new BuildOption( i, fragmentVariations[i].name, fragmentVariations[i].fragmentBuild ) );
            }
        }

        return new BuildInfo( gameObject, "ShowVariantBlueprint", "HideBlueprint", buildOptions );
    }

    public ItemPair[] GetVariation( int id ) {
        if ( fragmentVariations == null || fragmentVariations.Length <= 0 ) {
            return null;
        }

        // Any out-of-range id falls back to variation 0.
        if ( id < 0 || id >= fragmentVariations.Length ) {
            id = 0;
        }

        // The variation's own array is returned, so changes to it alter the variation's build
        // cost.
        return fragmentVariations[id].fragmentBuild;
    }

    public ItemPair[] GetBuildCopy( int id ) {
        if ( fragmentVariations == null || fragmentVariations.Length <= 0 ) {
            return null;
        }

        if ( id < 0 || id >= fragmentVariations.Length ) {
            id = 0;
        }

        // Unlike GetVariation, this builds a new array with a new ItemPair made from each entry.
        ItemPair[] itemPairCopy = new ItemPair[fragmentVariations[id].fragmentBuild.Length];
        for ( int i = 0; i < itemPairCopy.Length; ++i ) {
            itemPairCopy[i] = new ItemPair( fragmentVariations[id].fragmentBuild[i] );
        }

        return itemPairCopy;
    }

    public int GetRandomIndex() {
        // The integer Random.Range excludes its maximum, so the result lies in 0..Length-1.
        return UnityEngine.Random.Range( 0, targetPositions.Length );
    }

    public int GetRandomIndex(int excludeIdx) {
        int idx = UnityEngine.Random.Range( 0, targetPositions.Length );

        // When the excluded index comes up, a neighbour is taken with wrap-around, e.g. with 4
        // targets and 0 excluded the result is 1 or 3; with a single target both branches return
        // 0.
        if ( idx == excludeIdx ) {
            if ( UnityEngine.Random.value > 0.5f ) {
                return (idx + 1) % targetPositions.Length;
            } else {
                return (idx == 0) ? targetPositions.Length - 1 : idx - 1;
            }
        } else {
            return idx;
        }
    }

    public Vector3 GetSeekTargetPosition() {
        return seekTargetTransform.TransformPoint(seekTargetPosition);
    }

    public Vector3 GetFragmentCenterPosition() {
        return centerTargetTransform.TransformPoint(centerTargetPosition);
    }

    public Vector3 GetTargetPosition(int idx) {
        // A missing array or invalid index yields the world origin, which callers cannot tell
        // apart from a real target there.
        if ( targetPositions == null || idx < 0 || idx >= targetPositions.Length ) {
            return Vector3.zero;
        }

        return siteTargetTransform.TransformPoint(targetPositions[idx]);
    }

    #endregion

    [Serializable]
    public class FragmentVariation {
        public string name;
        [Tooltip( "Activate this feature to automatically set Mesh and Materials at runtime to the default values of this Fragment (useful for default/normal walls)." )]
        public bool useDefaultRendererInfo = false;
        public Mesh mesh;
        public Material[] materials;
        public Material[] blueprintMaterials;
        public int mainMaterialID;

        public ItemPair[] fragmentBuild;
        public bool[] activateSpecificObject;

        public bool buildable = true;

        public void Initialize( StructureFragment fragmentInstance ) {
            // Runs from the fragment's Initialize before any variant swap, so it captures the
            // current mesh and material instances; needs a MeshFilter on the fragment.
            if ( useDefaultRendererInfo ) {
                mesh = fragmentInstance.GetComponent<MeshFilter>().mesh;
                materials = fragmentInstance.renderer.materials;
            }
        }
    }
}
