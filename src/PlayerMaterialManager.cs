/*
 * Drives how one networked player's avatar looks: which part meshes and materials it wears,
 * whether they render, their colors and how much snow shows on them. Awake captures each part's
 * skinned-mesh bounds and decides ownership. The owning client keeps the component enabled and
 * registers it in Me; remote copies are disabled and are then driven by InitializeClass,
 * RemoteShow and RemoteHide. All visual changes go through the nested CharacterParts, which swaps
 * part meshes, toggles renderers and writes shader properties. Because SetThirdPersonRenderers
 * puts the stored materials back, callers reapply colors and snow after it.
 */
using UnityEngine;
using System;

public class PlayerMaterialManager : MonoBehaviour {

	/// <summary>
	/// Set only by an instance whose PhotonView is owned locally; remote instances never overwrite
	/// it.
	/// </summary>
	public static PlayerMaterialManager Me;
	/// <summary>
	/// Becomes true once InitializeClass has run for a non-owned player; RemoteShow and RemoteHide
	/// do nothing until then.
	/// </summary>
	bool remoteInit { get; set; }
	/// <summary>
	/// Set in Awake for every non-owned copy, so the first InitializeClass on a remote player shows
	/// third-person renderers.
	/// </summary>
	bool remoteActive { get; set; }

	public CharacterParts characterParts;

	[Header("Debug")]
	public bool isPoser;

	[Header("Model")]
	public Transform modelRoot;
	public Transform pelvis;

	[Header("Invisible")]
	public Material invisibleMat;

	ControlType controlType {
		get {
			// Only the owning client follows the live Player.ControlType. A remote copy always
			// reports ControlType.ThirdPerson, so it never takes the local first-person or dead view.
			return (m_photonView != null && m_photonView.isMine) ? Player.ControlType : ControlType.ThirdPerson;
		}
	}

	/// <summary>
	/// Accumulated snow amount, kept between 0 and the world's maxSnowAmount by Update and reset to
	/// zero by DustOff.
	/// </summary>
	private float snowValue;

	/// <summary>
	/// Looks up the parent PlayerPoserControl or PlayerControl on every access, depending on
	/// isPoser. When neither is found, each call returns a new default AvatarSettings, so nothing
	/// written to it persists.
	/// </summary>
	AvatarSettings playerAvatarSettings {
		get {
			if (isPoser) {
				var poserControl = GetComponentInParent<PlayerPoserControl> ();
				if (poserControl != null) {
					return poserControl.avatarSettings;
				}
			} else {
				var control = GetComponentInParent<PlayerControl> ();
				if (control != null) {
					return control.avatarSettings;
				}
			}
			return new AvatarSettings ();
		}
	}

	PhotonView m_photonView;

	/// <summary>
	/// Init must run here, before any part is swapped, because the setters restore the bounds it
	/// records. Disabling non-owned copies means Update's snow accumulation and debug keys run only
	/// on the owning client.
	/// </summary>
	void Awake () {
		characterParts.Init ();
		m_photonView = GetComponentInParent<PhotonView> ();
		if (m_photonView != null && m_photonView.isMine) {
			Me = this;
		} else {
			remoteActive = true;
			this.enabled = false;
		}
	}

	/// <summary>
	/// SetCharacterClass runs first so that the renderers receiving visibility, colors and snow
	/// color are the swapped ones. For a remote player, remoteActive picks between showing and
	/// hiding the parts, and remoteInit then unlocks RemoteShow and RemoteHide. The owner's
	/// renderers are left as they are.
	/// </summary>
	public void InitializeClass (bool isMine, AvatarSettings avatarSettings) {
		print ("InitializeClass Avatar Class: " + avatarSettings.avatarClass);
		SetCharacterClass (avatarSettings.avatarClass);
		if (!isMine) {
			if (remoteActive) {
				characterParts.SetThirdPersonRenderers ();
			} else {
				characterParts.SetFirstPersonRenderers ();
			}
			remoteInit = true;
		}
		// Applied after the renderer switch because SetThirdPersonRenderers reassigns the stored
		// materials, which would discard colors set earlier.
		characterParts.SetMaterialColors (avatarSettings);
		if (World.CurrentWorld != null) {
			characterParts.SetSnowColor (World.CurrentWorld.snowColor);
		}
	}

