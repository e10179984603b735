/*
 * Runs a popup that signs the player in or out of the social platform and, once signed in, saves
 * or loads progress through the Google Play Games saved-game client or opens the achievement and
 * leaderboard screens. Save and load open the same named slot with automatic conflict resolution.
 * Saving serializes the shared game data with GameDataToByte and commits it; loading reads the
 * bytes back, and ByteToGameData writes them into that data and persists it. Each save or load
 * locks the scene, and every completion path unlocks it. SetButtonsState restyles the buttons when
 * the popup opens and when the sign-in state changes.
 */
using UnityEngine;
using System;
using System.IO;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using PriveLio.Diagnostics;

public class GooglePlayPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {

	[SerializeField]
	private Camera cam;

	[SerializeField]
	private GameObject curtain;

	public tk2dSprite loginBtnText;
	public tk2dSprite saveBtn;
	public tk2dSprite loadBtn;
	public tk2dSprite achieveBtn;
	public tk2dSprite leaderboardBtn;

	#region IPopupWnd implementation

	private static Action<SavedGameRequestStatus, ISavedGameMetadata> _sOnSavedGameFetch;

	#endregion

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
		SetButtonsState();
	}

	/// <summary>
	/// Ons the leave popup.
	/// 팝업이 닫힐때
	/// </summary>
	public void OnLeavePopup () {
	}

	#endregion

	/// <summary>
	/// Signed in gives green buttons at the smaller scales (save and load 0.45 x 0.55, achievement
	/// and leaderboard 0.9 x 0.7) and the sign-out label. Signed out gives gray buttons at the
	/// larger scales (0.6 x 0.75 and 1.2 x 0.9) and the sign-in label. All four buttons share the
	/// one sprite name picked in the branch.
	/// </summary>
	void SetButtonsState() {
		string buttonSprite = "btn_green";
		if (PriveLio.Context.SocialPlatformBase.Authenticated) {
			loginBtnText.SetSprite("text_signout");
			saveBtn.scale = new Vector3(0.45f, 0.55f, 1);
			loadBtn.scale = new Vector3(0.45f, 0.55f, 1);
			achieveBtn.scale = new Vector3(0.9f, 0.7f, 1);
			leaderboardBtn.scale = new Vector3(0.9f, 0.7f, 1);
		} else {
			loginBtnText.SetSprite("text_signin");
			buttonSprite = "btn_gray";
			saveBtn.scale = new Vector3(0.6f, 0.75f, 1);
			loadBtn.scale = new Vector3(0.6f, 0.75f, 1);
			achieveBtn.scale = new Vector3(1.2f, 0.9f, 1);
			leaderboardBtn.scale = new Vector3(1.2f, 0.9f, 1);
		}
			
		saveBtn.SetSprite(buttonSprite);
		loadBtn.SetSprite(buttonSprite);
		achieveBtn.SetSprite(buttonSprite);
		leaderboardBtn.SetSprite(buttonSprite);
	}

	/// <summary>
	/// Signing out happens at once and restyles immediately. Signing in locks the scene until the
	/// authentication callback, which unlocks whether or not it succeeded. The restyle is then
	/// deferred to the next frame through TaskManager, so the buttons follow whatever Authenticated
	/// reports at that point.
	/// </summary>
	void OnClickSignIn() {
		BMSoundHelper.Play("button_click");
		if (PriveLio.Context.SocialPlatformBase.Authenticated) {
			PriveLio.Context.SocialPlatformBase.UnAuthenticate();
			SetButtonsState();
		} else {
			Scene.Lock("Loading");
	        PriveLio.Context.SocialPlatformBase.Authenticate(delegate(bool success) {
				Scene.Unlock();
	            TaskManager.DoNextFrame(delegate() {
	                SetButtonsState();
	            });
			});
		}
	}

	/// <summary>
	/// While signed out this does nothing, not even the click sound, so the gray buttons can be
	/// tapped but have no effect; the load, achievement and leaderboard handlers use the same
	/// guard.
	/// </summary>
	void OnClickSave() {
		if (PriveLio.Context.SocialPlatformBase.Authenticated == false)
			return;

		BMSoundHelper.Play("button_click");
        SaveGame();
    }

    void SaveGame() {
        Scene.Lock("Loading");
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        // OnGameSave releases the scene lock taken above, either on its failure branch or inside
        // the commit callback.
        savedGameClient.OpenWithAutomaticConflictResolution("jmksave", DataSource.ReadCacheOrNetwork, 
		                                                        ConflictResolutionStrategy.UseLongestPlaytime, OnGameSave);
    }

	void OnGameSave(SavedGameRequestStatus status, ISavedGameMetadata game) {
        if (status == SavedGameRequestStatus.Success) {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

			// Played time is the span from a fixed base date to now, so each later save carries a
			// larger value. Because conflicts are resolved with UseLongestPlaytime, the most
			// recently committed save is the one picked.
			DateTime baseTime = new DateTime(1970, 1, 9, 0, 0, 0);
			DateTime now = DateTime.Now;
			TimeSpan ts = now - baseTime;

			SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder();
			builder = builder.WithUpdatedPlayedTime(ts).WithUpdatedDescription("Saved Time " + DateTime.Now);
			SavedGameMetadataUpdate updatedMetadata = builder.Build();
			// The scene unlocks only when the commit reports back, whether it succeeded or failed;
			// the outcome is only logged.
			savedGameClient.CommitUpdate(game, updatedMetadata, GameDataToByte(),
				(SavedGameRequestStatus updateStatus, ISavedGameMetadata updateGame) => {
					Scene.Unlock();
					if (updateStatus == SavedGameRequestStatus.Success)
						Debugger.Log("GooglePlayPOpupHandler.OnGameSave: Game Save Success");
					else
						Debugger.Log("GooglePlayPOpupHandler.OnGameSave: Game Save Failed");
				});
		} else {
			Scene.Unlock();
			Debugger.Log("GooglePlayPOpupHandler.OnGameSave : Game Save Failed");
		}
	}

	/// <summary>
	/// Writes the header fields of the shared record, then the theme count, then for each theme its
	/// two flags, its level count and four fields per level. ByteToGameData reads this layout in
	/// the same order and with the same types, so a field added, removed or retyped here must
	/// change there in step. For example, one theme with two levels gives the header, 1, two flags,
	/// 2, then two level entries.
	/// </summary>
	byte[] GameDataToByte() {
		using (MemoryStream stream = new MemoryStream()) {
			using (BinaryWriter writer = new BinaryWriter(stream)) {
				Data.GameData gameData = DataContainer<Data.Root>.Data.gameData;
				writer.Write(gameData.record.Rated);
				writer.Write(gameData.record.Liked);
				writer.Write(gameData.record.BestCombo);
				writer.Write(gameData.record.TotalClearedLevelCount);
				writer.Write(gameData.record.ADFreeDailyExposeCount);
				writer.Write(gameData.record.ADFreeTotalExposeCount);
				writer.Write(gameData.record.StraightWinCount);
				writer.Write(gameData.record.LinerUnlocked);
				writer.Write(gameData.record.BombUnlocked);
				writer.Write(gameData.record.RainbowUnlocked);
				writer.Write(gameData.record.HammerUnlocked);
				writer.Write(gameData.record.MoveUnlocked);
				writer.Write(gameData.record.TimeUnlocked);
				writer.Write(gameData.record.CrossUnlocked);
				writer.Write(gameData.record.SwapUnlocked);
				writer.Write(gameData.record.FanLetterExposeCount);
				writer.Write(gameData.record.SentFanLetter);
				writer.Write(gameData.record.packageBuyToMonth);
				writer.Write(gameData.record.startBundleViewDate);
				writer.Write(DataContainer<Data.Root>.Data.themes.Length);
				foreach (var theme in DataContainer<Data.Root>.Data.themes) {
					writer.Write(theme.record.GainedReward);
					writer.Write(theme.record.IsOpened);
					writer.Write(theme.levels.Length);
					foreach (var level in theme.levels) {
						writer.Write(level.record.Grade);
						writer.Write(level.record.Score);
						writer.Write(level.record.Cleared);
						writer.Write(level.record.StraightFailCount);
					}
				}
				stream.Flush();
				return stream.ToArray();
			}
		}
	}

	void OnClickLoad() {
		if (PriveLio.Context.SocialPlatformBase.Authenticated == false)
			return;

		BMSoundHelper.Play("button_click");
		LoadGame();
	}

	void LoadGame() {
        Scene.Lock("Loading");
        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

        // Uses the same slot name and strategy as SaveGame, so a load reads what a save wrote.
        savedGameClient.OpenWithAutomaticConflictResolution("jmksave", DataSource.ReadCacheOrNetwork, 
											ConflictResolutionStrategy.UseLongestPlaytime, OnGameLoad);
	}

	void OnGameLoad(SavedGameRequestStatus status, ISavedGameMetadata game) {
        // A failed open, a null result or zero total played time all count as a failed load. Saves
        // made by OnGameSave always set a nonzero played time, so a slot they wrote passes this
        // check.
        if (status == SavedGameRequestStatus.Success && game != null
			&& game.TotalTimePlayed != TimeSpan.Zero) {
            ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;

			// The scene unlocks after the read whether or not it succeeded; a failed read leaves
			// the current data unchanged.
			savedGameClient.ReadBinaryData(game, (readStatus, gameData) => {
					if (readStatus == SavedGameRequestStatus.Success) {
						ByteToGameData(gameData);
                    }
                    Scene.Unlock();
				});
		} else {
            Scene.Unlock();
			Debugger.Log("GooglePlayPOpupHandler.OnGameLoad: Game Load Failed");
		}
	}

	/// <summary>
	/// Overwrites the shared record field by field and persists it with SaveContext before the
	/// theme section, so the header is kept even if the theme data is cut short.
	/// </summary>
	void ByteToGameData(byte[] data) {
        Debugger.Assert(data != null, "GooglePlayPopupHandler.ByteToGameData : received data is null");
		using (MemoryStream stream = new MemoryStream(data)) {
			using (BinaryReader reader = new BinaryReader(stream)) {
				// A truncated stream stops reading with EndOfStreamException, which is swallowed.
				// Fields assigned before that point keep their new values, but only the header and
				// fully read themes have been passed to SaveContext.
				try {
					DataContainer<Data.Root>.Data.gameData.record.Rated  = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.Liked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.BestCombo = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.TotalClearedLevelCount = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.ADFreeDailyExposeCount = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.ADFreeTotalExposeCount = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.StraightWinCount = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.LinerUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.BombUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.RainbowUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.HammerUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.MoveUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.TimeUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.CrossUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.SwapUnlocked = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.FanLetterExposeCount = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.SentFanLetter = reader.ReadBoolean();
					DataContainer<Data.Root>.Data.gameData.record.packageBuyToMonth = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.record.startBundleViewDate = reader.ReadInt32();
					DataContainer<Data.Root>.Data.gameData.SaveContext();

					// Theme and level counts come from the save. Levels past a local theme's array,
					// as in a save from another version, are read and dropped; themes past the
					// local array are left unread.
					int themeNum = reader.ReadInt32();
					// The loop stops at the smaller of the saved and local theme counts; for
					// example, a save with 5 themes loaded where 3 exist reads 3.
					for (int i = 0; i < themeNum && i < DataContainer<Data.Root>.Data.themes.Length; i++) {
						Data.Theme theme = DataContainer<Data.Root>.Data.themes[i];
						DataContainer<Data.Root>.Data.themes[i].record.GainedReward = reader.ReadBoolean();
						DataContainer<Data.Root>.Data.themes[i].record.IsOpened = reader.ReadBoolean();
						int levelNum = reader.ReadInt32();
						for (int j = 0; j < levelNum; j++) {
							// The throwaway record still consumes the four level fields, which
							// keeps the stream aligned for the next theme.
							Data.Level.Record record = j < theme.levels.Length ? theme.levels[j].record : new Data.Level.Record();
	                        record.Grade = reader.ReadInt32();
	                        record.Score = reader.ReadInt32();
							record.Cleared = reader.ReadBoolean();
							record.StraightFailCount = reader.ReadInt32();
						}
						theme.SaveContext();
					}
				} catch(EndOfStreamException) {
				}
			}
		}
	}

	/// <summary>
	/// Local achievement state is pushed through SocialInfoReporter before the platform UI opens;
	/// OnClickLeaderBoard does the same for leaderboards.
	/// </summary>
	void OnClickAchievement() {
		if (PriveLio.Context.SocialPlatformBase.Authenticated == false)
			return;

		BMSoundHelper.Play("button_click");
		PriveLio.SocialInfoReporter.SyncAchievements();
		PriveLio.Context.SocialPlatformBase.ShowAchievementsUI();
	}

	void OnClickLeaderBoard() {
		if (PriveLio.Context.SocialPlatformBase.Authenticated == false)
			return;

		BMSoundHelper.Play("button_click");
		PriveLio.SocialInfoReporter.SyncLeaderBoard();
		PriveLio.Context.SocialPlatformBase.ShowLeaderboardUI();
	}

	void OnClickClose() {
		BMSoundHelper.Play("button_click");
		Scene.ClosePopup("GooglePlayPopup");
	}
}
