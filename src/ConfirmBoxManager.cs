/*
 * A message box that shows either a Confirm/Cancel pair or a single button. It stores a target
 * object and message names, then on a press sends the chosen name through SendMessage and hides
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmBoxManager : MonoBehaviour {
    public GameObject buttonConfirm;
    public GameObject buttonCancel;
    public GameObject buttonSingle;
    public Text textMessage;
    public Text textConfirm;
    public Text textCancel;
    public Text textSingle;

    public bool isActive {
        get {
            return gameObject.activeSelf;
        }
    }

    private GameObject messageObject {
        get;
        set;
    }
    
    private string confirmMessage {
        get;
        set;
    }

    private string cancelMessage {
        get;
        set;
    }

    /// <summary>
    /// Sets the texts and shows the two-button layout. An empty cancelMessage makes Cancel only
    /// close the box.
    /// </summary>
    public void Activate(
     GameObject messageObject,
     string confirmMessage,
     string cancelMessage,
     string message = "Are you sure?",
     string confirmText = "Yes",
     string cancelText = "No")
    {
        textMessage.text = message;
        textConfirm.text = confirmText;
        textCancel.text = cancelText;

        this.messageObject = messageObject;
        this.confirmMessage = confirmMessage;
        this.cancelMessage = cancelMessage;
        gameObject.SetActive(true);

        buttonSingle.SetActive(false);

        buttonConfirm.SetActive(true);
        buttonCancel.SetActive(true);
    }

    /// <summary>
    /// Stores activateMessage as confirmMessage, so the single button's message is sent through
    /// OnSelectConfirm. cancelMessage keeps its earlier value.
    /// </summary>
    public void ActivateSingle(
    GameObject messageObject,
    string activateMessage,
    string displayMessage,
    string buttonText = "OK")
    {
        textMessage.text = displayMessage;
        textSingle.text = buttonText;

        this.messageObject = messageObject;
        this.confirmMessage = activateMessage;
        gameObject.SetActive(true);

        buttonSingle.SetActive(true);

        buttonConfirm.SetActive(false);
        buttonCancel.SetActive(false);
    }

    /// <summary>
    /// SendMessage is called with its default options, which require a receiver. The box is hidden
    /// after the message is sent.
    /// </summary>
    public void OnSelectConfirm() {
        if(messageObject != null && !string.IsNullOrEmpty(confirmMessage)) {
            messageObject.SendMessage(confirmMessage);
        }
        gameObject.SetActive(false);
    }

    public void OnSelectCancel() {
        if(messageObject != null && !string.IsNullOrEmpty(cancelMessage)) {
            messageObject.SendMessage(cancelMessage);
        }
        gameObject.SetActive(false);
    }
}
