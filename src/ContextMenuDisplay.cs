/*
 * Opens a list of MenuOption buttons near the mouse for a given GameObject, and when one is
 * clicked sends that option's message name to the object. The static ActivateContextMenu and
 * DeactivateContextMenu go through the singleton Me, which is set in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

[System.Serializable]
public class MenuOption {
    public string menuName = string.Empty;
    public string msgName = string.Empty;

    public MenuOption(string name, string msg) {
        menuName = name;
        msgName = msg;
    }

    public virtual bool isHoldOption {
        get {
            return false;
        }
    }
}

public class ContextMenuDisplay : MonoBehaviour {
    public static ContextMenuDisplay Me;

    public Camera uiCamera;
    public GameObject contextMenuGO;
	public Button[] buttons;
    public Vector2 offset;

    private GameObject m_activeGO;
    private List<MenuOption> m_menuOptions;

    private RectTransform m_rectTransform;

    private void Start() {
        Me = this;
        m_rectTransform = contextMenuGO.GetComponent<RectTransform>();
        m_rectTransform.localPosition = Vector3.zero;
        Deactivate();
    }

    private void ActivateMenuOptions(List<MenuOption> newMenuOptions) {
        gameObject.SetActive(true);
        contextMenuGO.SetActive(true);

        m_menuOptions = newMenuOptions;
        // Fills one button per option. Buttons past the option count are hidden, and options past
        // buttons.Length get no button.
        for(int i = 0; i < buttons.Length; ++i) {
            if(i < m_menuOptions.Count) {
                buttons[i].gameObject.SetActive(true);
                buttons[i].GetComponentInChildren<Text>().text = m_menuOptions[i].menuName;
            } else {
                buttons[i].gameObject.SetActive(false);
            }
        }

        Vector2 mouseOffset = offset;
        Vector2 mousePivot = Vector2.zero;

        // The pivot and offset sign are chosen so the menu opens toward the screen centre.
        // Example: mouse at x 1500 on a 1920-wide screen gives pivot x 1, so the menu extends
        // left. It hangs downward unless the mouse is in the bottom quarter.
        if(Input.mousePosition.x < Screen.width / 2.0f) {
            mousePivot.x = 0.0f;
        } else {
            mouseOffset.x *= -1;
            mousePivot.x = 1.0f;
        }

        if(Input.mousePosition.y > Screen.height / 4.0f) {
            mousePivot.y = 1.0f;
        } else {
            mouseOffset.y *= -1;
            mousePivot.y = 0.0f;
        }

        m_rectTransform.pivot = mousePivot;

        // Both anchors are set to the same viewport point, so the pivot sits at the offset mouse
        // position.
        Vector2 anchor = uiCamera.ScreenToViewportPoint(Input.mousePosition + (Vector3)mouseOffset);
        m_rectTransform.anchorMin = anchor;
        m_rectTransform.anchorMax = anchor;
    }

    public void Deactivate() {
        gameObject.SetActive(false);
        contextMenuGO.SetActive(false);
    }

    /// <summary>
    /// id is the button index, which matches the option index.
    /// </summary>
    public void ActivateMenuOption(int id) {
        m_activeGO.SendMessage(m_menuOptions[id].msgName);
        Deactivate();
    }

    public static void ActivateContextMenu(GameObject go, List<MenuOption> menuOptions) {
        if(Me == null || go == null) {
            return;
        }

        Me.m_activeGO = go;
        Me.ActivateMenuOptions(menuOptions);
    }

    public static void DeactivateContextMenu(GameObject go) {
        if(Me == null || go == null) {
            return;
        }

        // Closes only if the menu still belongs to go, so an old owner can't close another
        // object's menu.
        if(Me.m_activeGO == go) {
            Me.Deactivate();
        }
    }
}
