/*
 * Shows the pre-level popup for the Data.Level it is given: title, earned stars, best score and
 * mission goals, with every booster reset to off. Play spends one wallet unit of each selected
 * booster, saves the wallet, equips the first three booster states in GameManager and closes with
 * READY_RESULT.PLAY. Close and escape return CLOSE. ArrangeMission fills the mission slots from
 * the front according to the level's game type and centers them with TARGET_POS.
 */
using UnityEngine;
using PriveLio.Diagnostics;

public class PlayReadyPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	public tk2dTextMesh title;
	public TextMesh bestScore;
	public GameObject[] stars;
	public GameObject[] missions;
	public tk2dSprite[] missionIcons;
	public tk2dTextMesh[] missionTexts;
	public tk2dUIToggleButton[] boosters;

	/// <summary>
	/// Set only while OnClickPlay runs, so that escape does nothing during that time.
	/// </summary>
	bool locked;

	/// <summary>
	/// Row count minus 1 holds the x positions of slots 0 to 2 when that many missions are shown;
	/// two missions, for example, sit at -1.5 and 1.5. Every slot index is looked up, so both count
	/// and missions.Length must stay at 3 or below.
	/// </summary>
	static readonly float[,] TARGET_POS = new float[,] {
		{        0, 0, 0},
		{-1.5f, 1.5f, 0},
		{-2.5f,    0, 2.5f},
	};

	void Awake() {
		Director.InspectPublicField(this);
	}

	#region IHandlerBase implementation

	/// <summary>
	/// Does the data exchange.
	/// 팝업이 열릴때 데이터를 설정.
	/// </summary>
	public void DoDataExchange () {
	}

	/// <summary>
	/// Ons the enter popup.
	/// 팝업이 열릴때.
	/// </summary>
	/// <param name="param">Parameter.</param>
	public void OnEnterPopup (object param) {
		Debugger.Assert(param is Data.Level, "PlayReadyPopupHandler.OnEnterPopup : Param is wrong.");
		Data.Level level = (Data.Level)param;
		title.text = string.Format("LEVEL {0}", level.GlobalIndex);
		title.Commit();
		for (int i = 0; i < stars.Length; i++)
			stars[i].SetActive(i < level.record.Grade);
		for (int i = 0; i < boosters.Length; i++)
			boosters[i].IsOn = false;
		ArrangeMission(level);
		// The format groups thousands, so 12345 shows as 12,345 and 0 shows as 0.
		bestScore.text = string.Format("Best Score: {0:#,###0}", level.record.Score);
		BMSoundHelper.Play("popup");
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
		BMSoundHelper.Play("popdown");
	}

	#endregion


	void OnEscape() {
		if (!locked) {
			Scene.ClosePopup("PlayReadyPopup", READY_RESULT.CLOSE);
		}
	}

	void OnClickClose(tk2dUIItem item) {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("PlayReadyPopup", READY_RESULT.CLOSE);
	}

	void OnToggleBooster(tk2dUIToggleButton toggleButton) {
		BMSoundHelper.Play("button_click");
	}

	void OnClickPlay(tk2dUIItem item) {
		Scene.Lock();
		locked = true;
		for (int i = 0; i < boosters.Length; i++) {
			if (boosters[i].IsOn) {
				// The booster's type comes from a BoosterItem two levels above the toggle and is
				// lowercased to form the wallet item id.
				string type = boosters[i].transform.parent.parent.GetComponent<BoosterItem>().type.ToString();
				PriveLio.Wallet.Use(type.ToLower(), 1);
			}
		}
		PriveLio.Wallet.Save();
		// Needs at least three boosters, mapped by index; the fourth flag is always false here.
		GameManager.EquipItems(boosters[0].IsOn, boosters[1].IsOn, boosters[2].IsOn, false);
		Scene.Unlock();
		locked = false;
		Scene.ClosePopup("PlayReadyPopup", READY_RESULT.PLAY);
		BMSoundHelper.Play("ice_crush_click");
	}

	void OnClickHowToPlay() {
		BMSoundHelper.Play("button_click");
		Scene.ShowPopup("HowToPlayPopup");
	}

	void ArrangeMission(Data.Level level) {
		Debugger.Assert(level != null, "PlayReadyPopupHandler.ArrangeMission : Level is null.");
		int count = 0;
        // Default icon scale for every slot; shaded and special jewel goals override it.
        for (int i = 0; i < missionIcons.Length; i++)
            missionIcons[i].gameObject.transform.localScale = Vector3.one * 0.7f;
		// A timer game shows no goal, so count stays 0 and every slot is hidden without being
		// repositioned.
		if (level.isTimerGame) {
        } else if (level.isClearShadedGame) {
            missionIcons[count].gameObject.transform.localScale = Vector3.one * 0.6f;
            missionIcons[count].spriteName = "obstacle_bgice_02";
            missionTexts[count].text = level.ShadeCount.ToString();
            missionTexts[count].Commit();
            ++count;
		} else if (level.isClearChocolateGame) {
			missionIcons[count].spriteName = "obstacle_snowman";
			missionTexts[count].text = level.SnowmanCount.ToString();
			missionTexts[count].Commit();
			++count;
		} else if (level.isGetTypesGame) {
			// Each index stands for the block colour returned by GetBlockName. Targets of zero or
			// less are skipped, which keeps the filled slots packed from the front.
			for (var i = 0; i < level.numToGet.Length; i++) {
				if (level.numToGet[i] <= 0) continue;
				missionIcons[count].spriteName = GetBlockName(i);
				missionTexts[count].text = level.numToGet[i].ToString();
				missionTexts[count].Commit();
				++count;
			}
		} else if (level.isTreasureGame) {
			if (level.icePop > 0) {
				missionIcons[count].spriteName = "collect_01";
				missionTexts[count].text = level.icePop.ToString();
				missionTexts[count].Commit();
				++count;
			}
			if (level.icecreamCone > 0) {
				missionIcons[count].spriteName = "collect_02";
				missionTexts[count].text = level.icecreamCone.ToString();
				missionTexts[count].Commit();
				++count;
			}
		} else if (level.isSpecialJewelGame) {
			for (var i = 0; i < level.specialJewels.Length; i++) {
				if (level.specialJewels[i] <= 0) continue;
                missionIcons[count].gameObject.transform.localScale = Vector3.one;
				missionIcons[count].spriteName = GetSJName(i);
				missionTexts[count].text = level.specialJewels[i].ToString();
				missionTexts[count].Commit();
				++count;
			}
		} else if (level.isPenguinGame) {
			missionIcons[count].spriteName = "mission_penguin";
			missionTexts[count].text = level.numberOfPenguin.ToString();
			missionTexts[count].Commit();
			++count;
		} else if (level.isYetiGame) {
			missionIcons[count].spriteName = "mission_yeti";
			missionTexts[count].text = level.yetiHealth.ToString();
			missionTexts[count].Commit();
			++count;
		}
		for (int i = 0; i < missions.Length; i++) {
			missions[i].SetActive(i < count);
			if (count > 0)
				missions[i].transform.localPosition = new Vector3(TARGET_POS[count - 1, i], 0, 0);
            if (i < count) {
                // This sets the sprite's own scale, which is separate from the transform scale set
                // above.
                missionIcons[i].scale = level.isSpecialJewelGame ? Vector3.one * 0.8f : Vector3.one;
            }
		}
	}

	/// <summary>
	/// Indexes outside the table return null.
	/// </summary>
	string GetBlockName(int index) {
		switch (index) {
		case 0 : return "block_red";
		case 1 : return "block_yellow";
		case 2 : return "block_green";
		case 3 : return "block_blue";
		case 4 : return "block_purple";
		case 5 : return "block_orange";
		default: return null;
		}
	}

	string GetSJName(int index) {
		switch (index) {
		case 0 : return "mission_l";
		case 1 : return "mission_l_l";
		case 2 : return "mission_b_l";
		case 3 : return "mission_rb_l";
		case 4 : return "mission_b";
		case 5 : return "mission_b_b";
		case 6 : return "mission_rb_b";
		case 7 : return "mission_rb";
		case 8 : return "mission_rb_rb";
		default: return null;
		}
	}
}
