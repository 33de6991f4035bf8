/*
 * Switches one tab of a tab group. Activate shows this tab's content and extra objects, makes its
 * button non-interactable and points the scroll view at its content, then undoes the show and
 * button steps for each tab in otherTabs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BuildTab : MonoBehaviour
{
    public Button tabButton;
    public GameObject content;
    public GameObject[] activeObjects;
    public ScrollRect scrollRect;
    public BuildTab[] otherTabs;

    private void ActivateTab()
    {
        tabButton.interactable = false;
        content.SetActive(true);
        if (scrollRect != null)
        {
            // The scroll view then scrolls this tab's content; content needs a RectTransform for
            // this.
            scrollRect.content = content.GetComponent<RectTransform>();
        }
        foreach (GameObject g in activeObjects)
        {
            g.SetActive(true);
        }
    }

    private void DeactivateTab()
    {
        tabButton.interactable = true;
        content.SetActive(false);
        foreach (GameObject g in activeObjects)
        {
                g.SetActive(false);
        }
    }

    public void Activate()
    {
        ActivateTab();
        foreach (BuildTab t in otherTabs)
        {
            t.DeactivateTab();
        }
    }
}
