/*
 * Runs a hold-to-fill bar mini-game. Play shows it in READY; the first of Activate, Jump or Fire
 * pressed starts PLAY, and the bar fills until it reaches 100% or that same button is released.
 * Fill speed grows with the local player's tool proficiency. Ending plays a sound, shows a popup
 * with the percentage 0.2 s later, and 1 s after that sends the final fill to the GameObject and
 * message given to Play, then hides.
 */
using UnityEngine;
using Rewired;
using UnityEngine.UI;

public class MiniGameController : MonoBehaviour {
	public static MiniGameController Me; // there's only ever one, yea?
	
	public Text textTitle;
	public Image slider;
	public Text sliderPercentage;
	public Image sliderProficiency;
	public GameObject containerDirections;

	public AudioClip loopingSound;
	public AudioClip activateSound;
	public AudioClip winSound;

    GameObject m_returnObj;
    string m_onCompleteMessage = string.Empty;

	/// <summary>
	/// x is the fill rate per second at an empty bar and y at a full one; Min applies at
	/// proficiency level 1 and Max at toolLevelMax.
	/// </summary>
	public Vector2 sliderSpeedMin = new Vector2(7f,3f);
	public Vector2 sliderSpeedMax = new Vector2(9f,5f);
	
	enum ActionButton {
		ACTIVATE,
		JUMP,
		FIRE,
	}
	enum MiniGameState {
		READY,
		PLAY,
		OVER,
	}
	MiniGameState miniGameState {
		get;
        set;
    }
	public Vector2 sliderSpeed {
		get;
        private set;
    }
	ActionButton actionButton {
		get;
        set;
    }
	public int toolLevelMax = 10;

    PopupMessage m_popupMessage = null; // used to pop up just incase we need to close it

    public Vector2 popupMessagePosition = Vector2.zero;
    /// <summary>
    /// Setting kills any previous popup, then parents the new one under this object without keeping
    /// its world position and places it at popupMessagePosition.
    /// </summary>
    PopupMessage popupMessage {
        get { return m_popupMessage; }
        set {
            if (m_popupMessage != null) m_popupMessage.Kill();
            m_popupMessage = value;
            m_popupMessage.transform.SetParent( transform, false );
            m_popupMessage.GetComponent<RectTransform>().anchoredPosition = popupMessagePosition;
        }
    }

    public static bool IsActive {
        get {
            if (Me == null)
                return false;
            else return Me.gameObject.activeSelf;
        }
    }

    /// <summary>
    /// Only the instance under the locally owned PhotonView registers as Me; it switches on its
    /// first child and then hides itself until Play.
    /// </summary>
    void Awake() {
        if (GetComponentInParent<PhotonView>().isMine) {
			Me = this;
            transform.GetChild(0).gameObject.SetActive(true);

            gameObject.SetActive( false );
        }
    }

	public void Play( string title, GameObject returnObj, string onCompleteMessage ) {
		miniGameState = MiniGameState.READY;
        this.m_returnObj = returnObj;
        this.m_onCompleteMessage = onCompleteMessage;
		textTitle.text = title;
		gameObject.SetActive( true );
		containerDirections.SetActive( true );
		if (PlayerGUI.Redicle != null)
            PlayerGUI.Redicle.Hide();

		// Maps proficiency levels 1 to toolLevelMax onto 0 to 1: level 4 with a max of 10 gives
		// 3/9 ≈ 0.33, which lerps the default speeds to about (7.67, 3.67).
		sliderProficiency.fillAmount = (float)(PlayerLevel.Me.GetProficiencyLevel(ProficiencyType.TOOL)-1)/(toolLevelMax-1);
		sliderSpeed = Vector2.Lerp( sliderSpeedMin, sliderSpeedMax, sliderProficiency.fillAmount );

		UpdateSlider( 0f );
	}

	void UpdateSlider( float value ) {
		// Clamping keeps the bar and label in range; a value of 0.456 shows "46%".
		value = Mathf.Clamp01( value );
		slider.fillAmount = value;
		sliderPercentage.text = Mathf.RoundToInt(value*100f)+"%";
	}

	/// <summary>
	/// The fill amount goes out as the SendMessage argument, so the receiving method takes a float.
	/// </summary>
	void OnCompleteMiniGame() {
        if (m_returnObj != null)
            m_returnObj.SendMessage( m_onCompleteMessage, slider.fillAmount );
        
        gameObject.SetActive( false );
        if (PlayerGUI.Redicle != null)
            PlayerGUI.Redicle.Show();
    }

    void Update() {
        switch (miniGameState) {
            case MiniGameState.READY:
            UpdateReady();
            break;
            case MiniGameState.PLAY:
            UpdatePlay();
            break;
            case MiniGameState.OVER:
            UpdateOver();
            break;
        }
    }

	void UpdateReady() {
		// Checked in the order Activate, Jump, Fire; the button picked here is the one whose
		// release ends the round.
		if (PlayerInput.RewiredPlayer.GetButtonDown( "Activate" )) {
			miniGameState = MiniGameState.PLAY;
			actionButton = ActionButton.ACTIVATE;
			containerDirections.SetActive( false );
		} else if (PlayerInput.RewiredPlayer.GetButtonDown( "Jump" )) {
			miniGameState = MiniGameState.PLAY;
			actionButton = ActionButton.JUMP;
			containerDirections.SetActive( false );
		} else if (PlayerInput.RewiredPlayer.GetButtonDown( "Fire" )) {
			miniGameState = MiniGameState.PLAY;
			actionButton = ActionButton.FIRE;
			containerDirections.SetActive( false );
        }
	}

	void UpdatePlay() {
		// The rate lerps from sliderSpeed.x to sliderSpeed.y by the current fill, so with (7,3) at
		// half fill the bar grows by 5 per second; UpdateSlider clamps any overshoot to 1.
		UpdateSlider( slider.fillAmount + Mathf.Lerp( sliderSpeed.x, sliderSpeed.y, slider.fillAmount )*Time.deltaTime );

		if (slider.fillAmount >= 1f) {
			EndSlider();
		} else switch (actionButton) {
            case ActionButton.ACTIVATE:
            if (PlayerInput.RewiredPlayer.GetButtonUp("Activate")) {
                EndSlider();
            }
            break;
            case ActionButton.JUMP:
            if (PlayerInput.RewiredPlayer.GetButtonUp("Jump")) {
                EndSlider();
            }
            break;
            case ActionButton.FIRE:
            if (PlayerInput.RewiredPlayer.GetButtonUp("Fire")) {
                EndSlider();
            }
            break;
        }
	}

	void UpdateOver() {
        
	}

	void EndSlider() {
		// OVER makes Update do nothing more, so input is ignored while the Invoke chain plays out.
		miniGameState = MiniGameState.OVER;

        PlayerGUI.Me.PlayAudio( activateSound );

        Invoke( "CalculateResults", 0.2f );
    }

	void CalculateResults() {
        PlayerGUI.Me.PlayAudio( winSound );

        popupMessage = PlayerGUI.Me.MakePopupMessage( "Object built at "+(Mathf.RoundToInt(slider.fillAmount*100f))+"%" );
		Invoke( "OnCompleteMiniGame", 1f );
	}
}
