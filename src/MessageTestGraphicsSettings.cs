/// <summary>
/// Sent by the options menu to preview graphics settings before they are saved; each value is
/// the index chosen in the matching option.
/// </summary>
public class MessageTestGraphicsSettings
{
	public int optionsPostProcessing;
	public int optionsDirtyLense;
	public int optionsMotionBlur;
	public int optionsAmbientOcclusion;
	public int optionsTerrainDetail;
	public int optionsDOF;
	public int optionsAntiAliasing;

	public MessageTestGraphicsSettings(int optionsPostProcessing, int optionsDirtyLense, int optionsMotionBlur, int optionsAmbientOcclusion, int optionsTerrainDetail, int optionsDOF, int optionsAntiAliasing)
	{
		this.optionsPostProcessing = optionsPostProcessing;
		this.optionsDirtyLense = optionsDirtyLense;
		this.optionsMotionBlur = optionsMotionBlur;
		this.optionsAmbientOcclusion = optionsAmbientOcclusion;
		this.optionsTerrainDetail = optionsTerrainDetail;
		this.optionsDOF = optionsDOF;
		this.optionsAntiAliasing = optionsAntiAliasing;
		Messenger.Post("graphics", this);
	}
}
