/*
 * Runs the game once, without a display, against a throwaway save folder. It writes records for
 * the first four levels, reloads the data from the saved game, builds the world, enters the map,
 * lets time run, clicks the current level and then Play, and prints a numbered line after each
 * step. EngineLoop drives engine time, and each click is followed by one 1/30 s frame before the
 * results are read. At the end the engine loop is reset and the folder deleted.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

// One short run: a saved game with four levels cleared, the world map entered with "MOVE", a
// click on the current level, Play, and the board on that level.
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// A fresh folder per run keeps stored records from earlier runs out of this one.
string folder = Path.Combine(Path.GetTempPath(), "example-" + Guid.NewGuid().ToString("N"));
PlayerPrefs.Folder = folder;
EngineLoop.Reset();

Data.Theme first = DataContainer<Data.Root>.Data.themes[0];
// Only the first theme's first four levels get records; all others keep their defaults.
for (int i = 0; i < 4; i++)
{
    Data.Level.Record rec = first.levels[i].record;
    rec.Cleared = true;
    // 3 - i % 3 gives grades 3, 2, 1, 3 for i = 0 to 3. If every other record keeps grade 0,
    // TotalStarCount then reads 9.
    rec.Grade = 3 - i % 3;
    // Each score is the threshold of its own grade plus 250. For grade 2 that is scoreToReach[1] +
    // 250.
    rec.Score = first.levels[i].scoreToReach[rec.Grade - 1] + 250;
}
// This stores the theme record and all its level records and saves PlayerPrefs, so the reload
// below sees them.
first.SaveContext();
DataContainer<Data.Root>.Data = null; // the game starts and reads the saved game back
Data.Root data = DataContainer<Data.Root>.Data;
Console.WriteLine("1. Saved game: levels 1-4 cleared, grades 3/2/1/3, total stars " + data.TotalStarCount);

World world = GameHost.BuildWorld();
Scene.ChangeTo("WorldScene", "MOVE");
Console.WriteLine("2. World map entered with MOVE, character at " + Show(world.Character.transform.position));

// Six seconds of engine time pass before positions are read.
EngineLoop.Advance(6f);
// The current level is the last opened level of the current theme. With levels 1 to 4 cleared,
// that is the fifth level when the theme has one, because its previous level is cleared and the
// next is not.
Data.Level current = Array.FindLast(data.currentTheme.levels, lv => lv.Opened);
// The level items of a theme are indexed by the level's index within that theme.
LevelItem at = world.Themes[data.currentTheme.Index].levelItems[current.Index];
Console.WriteLine(string.Format("3. After {0:0.0} s: current theme {1}, level {2} ({3}) at {4}; character at {5}",
    Time.time, data.currentTheme.Index, at.level.GlobalIndex, at.bg.spriteName, Show(at.transform.position),
    Show(world.Character.transform.position)));

at.GetComponent<tk2dUIItem>().SimulateClick();
EngineLoop.Frame(1f / 30f);
PlayReadyPopupHandler ready = world.Ready;
string missions = "";
// Only active mission rows are listed, each as its icon sprite name and count text.
for (int i = 0; i < ready.missions.Length; i++)
    if (ready.missions[i].activeSelf)
        missions += " " + ready.missionIcons[i].spriteName + " x" + ready.missionTexts[i].text;
Console.WriteLine(string.Format("4. Clicked level {0}: ready popup shown {1}, \"{2}\", \"{3}\", stars {4}, missions:{5}",
    at.level.GlobalIndex, ready.gameObject.activeSelf, ready.title.text, ready.bestScore.text,
    Array.FindAll(ready.stars, st => st.activeSelf).Length, missions));

world.ReadyPlay.SimulateClick();
EngineLoop.Frame(1f / 30f);
// JMFUtils.GM is set by StartGame, so it is non-null here only if Play started a game.
GameManager gm = JMFUtils.GM;
int pieces = 0;
// There are 81 boards, counted by the flat index x + y * WIDTH.
for (int i = 0; i < GameManager.WIDTH * GameManager.HEIGHT; i++)
    if (gm[i].Piece != null)
        pieces++;
ScoreMission score = world.Play.scoreMission;
PenguinMission penguin = world.Play.penguinMission;
// Score is checked before penguins, and "none" is reported when neither widget is active.
string mission = score.gameObject.activeSelf ? "score " + score.textMesh.text
    : penguin.gameObject.activeSelf ? "penguins " + penguin.textMesh.text : "none";
Console.WriteLine(string.Format("5. Pressed Play: PlayScene active {0}, board on level {1}, state {2}, {3} boards with pieces, mission: {4}",
    world.Play.gameObject.activeSelf, gm.CurrentLevel.GlobalIndex, gm.State, pieces, mission));

EngineLoop.Reset();
Directory.Delete(folder, true);

// Shows only x and y with two decimals.
static string Show(Vector3 p) => string.Format("({0:0.00}, {1:0.00})", p.x, p.y);
