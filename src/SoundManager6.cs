/// <summary>
/// Only runs the base SoundManager Start and adds no behaviour of its own.
/// </summary>
public class SoundManager6 : SoundManager
{
	public override void Start()
	{
		base.Start();
	}
}
