// Stand-in for the Unity engine: Camera, CameraClearFlags and DepthTextureMode. Nothing is drawn;
// the projection maths (rays, screen and viewport points) is real: perspective with the vertical
// fieldOfView, or orthographic with orthographicSize, over the camera's viewport rect of the
// screen (or of its targetTexture). A point's z is its distance along the camera's forward.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags
	{
		Skybox = 1,
		Color = 2,
		SolidColor = 2,
		Depth = 3,
		Nothing = 4
	}

	[System.Flags]
	public enum DepthTextureMode
	{
		None = 0,
		Depth = 1,
		DepthNormals = 2,
		MotionVectors = 4
	}

	public class Camera : Behaviour
	{
		static readonly List<Camera> s_cameras = new List<Camera>();

		float m_fieldOfView = 60f;
		float m_nearClipPlane = 0.3f;
		float m_farClipPlane = 1000f;
		float m_orthographicSize = 5f;
		float m_aspect = -1f;
		Rect m_rect = new Rect(0f, 0f, 1f, 1f);
		bool m_sampled;
		Vector3 m_lastPosition;
		float m_lastTime;
		Vector3 m_velocity;

		static Camera()
		{
			Engine.ResetHooks.Add(() => s_cameras.Clear());
			Engine.FrameHooks.Add(SampleVelocities);
		}

		public Camera()
		{
			s_cameras.Add(this);
		}

		bool IsLiveCamera { get { return !m_destroyed && m_gameObject != null && !m_gameObject.m_isAsset && enabled && m_gameObject.activeInHierarchy; } }

		// The enabled cameras on active objects.
		internal static List<Camera> Live()
		{
			s_cameras.RemoveAll(c => c.m_destroyed);
			return s_cameras.FindAll(c => c.IsLiveCamera);
		}

		// The first enabled camera on an active object tagged "MainCamera".
		public static Camera main
		{
			get
			{
				s_cameras.RemoveAll(c => c.m_destroyed);
				foreach (Camera c in s_cameras)
					if (c.IsLiveCamera && c.m_gameObject.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		public float fieldOfView
		{
			get { return m_fieldOfView; }
			set { m_fieldOfView = Mathf.Clamp(value, 1E-05f, 179f); }
		}

		public float nearClipPlane
		{
			get { return m_nearClipPlane; }
			set { m_nearClipPlane = value; }
		}

		public float farClipPlane
		{
			get { return m_farClipPlane; }
			set { m_farClipPlane = value; }
		}

		public bool orthographic { get; set; }

		public float orthographicSize
		{
			get { return m_orthographicSize; }
			set { m_orthographicSize = value; }
		}

		// Width over height of the viewport, unless a script sets it.
		public float aspect
		{
			get { return m_aspect > 0f ? m_aspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { m_aspect = value; }
		}

		// The viewport in normalized coordinates of the screen or target texture.
		public Rect rect
		{
			get { return m_rect; }
			set
			{
				float x = Mathf.Clamp01(value.x), y = Mathf.Clamp01(value.y);
				m_rect = new Rect(x, y, Mathf.Clamp(value.width, 0f, 1f - x), Mathf.Clamp(value.height, 0f, 1f - y));
			}
		}

		float TargetWidth { get { return targetTexture != null ? targetTexture.width : Screen.width; } }
		float TargetHeight { get { return targetTexture != null ? targetTexture.height : Screen.height; } }

		public int pixelWidth { get { return Mathf.RoundToInt(m_rect.width * TargetWidth); } }
		public int pixelHeight { get { return Mathf.RoundToInt(m_rect.height * TargetHeight); } }

		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public DepthTextureMode depthTextureMode { get; set; }
		public RenderTexture targetTexture { get; set; }

		// The world-space speed of the camera over the last frame.
		public Vector3 velocity { get { return m_velocity; } }

		static void SampleVelocities()
		{
			s_cameras.RemoveAll(c => c.m_destroyed);
			foreach (Camera c in s_cameras.ToArray())
			{
				if (c.m_gameObject == null || c.m_gameObject.m_isAsset) continue;
				Vector3 p = c.transform.position;
				float dt = Engine.time - c.m_lastTime;
				c.m_velocity = c.m_sampled && dt > 0f ? (p - c.m_lastPosition) / dt : Vector3.zero;
				c.m_lastPosition = p;
				c.m_lastTime = Engine.time;
				c.m_sampled = true;
			}
		}

		public void Render() { }

		public bool RenderToCubemap(Cubemap cubemap) { return cubemap != null; }

		// Half the viewport's height at distance z from the camera.
		float HalfHeight(float z) { return orthographic ? m_orthographicSize : z * Mathf.Tan(m_fieldOfView * 0.5f * Mathf.Deg2Rad); }

		// Whether the box reaches into this camera's view: it is out when all eight corners lie beyond
		// one of the six sides of the view (near and far clip planes, the viewport's four edges).
		internal bool Sees(Bounds bounds)
		{
			Transform t = transform;
			Quaternion inverse = Quaternion.Inverse(t.rotation);
			Vector3 origin = t.position, min = bounds.min, max = bounds.max;
			var outside = new int[6];
			for (int i = 0; i < 8; i++)
			{
				var corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
				Vector3 p = inverse * (corner - origin);
				float halfH = HalfHeight(p.z), halfW = halfH * aspect;
				if (p.z < m_nearClipPlane) outside[0]++;
				if (p.z > m_farClipPlane) outside[1]++;
				if (p.x > halfW) outside[2]++;
				if (p.x < -halfW) outside[3]++;
				if (p.y > halfH) outside[4]++;
				if (p.y < -halfH) outside[5]++;
			}
			return System.Array.IndexOf(outside, 8) < 0;
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			float halfH = HalfHeight(local.z), halfW = halfH * aspect;
			return new Vector3(0.5f + local.x / (2f * halfW), 0.5f + local.y / (2f * halfH), local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			float halfH = HalfHeight(position.z), halfW = halfH * aspect;
			var local = new Vector3((position.x - 0.5f) * 2f * halfW, (position.y - 0.5f) * 2f * halfH, position.z);
			return t.position + t.rotation * local;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			float x0 = m_rect.x * TargetWidth, y0 = m_rect.y * TargetHeight;
			float w = m_rect.width * TargetWidth, h = m_rect.height * TargetHeight;
			return new Vector3((position.x - x0) / w, (position.y - y0) / h, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			float x0 = m_rect.x * TargetWidth, y0 = m_rect.y * TargetHeight;
			float w = m_rect.width * TargetWidth, h = m_rect.height * TargetHeight;
			return new Vector3(x0 + position.x * w, y0 + position.y * h, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }

		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		// A ray from the near plane through the viewport point.
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_nearClipPlane));
			Vector3 direction = orthographic ? transform.forward : origin - transform.position;
			return new Ray(origin, direction);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}
}
