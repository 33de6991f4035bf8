using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Draws multi-segment squares depending on provided data.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class MeshDrawTool : MonoBehaviour {
    /// <summary>
    /// The direction the data will be drawn in, which determines what action to take once new data is available.
    /// </summary>
    public enum EDrawType { SCROLL, EQUALIZER };

    /// <summary>
    /// Tells the outside world that the curve data is no longer available, so the provider should reload.
    /// </summary>
    public delegate void OnDequeueVital();
    /// <summary>
    /// Raised whenever queued or animating data runs out, so the provider can push the next curve.
    /// </summary>
    public event OnDequeueVital onDequeueVital;

    #region Scene Layout
    [Header("General Display Settings"),
    Tooltip("If active, the wave will display the segments starting from the center and moving in the direction of the total value (use for waves that display data in both up and down directions).")]
    public bool treatHeightAsOffset = false;

    [Header("Draw Details"),
    Tooltip("Determines how the wave data will be displayed. SCROLL = will queue data in from the right side and will translate the entire wave to the left. EQUALIZER = will keep the wave data in place and will bring in the queued data by interpolating to the full amplitude.")]
    public EDrawType eDrawType = EDrawType.SCROLL;

    [Tooltip("Color on the left/start of the wave.")]
    public Color startColor = Color.white;
    [Tooltip("Color on the right/end of the wave.")]
    public Color endColor = new Color(1, 1, 1, 0);

    private float m_nextDataUpdateTime = 0;
    private float m_nextNoiseRefresh = 0;
    private float equalizationAnimSpeed;
    private float equalizationValue;
    private Segment[] segments;
    private bool m_redrawRequired;
    private bool m_readyToDraw;
    #endregion // Scene Layout

    #region Mesh Settings
    [Header("Mesh Settings (Requires refresh if changed at runtime)"),
    Tooltip("Distance from center where the left side of the wave will begin (represented in editor by BLUE sphere gizmo).")]
    public float startDistance = -20;
    [Tooltip("Distance from center where the right side of the wave will end (represented in editor by RED sphere gizmo).")]
    public float endDistance = 20;

    [Tooltip("The width of each segment drawn in the mesh.")]
    public float segmentWidth = 5;
    [Tooltip("The width of the gaps between each segment in the mesh.")]
    public float segmentGap = .01f;

    [Tooltip("How often to update the data. In SCROLL mode, determines how often the data will be translated over. In EQUALIZER move, determines how often the amplitude will be resampled."), Range(.01f, .5f)]
    public float dataUpdateRate = .1f;
    [Tooltip("How many segment units to translate across during each data update (only applies to SCROLL mode)."), Range(1, 15)]
    public int dataTranslateAmountPerUpdate = 1;

    [Tooltip("The range of noise that can exist on each segment. If negative noise is desired for waves using treatHeightAsOffset feature, then make sure the lower range is negative.")]
    public Vector2 noiseRange = new Vector2(2, 5);
    [Tooltip("Determines how often to update the noise amount on each existing segment.")]
    public float noiseRefreshRate = .25f;
    [Tooltip("The range in which the noise value can change during each noise refresh (this allows for more realistic looking noise, rather than resampling each noise value to a new random value within the larger noiseRange tolerance).")]
    public Vector2 noiseRefreshIncrement = new Vector2(-1.5f, 1.5f);
    #endregion // Mesh Settings

    public class Segment
    {
        public Vector3 position;
        public float dataValue;     // The actual Y value on the data curve.
        public float maxValue;      // The seed value from which to scale out during equalization equation.
        public float noise;         // The noise value in addition to the dataValue.

        public float height { get { return dataValue + noise; } }
        /// <summary>
        /// Setting this zeroes the drawn value and stores the target peak that UpdateValue grows
        /// toward.
        /// </summary>
        public float animatedValue { set { dataValue = 0; maxValue = value; } }

        public Segment(Vector3 pos, float n)
        {
            position = pos;
            dataValue = 0;
            noise = n;
        }

        // Called in equalization mode to resample the data curve based on the provided lerpValue (our 0 to 1 move across the full set of segments).
        public void UpdateValue(float lerpValue) { dataValue = Mathf.Lerp(0, maxValue, 1f - Mathf.Abs(lerpValue - .5f) * 2f); }

        // Called in scroll mode to transfer data into the current segment from wherever the data was supposed to come from.
        public void Transfer(Segment other)
        {
            dataValue = other.dataValue;
            noise = other.noise;
        }
    }

    // The queue stores each value of the converted data (float) to be drawn next.
    private Queue<float> dataQueue = new Queue<float>();
    private bool isEmpty = true;

    private Vector3 upDirection = Vector3.zero;
    private Vector3 rightDirection = Vector3.zero;

    // Full position vectors from which to draw the square segments.
    private Vector3 startPosition { get { return transform.position + transform.right * startDistance; } }
    private Vector3 endPosition { get { return transform.position + transform.right * endDistance; } }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(startPosition, 1);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(endPosition, 1);
    }

    private void LateUpdate()
    {
        // Nothing runs until SetupSegments has built the segment array.
        if (!m_readyToDraw) return;

        if (UpdateNoise())
            m_redrawRequired = true;

        if (UpdateData())
            m_redrawRequired = true;

        if (m_redrawRequired)
            DrawSegments();
    }

    /// <summary>
    /// Establishes an array of segments in accordance with the total distance to be drawn, the desired segment width, and the desired gap between each segment.
    /// </summary>
    public void SetupSegments()
    {
        upDirection = transform.up;
        rightDirection = transform.right;
        // Rounds up so the segments cover the whole span: a length of 40 with width 5 and gap 0.01
        // gives 7.99, so 8 segments.
        int numSegments = Mathf.CeilToInt(Vector3.Distance(startPosition, endPosition) / (segmentWidth + segmentGap));

        segments = new Segment[numSegments];

        for (int i = 0; i < segments.Length; i++)
            segments[i] = new Segment(startPosition + rightDirection * (segmentWidth / 2 + i * segmentWidth + i * segmentGap), Random.Range(noiseRange.x, noiseRange.y));

        // Queued data was sampled for the old layout, so it is dropped and the provider is told to
        // reload.
        if (dataQueue.Count != 0)
        {
            dataQueue.Clear();
            isEmpty = true;

            if (onDequeueVital != null)
                onDequeueVital();
        }

        m_nextNoiseRefresh = Time.time + noiseRefreshRate;
        m_redrawRequired = true;
        m_readyToDraw = true;
    }

    // Updates all segments with a new noise value every noiseRefreshRate (time span).
    bool UpdateNoise()
    {
        if (Time.time > m_nextNoiseRefresh)
        {
            m_nextNoiseRefresh = Time.time + noiseRefreshRate;

            for (int i = 0; i < segments.Length; i++)
                segments[i].noise = Mathf.Clamp(segments[i].noise + Random.Range(noiseRefreshIncrement.x, noiseRefreshIncrement.y), noiseRange.x, noiseRange.y);

            return true;
        }

        return false;
    }

    bool UpdateData()
    {
        switch (eDrawType)
        {
            case EDrawType.SCROLL: return UpdateScrollData();
            case EDrawType.EQUALIZER: return UpdateEqualizerData();
        }

        return false;
    }

    // SCROLL mode updates all segments with a new dataValue every dataUpdateRate (time span) by transfering the proper amount of segments.
    bool UpdateScrollData()
    {
        if (Time.time > m_nextDataUpdateTime)
        {
            m_nextDataUpdateTime = Time.time + dataUpdateRate;

            // Shifts every segment left by the translate amount; the rightmost slots are then
            // refilled from the queue or zeroed.
            for (int i = 0; i < segments.Length - dataTranslateAmountPerUpdate; i++)
                segments[i].Transfer(segments[i + dataTranslateAmountPerUpdate]);

            // The callback fires once, on the first empty update after data was flowing; isEmpty
            // prevents it firing every tick.
            for (int i = Mathf.Min(dataTranslateAmountPerUpdate, segments.Length); i > 0; i--)
            {
                segments[segments.Length - i].dataValue = 0;
                segments[segments.Length - i].noise = Random.Range(noiseRange.x, noiseRange.y);

                if (dataQueue.Count != 0)
                {
                    isEmpty = false;
                    segments[segments.Length - i].dataValue = dataQueue.Dequeue();
                }
                else if (!isEmpty)
                {
                    isEmpty = true;

                    if (onDequeueVital != null)
                        onDequeueVital();
                }
            }

            return true;
        }

        return false;
    }

    // EQUALIZER mode updates all segments with a new dataValue every dataUpdateRate (time span) by resampling the data curve at a smaller range that is determined by the lerp value.
    bool UpdateEqualizerData()
    {
        if (!isEmpty && Time.time > m_nextDataUpdateTime)
        {
            m_nextDataUpdateTime = Time.time + dataUpdateRate;
            // equalizationAnimSpeed is the seconds a full animation takes: with update rate 0.1
            // and speed 2 it takes 20 steps to reach 1.
            equalizationValue += dataUpdateRate / equalizationAnimSpeed;

            for (int i = 0; i < segments.Length; i++)
                segments[i].UpdateValue(equalizationValue);

            // Reaching 1 returns every segment to 0, since the tent ends at zero, and then asks
            // for the next curve.
            if (equalizationValue >= 1)
            {
                isEmpty = true;

                if (onDequeueVital != null)
                    onDequeueVital();
            }

            return true;
        }

        return false;
    }

    // Determines the four points in space that make up each square segment (along with the triangles drawn between them), as well as the uv data (for the unity spezified width, height, and depth shader parameters).
    void DrawSegments()
    {
        m_redrawRequired = false;

        Mesh mesh = GetComponent<MeshFilter>().mesh;
        mesh.Clear();

        Vector3[] verts = new Vector3[segments.Length * 4];
        Color[] colors = new Color[verts.Length];
        Vector2[] uvs = new Vector2[verts.Length];
        Matrix4x4 worldToLocal = transform.worldToLocalMatrix;

        for (int s = 0; s < segments.Length; s++)
        {
            // Normalised position from 0 at the left to 1 at the right, shared by the uv.x value
            // and the color blend.
            float time = Mathf.Clamp01(s / (float)(segments.Length - 1));
            Vector3 finalPos = segments[s].position;

            if (treatHeightAsOffset)
                finalPos += upDirection * segments[s].height / 2;

            // Uses the absolute height so the vertex order, and with it the triangle winding,
            // stays the same for negative values.
            Vector3 up = upDirection * Mathf.Abs(segments[s].height) / 2;
            Vector3 right = rightDirection * segmentWidth / 2;

            // Segment positions are in world space, so they are mapped back into the mesh's local
            // space.
            verts[s * 4] = worldToLocal.MultiplyPoint(finalPos - up - right);
            verts[s * 4 + 1] = worldToLocal.MultiplyPoint(finalPos - up + right);
            verts[s * 4 + 2] = worldToLocal.MultiplyPoint(finalPos + up + right);
            verts[s * 4 + 3] = worldToLocal.MultiplyPoint(finalPos + up - right);

            // uv.y marks which corner each vertex is, from 0 to 3, for the shader to read.
            uvs[s * 4] = new Vector2(time, 0);
            uvs[s * 4 + 1] = new Vector2(time, 1);
            uvs[s * 4 + 2] = new Vector2(time, 2);
            uvs[s * 4 + 3] = new Vector2(time, 3);

            Color color = Color.Lerp(startColor, endColor, time);
            colors[s * 4] = color;
            colors[s * 4 + 1] = color;
            colors[s * 4 + 2] = color;
            colors[s * 4 + 3] = color;
        }

        int[] triangles = new int[segments.Length * 2 * 3];

        // Each quad uses two triangles, 2-1-0 and 2-0-3, over its four vertices.
        for (int i = 0; i < triangles.Length / 6; i++)
        {
            triangles[i * 6] = i * 4 + 2;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4;
            triangles[i * 6 + 3] = i * 4 + 2;
            triangles[i * 6 + 4] = i * 4;
            triangles[i * 6 + 5] = i * 4 + 3;
        }

        // Vertices must be assigned before triangles, because Unity rejects indices that point
        // past the vertex count.
        mesh.vertices = verts;
        mesh.colors = colors;
        mesh.uv = uvs;
        mesh.triangles = triangles;
    }

    /// <summary>
    /// Resamples the provided curve over the provided amplitude, based on the selected draw type.
    /// In SCROLL mode, the sampleRate is used as the step for how fast the sweep will move left to right across the segment index space.
    /// In EQUALIZER mode, the sampleRate is used as the fastness with which the established arc over the provided range will rise to its peak amplitude (i.e. speed).
    /// </summary>
    /// <param name="curve">The wave to draw.</param>
    /// <param name="amplitude">The factor to multiply each curve value by.</param>
    /// <param name="sampleRate">See method comments.</param>
    public bool Enqueue(AnimationCurve curve, float amplitude, float sampleRate)
    {
        switch (eDrawType)
        {
            case EDrawType.SCROLL:
                // A floor on the step so a zero or negative rate cannot loop forever; 0.1 queues
                // 11 samples from 0 to 1.
                sampleRate = Mathf.Max(sampleRate, .001f);

                for (float i = 0; i <= 1f; i += sampleRate)
                    dataQueue.Enqueue(curve.Evaluate(i) * amplitude);

                break;
            case EDrawType.EQUALIZER:
                // Refused while an animation is still running or before SetupSegments has run; the
                // caller gets false.
                if (!isEmpty || segments == null) return false;

                for (int i = 0; i < segments.Length; i++)
                    segments[i].animatedValue = curve.Evaluate(i / (float)(segments.Length - 1)) * amplitude;

                equalizationValue = 0;
                equalizationAnimSpeed = sampleRate;

                isEmpty = false;

                break;
        }

        return true;
    }
}
