/*
 * Single tooltip panel that UIHint components drive through the static ActivateHint and
 * DeactivateHint, which go through Me set in Start. Activation assigns activeHint, whose setter
 * copies the hint's text, and then fades in the common graphics plus the container that matches
 * the hint's type. While the component is enabled, LateUpdate keeps the panel on the pointer.
 * FadeOutDisplay fades every container and disables the component until the next activation.
 */
using OsirisNewDawn.Core;
using UnityEngine;
using UnityEngine.UI;

public class UIHintDisplay : MonoBehaviour
{
	public static UIHintDisplay Me;

	[Header("Common References")]
	public Camera uiCamera;

	[Header("Common Text")]
	public Text title;
	public Text description;

	[Header("Stat Hint")]
	public Text statBonus;

	[Header("Build Hint")]
	public BuildTreeManager buildTreeManager;

	[Header("Graphic References")]
	public Graphic[] commonGraphics;

	public GameObject statContainer;
	public GameObject proficiencyContainer;
	public GameObject buildContainer;
	public GameObject normalHintContainer;

	private RectTransform m_rectTransform;

	private Graphic[] m_statGraphics;
	private Graphic[] m_proficiencyGraphics;
	private Graphic[] m_buildGraphics;
	private Graphic[] m_normalHintGraphics;

	private UIHint m_activeHint;
	/// <summary>
	/// The setter reads the new hint right away, so it expects a non-null value; ActivateHint drops
	/// nulls before assigning.
	/// </summary>
	public UIHint activeHint
	{
		get { return m_activeHint; }
		private set
		{
			// set the newhint on the UI
			m_activeHint = value;
			title.text = m_activeHint.hintTitle;
			description.text = m_activeHint.hintDescription;

			// READ: due to the nature of the original UISlots, we reference their UIStatHint component
			if (m_activeHint is UIStatHint)
				statBonus.text = (m_activeHint as UIStatHint).bonusMessage;
			else if (m_activeHint is UIBuildHint)
				buildTreeManager.ShowBuild( new BuildOption( 0, m_activeHint.title, (m_activeHint as UIBuildHint).mineralBuildCost ) );
		}
	}

	private Vector2 m_displayPoint = Vector2.zero;
	[Header("Anim")]
	public float fadeInTime = 0.2f;
	public float fadeOutTime = 0.2f;

	void Start()
	{
		Me = this;

		m_rectTransform = GetComponent<RectTransform>();
		m_rectTransform.localPosition = Vector3.zero;

		// Hints
		m_statGraphics = statContainer.GetComponentsInChildren<Graphic>();
		m_proficiencyGraphics = proficiencyContainer.GetComponentsInChildren<Graphic>();
		m_buildGraphics = buildContainer.GetComponentsInChildren<Graphic>();
		m_normalHintGraphics = normalHintContainer.GetComponentsInChildren<Graphic>();

		// A zero duration hides everything at once and disables LateUpdate until a hint is
		// activated.
		FadeOutDisplay(0);
	}

	void LateUpdate()
	{
		if (!enabled)
			return;

		if (activeHint != null)
			PositionDisplay();
		else
			FadeOutDisplay(fadeOutTime);
	}

	/// <summary>
	/// Setup pivot based around mouse position on screen, easily refactorable to also take rect into account.
	/// </summary>
	private void InitDisplaySettings()
	{
		// The pivot flips to the right past 60% of the screen width and to the top above 40% of
		// the height, so the panel opens left of or below the pointer. For example, on a 1920x1080
		// screen a pointer at (1200, 300) gives pivot (1, 0).
		Vector2 displayPivot = Vector2.zero;
		if (Input.mousePosition.x > Screen.width * 0.6f)
			displayPivot.x = 1f;

		if (Input.mousePosition.y > Screen.height * 0.4f)
			displayPivot.y = 1f;

		m_rectTransform.pivot = displayPivot;
	}

	private void PositionDisplay()
	{
		// Viewport coordinates run from 0 to 1. Setting both anchors to the same point collapses
		// them onto the pointer plus additionalOffset.
		m_displayPoint = uiCamera.ScreenToViewportPoint(Input.mousePosition + (Vector3)activeHint.additionalOffset);
		m_rectTransform.anchorMin = m_displayPoint;
		m_rectTransform.anchorMax = m_displayPoint;
	}

	private void FadeInDisplay(float fadeInDuration)
	{
		// init some settings
		InitDisplaySettings();
		// The pivot is chosen only when a hint fades in, but the position is also updated every
		// frame.
		PositionDisplay();

		// fade common elements in
		for (int gIndex = 0; gIndex < commonGraphics.Length; gIndex++)
			commonGraphics[gIndex].CrossFadeAlpha(1f, fadeInDuration, true);

		// fade expected container in
		if (activeHint is UIStatHint)
		{
			// The type checks run in order, and a hint of any type not listed falls through to the
			// normal container.
			foreach (Graphic statGraphic in m_statGraphics)
				statGraphic.CrossFadeAlpha(1f, fadeInDuration, true);
		}
		else if (activeHint is UIBuildHint)
		{
			foreach (Graphic buildGraphic in m_buildGraphics)
				buildGraphic.CrossFadeAlpha(1f, fadeInDuration, true);
		}
		else if (activeHint is UIProficiencyHint)
		{
			foreach (Graphic proficiencyGraphic in m_proficiencyGraphics)
				proficiencyGraphic.CrossFadeAlpha(1f, fadeInDuration, true);
		}
		else
		{
			foreach (Graphic normalHintGraphic in m_normalHintGraphics)
				normalHintGraphic.CrossFadeAlpha(1f, fadeInDuration, true);
		}

		// Re-enabling restarts LateUpdate, which FadeOutDisplay turned off.
		enabled = true;
	}

	private void FadeOutDisplay(float fadeOutDuration)
	{
		foreach (Graphic commonGraphic in commonGraphics)
			commonGraphic.CrossFadeAlpha(0f, fadeOutDuration, true);

		foreach (Graphic statGraphic in m_statGraphics)
			statGraphic.CrossFadeAlpha(0f, fadeOutDuration, true);

		foreach (Graphic buildGraphic in m_buildGraphics)
			buildGraphic.CrossFadeAlpha(0f, fadeOutDuration, true);

		foreach (Graphic proficiencyGraphic in m_proficiencyGraphics)
			proficiencyGraphic.CrossFadeAlpha(0f, fadeOutDuration, true);

		foreach (Graphic normalHintGraphic in m_normalHintGraphics)
			normalHintGraphic.CrossFadeAlpha(0f, fadeOutDuration, true);

		// Once disabled, the panel stops following the pointer.
		enabled = false;
	}

	/// <summary>
	/// external call to show data, use sparse
	/// </summary>
	public static void ActivateHint(UIHint newHint)
	{
		if (Me == null || newHint == null) return;
		Me.activeHint = newHint;
		Me.FadeInDisplay(Me.fadeInTime);
	}

	/// <summary>
	/// external call to hide data, use sparse
	/// </summary>
	public static void DeactivateHint(UIHint hint)
	{
		if (Me == null || hint == null) return;
		// Only the hint being shown can hide the panel, so a late exit from an earlier hint does
		// not close a newer one.
		if (Me.activeHint == hint)
			Me.FadeOutDisplay(Me.fadeOutTime);
	}
}
