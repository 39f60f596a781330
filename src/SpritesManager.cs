/// <summary>
/// Names the atlas of the scene's stage ("mainmenu" on the main menu).
/// </summary>
public class SpritesManager : Singleton<SpritesManager>
{
	public string stageName;
}
