/// <summary>
/// Holds a single player name.
/// </summary>
public class FBUser
{
	public string				Name;
}