	void Update () {
		if (World.CurrentWorld != null) {
			// Snow grows by rate times frame time and is clamped. For example, a rate of 0.5 with
			// a frame time of 0.02 adds 0.01 per frame and stops at maxSnowAmount; a negative rate
			// melts it down to 0.
			snowValue = Mathf.Clamp (snowValue + TOD_WeatherManager.Me.snowAccumulationRate * Time.deltaTime, 0.0f, World.CurrentWorld.maxSnowAmount);
			// The value is pushed to the materials only in third person. First-person renderers
			// are disabled, and SetControlType pushes the current value when switching back.
			if (Player.ControlType == ControlType.ThirdPerson) {
				characterParts.SetSnowValue (snowValue);
			}
		}
		// Holding M and pressing 1 to 4 changes the avatar class in the settings object. This does
		// not call SetCharacterClass, so the meshes change only on a later InitializeClass.
		if (Input.GetKey (KeyCode.M)) {
			if (Input.GetKeyDown (KeyCode.Alpha1)) {
				playerAvatarSettings.avatarClass = AvatarClass.Fang;
				print (playerAvatarSettings.avatarClass);
			} else if (Input.GetKeyDown (KeyCode.Alpha2)) {
				playerAvatarSettings.avatarClass = AvatarClass.Hunter;
				print (playerAvatarSettings.avatarClass);
			} else if (Input.GetKeyDown (KeyCode.Alpha3)) {
				playerAvatarSettings.avatarClass = AvatarClass.Object;
				print (playerAvatarSettings.avatarClass);
			} else if (Input.GetKeyDown (KeyCode.Alpha4)) {
				playerAvatarSettings.avatarClass = AvatarClass.Poser;
				print (playerAvatarSettings.avatarClass);
			}
		}
	}

	/// <summary>
	/// Clears snow immediately. In first person only the field resets, and SetControlType applies
	/// it on the next switch to third person.
	/// </summary>
	public void DustOff () {
		snowValue = 0.0f;
		if (Player.ControlType == ControlType.ThirdPerson) {
			characterParts.SetSnowValue (snowValue);
		}
	}

	/// <summary>
	/// Variant index 0 is requested for every part, so only the class decides the look. Boots and
	/// jetpack are not swapped here and keep their existing meshes.
	/// </summary>
	void SetCharacterClass (AvatarClass avatarClass) {
		characterParts.SetBody (AvatarModels.GetBody (avatarClass, 0), AvatarMaterials.GetBody (avatarClass, 0), modelRoot);
		characterParts.SetBackPack (AvatarModels.GetBackPack (avatarClass, 0), AvatarMaterials.GetBackPack (avatarClass, 0), modelRoot);
		characterParts.SetLegs (AvatarModels.GetLegs (avatarClass, 0), AvatarMaterials.GetLegs (avatarClass, 0), modelRoot);
		characterParts.SetHelmet (AvatarModels.GetHelmet (avatarClass, 0), AvatarMaterials.GetHelmet (avatarClass, 0), modelRoot);
		characterParts.SetKneePads (AvatarModels.GetKneePads (avatarClass, 0), AvatarMaterials.GetKneePads (avatarClass, 0), modelRoot);
		characterParts.SetShoulderPads (AvatarModels.GetShoulderPads (avatarClass, 0), AvatarMaterials.GetShoulderPads (avatarClass, 0), modelRoot);
		characterParts.SetGloves (AvatarModels.GetGloves (avatarClass, 0), AvatarMaterials.GetGloves (avatarClass, 0), modelRoot);
	}

	/// <summary>
	/// Both first person and Dead hide the parts. Third person restores the stored materials, so
	/// colors and the current snow value must be reapplied after it.
	/// </summary>
	public void SetControlType () {
		switch (Player.ControlType) {
		case ControlType.FirstPerson:
			characterParts.SetFirstPersonRenderers ();
			break;
		case ControlType.ThirdPerson:
			characterParts.SetThirdPersonRenderers ();
			characterParts.SetMaterialColors (playerAvatarSettings);
			characterParts.SetSnowValue (snowValue);
			break;
		case ControlType.Dead:
			characterParts.SetFirstPersonRenderers ();
			break;
		}
	}

