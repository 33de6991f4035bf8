/*
 * Drives a staged loading screen. A caller picks a stage with SetState and raises that stage's 0–1
 * target with SetDesiredProgress; each Update eases currentProgress toward the target, then the
 * stage's handler redraws the percentages and the four sliders. The overall percentage gives each
 * of the six stages one sixth, and each stage fills the sliders from the previous stage's fill
 * value to its own. isStateComplete tells the caller when a stage has finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLevelManager : MonoBehaviour {

    /// <summary>
    /// When pause is true, Update returns before easing or redrawing, so the bars freeze
    /// mid-animation.
    /// </summary>
    [Header("Runtime")]
    // Pause Progress Bar
    public bool pause = false;
    /// <summary>
    /// Chooses which handler Update calls; LerpProgress still runs for a state the switch does not
    /// list.
    /// </summary>
    public ProgressState progressState;
    /// <summary>
    /// Both are fractions of the current stage, not of the whole load; SetState and Initialize
    /// reset them to 0.
    /// </summary>
    public float currentProgress = 0f;
    public float desiredProgress = 0f;

    /// <summary>
    /// Overall plus one text per named stage; the final stage has no text of its own and sets all
    /// of them to 100%.
    /// </summary>
    [Header("Percentage Texts")]
    public Text percentageOverall;
    public Text percentageUniverse;
    public Text percentageMultiplayer;
    public Text percentagePlanet;
    public Text percentageStructures;
    public Text percentageMachines;

    /// <summary>
    /// Image fills standing for the four quarters of the current stage's progress; see
    /// UpdateSliders.
    /// </summary>
    [Header("Sliders")]
    public Image slider1;
    public Image slider2;
    public Image slider3;
    public Image slider4;

    [Header("Status Texts")]
    public Text statusLarge;
    public Text statusSmall;

    [Header("Percentage Value")]
    public float fullPercentageUniverse = 0.125f;
    public float fullPercentageMultiplayer = 0.250f;
    public float fullPercentagePlanet = 0.375f;
    public float fullPercentageStructures = 0.500f;
    public float fullPercentageMachines = 0.625f;
    public float fullPercentageFinal = 0.750f;
    
    public bool isActive { get { return gameObject.activeSelf && enabled; } }
    /// <summary>
    /// Needs the target at 1 and the eased value to have caught up; the snap in LerpProgress makes
    /// that reachable.
    /// </summary>
    public bool isStateComplete { get { return Mathf.Approximately(desiredProgress, 1f) && currentProgress >= desiredProgress; } }

    public override string ToString()
    {
        return currentProgress + " | " + desiredProgress + " | " + percentageOverall.text + " | " + slider1.fillAmount + " : " + slider2.fillAmount + " : " + slider3.fillAmount + " : " + slider4.fillAmount;
    }

    /// <summary>
    /// Clears the values and the whole display but leaves progressState as it is.
    /// </summary>
    public void Initialize()
    {
        currentProgress = 0f;
        desiredProgress = 0f;

        // Reset the display
        percentageOverall.text = "0%";
        percentageUniverse.text = "0%";
        percentageMultiplayer.text = "0%";
        percentagePlanet.text = "0%";
        percentageStructures.text = "0%";
        percentageMachines.text = "0%";
        slider1.fillAmount = 0f;
        slider2.fillAmount = 0f;
        slider3.fillAmount = 0f;
        slider4.fillAmount = 0f;

        statusLarge.text = string.Empty;
        statusSmall.text = string.Empty;
    }

    /// <summary>
    /// Only resets the values; the display is redrawn on the next Update by the new stage's
    /// handler, starting from 0.
    /// </summary>
    public void SetState(ProgressState newState)
    {
        // Set new state
        progressState = newState;

        // Set default values
        currentProgress = 0f;
        desiredProgress = 0f;
    }

    private void Update()
    {
        // Check for pause
        if (pause)
            return;

        // Lerp the currentProgress
        LerpProgress();

        switch (progressState)
        {
            case ProgressState.UNIVERSE: UpdateUniverseProgress(); break;
            case ProgressState.MULTIPLAYER: UpdateMultiplayerProgress(); break;
            case ProgressState.PLANET: UpdatePlanetProgress(); break;
            case ProgressState.STRUCTURES: UpdateStructureProgress(); break;
            case ProgressState.MACHINES: UpdateMachineProgress(); break;
            case ProgressState.FINAL: UpdateFinalProgress(); break;
        }
    }

    private void LerpProgress()
    {
        // The rate grows from 1 to 8 as the target nears 1: target 0.5 with deltaTime 0.02 gives t
        // = 0.02 × 4.5 = 0.09, closing 9% of the gap this frame.
        currentProgress = Mathf.Lerp(currentProgress, desiredProgress, Time.deltaTime * Mathf.Lerp(1f, 8f, desiredProgress));

        // Overwrite progress so we never get to a situation where it's slightly below the desired progress and mess up percentages 
        if (Mathf.Abs(desiredProgress - currentProgress) < 0.001)
            currentProgress = desiredProgress;
    }

    /// <summary>
    /// Splits currentProgress into quarters: earlier sliders sit at fullSegment, later ones at
    /// emptySegment, and the active one interpolates between them. Progress 0.6 with 0.25 to 0.375
    /// gives sliders 1 and 2 at 0.375, slider 3 at 0.3 and slider 4 at 0.25.
    /// </summary>
    private void UpdateSliders(float emptySegment, float fullSegment)
    {
        // Determine which slider to fill
        if (currentProgress < 0.25f)
        {
            // Slider 1 is filling
            slider1.fillAmount = Mathf.Lerp(emptySegment, fullSegment, currentProgress / 0.25f);
            slider2.fillAmount = emptySegment;
            slider3.fillAmount = emptySegment;
            slider4.fillAmount = emptySegment;
        }
        else if (currentProgress < 0.5)
        {
            // Mark slider 1 as full
            slider1.fillAmount = fullSegment;

            // Slider 2 is filling
            slider2.fillAmount = Mathf.Lerp(emptySegment, fullSegment, (currentProgress - 0.25f) / 0.25f);
            slider3.fillAmount = emptySegment;
            slider4.fillAmount = emptySegment;
        }
        else if (currentProgress < 0.75)
        {
            // Mark slider 1 as full
            slider1.fillAmount = fullSegment;
            slider2.fillAmount = fullSegment;

            // Slider 3 is filling
            slider3.fillAmount = Mathf.Lerp(emptySegment, fullSegment, (currentProgress - 0.5f) / 0.25f);
            slider4.fillAmount = emptySegment;
        }
        else
        {
            slider1.fillAmount = fullSegment;
            slider2.fillAmount = fullSegment;
            slider3.fillAmount = fullSegment;
            // Slider 4 is filling
            slider4.fillAmount = Mathf.Lerp(emptySegment, fullSegment, (currentProgress - 0.75f) / 0.25f);
        }
    }

    /// <summary>
    /// First stage: overall shows progress/6, so 0.5 reads 8%.
    /// </summary>
    private void UpdateUniverseProgress()
    {
        // Update Percentage sliders
        UpdateSliders(0f, fullPercentageUniverse);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt(currentProgress * 0.16666667f * 100) + "%";
        percentageUniverse.text = Mathf.RoundToInt(currentProgress * 100) + "%";
        percentageMultiplayer.text = "0%";
        percentagePlanet.text = "0%";
        percentageStructures.text = "0%";
        percentageMachines.text = "0%";
    }

    private void UpdateMultiplayerProgress()
    {
        UpdateSliders(fullPercentageUniverse, fullPercentageMultiplayer);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt((0.16666667f + currentProgress * 0.16666667f) * 100) + "%";
        percentageUniverse.text = "100%";
        percentageMultiplayer.text = Mathf.RoundToInt(currentProgress * 100) + "%";
        percentagePlanet.text = "0%";
        percentageStructures.text = "0%";
        percentageMachines.text = "0%";
    }

    private void UpdatePlanetProgress()
    {
        UpdateSliders(fullPercentageMultiplayer, fullPercentagePlanet);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt((0.33333334f + currentProgress * 0.16666667f) * 100) + "%";
        percentageUniverse.text = "100%";
        percentageMultiplayer.text = "100%";
        percentagePlanet.text = Mathf.RoundToInt(currentProgress * 100) + "%";
        percentageStructures.text = "0%";
        percentageMachines.text = "0%";
    }

    private void UpdateStructureProgress()
    {
        UpdateSliders(fullPercentagePlanet, fullPercentageStructures);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt((0.5f + currentProgress * 0.16666667f) * 100) + "%";
        percentageUniverse.text = "100%";
        percentageMultiplayer.text = "100%";
        percentagePlanet.text = "100%";
        percentageStructures.text = Mathf.RoundToInt(currentProgress * 100) + "%";
        percentageMachines.text = "0%";
    }

    private void UpdateMachineProgress()
    {
        UpdateSliders(fullPercentageStructures, fullPercentageMachines);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt((0.6666667f + currentProgress * 0.16666667f) * 100) + "%";
        percentageUniverse.text = "100%";
        percentageMultiplayer.text = "100%";
        percentagePlanet.text = "100%";
        percentageStructures.text = "100%";
        percentageMachines.text = Mathf.RoundToInt(currentProgress * 100) + "%";
    }

    private void UpdateFinalProgress()
    {
        UpdateSliders(fullPercentageMachines, fullPercentageFinal);

        // Update percentage numbers
        percentageOverall.text = Mathf.RoundToInt((0.8333333f + currentProgress * 0.16666667f) * 100) + "%";
        percentageUniverse.text = "100%";
        percentageMultiplayer.text = "100%";
        percentagePlanet.text = "100%";
        percentageStructures.text = "100%";
        percentageMachines.text = "100%";
    }

    public void SetStatusLarge(string msg)
    {
        statusLarge.text = msg;
    }

    public void SetStatusSmall(string msg)
    {
        statusSmall.text = msg;
    }

    /// <summary>
    /// Clamped to 0–1, so 1.5 becomes 1 and can complete the stage; a lower value makes the display
    /// ease back down.
    /// </summary>
    public void SetDesiredProgress(float value)
    {
        desiredProgress = Mathf.Clamp01(value);
    }
}
