/// <summary>
/// Holds the Msg record, an index and three strings, with no behaviour.
/// </summary>
public static class ControlCenter
{
	public class Msg
	{
		public int					idx;
		public string				item;
		public string				amount;
		public string				desc;
	}
}