	/// <summary>
	/// Forces the parts visible even on the owning client and moves them to the Default layer.
	/// Reparenting to pelvis makes the parts follow that bone's transform from then on.
	/// </summary>
	public void ActivateDeathSequence () {
		characterParts.SetThirdPersonRenderers ();
		characterParts.SetLayer ("Default");
		characterParts.SetMaterialColors (playerAvatarSettings);
		characterParts.SetSnowValue (snowValue);
		characterParts.SetParent (pelvis);
	}

	/// <summary>
	/// Reapplies the colors and snow color because SetThirdPersonRenderers restored the stored
	/// materials. The snow amount is not reapplied here.
	/// </summary>
	public void RemoteShow () {
		if (!remoteInit) {
			return;
		}
		remoteActive = true;
		characterParts.SetThirdPersonRenderers ();
		characterParts.SetMaterialColors (playerAvatarSettings);
		if (World.CurrentWorld != null) {
			characterParts.SetSnowColor (World.CurrentWorld.snowColor);
		}
	}

	/// <summary>
	/// Only disables the renderers; materials and meshes stay, so a later RemoteShow can bring the
	/// same parts back.
	/// </summary>
	public void RemoteHide () {
		if (!remoteInit) {
			return;
		}
		remoteActive = false;
		characterParts.SetFirstPersonRenderers ();
	}

	[Serializable]
	public class CharacterParts {

		public string className;

		public Renderer helmet;
		public Material helmetMat;

		public Renderer body;
		public Material bodyMat;

		public Renderer legs;
		public Material legsMat;

		public Renderer backPack;
		public Material backPackMat;

		public Renderer gloves;
		public Material glovesMat;

		public Renderer shoulderPads;
		public Material shoulderPadsMat;

		public Renderer kneePads;
		public Material kneePadsMat;

		public Renderer boots;
		public Material bootsMat;

		public Renderer jetPack;
		public Material jetPackMat;

		/// <summary>
		/// Captured once by Init from the scene renderer and restored onto every swapped helmet, so
		/// replacement meshes keep the original culling bounds.
		/// </summary>
		Bounds helmetBounds { get; set; }

		/// <summary>
		/// An empty mesh name hides the part by deactivating its GameObject, leaving the old
		/// renderer and stored material in place. Otherwise the renderer field is replaced by what
		/// ModelSwapper.Swap returns. The loaded material is only stored; it is not applied until
		/// SetThirdPersonRenderers or RevertMaterial. The renderer must be a SkinnedMeshRenderer
		/// for the bounds assignment.
		/// </summary>
		public void SetHelmet (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				helmet.gameObject.SetActive (false);
				return;
			}
			helmet.gameObject.SetActive (true);
			helmet = ModelSwapper.Swap (helmet, newMesh, root);
			helmetMat = Resources.Load (newMaterial) as Material;
			(helmet as SkinnedMeshRenderer).localBounds = helmetBounds;
			// Copies the parent's layer so the new mesh is drawn by the same cameras as its
			// siblings.
			helmet.gameObject.layer = helmet.transform.parent.gameObject.layer;
		}

