/*
 * Keeps a reflection probe's custom cubemap, a mipmapped half-float cube render texture, blended
 * each frame from two textures. The blend follows the time-of-day hour through timeBlend, or is
 * forced to 1 in caves, while the probe intensity eases toward a cave or weather value.
 */
using UnityEngine;

public class CubemapBlender : MonoBehaviour
{
    [SerializeField]
    [Header("Current Rendered")]
    private Texture DayCubeMap;

    [SerializeField]
    private Texture NightCubeMap;

    private RenderTexture render;

    private ReflectionProbe probe;

    public float caveIntensity = 0.25f;

    [SerializeField]
    private float blend = 0.5f;

    public AnimationCurve timeBlend = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(12f, 1f), new Keyframe(24f, 0f));

    public AnimationCurve Intensity = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(12f, 1f), new Keyframe(24f, 0f));

    private void Start()
    {
        render = new RenderTexture(DayCubeMap.width, DayCubeMap.height, 0, RenderTextureFormat.ARGBHalf);
        render.isCubemap = true;
        render.useMipMap = true;
        probe = GetComponent<ReflectionProbe>();
        probe.customBakedTexture = render;
    }

    private void Update()
    {
        if (!(probe == null))
        {
            float targetIntensity = (Player.IsInCave ? caveIntensity : TOD_WeatherManager.Me.reflectionIntensity);
            // A factor of Time.deltaTime closes about 1.7% of the gap per frame at 60 fps.
            probe.intensity = Mathf.Lerp(probe.intensity, targetIntensity, Time.deltaTime);
            // BlendCubemap yields DayCubeMap at 0 and NightCubeMap at 1; the default curve reaches
            // 1 at hour 12.
            blend = (Player.IsInCave ? 1f : timeBlend.Evaluate(TOD_Sky.Instance.Cycle.Hour));
            ReflectionProbe.BlendCubemap(DayCubeMap, NightCubeMap, blend, render);
        }
    }
}
