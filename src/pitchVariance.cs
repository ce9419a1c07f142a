/// <summary>
/// How much SoundManager varies a clip's pitch: None keeps 1, Mild varies it a little.
/// </summary>
public enum pitchVariance
{
	None,
	Mild
}