		Bounds bodyBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet: hide on an empty name, otherwise swap, store the material,
		/// restore the bounds recorded by Init and inherit the parent layer.
		/// </summary>
		public void SetBody (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				body.gameObject.SetActive (false);
				return;
			}
			body.gameObject.SetActive (true);
			body = ModelSwapper.Swap (body, newMesh, root);
			bodyMat = Resources.Load (newMaterial) as Material;
			(body as SkinnedMeshRenderer).localBounds = bodyBounds;
			body.gameObject.layer = body.transform.parent.gameObject.layer;
		}

		Bounds legsBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the legs.
		/// </summary>
		public void SetLegs (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				legs.gameObject.SetActive (false);
				return;
			}
			legs.gameObject.SetActive (true);
			legs = ModelSwapper.Swap (legs, newMesh, root);
			legsMat = Resources.Load (newMaterial) as Material;
			(legs as SkinnedMeshRenderer).localBounds = legsBounds;
			legs.gameObject.layer = legs.transform.parent.gameObject.layer;
		}

		Bounds backPackBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the backpack.
		/// </summary>
		public void SetBackPack (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				backPack.gameObject.SetActive (false);
				return;
			}
			backPack.gameObject.SetActive (true);
			backPack = ModelSwapper.Swap (backPack, newMesh, root);
			backPackMat = Resources.Load (newMaterial) as Material;
			(backPack as SkinnedMeshRenderer).localBounds = backPackBounds;
			backPack.gameObject.layer = backPack.transform.parent.gameObject.layer;
		}

		Bounds glovesBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the gloves.
		/// </summary>
		public void SetGloves (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				gloves.gameObject.SetActive (false);
				return;
			}
			gloves.gameObject.SetActive (true);
			gloves = ModelSwapper.Swap (gloves, newMesh, root);
			glovesMat = Resources.Load (newMaterial) as Material;
			(gloves as SkinnedMeshRenderer).localBounds = glovesBounds;
			gloves.gameObject.layer = gloves.transform.parent.gameObject.layer;
		}

		Bounds shoulderPadsBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the shoulder pads.
		/// </summary>
		public void SetShoulderPads (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				shoulderPads.gameObject.SetActive (false);
				return;
			}
			shoulderPads.gameObject.SetActive (true);
			shoulderPads = ModelSwapper.Swap (shoulderPads, newMesh, root);
			shoulderPadsMat = Resources.Load (newMaterial) as Material;
			(shoulderPads as SkinnedMeshRenderer).localBounds = shoulderPadsBounds;
			shoulderPads.gameObject.layer = shoulderPads.transform.parent.gameObject.layer;
		}

		Bounds kneePadsBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the knee pads.
		/// </summary>
		public void SetKneePads (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				kneePads.gameObject.SetActive (false);
				return;
			}
			kneePads.gameObject.SetActive (true);
			kneePads = ModelSwapper.Swap (kneePads, newMesh, root);
			kneePadsMat = Resources.Load (newMaterial) as Material;
			(kneePads as SkinnedMeshRenderer).localBounds = kneePadsBounds;
			kneePads.gameObject.layer = kneePads.transform.parent.gameObject.layer;
		}

		Bounds bootsBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the boots; SetCharacterClass does not call it.
		/// </summary>
		public void SetBoots (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				boots.gameObject.SetActive (false);
				return;
			}
			boots.gameObject.SetActive (true);
			boots = ModelSwapper.Swap (boots, newMesh, root);
			bootsMat = Resources.Load (newMaterial) as Material;
			(boots as SkinnedMeshRenderer).localBounds = bootsBounds;
			boots.gameObject.layer = boots.transform.parent.gameObject.layer;
		}

		Bounds jetPackBounds { get; set; }

		/// <summary>
		/// Same sequence as SetHelmet, applied to the jetpack; SetCharacterClass does not call it.
		/// </summary>
		public void SetJetPack (string newMesh, string newMaterial, Transform root) {
			if (string.IsNullOrEmpty (newMesh)) {
				jetPack.gameObject.SetActive (false);
				return;
			}
			jetPack.gameObject.SetActive (true);
			jetPack = ModelSwapper.Swap (jetPack, newMesh, root);
			jetPackMat = Resources.Load (newMaterial) as Material;
			(jetPack as SkinnedMeshRenderer).localBounds = jetPackBounds;
			jetPack.gameObject.layer = jetPack.transform.parent.gameObject.layer;
		}

		/// <summary>
		/// Every part renderer must be assigned and be a SkinnedMeshRenderer before this runs,
		/// since each line casts and reads localBounds without a null check.
		/// </summary>
		public void Init () {
			helmetBounds = (helmet as SkinnedMeshRenderer).localBounds;
			bodyBounds = (body as SkinnedMeshRenderer).localBounds;
			legsBounds = (legs as SkinnedMeshRenderer).localBounds;
			backPackBounds = (backPack as SkinnedMeshRenderer).localBounds;
			glovesBounds = (gloves as SkinnedMeshRenderer).localBounds;
			shoulderPadsBounds = (shoulderPads as SkinnedMeshRenderer).localBounds;
			kneePadsBounds = (kneePads as SkinnedMeshRenderer).localBounds;
			bootsBounds = (boots as SkinnedMeshRenderer).localBounds;
			jetPackBounds = (jetPack as SkinnedMeshRenderer).localBounds;
		}

		/// <summary>
		/// Overrides helmet through boots with one shared material. RevertMaterial undoes it using
		/// the stored materials; the jetpack is left untouched by both.
		/// </summary>
		public void SetTempMaterial (Material newMaterial) {
			if (helmet) { helmet.material = newMaterial; }
			if (body) { body.material = newMaterial; }
			if (legs) { legs.material = newMaterial; }
			if (backPack) { backPack.material = newMaterial; }
			if (gloves) { gloves.material = newMaterial; }
			if (shoulderPads) { shoulderPads.material = newMaterial; }
			if (kneePads) { kneePads.material = newMaterial; }
			if (boots) { boots.material = newMaterial; }
		}

		/// <summary>
		/// Returns the parts to their stored materials, which also drops any colors or snow written
		/// to the previous material instances.
		/// </summary>
		public void RevertMaterial () {
			if (helmet) { helmet.material = helmetMat; }
			if (body) { body.material = bodyMat; }
			if (legs) { legs.material = legsMat; }
			if (backPack) { backPack.material = backPackMat; }
			if (gloves) { gloves.material = glovesMat; }
			if (shoulderPads) { shoulderPads.material = shoulderPadsMat; }
			if (kneePads) { kneePads.material = kneePadsMat; }
			if (boots) { boots.material = bootsMat; }
		}

		/// <summary>
		/// Writes the avatar colors into each present part's material instance. Reading
		/// Renderer.material gives the renderer its own copy, so one player's colors do not leak
		/// into the shared asset.
		/// </summary>
		public void SetMaterialColors (AvatarSettings avatarSettings) {
			if (helmet) {
				SetColorValues (avatarSettings, helmet);
			}
			if (body) {
				SetColorValues (avatarSettings, body);
			}
			if (legs) {
				SetColorValues (avatarSettings, legs);
			}
			if (backPack) {
				SetColorValues (avatarSettings, backPack);
			}
			if (gloves) {
				SetColorValues (avatarSettings, gloves);
			}
			if (shoulderPads) {
				SetColorValues (avatarSettings, shoulderPads);
			}
			if (kneePads) {
				SetColorValues (avatarSettings, kneePads);
			}
			if (boots) {
				SetColorValues (avatarSettings, boots);
			}
		}

		/// <summary>
		/// The snow tint is set separately from the amount and is applied from World.CurrentWorld
		/// when the player is initialized or shown remotely.
		/// </summary>
		public void SetSnowColor (Color color) {
			if (helmet) {
				helmet.material.SetColor ("_SnowColor", color);
			}
			if (body) {
				body.material.SetColor ("_SnowColor", color);
			}
			if (legs) {
				legs.material.SetColor ("_SnowColor", color);
			}
			if (backPack) {
				backPack.material.SetColor ("_SnowColor", color);
			}
			if (gloves) {
				gloves.material.SetColor ("_SnowColor", color);
			}
			if (shoulderPads) {
				shoulderPads.material.SetColor ("_SnowColor", color);
			}
			if (kneePads) {
				kneePads.material.SetColor ("_SnowColor", color);
			}
			if (boots) {
				boots.material.SetColor ("_SnowColor", color);
			}
		}

		/// <summary>
		/// Takes the amount from PlayerMaterialManager.snowValue, whose range is 0 to the world's
		/// maxSnowAmount.
		/// </summary>
		public void SetSnowValue (float value) {
			if (helmet) {
				helmet.material.SetFloat ("_SnowAmount", value);
			}
			if (body) {
				body.material.SetFloat ("_SnowAmount", value);
			}
			if (legs) {
				legs.material.SetFloat ("_SnowAmount", value);
			}
			if (backPack) {
				backPack.material.SetFloat ("_SnowAmount", value);
			}
			if (gloves) {
				gloves.material.SetFloat ("_SnowAmount", value);
			}
			if (shoulderPads) {
				shoulderPads.material.SetFloat ("_SnowAmount", value);
			}
			if (kneePads) {
				kneePads.material.SetFloat ("_SnowAmount", value);
			}
			if (boots) {
				boots.material.SetFloat ("_SnowAmount", value);
			}
		}

		/// <summary>
		/// Maps the four avatar colors to the shader properties _Primary, _Secondary, _DetailColor
		/// and _EmissionColor.
		/// </summary>
		void SetColorValues (AvatarSettings avatarSettings, Renderer currentRenderer) {
			if (currentRenderer == null) {
				return;
			}
			currentRenderer.material.SetColor ("_Primary", avatarSettings.primaryAvatarColor);
			currentRenderer.material.SetColor ("_Secondary", avatarSettings.secondaryAvatarColor);
			currentRenderer.material.SetColor ("_DetailColor", avatarSettings.detailAvatarColor);
			currentRenderer.material.SetColor ("_EmissionColor", avatarSettings.glowAvatarColor);
		}

		/// <summary>
		/// Hides the parts by disabling renderers only. GameObjects stay active, so later swaps,
		/// layer changes and reparenting still apply to them.
		/// </summary>
		public void SetFirstPersonRenderers () {
			if (helmet) { helmet.enabled = false; }
			if (body) { body.enabled = false; }
			if (legs) { legs.enabled = false; }
			if (gloves) { gloves.enabled = false; }
			if (backPack) { backPack.enabled = false; }
			if (shoulderPads) { shoulderPads.enabled = false; }
			if (kneePads) { kneePads.enabled = false; }
			if (boots) { boots.enabled = false; }
			if (jetPack) { jetPack.enabled = false; }
		}

		/// <summary>
		/// Materials are reassigned before the renderers are enabled, so the parts show the stored
		/// materials without per-player colors or snow until the caller reapplies them.
		/// </summary>
		public void SetThirdPersonRenderers () {
			if (helmet) { helmet.material = helmetMat; }
			if (body) { body.material = bodyMat; }
			if (legs) { legs.material = legsMat; }
			if (gloves) { gloves.material = glovesMat; }
			if (backPack) { backPack.material = backPackMat; }
			if (shoulderPads) { shoulderPads.material = shoulderPadsMat; }
			if (kneePads) { kneePads.material = kneePadsMat; }
			if (boots) { boots.material = bootsMat; }
			if (jetPack) { jetPack.material = jetPackMat; }
			if (helmet) { helmet.enabled = true; }
			if (body) { body.enabled = true; }
			if (legs) { legs.enabled = true; }
			if (gloves) { gloves.enabled = true; }
			if (backPack) { backPack.enabled = true; }
			if (shoulderPads) { shoulderPads.enabled = true; }
			if (kneePads) { kneePads.enabled = true; }
			if (boots) { boots.enabled = true; }
			if (jetPack) { jetPack.enabled = true; }
		}

		/// <summary>
		/// The layer name must exist; otherwise NameToLayer returns -1, which is not a valid
		/// GameObject layer.
		/// </summary>
		public void SetLayer (string layerName) {
			int lNum = LayerMask.NameToLayer (layerName);
			if (helmet) { helmet.gameObject.layer = lNum; }
			if (body) { body.gameObject.layer = lNum; }
			if (legs) { legs.gameObject.layer = lNum; }
			if (gloves) { gloves.gameObject.layer = lNum; }
			if (backPack) { backPack.gameObject.layer = lNum; }
			if (shoulderPads) { shoulderPads.gameObject.layer = lNum; }
			if (kneePads) { kneePads.gameObject.layer = lNum; }
			if (boots) { boots.gameObject.layer = lNum; }
			if (jetPack) { jetPack.gameObject.layer = lNum; }
		}

		/// <summary>
		/// Assigning Transform.parent keeps each part's world position, so the parts stay where
		/// they are and then follow the new parent.
		/// </summary>
		public void SetParent (Transform newParent) {
			if (helmet) { helmet.transform.parent = newParent; }
			if (body) { body.transform.parent = newParent; }
			if (legs) { legs.transform.parent = newParent; }
			if (gloves) { gloves.transform.parent = newParent; }
			if (backPack) { backPack.transform.parent = newParent; }
			if (shoulderPads) { shoulderPads.transform.parent = newParent; }
			if (kneePads) { kneePads.transform.parent = newParent; }
			if (boots) { boots.transform.parent = newParent; }
			if (jetPack) { jetPack.transform.parent = newParent; }
		}
	}
}
