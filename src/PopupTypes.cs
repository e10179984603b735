/// <summary>
/// Plain data: a level and its score on failure, the fail and pause result choices, the daily and
/// reward item kinds, and a reward item with a count and texts.
/// </summary>
public class FailInfo
{
	public Data.Level			level;
	public int					score;
}

public enum FAIL_RESULT { CLOSE, REPLAY }

public enum PAUSE_RESULT { RESUME, RESTART, QUIT }

public enum DAILY_ITEM_TYPE { COIN, LINER, BOMB, RAINBOW }

public enum REWARD_ITEM_TYPE { COIN, LINER, BOMB, RAINBOW }

public class RewardItem
{
	public REWARD_ITEM_TYPE		Type;
	public int					Count;
	public string				Title;
	public string				Description;
}
