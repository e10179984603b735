/*
 * Runs the daily-reward popup. On entry, OnEnterPopup deals the coin amounts in DAILY_REWARDS to
 * the cells and shows the current coin balance. Clicking a cell credits that cell's reward to the
 * Wallet, locks every cell and stores a next-claim time one day ahead in PlayerPrefs. The
 * CoOpenCells coroutine then reveals the unpicked cells. Its callback closes the popup for a coin
 * reward, or first opens a RewardPopup for item rewards.
 */
using UnityEngine;
using System;
using System.Collections;
using Holoville.HOTween;
using PriveLio;

public class DailyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh			coinText;
	public System.Collections.Generic.List<DailyCell>			dailyCells;
	
	#region System
		public void					DoDataExchange() {}
		
		private void				Awake() { Director.InspectPublicField(this); }
	#endregion
	
	#region Callback
		private static int[]		DAILY_REWARDS = new int[] { 5, 10, 15, 20, 25, 30, 35, 40, 50 };
		public void					OnEnterPopup(object param)
		{
			int index = 0;
			// index counts the callback's calls, so each index the helper yields receives the next
			// amount in DAILY_REWARDS order; the callback returns true on every call.
			PriveLio.BMTool.ExecuteForEachRandomIndex(0, DAILY_REWARDS.Length-1, (rn)=>{
				dailyCells[rn].Reset(DAILY_ITEM_TYPE.COIN, DAILY_REWARDS[index]);
				dailyCells[rn].GetComponent<BoxCollider>().enabled = true;
				index++;
				return true;
			});

			// The format adds thousands separators and keeps a zero, so 1234 shows as "1,234" and
			// 0 shows as "0".
			coinText.text = string.Format("{0:#,###0}", Wallet.GetItemCount("coin"));
			coinText.Commit();

			BMSoundHelper.Play("popup");
		}

		public void					OnLeavePopup()
		{
			BMSoundHelper.Play("popdown");
		}

		void						OnClickCell(tk2dUIItem item)
		{
			DailyCell cell = item.GetComponent<DailyCell>();
			// Marking the picked cell opened before the coroutine starts makes CoOpenCells skip
			// it.
			cell.Opend = true;
			cell.SelectedCell();


			for(int i=0; i<this.dailyCells.Count; ++i)
			{
				// Turning off every collider stops a second pick while the rest of the cells are
				// revealed.
				this.dailyCells[i].GetComponent<BoxCollider>().enabled = false;
			}

				//다음날 출석체크를 활성시켜야한다.
			var nextFire = DateTime.Now.AddDays(1);
			// The value is local time plus one day, written with a fixed year/month/day and
			// 24-hour pattern.
			PlayerPrefs.SetString("dailyRewardDate", nextFire.ToString("yyyy/MM/dd HH:mm:ss"));
			PlayerPrefs.Save();
			//다음날 다시 푸시가 오도록 한다.
			if(JPMAlarm.ReceiveDaily)
				JPMAlarm.RegisterDaily();

				// The 2-second delay lets the picked cell show before the others flip.
				StartCoroutine(CoOpenCells(2f, ()=>{
					if(cell.Type == DAILY_ITEM_TYPE.COIN)
					{
						Scene.ClosePopup("DailyPopup");
						return;
					}

					RewardItem reward = new RewardItem();
					if(cell.Type == DAILY_ITEM_TYPE.LINER)
					{
						reward.Type = REWARD_ITEM_TYPE.LINER;
						reward.Description = "START THE GAME WITH\nA LINE JEWEL!";
					}
					else if(cell.Type == DAILY_ITEM_TYPE.BOMB)
					{
						reward.Type = REWARD_ITEM_TYPE.BOMB;
						reward.Description = "START THE GAME WITH\nA BOMB JEWEL!";
					}
					else if(cell.Type == DAILY_ITEM_TYPE.RAINBOW)
					{
						reward.Type = REWARD_ITEM_TYPE.RAINBOW;
						reward.Description = "START THE GAME WITH\nA RAINBOW JEWEL!";
					}
					else Debug.LogError ("Unknown Type.");

					reward.Count = 1;
					reward.Title = "ITEM BOOSTER";
					Scene.ShowPopup("RewardPopup", reward, (result)=>{
						Scene.ClosePopup("DailyPopup");
						
					});

				}));


			// prevCoin is read before Wallet.Gain below, so the animation target is the new
			// balance: 100 coins plus a 15 reward counts up to 115.
			if(cell.Type == DAILY_ITEM_TYPE.COIN)
			{
				int prevCoin = Wallet.GetItemCount("coin");
				tk2dTextMeshEx.IncreaseNumberWithAnimation(coinText, prevCoin+cell.RewardCount, 0.5f);
			}

			// Each type maps to its wallet item id. A type outside these four cases credits
			// nothing.
			switch(cell.Type)
			{
			case DAILY_ITEM_TYPE.COIN:
				Wallet.Gain("coin", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.LINER:
				Wallet.Gain("liner", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.BOMB:
				Wallet.Gain("bomb", cell.RewardCount, "daily");
				break;
			case DAILY_ITEM_TYPE.RAINBOW:
				Wallet.Gain("rainbow", cell.RewardCount, "daily");
				break;
			}
			Wallet.Save();
		}

		/// <summary>
		/// Waits startDelay, then opens each unopened cell 0.2 s apart, waits 1 s more and calls
		/// callback. With nine cells and one already picked: 2 + 8×0.2 + 1 = 4.6 s.
		/// </summary>
		System.Collections.IEnumerator		CoOpenCells(float startDelay, System.Action callback)
		{
			PriveLio.Diagnostics.Debugger.Assert(callback != null, "DailyPopupHandler.CoOpenCells : Callback is null.");

			yield return new WaitForSeconds(startDelay);

			for(int i=0; i<dailyCells.Count; ++i)
			{
				if(dailyCells[i].Opend)
					continue;

				dailyCells[i].Opend = true;

				yield return new WaitForSeconds(0.2f);
			}

			yield return new WaitForSeconds(1.0f);

			callback();
		}	
	#endregion
}
