using UnityEngine;

/// <summary>
/// One card of the daily popup: the cover hides the reward until the cell is opened.
/// </summary>
public class DailyCell : MonoBehaviour
{
	public GameObject			cover;
	public GameObject			selectMark;
	public tk2dTextMesh			countText;

	private bool				opend;

	public DAILY_ITEM_TYPE		Type		{ get; private set; }
	public int					RewardCount	{ get; private set; }

	public bool					Opend
	{
		get { return opend; }
		set
		{
			opend = value;
			cover.SetActive(!opend);
		}
	}

	public void					Reset(DAILY_ITEM_TYPE type, int count)
	{
		Type = type;
		RewardCount = count;
		countText.text = string.Format("{0:#,###0}", count);
		countText.Commit();
		selectMark.SetActive(false);
		Opend = false;
	}

	public void					SelectedCell()
	{
		selectMark.SetActive(true);
	}
}
