/*
 * Abstract screen-space panel that follows a target's screen position every frame and lets
 * subclasses fill in the details. It destroys itself once the target is gone, and hides
 * panelContainer when there is no player camera or the target is behind it.
 */
using UnityEngine;

public abstract class CharacterDebugPanel : MonoBehaviour {
    public Transform target;
    public GameObject panelContainer;

    private void LateUpdate() {
        if(target == null) {
            Destroy(gameObject);
        } else if(Player.Camera != null) {
            Vector3 vectorBetween = target.position - Player.Camera.transform.position;
            // A positive dot product means the target is in front of the camera; points behind
            // would project to mirrored screen positions.
            float dot = Vector3.Dot(Player.Camera.transform.forward, vectorBetween);
            if(dot > 0.0f) {
                Vector3 screenPoint = Player.Camera.WorldToScreenPoint(target.transform.position);

                RectTransform rectTransform = (GetComponent(typeof(RectTransform)) as RectTransform);
                rectTransform.anchoredPosition = screenPoint;
            
                if(!panelContainer.activeSelf){
                    panelContainer.SetActive(true);
                }
                UpdateDetails();
            } else {
                if(panelContainer.activeSelf){
                    panelContainer.SetActive(false);
                }
            }
        } else {
            if(panelContainer.activeSelf){
                panelContainer.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called only on frames when the panel is shown.
    /// </summary>
    protected abstract void UpdateDetails();
}
