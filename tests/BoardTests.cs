/*
 * Tests board pieces, effects and mission displays by building a play scene in code and driving it
 * frame by frame. Play makes an inactive PlayScene node with missions, a GameManager and piece
 * definitions, registers the prefabs the effects load, then loads the chosen level; it must run
 * first in every test, as it sets the shared gm, scene, vp and snow fields. Tests then place
 * pieces, advance time with Run and check the boards through B and Gone, sound logs through Played
 * and special-jewel counts through SJ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using jewelmatchking;
using static GameHost;
using static SJ_COMBINE_TYPE;

public class BoardTests : GameTest
{
	GameManager gm;
	PlaySceneHandler scene;
	VerticalPiece vp;
	SpiralSnowPiece snow;

	/// <summary>
	/// The node is created inactive, as stored prefabs are, and the component added to it is
	/// returned.
	/// </summary>
	static T Off<T>(string name) where T : Component, new() { GameObject go = Node(name, null); go.SetActive(false); return go.AddComponent<T>(); }
	/// <summary>
	/// Registers the inactive node with Resources.Supply under its name, so game code that loads
	/// that name gets this object.
	/// </summary>
	static T Prefab<T>(string name) where T : Component, new() { T c = Off<T>(name); Resources.Supply(name, c.gameObject); return c; }
	/// <summary>
	/// A component on a node that also holds a SpriteRenderer, for effects that set sprites on
	/// their own renderer.
	/// </summary>
	static T Rendered<T>() where T : Component, new() => Add<SpriteRenderer>("R", null).gameObject.AddComponent<T>();

	/// <summary>
	/// The set callback edits the level's data before the scene is built, so the edits are in force
	/// when Scene.ChangeTo loads the level and while the test runs.
	/// </summary>
	Data.Level Play(int level, Action<Data.Level> set = null)
	{
		Data.Level lv = Root.themes[0].levels[level];
		set?.Invoke(lv);
		PlaySceneHandler h = scene = Off<PlaySceneHandler>("PlayScene");
		Missions(h);
		gm = h.gm = h.gameObject.AddComponent<GameManager>();
		gm.normalPiece = Add<PieceDefinition>("Normal", h.transform);
		vp = Add<VerticalPiece>("Vertical", h.transform);
		snow = Add<SpiralSnowPiece>("Snow", h.transform);
		snow.prefab = Prefab<SpiralSnow>("SpiralSnow").gameObject;
		// Particle prefabs that matches and crashes ask for by name; one test reads SpiralCrash
		// and AttackParticle back with GameObject.Find.
		foreach (string n in new[] { "ConvertToSpecial", "SpiralCrash", "AttackParticle" })
			Prefab<ParticlePlayer>(n);
		Prefab<BlockTraceEffect>("BlockTraceEffect"); Prefab<SpecialEffectJewel>("SpecialEffectJewel"); Prefab<Yeti>("Yeti");
		Scene.ChangeTo("PlayScene", lv);
		return lv;
	}

	/// <summary>
	/// x is the column and y the row, so a vertical power keeps x and walks y.
	/// </summary>
	Board B(int x, int y) => gm.GetBoard(x, y);
	// '1' per (x, y) pair whose board lost its piece.
	string Gone(params int[] p) => string.Concat(Enumerable.Range(0, p.Length / 2).Select(i => B(p[2 * i], p[2 * i + 1]).Piece == null ? 1 : 0));
	/// <summary>
	/// Counts logged sound plays whose name starts with s; an empty s counts every sound played.
	/// </summary>
	int Played(string s) => Logs.Count(l => l.StartsWith("AudioSource.Play Sound/" + s));
	/// <summary>
	/// gm's per-type counts, indexed by the enum value.
	/// </summary>
	int SJ(SJ_COMBINE_TYPE t) => gm.SpecialJewelCounts[(int)t];
	/// <summary>
	/// Sprites "s0" to "s(n-1)"; the tests check which one a renderer shows by comparing identity.
	/// </summary>
	static Sprite[] Sprites(int n) => Enumerable.Range(0, n).Select(i => Resources.Load<Sprite>("s" + i)).ToArray();

	/// <summary>
	/// A run of four across row 0 turns bd into the vertical piece, keeps its color 4, scores 120
	/// with createScore 100, feeds the frog on (3,0) six and plays the 4m sound once. A two-board
	/// list at (5,5) makes nothing, scores 0 and leaves the normal piece.
	/// </summary>
	[Fact]
	public void VerticalPieceIsMadeByAHorizontalRunOfThree()
	{
		Play(0);
		vp.createScore = 100;
		Board bd = B(1, 0), other = B(5, 5);
		bd.ResetPiece(gm.normalPiece, 4);
		Frog frog = B(3, 0).Piece.GO.AddComponent<Frog>();
		var y = new List<Board> { bd, B(1, 1) };
		Assert.True(vp.Match(ref bd, new List<Board> { B(0, 0), bd, B(2, 0), B(3, 0) }, y, out int score));
		Assert.True(score == 120 && bd.PD == vp && bd.ColorIndex == 4 && frog.EatingCount == 6 && Played("4m") == 1);
		Assert.False(vp.Match(ref other, new List<Board> { other, B(6, 5) }, y, out score));
		Assert.True(score == 0 && other.PD == gm.normalPiece);
		// Placing a vertical piece in the READY state plays no creation sound, so the count stays
		// at 1.
		gm.State = JMF_GAMESTATE.READY;
		B(8, 8).ResetPiece(vp, 0); Assert.Equal(1, Played("4m"));
	}

	/// <summary>
	/// A vertical piece hit at (4,4) clears its column outward, one square further per step, and
	/// stops at the snowball at (4,7).
	/// </summary>
	[Fact]
	public void VerticalPowerHitsTheColumnAtGrowingDelaysUpToASnowball()
	{
		Play(0);
		B(4, 4).ResetPiece(vp, 2); B(4, 7).ResetPiece(snow, 0);
		B(4, 4).Hit(false, true);
		Assert.True(SJ(L) == 1 && Played("line") == 1);
		// One square away, (4,5) and (4,3) are gone by 0.11 s while (4,6) and (4,2) stand. Two
		// away they go by 0.16 s while (4,1), three away, still stands.
		Run(0.11f); Assert.Equal("1100", Gone(4, 5, 4, 3, 4, 6, 4, 2));
		Run(0.05f); Assert.Equal("110", Gone(4, 6, 4, 2, 4, 1));
		// The snowball hit, the square beyond spared, the row untouched.
		Run(1f); Assert.Equal("11000", Gone(4, 7, 4, 0, 4, 8, 3, 4, 5, 4));
	}

	/// <summary>
	/// A shade at durability 0 drops to -1 and adds 50, so the first hit gives 20 + 50 = 70. Once
	/// the shade is at -1, the same piece gives only its 20.
	/// </summary>
	[Fact]
	public void VerticalPieceUnderAShadeLowersItAndScoresMore()
	{
		Play(0);
		Board bd = B(0, 0);
		bd.ResetPiece(vp, 0);
		bd.ShadedDurability = 0;
		Assert.True(bd.Hit(true, false) == 20 + 50 && bd.ShadedDurability == -1);
		bd.ResetPiece(vp, 0);
		Assert.True(bd.Hit(true, false) == 20 && bd.ShadedDurability == -1);
	}

	/// <summary>
	/// A vertical piece swapped onto a horizontal one fires both lines from the target square
	/// (5,4): column 5 and row 4 are cleared, and the diagonal neighbours are left.
	/// </summary>
	[Fact]
	public void VerticalPieceCombinesIntoACrossThroughTo()
	{
		Play(0);
		HorizontalPiece hp = Add<HorizontalPiece>("H", gm.transform);
		hp.destroyScore = 40;
		gm.normalPiece.destroyScore = 0;
		Board from = B(4, 4), to = B(5, 4);
		from.ResetPiece(vp, 1); to.ResetPiece(hp, 2);
		to.ShadedDurability = 2;
		Assert.True(vp.IsCombinable(from.Piece, to.Piece) && vp.IsCombinable(to.Piece, from.Piece) && !vp.IsCombinable(from.Piece, B(0, 0).Piece));
		// The call returns the delay before the power starts, and both pieces leave their boards
		// at once; L is counted twice and LL once.
		Assert.Equal(vp.startDelay, vp.PerformCombinationPower(from, to, from.Piece, to.Piece));
		Assert.True(from.Piece == null && to.Piece == null && SJ(L) == 2 && SJ(LL) == 1);
		Run(0.05f); Assert.Equal(0, gm.Score);
		// With normal pieces worth 0, the 110 is 20 plus the horizontal piece's 40 plus 50 for
		// lowering the shade on to from 2 to 1. Nothing scores before the start delay, which falls
		// between 0.05 s and 0.11 s.
		Run(0.06f); Assert.True(gm.Score == 20 + 40 + 50 && to.ShadedDurability == 1);
		Run(1f);
		for (int i = 0; i < 9; i++) Assert.Equal("11", Gone(5, i, i, 4));
		Assert.Equal("00", Gone(4, 5, 6, 3));
	}

	[Fact]
	public void SpiralSnowSpawnsByTheLevelsRules()
	{
		// One spawn turn every 2 moves, at most 4 snowballs on the board, at least 3 kept, 2
		// spawns a move.
		Data.Level lv = Play(5, l => { l.movePerSpiralSnow = 2; l.maxSpiralSnowCount = 4; l.minSpiralSnowCount = 3; l.spiralSnowSpawnCountPerMove = 2; });
		int n = 0;
		bool S() => snow.GetSpawnableDefinition(new Point()) == snow;
		void Move() => JMFRelay.FireOnPlayerMove();
		Move(); Assert.False(S()); // too few moves
		Move();
		string r = "";
		for (int i = 0; i < 4; i++)
			if (S()) { r += 1; B(n++, 8).ResetPiece(snow, 0); } else r += 0;
		Assert.Equal("1110", r); // under the minimum past the turn's count, then none
		JMFRelay.FireOnBoardStable();
		Assert.False(S()); // moves counted anew after a spawn
		// Two moves after the stable board spawning is allowed again; the snowball placed next is
		// the fourth (three from the loop plus one), which reaches the maximum.
		Move(); Move(); Assert.True(S());
		B(n, 8).ResetPiece(snow, 0);
		Assert.False(S()); // at the maximum
		// Destroying the snowball at (0,8) shows the SpiralCrash particle at that board's
		// position.
		B(0, 8).Hit(false, true);
		GameObject crash = GameObject.Find("SpiralCrash");
		Assert.True(crash.activeSelf && crash.transform.position == B(0, 8).Position);
		Assert.False(S()); // one destroyed this turn
		JMFRelay.FireOnBoardStable();
		Move(); Move();
		// The level's enableSpiralSnow flag is read on every query, so turning it off blocks
		// spawns at once.
		lv.enableSpiralSnow = false; Assert.False(S());
		lv.enableSpiralSnow = true; Assert.True(S());
		JMFRelay.FireOnGameReady(); Assert.False(S()); // game ready: moves counted anew
	}

	/// <summary>
	/// Without a Yeti in the scene the ball deals no damage: health stays 5, no display event fires
	/// and the ball stays shown.
	/// </summary>
	[Fact]
	public void YetiAttackBallHitsTheYeti()
	{
		Play(8);
		YetiAttackBall ball = Rendered<YetiAttackBall>();
		GameObject go = ball.gameObject;
		ball.sprites = Sprites(2);
		int shown = -1;
		Action<int> show = v => shown = v;
		JMFRelay.OnChangeYetiHealthForDisplay += show;
		ball.Play(Vector3.one, 1);
		Run(1f); Assert.True(gm.YetiHealth == 5 && shown == -1 && go.activeSelf);
		// With a Yeti at (3,4,0), Play takes one health off at once and shows sprite 1, the index
		// passed.
		Add<Yeti>("Yeti", null).transform.position = new Vector3(3, 4, 0);
		ball.Play(Vector3.one, 1);
		Assert.True(gm.YetiHealth == 4 && ball.GetComponent<SpriteRenderer>().sprite == ball.sprites[1]);
		Run(0.45f); Assert.True(go.activeSelf && shown == -1);
		// The ball lands between 0.45 s and 0.55 s. It then hides, reports the health of 4 for
		// display, ends at the Yeti with z -1 and leaves the attack particle 0.7 below it.
		Run(0.1f); Assert.True(!go.activeSelf && shown == 4);
		Assert.True(go.transform.position == new Vector3(3, 4, -1) && GameObject.Find("AttackParticle").transform.position == new Vector3(3, 3.3f, -1));
		// At health 0 the hit leaves health at 0 and still reports 0 for display.
		gm.YetiHealth = 0; ball.Play(Vector3.one, 0);
		Run(0.6f); Assert.True(gm.YetiHealth == 0 && shown == 0);
		JMFRelay.OnChangeYetiHealthForDisplay -= show;
	}

	/// <summary>
	/// The cave shows the sprite for its panel index. Index 0 with board size 2 also places the
	/// single Yeti, and a second update moves that same Yeti instead of making another.
	/// </summary>
	[Fact]
	public void YetiCaveShowsItsSpriteAndBringsTheOneYeti()
	{
		Play(8);
		YetiCave cave = Rendered<YetiCave>();
		SpriteRenderer sr = cave.GetComponent<SpriteRenderer>();
		cave.sprites = Sprites(3);
		void Show(int i) => cave.UpdatePanel(new CavePanel.Info { Index = i });
		Show(2);
		Assert.True(sr.sprite == cave.sprites[2] && Yeti.Current == null);
		// At index 2 no Yeti was made; after the size is set, index 0 places the Yeti at gm[0]'s
		// position plus (1, -0.4, -10).
		gm.Size = 2;
		Show(0);
		Yeti yeti = Yeti.Current;
		Assert.True(sr.sprite == cave.sprites[0] && yeti.transform.position == gm[0].Position + new Vector3(1, -0.4f, -10));
		Show(0);
		Assert.Same(yeti, Yeti.Current); // the old one, recycled
	}

	/// <summary>
	/// TotalCount counts only enabled balls on active nodes. B is inactive and never counted, so
	/// toggling a gives 1 and then 2.
	/// </summary>
	[Fact]
	public void YetiBallCountsTheEnabledBalls()
	{
		Play(8);
		YetiBall a = Add<YetiBall>("A", null);
		Add<YetiBall>("B", null).gameObject.SetActive(false);
		Add<YetiBall>("C", null);
		a.enabled = false; Assert.Equal(1, YetiBall.TotalCount);
		a.enabled = true; Assert.Equal(2, YetiBall.TotalCount);
	}

	/// <summary>
	/// Three cells stacked at y 0, 1 and 2, each pointing through next to the one below. The block
	/// starts in the top cell, half a unit up, above a resting block in the bottom cell.
	/// </summary>
	[Fact]
	public void JPMBlockFallsThroughFreeCellsAndRests()
	{
		Play(0);
		var c = new JPMCell[3];
		for (int i = 0; i < 3; i++)
		{
			(c[i] = Add<JPMCell>("Cell", null)).transform.position = new Vector3(0, i, 0);
			if (i > 0) c[i].next = c[i - 1];
		}
		c[0].block = Add<JPMBlock>("Resting", c[0].transform);
		JPMBlock b = c[2].block = Add<JPMBlock>("Block", c[2].transform);
		b.Cell = c[2];
		b.transform.localPosition = new Vector3(0, 0.5f, 0);
		Run(0.1f); b.UpdateBlock();
		// One frame sets the speed first and then moves by it: v = -Gravity·dt, and y = 0.5 +
		// v·dt.
		float v = -JPMCFG.Gravity * Time.deltaTime;
		Assert.True(b.speed == v && b.transform.localPosition.y == 0.5f + v * Time.deltaTime);
		// Up to 50 frames of 0.1 s; the block moves into the free middle cell, takes it as parent
		// and comes to rest above the resting block, at local y 0 with speed 0.
		for (int i = 0; i < 50 && b.State != JPM_BLOCK_STATE.STABLE; i++) { Run(0.1f); b.UpdateBlock(); }
		Assert.True(b.Cell == c[1] && c[1].block == b && c[2].block == null && b.transform.parent == c[1].transform);
		Assert.True(b.transform.localPosition.y == 0 && b.speed == 0);
		// Emptying the bottom cell sets the resting block falling again, and within two frames it
		// has entered that cell.
		c[0].block = null;
		for (int i = 0; i < 2; i++) { Run(0.1f); b.UpdateBlock(); }
		Assert.True(b.Cell == c[0] && b.State == JPM_BLOCK_STATE.DROPPING);
	}

	/// <summary>
	/// Level 0 shows only the score mission. Level 4 shows the penguin mission with 3 left and
	/// hides the score mission.
	/// </summary>
	[Fact]
	public void PenguinMissionShowsTheRemainingPenguins()
	{
		Play(0);
		PenguinMission m = scene.penguinMission;
		Assert.True(scene.scoreMission.gameObject.activeSelf && !m.gameObject.activeSelf);
		Scene.ChangeTo("PlayScene", Root.themes[0].levels[4]);
		tk2dTextMesh text = m.textMesh;
		Transform t = text.transform, done = m.completeIcon.transform;
		Assert.True(text.text == "3" && !done.gameObject.activeSelf && !scene.scoreMission.gameObject.activeSelf);
		// A new count grows the text past 1.4 by 0.2 s and settles it back to scale one by 0.5 s.
		JMFRelay.FireOnChangeRemainPenguinForDisplay(2);
		Run(0.2f); Assert.True(text.text == "2" && t.localScale.x > 1.4f);
		Run(0.3f); Assert.True(t.localScale == Vector3.one);
		// At 0 the complete icon pops up in place of the count.
		JMFRelay.FireOnChangeRemainPenguinForDisplay(0);
		Run(0.2f); Assert.True(done.gameObject.activeSelf && !t.gameObject.activeSelf && done.localScale.x > 1.4f);
		// Back on a level without penguins, the event is ignored, the text keeps its old value and
		// no error is logged.
		Scene.ChangeTo("PlayScene", Root.themes[0].levels[0]);
		JMFRelay.FireOnChangeRemainPenguinForDisplay(1);
		Assert.True(!m.gameObject.activeSelf && text.text != "1" && Errors.Count == 0);
	}

	/// <summary>
	/// The first target is shown with thousands separators: 12500 becomes "12,500". After a scene
	/// change, theme 1 level 0 shows its own target.
	/// </summary>
	[Fact]
	public void ScoreMissionShowsTheFirstTarget()
	{
		Play(0, l => l.scoreToReach[0] = 12500);
		Assert.Equal("12,500", scene.scoreMission.textMesh.text);
		Scene.ChangeTo("PlayScene", Root.themes[1].levels[0]);
		Assert.True(scene.scoreMission.textMesh.text == "5,000" && Errors.Count == 0);
	}

	/// <summary>
	/// Half a turn a second is 180° a second, so 0.5 s gives 90°, and -90° when reversed.
	/// </summary>
	[Fact]
	public void PortalIconTurnsHalfATurnASecond()
	{
		Play(0);
		PortalAnimation a = Add<PortalAnimation>("A", null), b = Add<PortalAnimation>("B", null);
		a.icon = a.transform;
		b.icon = b.transform;
		b.isReverse = true;
		Run(0.5f); Assert.Equal(90f, a.icon.eulerAngles.z, 3);
		Assert.Equal(-90f, b.icon.eulerAngles.z, 3);
	}

	/// <summary>
	/// A pooled word sprite with its sound: fully opaque by 0.3 s, still shown at 1.0 s, and by
	/// 1.15 s hidden, at alpha 0 and risen 2 units.
	/// </summary>
	[Fact]
	public void WordEffectShowsRisesFadesAndGoesBackToThePool()
	{
		Play(0);
		WordEffect p = Off<WordEffect>("WordEffect");
		p.image = Add<tk2dSprite>("Image", p.transform);
		Resources.Supply("WordEffect", p.gameObject);
		WordEffect Show(WORD_TYPE t) { WordEffect e = BMPool.GetItem<WordEffect>("WordEffect", null); e.ShowWord(t); return e; }
		WordEffect w = Show(WORD_TYPE.GREAT);
		Assert.True(w.image.spriteName == "great" && Played("compose_great") == 1);
		Run(0.3f); Assert.Equal(Color.white, w.image.color);
		Run(0.7f); Assert.True(w.gameObject.activeSelf);
		Run(0.15f); Assert.True(!w.gameObject.activeSelf && w.image.color.a == 0);
		Assert.Equal(2f, w.transform.localPosition.y, 3);
		Assert.True(Show(WORD_TYPE.SHUFFLE).image.spriteName == "shuffling" && Played("change_block") == 1);
		// Played("") counts every sound so far: compose_great and change_block make 2, so BONUS
		// plays none.
		Assert.True(Show(WORD_TYPE.BONUS).image.spriteName == "bonustime" && Played("") == 2);
	}
}
