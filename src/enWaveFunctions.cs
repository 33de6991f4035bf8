/// <summary>
/// Six waveform shapes in declared order, from sinus as 0 to noise as 5.
/// </summary>
public enum enWaveFunctions
{
	sinus,
	triangle,
	square,
	sawtooth,
	inverted_saw,
	noise
}
