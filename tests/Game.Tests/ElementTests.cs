// Enemy and board-element tests: firefly, butterfly, bat, ghost and spawner, sumo, oni demon, miasma, jade dragon,
// amoeba, magic wall, teleporters, blasts and decorations, each on a small board played through the real tiles.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ElementTests
{
	/// <summary>
	/// Re-evaluated on every access, so each Board call's fresh boot is seen.
	/// </summary>
	static GameController Game { get { return GameController.GetInstance(); } }

	/// <summary>
	/// 'o' and 'i' are both oni demons; the sumo test counts the vertical one through TileOniDemon.
	/// </summary>
	static readonly Dictionary<char, TileId> Tiles = new Dictionary<char, TileId> {
		{ '#', TileId.Wall }, { '.', TileId.Dirt }, { ' ', TileId.Empty }, { '@', TileId.Player }, { '%', TileId.Wall_Destruct },
		{ 'O', TileId.Boulder }, { '*', TileId.Diamond_Blue }, { 'f', TileId.FireFly }, { 'b', TileId.ButterFly }, { 'v', TileId.Bat },
		{ 'g', TileId.Ghost }, { 's', TileId.Sumo }, { 'o', TileId.OniDemon }, { 'i', TileId.OniDemonVertical },
		{ '~', TileId.Miasma }, { 'D', TileId.JadeDragon }, { 'a', TileId.Amoeba }, { 'M', TileId.MagicWall },
		{ 'T', TileId.Teleport_Blue } };

	// Plays the first tutorial level with this board in its place (top row first, glyphs above; no exit, so the
	// level never ends by itself) and runs its first frame. Random growth is seeded so runs repeat.
	static Level Board(params string[] rows)
	{
		Play.Boot();
		Play.ToFirstLevel();
		Level level = Play.Board(Tiles, rows);
		// 99 seconds, so no test here runs out of time.
		level.timeToComplete = 99;
		// Fixed star thresholds keep the score checks (100, 200) apart from the tutorial's own
		// values.
		level.scoreThreshold = new int[] { 100, 200, 300 };
		// Seeds Unity's generator before the board is built, so amoeba growth comes out the same
		// on every run.
		Random.InitState(7);
		Game.ResetLevel(level);
		// Runs the first frame, so callers can find the spawned creature objects at once.
		Play.Do("wait 0.05");
		return level;
	}

	/// <summary>
	/// Invariant culture prints 0.1 with a dot; a locale that uses a comma would give a different
	/// command.
	/// </summary>
	static void Wait(float seconds) { Play.Do("wait " + seconds.ToString(System.Globalization.CultureInfo.InvariantCulture)); }

	/// <summary>
	/// x counts from the left and y up from the bottom row. In a five-row board, the top row is y
	/// 4.
	/// </summary>
	static TileSet At(int x, int y) { return Game.GetTile(new IntVector2(x, y)); }

	/// <summary>
	/// Reads the static layer only; creatures, boulders and diamonds live in dynamicTiles.
	/// </summary>
	static TileId StaticAt(int x, int y) { return At(x, y).staticTile.tileType; }

	/// <summary>
	/// Searches the scene for every live object of the type, which is how the tests count creatures
	/// after a blast.
	/// </summary>
	static T[] All<T>() where T : Object { return Object.FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }

	static int CountOf(TileId type)
	{
		int n = 0;
		// A cell may hold several dynamic tiles, so every tile of every cell is checked.
		for (int x = 0; x < Game.gridSizeX; x++)
			for (int y = 0; y < Game.gridSizeY; y++)
				n += At(x, y).dynamicTiles.Count(t => t.tileType == type);
		return n;
	}

	[Fact]
	public void AFireflyKilledByABoulderBlastsThreeByThreeAndBreaksDestructibleWalls()
	{
		// The boulder at (4, 3) sits right above the firefly at (4, 2), with destructible walls on
		// both sides of the firefly.
		Board("#########", "#@......#", "#...O...#", "#..%f%..#", "#.......#", "#########");
		TileFireFly fly = All<TileFireFly>().Single();
		Wait(1);
		Assert.Empty(All<TileFireFly>());
		// The kill scores 100.
		Assert.Equal(100, Game.GetScore());
		// The destroyed firefly's object still holds its last cell, which serves as the centre of
		// the blast.
		IntVector2 c = fly.tileGridPosition;
		// With the centre at (4, 2), this checks x 3..5 and y 1..3. Dirt and the '%' walls are
		// gone from all of those cells.
		for (int x = c.x - 1; x <= c.x + 1; x++)
			for (int y = c.y - 1; y <= c.y + 1; y++)
				Assert.True(StaticAt(x, y) == TileId.Empty || StaticAt(x, y) == TileId.Wall, x + "," + y);
		// The dirt two cells away survives, so the blast reaches one cell.
		Assert.Equal(TileId.Dirt, StaticAt(c.x - 2, c.y));
		Assert.Equal(TileId.Dirt, StaticAt(c.x + 2, c.y));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void AKilledButterflyLeavesDiamondsAndABatBouldersOrRedDiamonds()
	{
		Board("#########", "#@......#", "#...O...#", "#...b...#", "#.......#", "#########");
		TileButterfly fly = All<TileButterfly>().Single();
		Wait(1);
		IntVector2 c = fly.tileGridPosition;
		// All nine blast cells hold a diamond, and the centre holds a yellow one.
		for (int x = c.x - 1; x <= c.x + 1; x++)
			for (int y = c.y - 1; y <= c.y + 1; y++)
				Assert.True(At(x, y).HasDynamic<TileDiamond>(), x + "," + y);
		Assert.Contains(At(c.x, c.y).dynamicTiles, t => t.tileType == TileId.Diamond_Yellow);

		// This second Board call boots again and replaces the first board completely.
		Board("#########", "#@......#", "#...O...#", "#...v...#", "#.......#", "#########");
		TileBat bat = All<TileBat>().Single();
		Wait(1);
		c = bat.tileGridPosition;
		// Each blast cell holds exactly one dynamic tile, which is either a boulder or a red
		// diamond.
		for (int x = c.x - 1; x <= c.x + 1; x++)
			for (int y = c.y - 1; y <= c.y + 1; y++)
				Assert.Contains(At(x, y).dynamicTiles.Single().tileType, new[] { TileId.Boulder, TileId.Diamond_Red });
	}

	[Fact]
	public void AFireflyFollowsTheWallsOfItsRoomAndKillsThePlayerItMeets()
	{
		// The player is at (1, 2) and the firefly at (6, 2), with empty cells between them on the
		// top row.
		Board("########", "#@    f#", "#......#", "########");
		TileFireFly fly = All<TileFireFly>().Single();
		HashSet<IntVector2> seen = new HashSet<IntVector2>();
		// Samples the firefly's cell every 0.1 s, up to 12 times, and stops once the player has
		// died.
		for (int i = 0; i < 12 && Game.currentState == GameController.State.Playing; i++) { Wait(0.1f); seen.Add(fly.tileGridPosition); }
		// (2, 2) is the cell beside the player, so the firefly came along the row to it.
		Assert.Contains(new IntVector2(2, 2), seen);
		Assert.Equal(GameController.State.Failed, Game.currentState);
	}

	[Fact]
	public void AGhostKilledByTheMiasmaComesBackThroughItsSpawner()
	{
		// The ghost is at (2, 2), the miasma below it at (2, 1), and empty cells are above.
		Board("#####", "#@###", "#. ##", "#. ##", "#.g##", "#.~##", "#####");
		Wait(1);
		// After a second the ghost is gone, one spawner exists, and the miasma has risen to (2,
		// 4).
		Assert.Empty(All<TileGhost>());
		Assert.Equal(1, CountOf(TileId.GhostSpawn));
		Assert.True(At(2, 4).HasDynamic<TileMiasma>());
		// After three more seconds the spawner has been used and a ghost is back at (2, 2).
		Wait(3);
		Assert.Equal(0, CountOf(TileId.GhostSpawn));
		Assert.Equal(new IntVector2(2, 2), All<TileGhost>().Single().tileGridPosition);
	}

	[Fact]
	public void ASumoFallsOnAVerticalOniDemonAndCrushesIt()
	{
		// The sumo at (2, 5) has an empty column under it down to the vertical oni demon at (2,
		// 2).
		Board("#####", "#@s.#", "#. .#", "#. .#", "#.i.#", "#. .#", "#####");
		Wait(2);
		Assert.Empty(All<TileOniDemon>());
		// With these thresholds the crush scores 200.
		Assert.Equal(200, Game.GetScore());
		// After the crush the sumo ends up at (2, 1), the empty cell below the demon's.
		Assert.True(At(2, 1).HasDynamic<TileSumo>());
	}

	[Fact]
	public void AnOniDemonPatrolsItsCorridorAndTurnsAtTheEnds()
	{
		// The oni demon starts at (5, 1), with empty cells from x 2 to x 4 and dirt at x 1.
		Board("#######", "#@....#", "#.   o#", "#######");
		TileOniDemon oni = All<TileOniDemon>().Single();
		List<int> xs = new List<int>();
		// 30 samples at 0.1 s cover 3 seconds.
		for (int i = 0; i < 30; i++) { Wait(0.1f); xs.Add(oni.tileGridPosition.x); }
		// The demon first reaches x 2, next to the dirt, and is later seen at x 5 again, so it
		// turned at both ends.
		int firstLeft = xs.IndexOf(2);
		Assert.True(firstLeft >= 0);
		Assert.Contains(5, xs.Skip(firstLeft));
		// It stays on its own row throughout.
		Assert.Equal(1, oni.tileGridPosition.y);
	}

	[Fact]
	public void TheMiasmaRisesAndKillsThePlayer()
	{
		// The miasma at (2, 1) has an empty column up to the player at (2, 4).
		Board("#####", "#.@.#", "#. .#", "#. .#", "#.~.#", "#####");
		Wait(2);
		Assert.Equal(GameController.State.Failed, Game.currentState);
	}

	[Fact]
	public void AJadeDragonGrowsATailAndShedsItAsDiamondsWhenBoxedIn()
	{
		// The dragon starts at (1, 1) in a one-row corridor that ends at x 7.
		Board("#########", "#@......#", "#########", "#D      #", "#########");
		TileJadeDragon dragon = All<TileJadeDragon>().Single();
		int most = 0;
		// Keeps the longest tail seen in 40 samples 0.1 s apart.
		for (int i = 0; i < 40; i++) { most = Mathf.Max(most, dragon.TailLength()); Wait(0.1f); }
		Assert.True(most >= 4);
		Wait(3);
		// Stuck at the corridor's end, the dragon has lost its tail, and four blue diamonds now
		// lie on a board that started with none.
		Assert.Equal(new IntVector2(7, 1), dragon.tileGridPosition);
		Assert.Equal(0, dragon.TailLength());
		Assert.Equal(4, CountOf(TileId.Diamond_Blue));
	}

	[Fact]
	public void AJadeDragonKeepsItsTailRoundCorners()
	{
		// An open room three rows high lets the dragon keep turning instead of being boxed in.
		Board("#########", "#@......#", "#.      #", "#.  D   #", "#.      #", "#########");
		TileJadeDragon dragon = All<TileJadeDragon>().Single();
		Wait(8);
		// The tail holds at 4 and no diamonds are shed.
		Assert.Equal(4, dragon.TailLength());
		Assert.Equal(0, CountOf(TileId.Diamond_Blue));
	}

	[Fact]
	public void TheAmoebaTurnsToDiamondsWhenBoxedIn()
	{
		// The amoeba at (3, 1) has one empty neighbour at (2, 1).
		Board("#######", "#@....#", "#######", "## a###", "#######");
		Wait(1);
		// A second in, the amoeba has grown into (2, 1).
		Assert.True(At(2, 1).HasDynamic<TileAmoebaBody>());
		Wait(2.5f);
		Assert.Empty(All<TileAmoebaBody>());
		// The two amoeba cells become two green diamonds.
		Assert.Equal(2, CountOf(TileId.Diamond_Green));
	}

	// Off the board there is no cell: the amoeba on the edge grows only onto the board, then is boxed in.
	[Fact]
	public void TheAmoebaOnTheBoardsEdgeGrowsOnlyOntoTheBoard()
	{
		// The amoeba sits at x 0; its only empty neighbour on the board is (1, 1).
		Board("#######", "#@....#", "#######", "a #####", "#######");
		Wait(3.5f);
		Assert.Empty(All<TileAmoebaBody>());
		Assert.Equal(2, CountOf(TileId.Diamond_Green));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void FourAmoebasRoundAHoleFillItWithGlop()
	{
		Board("#######", "#@....#", "###a###", "##a a##", "###a###", "#######");
		// Checked after the first frame only; (3, 2) is the hole between the four amoebas.
		Assert.Equal(TileId.AmoebaGlop, StaticAt(3, 2));
	}

	[Fact]
	public void AnAmoebaBlastedByAFireflyLeavesNothingAndPlayGoesOn()
	{
		// The boulder falls on the firefly at (4, 2), and the amoeba at (5, 3) lies inside the 3x3
		// blast.
		Board("#########", "#@......#", "#...Oa..#", "#...f...#", "#.......#", "#########");
		Wait(1.5f);
		Assert.Empty(All<TileAmoeba>());
		Assert.Empty(All<TileFireFly>());
		Assert.Equal(0, EngineHost.ExceptionCount);
		Assert.Equal(GameController.State.Playing, Game.currentState);
	}

	[Fact]
	public void TheMagicWallTurnsABoulderIntoADiamondAndADiamondIntoABoulder()
	{
		// The boulder at (3, 4) and the diamond at (5, 4) each fall through a magic wall into the
		// empty cells below it.
		Board("########", "#@.O.*.#", "#..M.M.#", "#.. . .#", "#.. . .#", "########");
		Wait(2);
		// Both items have passed through the walls in one direction, so (3, 1) and (5, 1) are the
		// bottom cells.
		Assert.True(At(3, 1).HasDynamic<TileDiamond>());
		Assert.True(At(5, 1).HasDynamic<TileBoulder>());
		Assert.Equal(2, All<TileMagicWall>().Length);
		// The wall refuses to let anything move into it, here asked with a null mover.
		Assert.False(All<TileMagicWall>()[0].CanOtherMoveIntoSelf(null));
	}

	[Fact]
	public void ThePlayerComesOutOfTheOtherTeleporterWhichBlastsSpare()
	{
		// The teleporters are at (2, 4) and (5, 1). The boulder above the firefly at (4, 1) sets
		// off a blast that reaches (5, 1).
		Board("#########", "#@T.....#", "#.......#", "#...O...#", "#...fT..#", "#########");
		Wait(1);
		Assert.Empty(All<TileFireFly>());
		// One step right puts the player on the teleporter at (2, 4).
		Play.Do("key RightArrow down", "key RightArrow up");
		Wait(1);
		// The player comes out on the other teleporter, at (5, 1).
		Assert.Equal(new IntVector2(5, 1), Game.GetPlayer().tileGridPosition);
		// Both teleporters outlast the blast.
		Assert.Equal(2, All<TileTeleport>().Length);
	}

	[Fact]
	public void DecorationsArePlacedWithTheLevelAndRemovedWithIt()
	{
		Level level = Board("#####", "#@..#", "#####");
		level.grid.SetDecoration(new IntVector2(2, 2), 1, Vector3.one);
		level.grid.SetDecoration(new IntVector2(3, 0), 2, new Vector3(2, 2, 2));
		// Decorations are added after the first build, so a second ResetLevel is needed to place
		// them.
		Game.ResetLevel(level);
		Wait(0.1f);
		TileDecoration[] decorations = All<TileDecoration>();
		// Sorted, so the order of the scene search does not matter; the names pair each prefab
		// index with its cell.
		Assert.Equal(new[] { "Deco_1(Clone) (2, 2)", "Deco_2(Clone) (3, 0)" },
			decorations.Select(d => d.name + " " + d.tileGridPosition).OrderBy(s => s).ToArray());
		Assert.Equal(new Vector3(2, 2, 2), decorations.Single(d => d.name.StartsWith("Deco_2")).transform.localScale);
		// Loading an empty Level clears the decorations of the last one.
		Game.ResetLevel(new Level());
		Wait(0.1f);
		Assert.Empty(All<TileDecoration>());
	}

	// A decoration entry whose key is past the end of the list is skipped, and the level still loads.
	[Fact]
	public void ADecorationKeyPastTheListsEndIsSkippedAndTheLevelLoads()
	{
		// The boot hook rewrites the decorations resource before the game reads it. The list has
		// two entries, so key 2 lies one past index 1.
		Play.Boot(data => Play.WriteResource(data, "Game/Decorations.txt", "{ \"decorationPrefabPaths\": [ " +
			"{ \"Key\": 0, \"Value\": \"DE_Default/Prefabs/Decorations/Deco_0\" }, { \"Key\": 2, \"Value\": \"DE_Default/Prefabs/Decorations/Deco_2\" } ] }"));
		Play.ToFirstLevel();
		// The tile load finished instead of getting stuck on the bad entry.
		Assert.False(TileTypes.asyncLoadInProgress);
		Assert.Equal(GameController.State.Playing, Game.currentState);
	}
}
