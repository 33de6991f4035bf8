/*
 * Shows a carousel of build options on three BuildTreeManager panels set on an arc around the
 * panel's first child, which is turned to bring the next or previous option to the front.
 * ShowBuild takes a BuildInfo, sends the old owner its hide message, resets the selection to
 * option 0 and fills the panels with the first, second and last options. The rotate methods step
 * the selection, move one panel to the other end of the arc with the option that follows, and
 * report each new selection and whether its cost is met to the owner by SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class BuildOption
{
    public int id;
	public string name;
	public ItemPair[] build; 
	
    public BuildOption(int id, string name, ItemPair[] build)
	{
        this.id = id;
		this.name = name;
		this.build = build;
	}
}

public class BuildState
{
    public int id;
    public bool costIsSatisfied;

    public BuildState(int id, bool costIsSatisfied)
    {
        this.id = id;
        this.costIsSatisfied = costIsSatisfied;
    }
}

public class BuildInfo
{
    public GameObject ownerObj;
    public string showMsg = string.Empty;
    public string hideMsg = string.Empty;
    public List<BuildOption> buildOptions;

    public BuildInfo(GameObject ownerObj, string showMsg, string hideMsg, List<BuildOption> buildOptions)
    {
        this.ownerObj = ownerObj;
        this.showMsg = showMsg;
        this.hideMsg = hideMsg;
        this.buildOptions = buildOptions;
    }

    /// <summary>
    /// Single-option form with id 0 and no owner, so it sends no messages while those fields stay
    /// empty.
    /// </summary>
    public BuildInfo(string name, ItemPair[] build)
    {
        this.ownerObj = null;
        this.showMsg = string.Empty;
        this.hideMsg = string.Empty;
        this.buildOptions = new List<BuildOption>();
        buildOptions.Add(new BuildOption(0, name, build));
    }

    /// <summary>
    /// SendMessage calls the method named showMsg on the owner's components with a BuildState
    /// holding the option's id and the cost flag.
    /// </summary>
    public void SendShowMessage(int index, bool costIsSatisfied)
    {
        if (ownerObj != null && !string.IsNullOrEmpty(showMsg))
        {
            ownerObj.SendMessage(showMsg, new BuildState(buildOptions[index].id, costIsSatisfied));
        }
    }

    public void SendHideMessage()
    {
        if (ownerObj != null && !string.IsNullOrEmpty(hideMsg))
        {
            ownerObj.SendMessage(hideMsg);
        }
    }
}

public class BuildTreePanel : MonoBehaviour 
{
    public static BuildTreePanel Me;

    public Color activeColor;
    public Color inActiveColor;
    public BuildTreeManager[] buildTrees;
    public float sideLength = 450;
    public float angle = 45;

    private BuildInfo buildInfo;
    public AudioClip onRotateCarouselSoundClip;
    private bool m_isRotating = false;
    private int m_currentOption = 0;
    private int m_currentBuildTree = 0;

    /// <summary>
    /// Id of the option at the front; needs a prior ShowBuild, since buildInfo starts null.
    /// </summary>
    public int selectedBuildID
    {
        get { return buildInfo.buildOptions[m_currentOption].id; }
    }

    /// <summary>
    /// Uses activeSelf, so only this object's own active flag counts, not its parents'.
    /// </summary>
    public bool isShowing
    {
        get { return gameObject.activeSelf; }
    }

    /// <summary>
    /// Puts panel 0 straight ahead at (0, 0, -sideLength) and panels 1 and 2 angle degrees to
    /// either side on a circle of radius sideLength; with the defaults 450 and 45, panel 1 sits
    /// near (318, 0, -318) turned -45 degrees in yaw.
    /// </summary>
    private void InitializeCarousel()
    {
        // reset rotation
        transform.GetChild(0).localRotation = Quaternion.identity;

        // initialize first build tree
        buildTrees[0].container.transform.localPosition = new Vector3(
            Mathf.Cos(90 * Mathf.Deg2Rad) * sideLength, 0, -Mathf.Sin(90 * Mathf.Deg2Rad) * sideLength);
        buildTrees[0].container.transform.localEulerAngles = Vector3.zero;
        buildTrees[0].Highlight(activeColor);

        // initialize second build tree
        buildTrees[1].container.transform.localPosition = new Vector3(
            Mathf.Cos((90 - angle) * Mathf.Deg2Rad) * sideLength, 0, -Mathf.Sin((90 - angle) * Mathf.Deg2Rad) * sideLength);
        buildTrees[1].container.transform.localEulerAngles = new Vector3(0, -angle, 0);
        buildTrees[1].Highlight(inActiveColor);

        // initialize thrid build tree
        buildTrees[2].container.transform.localPosition = new Vector3(
            Mathf.Cos((90 + angle) * Mathf.Deg2Rad) * sideLength, 0, -Mathf.Sin((90 + angle) * Mathf.Deg2Rad) * sideLength);
        buildTrees[2].container.transform.localEulerAngles = new Vector3(0, angle, 0);
        buildTrees[2].Highlight(inActiveColor);

        // initial callback with initial selection
        if(buildInfo != null)
        {
            // Reports option 0 as selected; the cost flag is the one panel 0 computed in the
            // ShowBuild call that ran just before this.
            buildInfo.SendShowMessage(m_currentOption, buildTrees[0].costIsSatisfied);
        }
    }

    private void UpdateCarouselForward()
    {
        // set old selected build tree color to inactive
        buildTrees[m_currentBuildTree].Highlight(inActiveColor);

        // get new selection indices
        m_currentOption = (m_currentOption + 1) % buildInfo.buildOptions.Count;
        // Option index wraps over the option count and panel index over the three panels; with 5
        // options, option 4 on panel 2 steps to option 0 on panel 0.
        m_currentBuildTree = (m_currentBuildTree + 1) % 3;

        // get index of option to out of sight
        int newIndex = (m_currentBuildTree + 1) % 3;
        // The panel after the new front one gets the option after the new selection, e.g. front
        // panel 1 with option 1 gives panel 2 option 2; it is then turned by three times angle
        // around the first child's up axis, the span of three panel slots.
        int newOptionIndex = (m_currentOption + 1) % buildInfo.buildOptions.Count;

        // update build tree
        buildTrees[newIndex].ShowBuild(buildInfo.buildOptions[newOptionIndex]);

        // update transform to preceeding position
        buildTrees[newIndex].container.transform.RotateAround(transform.GetChild(0).position, transform.GetChild(0).up, -angle * 3);

        // set new selected build tree to active color
        buildTrees[m_currentBuildTree].Highlight(activeColor);

        // send new callback with new selection
        if (buildInfo != null)
        {
            buildInfo.SendShowMessage(m_currentOption, buildTrees[m_currentBuildTree].costIsSatisfied);
        }
    }

    private void UpdateCarouselBackward()
    {
        // set old selected build tree color to inactive
        buildTrees[m_currentBuildTree].Highlight(inActiveColor);

        // get new selection indices
        m_currentOption = (m_currentOption == 0) ? buildInfo.buildOptions.Count - 1 : m_currentOption - 1;
        // Mirror of the forward step with explicit wrap-around; with 5 options, option 0 on panel
        // 0 steps back to option 4 on panel 2.
        m_currentBuildTree = (m_currentBuildTree == 0) ? 2 : m_currentBuildTree - 1;

        // get index of option to out of sight
        int newIndex = (m_currentBuildTree == 0) ? 2 : m_currentBuildTree - 1;
        // The panel before the new front one gets the option before the new selection: front panel
        // 2 with option 4 gives panel 1 option 3.
        int newOptionIndex = (m_currentOption == 0) ? buildInfo.buildOptions.Count - 1 : m_currentOption - 1;

        // update build tree
        buildTrees[newIndex].ShowBuild(buildInfo.buildOptions[newOptionIndex]);

        // update transform to preceeding position
        buildTrees[newIndex].container.transform.RotateAround(transform.GetChild(0).position, transform.GetChild(0).up, angle * 3);

        // set new selected build tree to active color
        buildTrees[m_currentBuildTree].Highlight(activeColor);

        // send new callback with new selection
        if (buildInfo != null)
        {
            buildInfo.SendShowMessage(m_currentOption, buildTrees[m_currentBuildTree].costIsSatisfied);
        }
    }

    public void ShowBuild(BuildInfo newBuildInfo)
    {
        // Null or empty info hides the panel and sends the hide message to the previous info,
        // which stays stored.
        if (newBuildInfo == null || newBuildInfo.buildOptions.Count <= 0)
        {
            HideBuild();
            return;
        }

        // send hide message to old build info if present
        if (buildInfo != null)
        {
            buildInfo.SendHideMessage();
        }

        // reset selection index
        m_currentOption = 0;
        // Must be reset before InitializeCarousel, which reports m_currentOption and reads panel 0
        // as the front.
        m_currentBuildTree = 0;

        // set new build info
        buildInfo = newBuildInfo;

        // isShowing and the rotate methods check this object's active flag.
        gameObject.SetActive(true);


        // build tree 0 should always show up first
        if (buildInfo.buildOptions.Count == 1)
        {
            // With one option only panel 0 shows; the rotate methods refuse to turn at one option,
            // so the hidden panels are never refilled.
            buildTrees[0].ShowBuild(buildInfo.buildOptions[0]); // first option
            buildTrees[1].HideBuild();
            buildTrees[2].HideBuild();
            InitializeCarousel();
        }
        else
        {
            buildTrees[0].ShowBuild(buildInfo.buildOptions[0]); // first option
            buildTrees[1].ShowBuild(buildInfo.buildOptions[1]); // second option
            // Panel 2 holds the previous option, wrapping to the last; with two options panels 1
            // and 2 both show option 1.
            buildTrees[2].ShowBuild(buildInfo.buildOptions[buildInfo.buildOptions.Count - 1]); // last option
            InitializeCarousel();
        }
    }

    public void HideBuild()
    {
        // send hide message to old build info if present
        if (buildInfo != null)
        {
            buildInfo.SendHideMessage();
        }
        
        HideBuildUI();
    }

    public void HideBuildUI()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// iTween calls this on this object when the turn ends, through oncomplete and
    /// oncompletetarget, which unlocks the next rotation.
    /// </summary>
    void OnCompleteRotate()
    {
        m_isRotating = false;
    }

    /// <summary>
    /// Returns false when hidden or with fewer than two options; otherwise true, even when a turn
    /// already in progress makes it ignore the request.
    /// </summary>
    public bool RotateCarouselForward()
    {
        if (!isShowing)
        {
            return false;
        }

        if (buildInfo == null || buildInfo.buildOptions.Count <= 1)
        {
            return false;
        }

        if (!m_isRotating)
        {
            m_isRotating = true;
            // iTween's RotateBy amount is in whole turns, so angle / 360 turns the first child by
            // angle degrees over 0.1 seconds; the selection updates at once, not when the
            // animation ends.
            iTween.RotateBy(transform.GetChild(0).gameObject, iTween.Hash("y", angle / 360, "time", 0.1f
                                                               , "easetype", "easeInOutSine", "oncomplete", "OnCompleteRotate", "oncompletetarget", gameObject));
            UpdateCarouselForward();
			PlayerGUI.Me.PlayAudio (onRotateCarouselSoundClip);
        }

        return true;
    }

    public bool RotateCarouselBackward()
    {
        if (!isShowing)
        {
            return false;
        }

        if (buildInfo == null || buildInfo.buildOptions.Count <= 1)
        {
            return false;
        }

        if (!m_isRotating)
        {
            m_isRotating = true;
            // Same turn as the forward one, in the opposite direction.
            iTween.RotateBy(transform.GetChild(0).gameObject, iTween.Hash("y", -angle / 360, "time", 0.1f
                                                               , "easetype", "easeInOutSine", "oncomplete", "OnCompleteRotate", "oncompletetarget", gameObject));
            UpdateCarouselBackward();
			PlayerGUI.Me.PlayAudio (onRotateCarouselSoundClip);
        }

        return true;
    }
}
