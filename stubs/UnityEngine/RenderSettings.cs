// Stand-in for the Unity engine: RenderSettings, the scene's ambient light. The values are kept and
// given back; the defaults are those of a new scene.
namespace UnityEngine
{
	public static class RenderSettings
	{
		static readonly Color DefaultSky = new Color(0.212f, 0.227f, 0.259f, 1f);
		static readonly Color DefaultEquator = new Color(0.114f, 0.125f, 0.133f, 1f);
		static readonly Color DefaultGround = new Color(0.047f, 0.043f, 0.035f, 1f);

		static float s_ambientIntensity = 1f;
		static Color s_sky = DefaultSky, s_equator = DefaultEquator, s_ground = DefaultGround;

		static RenderSettings()
		{
			Engine.ResetHooks.Add(() =>
			{
				s_ambientIntensity = 1f;
				s_sky = DefaultSky;
				s_equator = DefaultEquator;
				s_ground = DefaultGround;
			});
		}

		public static float ambientIntensity
		{
			get { return s_ambientIntensity; }
			set { s_ambientIntensity = value; }
		}

		public static Color ambientSkyColor
		{
			get { return s_sky; }
			set { s_sky = value; }
		}

		public static Color ambientEquatorColor
		{
			get { return s_equator; }
			set { s_equator = value; }
		}

		public static Color ambientGroundColor
		{
			get { return s_ground; }
			set { s_ground = value; }
		}
	}
}
