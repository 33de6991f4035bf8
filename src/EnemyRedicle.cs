/*
 * Screen marker for a target, parented under a GUI camera: it eases toward the target's projected
 * screen spot, shows the rounded distance in metres, and renders only when the player's gun points
 * near the target. Start looks up objects named Player and PlayerGun, which Update relies on.
 */
using UnityEngine;

public class EnemyRedicle : MonoBehaviour
{
    GameObject playerTarget;
    GameObject playerGun;
    public TextMesh TestMesh;
    public Camera CameraGUI;
    public Camera CameraMain;
    public Vector3 ScreenPos;
    public Transform Target;

    public void Start()
    {
        playerTarget = GameObject.Find("Player");
        playerGun = GameObject.Find("PlayerGun");

        transform.parent = CameraGUI.transform;
        transform.position = Vector3.zero;
        transform.localEulerAngles = Vector3.zero;
    }

    public void Update()
    {
        if(Target == null)
        {
            Destroy(gameObject);
            return;
        }

        //only display in your dot produt line of site. 
        Vector3 playerView = Vector3.Normalize(playerGun.transform.TransformDirection(Vector3.forward));
        Vector3 playerPos = playerTarget.transform.position;
        Vector3 DirectionTowardPlayer = Vector3.Normalize(playerPos - Target.transform.position);
        float viewingDir = Vector3.Dot(playerView, DirectionTowardPlayer);
        
        // The second vector points from target to player, so a dot below -0.9 means the gun's
        // forward lies within about 26 degrees of the player-to-target direction.
        if(viewingDir < -0.9f){
            GetComponent<Renderer>().enabled = true;
        } else {
            GetComponent<Renderer>().enabled = false;
        }

        Vector3 ScreenPos = CameraMain.WorldToScreenPoint(Target.transform.position);
        Vector3 GUIpos = CameraGUI.ScreenToWorldPoint(new Vector3(ScreenPos.x, ScreenPos.y, 20));
        // A factor of deltaTime times 20 closes most of the gap each frame, smoothing the motion
        // instead of snapping.
        transform.position = Vector3.Lerp(transform.position, GUIpos, Time.deltaTime * 20);

        TestMesh.text = Mathf.RoundToInt(Vector3.Distance(playerPos, Target.transform.position)).ToString() + " M";
    }
}
