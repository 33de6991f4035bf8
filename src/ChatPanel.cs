/*
 * Chat input for the locally owned player. Only the instance whose parent PhotonView is mine
 * becomes Me; the others disable themselves. Pressing Return once selects the field, and pressing
 * it again sends any text through ChatManager and deselects it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ChatPanel : MonoBehaviour, ISelectHandler, IDeselectHandler {
    public static ChatPanel Me;
    public static bool IsChatActive;

    public InputField InputField_Chat;
    public Text Text_Chat;

    void Awake() {
        // GetComponentInParent also checks this object itself.
        if(GetComponentInParent<PhotonView>().isMine) {
            Me = this;
            IsChatActive = false;
        } else {
            enabled = false;
        }
    }

    private void Start() {
        InputField_Chat.text = string.Empty;
        Text_Chat.text = string.Empty;
    }

    private void Update() {
        // While a menu is open, any chat in progress is cleared and the field is made
        // non-interactable.
        if(PlayerGUI.IsInMenu) {
            if(IsChatActive) {
                InputField_Chat.text = string.Empty;
                InputField_Chat.DeactivateInputField();
            }
            InputField_Chat.interactable = false;
            return;
        }

        if(!InputField_Chat.interactable) {
            InputField_Chat.interactable = true;
        }

        if(Input.GetKeyDown(KeyCode.Return)) {
            if(EventSystem.current.currentSelectedGameObject == InputField_Chat.gameObject) {
                if(!string.IsNullOrEmpty(InputField_Chat.text)) {
                    ChatManager.Me.SendChat(InputField_Chat.text);
                }
                InputField_Chat.text = string.Empty;
                EventSystem.current.SetSelectedGameObject(null);
            } else {
                // First Return only focuses the field with empty text; nothing is sent.
                InputField_Chat.Select();
                InputField_Chat.text = string.Empty;
            }
        }
    }

    /// <summary>
    /// The EventSystem calls these when this object is selected or deselected; IsChatActive tracks
    /// that.
    /// </summary>
    public void OnSelect(BaseEventData eventData) {
        IsChatActive = true;
    }

    public void OnDeselect(BaseEventData eventData) {
        IsChatActive = false;
    }

    public void UpdateChatDialog(string newDialog) {
        Text_Chat.text = newDialog;
    }
}
