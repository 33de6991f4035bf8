/*
 * Plays a menu's entry and exit as ordered lists of animation events, one event at a time. BringIn
 * and Dismiss first call OnStart on every event in their list, then schedule the first event after
 * its own delay. Each event starts iTween tweens whose completion sends OnCompleteBringIn or
 * OnCompleteDismiss back to this GameObject by name. An event counts the tweens that carry that
 * message, and the manager moves to the next event, after that event's delay, only when the count
 * reaches zero. After the last event every OnFinish runs and the stored callback fires once; both
 * sequences share the same index and callback field, so starting one resets the other's progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuAnimationManager : MonoBehaviour {

    /// <summary>
    /// Assigned with = in BringIn and Dismiss, so each call replaces any earlier handler; it is
    /// cleared after firing, so it runs at most once per sequence.
    /// </summary>
    public event OnCompleteAnimation onCompleteAnimation;
    public delegate void OnCompleteAnimation();

    // types of events I know how to animate
    public enum EventType {
        SCALE_TO,
        FADE,
    }

    /// <summary>
    /// One step of a sequence. The public settings are serialized for the Inspector; the private
    /// arrays and counter are runtime state rebuilt by OnStart and PerformAnimation.
    /// </summary>
    [System.Serializable]
    public class MenuAnimationEvent {

        public GameObject primaryGO;
        public GameObject secondaryGO;
        public EventType eventType;
        public iTween.EaseType easeType;
        public float delay;

        public Vector3 target = Vector3.zero;
        public float time = 0.5f;

        public bool initPos = false;
        public bool initRot = false;
        public bool initScale = false;

        public Vector3 localPos = Vector3.zero;
        public Vector3 localRot = Vector3.zero;
        public Vector3 localScale = Vector3.one;

        /// <summary>
        /// Parallel arrays: primaryAlphas[i] holds the alpha primaryGraphics[i] had when
        /// PrepareFade ran. Both stay null when the GameObject is null, and the alpha array also
        /// stays null when no Graphic was found.
        /// </summary>
        Graphic[] primaryGraphics;
        float[] primaryAlphas;
        Graphic[] secondaryGraphics;
        float[] secondaryAlphas;

        /// <summary>
        /// Outstanding tweens that will send the completion message: 1 for SCALE_TO, 0 to 2 for
        /// FADE.
        /// </summary>
        int registeredITweens;
        public bool isReady { get { return registeredITweens <= 0; } }

        /// <summary>
        /// Clamped, so an extra message leaves the counter at zero instead of going negative.
        /// </summary>
        public void ReceivedCallback() {
            registeredITweens = Mathf.Max( registeredITweens - 1, 0 );
        }

        /// <summary>
        /// Passing true includes Graphics on inactive children, but the later alpha and tween steps
        /// skip any that are not active in the hierarchy when they run.
        /// </summary>
        public void PrepareFade() {
            // cache the graphics and their original alpha values
            primaryGraphics = (primaryGO == null) ? null : primaryGO.GetComponentsInChildren<Graphic>(true);
            secondaryGraphics = (secondaryGO == null) ? null : secondaryGO.GetComponentsInChildren<Graphic>(true);

            if (primaryGraphics != null && primaryGraphics.Length > 0) {
                primaryAlphas = new float[primaryGraphics.Length];
                for (int i=0; i<primaryGraphics.Length; i++) {
                    primaryAlphas[i] = primaryGraphics[i].color.a;
                }
            }
            if (secondaryGraphics != null && secondaryGraphics.Length > 0) {
                secondaryAlphas = new float[secondaryGraphics.Length];
                for (int i=0; i<secondaryGraphics.Length; i++) {
                    secondaryAlphas[i] = secondaryGraphics[i].color.a;
                }
            }
        }
        
        // these functions prepare the screen for animation

        public void OnStart() {
            // Optionally snaps primaryGO's local transform to the configured values before
            // anything animates; primaryGO must be set whenever one of these flags is on.
            if (initPos) primaryGO.transform.localPosition = localPos;
            if (initRot) primaryGO.transform.localEulerAngles = localRot;
            if (initScale) primaryGO.transform.localScale = localScale;

            // Only FADE needs preparation; SCALE_TO starts from primaryGO's current scale, or from
            // localScale if initScale applied it above.
            switch (eventType) {
                case EventType.FADE:
                    PrepareFade();

                    // Multiplying each cached alpha by 0 hides the primary graphics while enabling
                    // them, so PerformAnimation can fade them back up; a Graphic cached at 0.8 is
                    // set to 0.
                    SetGraphicAlphas( primaryGraphics, primaryAlphas, 0f, true );
                    break;
            }
        }
        
        public void OnFinish() {
            switch (eventType) {
                case EventType.FADE:
                    // Restores each secondary Graphic's cached alpha (value 1 times the original)
                    // but disables the component, so the group faded out during the event stays
                    // hidden.
                    SetGraphicAlphas( secondaryGraphics, secondaryAlphas, 1f, false );
                    break;
            }
        }

        /// <summary>
        /// callbackMsg names the method iTween and SendMessage call on callbackObj; this manager
        /// passes its own GameObject with OnCompleteBringIn or OnCompleteDismiss.
        /// </summary>
        public void PerformAnimation( GameObject callbackObj, string callbackMsg ) {
            // Reset on every run so a count left from an earlier sequence does not carry over.
            registeredITweens = 0;
            switch (eventType) {
                // scale down the out GO and scale up the back one as the callbacks are received
                case EventType.SCALE_TO:
                    iTween.ScaleTo( primaryGO, iTween.Hash(
                        "scale", target,
                        "easeType", easeType,
                        "time", time,
                        "oncomplete", callbackMsg,
                        "oncompletetarget", callbackObj ) );
                    registeredITweens++;
                    break;
                // Fade the graphics out and in respectively
                case EventType.FADE:
                    // These flags let only the first active Graphic in each group carry the
                    // oncomplete message, so a FADE waits for at most two messages. When neither
                    // group has an active Graphic the counter stays 0 and the SendMessage below
                    // calls the manager's handler synchronously.
                    bool knowsCallback1 = false;
                    bool knowsCallback2 = false;
                    
                    // Active primary Graphics fade up to their cached alphas and active secondary
                    // ones fade to 0, all with the same time and ease; includeChildren is false
                    // because every child Graphic gets its own tween.
                    if (primaryGraphics != null && primaryGraphics.Length > 0) {
                        for (int i=0; i<primaryGraphics.Length; i++) {
                            if (primaryGraphics[i].gameObject.activeInHierarchy) {
                                // don't need to iTween what isn't worth tweening
                                if (!knowsCallback1) {
                                    iTween.FadeTo( primaryGraphics[i].gameObject, iTween.Hash(
                                        "amount", primaryAlphas[i],
                                        "easeType", easeType,
                                        "time", time,
                                        "includeChildren", false,
                                        "oncomplete", callbackMsg,
                                        "oncompletetarget", callbackObj ) );
                                    knowsCallback1 = true;
                                    registeredITweens++;
                                } else {
                                    iTween.FadeTo( primaryGraphics[i].gameObject, iTween.Hash(
                                        "amount", primaryAlphas[i],
                                        "easeType", easeType,
                                        "time", time,
                                        "includeChildren", false ) );
                                }
                            }
                        }
                    }
                    if (secondaryGraphics != null && secondaryGraphics.Length > 0) {
                        for (int i=0; i<secondaryGraphics.Length; i++) {
                            if (secondaryGraphics[i].gameObject.activeInHierarchy) {
                                if (!knowsCallback2) {
                                    iTween.FadeTo( secondaryGraphics[i].gameObject, iTween.Hash(
                                        "amount", 0f,
                                        "easeType", easeType,
                                        "time", time,
                                        "includeChildren", false,
                                        "oncomplete", callbackMsg,
                                        "oncompletetarget", callbackObj ) );
                                    knowsCallback2 = true;
                                    registeredITweens++;
                                } else {
                                    iTween.FadeTo( secondaryGraphics[i].gameObject, iTween.Hash(
                                        "amount", 0f,
                                        "easeType", easeType,
                                        "time", time,
                                        "includeChildren", false ) );
                                }
                            }
                        }
                    }
                    // no graphics to tween, so fake a complete
                    if (isReady)
                        callbackObj.SendMessage( callbackMsg );
                    break;
            }
        }

        /// <summary>
        /// Writes origAlphas[i]*value to each Graphic that is active in the hierarchy and sets its
        /// enabled flag; inactive ones are untouched. Value 0 hides and value 1 restores, e.g. 0.6
        /// * 1 = 0.6. It returns at once on a null array, and origAlphas must be at least as long
        /// as graphics.
        /// </summary>
        void SetGraphicAlphas( Graphic[] graphics, float[] origAlphas, float value, bool enabled ) {
            if (graphics == null) return;

            for (int i=0; i<graphics.Length; i++) {
                if (graphics[i].gameObject.activeInHierarchy) {
                    graphics[i].enabled = enabled;
                    graphics[i].SetAlpha( origAlphas[i]*value );
                }
            }
        }
    }

    /// <summary>
    /// Each array must hold at least one event, because BringIn and Dismiss read element 0 before
    /// any length check.
    /// </summary>
    public MenuAnimationEvent[] bringInEvents;
    public MenuAnimationEvent[] dismissEvents;
    /// <summary>
    /// Kept inactive while either sequence runs; switched on only when bring-in finishes.
    /// </summary>
    public GameObject[] activateGameObjectsWhenReady;
    [HideInInspector]
    public bool isReady = false;

    /// <summary>
    /// Position in whichever event array is playing now.
    /// </summary>
    int index = 0;

    public void BringIn( OnCompleteAnimation callback = null ) {
        isReady = false;

        onCompleteAnimation = callback;

        // Activated before OnStart because SetGraphicAlphas and the fade loops skip Graphics that
        // are not active in the hierarchy, which all children would be while this object is off.
        gameObject.SetActive( true );

        foreach (GameObject go in activateGameObjectsWhenReady)
            go.SetActive( false );

        // prepare the events
        foreach (MenuAnimationEvent ev in bringInEvents)
            ev.OnStart();

        index = 0;
        // Only the first step is scheduled here; OnCompleteBringIn schedules the rest.
        Invoke( "BringInNextEvent", bringInEvents[index].delay );
    }

    void BringInNextEvent() {
        bringInEvents[index].PerformAnimation( gameObject, "OnCompleteBringIn" );
    }

    /// <summary>
    /// Runs once per registered tween, or directly from PerformAnimation's fallback. It returns
    /// early until the current event's counter hits zero, then schedules the next event or
    /// finalizes. For example, a FADE with both groups active registers 2, so the first message
    /// leaves 1 and returns, and the second advances the index.
    /// </summary>
    public void OnCompleteBringIn() {
        bringInEvents[index].ReceivedCallback();
        if (!bringInEvents[index].isReady)
            return;
        index ++;
        if (index < bringInEvents.Length)
            Invoke( "BringInNextEvent", bringInEvents[index].delay );
        else {
            // finalize the events
            foreach (MenuAnimationEvent ev in bringInEvents)
                ev.OnFinish();

            foreach (GameObject go in activateGameObjectsWhenReady)
                go.SetActive( true );

            // Set before the callback runs, so the callback already sees the menu as ready.
            isReady = true;

            if (onCompleteAnimation != null) onCompleteAnimation();
            onCompleteAnimation = null;
        }
    }

    /// <summary>
    /// Unlike BringIn, this neither activates the menu nor has a default callback, though null is
    /// accepted and checked before the call.
    /// </summary>
    public void Dismiss( OnCompleteAnimation callback ) {
        isReady = false;

        foreach (GameObject go in activateGameObjectsWhenReady)
            go.SetActive( false );

        onCompleteAnimation = callback;

        // prepare the events
        foreach (MenuAnimationEvent ev in dismissEvents)
            ev.OnStart();

        index = 0;
        Invoke( "DismissNextEvent", dismissEvents[index].delay );
    }

    void DismissNextEvent() {
        dismissEvents[index].PerformAnimation( gameObject, "OnCompleteDismiss" );
    }

    public void OnCompleteDismiss() {
        dismissEvents[index].ReceivedCallback();
        if (!dismissEvents[index].isReady)
            return;
        index ++;
        if (index < dismissEvents.Length)
            Invoke( "DismissNextEvent", dismissEvents[index].delay );
        else {
            // finalize the events
            foreach (MenuAnimationEvent ev in dismissEvents)
                ev.OnFinish();

            // The menu is hidden before the callback runs.
            gameObject.SetActive( false );
            if (onCompleteAnimation != null) onCompleteAnimation();
            onCompleteAnimation = null;
        }
    }
}
