// Treasure chests, charm sets, the collection/odds screens and character select.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class ChestTests
{
	// World select, the given chests in the inventory, then the draw screen with the box on stage.
	static void ToGacha(int tokens, int ghost = 0, int pumpkin = 0, Action<string> before = null)
	{
		Play.Boot(before);
		Play.Do("click \"Title Screen\"", "wait 2");
		// Chests and set progress are set after leaving the title screen and before clicking
		// Gacha, so the draw screen opens with them already in place.
		InventoryManager.GetInstance().AddItem(TileId.Token, tokens);
		GachaManager.GetInstance().SetCharmsCollected("Charm_Ghost", ghost);
		GachaManager.GetInstance().SetCharmsCollected("Charm_Pumpkin", pumpkin);
		Play.Do("click Gacha", "wait 1.2");
	}

	// The shipped chest catalogue with one text replaced, placed in the data folder, which the game reads first.
	static Action<string> Catalogue(string text, string replacement)
	{
		// The shipped file is read once, when Catalogue is called; the returned action writes the
		// edited copy into whatever data folder it is handed.
		string shipped = File.ReadAllText(Path.Combine(EngineHost.ResourcesRoot, "Resources", "Game", "MysteryBox.txt"));
		// string.Replace swaps every occurrence of text, and leaves the catalogue unchanged when
		// text does not occur.
		return data => Play.WriteResource(data, "Game/MysteryBox.txt", shipped.Replace(text, replacement));
	}

	// Opens the box on stage with the random source fixed.
	static void Open(int seed)
	{
		// Seeding just before the click makes the draw repeatable, so each test's seed always
		// yields the same prizes.
		UnityEngine.Random.InitState(seed);
		Play.Do("click \"Gacha Screen\"", "wait 2");
	}

	static MysteryBox.CharmInfo[] Shown()
	{
		ScreenGacha screen = Program.Find("Gacha Screen").GetComponent<ScreenGacha>();
		UITexture[][] sets = { screen.Prizes_Common, screen.Prizes_Special, screen.Prizes_Rare, screen.Prizes_Legendary };
		// Single requires exactly one of the four prize sets to have its first slot active; zero
		// or two active sets throw and fail the test.
		UITexture[] shown = sets.Single(s => s[0].gameObject.activeInHierarchy);
		MysteryBox.CharmInfo[] charms = GachaManager.GetInstance().GetCharms();
		// Each shown texture is mapped back to its catalogue entry by matching the texture name
		// against the charm's filename; a name with no match, or with two, throws.
		return shown.Select(t => charms.Single(c => c.filename == t.mainTexture.name)).ToArray();
	}

	[Fact]
	public void AChestOpensAndGrantsWhatWasDrawn()
	{
		ToGacha(1);
		Assert.Equal("Tap to open!", Play.Label("Tap To Open"));
		GachaManager gacha = GachaManager.GetInstance();
		InventoryManager inventory = InventoryManager.GetInstance();
		// Entries without the CHARM flag are the inventory items; their reward text is parsed as a
		// TileId name to find the item count.
		MysteryBox.CharmInfo[] items = gacha.GetCharms().Where(c => (c.type & MysteryBox.BoxAttribute.CHARM) == 0).ToArray();
		// Counts are taken before the draw, in the same order as items, so index i compares before
		// and after for the same entry.
		int[] before = items.Select(c => inventory.GetItemCount((TileId)Enum.Parse(typeof(TileId), c.reward))).ToArray();
		Open(8);
		MysteryBox.CharmInfo[] prizes = Shown();
		Assert.Equal(3, prizes.Length);
		Assert.Equal("You won: Ultra rare loot!", Play.Label("Prize Label"));
		// The single chest is spent both in the manager and in the saved Inventory.Token
		// preference.
		Assert.Equal(0, gacha.TotalTokens());
		Assert.Equal(0, PlayerPrefs.GetInt("Inventory.Token"));
		// An item drawn twice must raise its count by two; an item not drawn must leave its count
		// unchanged.
		for (int i = 0; i < items.Length; i++)
			Assert.Equal(before[i] + prizes.Count(p => p == items[i]), inventory.GetItemCount((TileId)Enum.Parse(typeof(TileId), items[i].reward)));
		foreach (string set in new[] { "Charm_Ghost", "Charm_Pumpkin" })
			Assert.Equal(prizes.Count(p => p.ID == set), gacha.GetCharmsCollected(set));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TheLastPieceOfASetUnlocksItsCharacter()
	{
		// Ghost stands at 2 of 3 and Pumpkin is complete; seed 3 draws one Ghost piece, which
		// brings Ghost to 3 and completes it.
		ToGacha(1, ghost: 2, pumpkin: 3);
		Open(3);
		Assert.Equal("Charm_Ghost", Shown().Single().ID);
		Assert.Equal(3, GachaManager.GetInstance().GetCharmsCollected("Charm_Ghost"));
		Assert.Equal("You unlocked Jade!", Play.Label("Collection Label"));
		Assert.True(CharacterManager.GetInstance().NewCharacterAvailable);
		Assert.Contains("UnlockcharJade", PlayerPrefs.GetString("Achievements"));
		Assert.Equal("Jade", Play.Label("Unlock Character/Name"));
		Assert.Equal("Ghost Charm", Play.Label("Unlock Character/Collection Name"));
		Play.Do("click \"Unlock Character/OK\"", "wait 0.5");
		Assert.Null(Program.Find("Unlock Character"));
		Assert.Equal(UIController.State.InGachaPopup, Play.State);
	}

	[Fact]
	public void TheLastPieceOfACaveSetOpensTheCave()
	{
		// This time Pumpkin is the incomplete set; completing it unlocks the Halloween world
		// instead of showing a character popup.
		ToGacha(1, ghost: 3, pumpkin: 2);
		Assert.True(WorldsInfo.Load().IsLocked("Halloween"));
		Open(3);
		Assert.Equal("Charm_Pumpkin", Shown().Single().ID);
		Assert.False(WorldsInfo.Load().IsLocked("Halloween"));
		Assert.Equal("You unlocked Halloween!", Play.Label("Collection Label"));
		Assert.Null(Program.Find("Unlock Character"));
	}

	[Fact]
	public void WithEverySetCompleteChestsGivePowerupsAndGold()
	{
		// Four chests are opened with seeds 2, 4, 6 and 8, one chest each, so all four are used up
		// by the end of the loop.
		ToGacha(4, ghost: 3, pumpkin: 3);
		for (int seed = 2; seed <= 8; seed += 2)
		{
			Open(seed);
			Assert.All(Shown(), p => Assert.True((p.type & MysteryBox.BoxAttribute.NOLIMIT) != 0));
			// Clicking the screen after a draw returns it to a box ready to open before the next
			// seed is set.
			Play.Do("click \"Gacha Screen\"", "wait 1.2");
		}
		Assert.Equal(3, GachaManager.GetInstance().GetCharmsCollected("Charm_Ghost"));
		Assert.Equal(0, GachaManager.GetInstance().TotalTokens());
		Assert.NotNull(Program.Find("Buttons/Store"));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// A set without limit that is already complete stays in the draw, and the draw has room for it.
	[Fact]
	public void ACompleteSetWithoutLimitIsStillDrawn()
	{
		// The inserted entry goes first in the charms list, with totalAvailable 1; setting 1
		// collected afterwards makes that set already complete.
		ToGacha(1, before: Catalogue("\"charms\": [", "\"charms\": [ { \"ID\": \"Charm_Lucky\", \"filename\": \"prize_charm_lucky\", " +
			"\"reward\": \"\", \"type\": 9, \"totalAvailable\": 1, \"weight\": 10 },"));
		GachaManager.GetInstance().SetCharmsCollected("Charm_Lucky", 1);
		Open(8);
		Assert.Equal(3, Shown().Length);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// Gold that counts pieces is no charm left to collect: with every set complete the chest gives items.
	[Fact]
	public void GoldWithACountDoesNotHoldTheDrawOnCharms()
	{
		// The search text includes the file's newline and tab layout, so it changes only an entry
		// of type 12 written in exactly that form, raising its totalAvailable from 0 to 5.
		ToGacha(1, ghost: 3, pumpkin: 3, before: Catalogue("\"type\": 12,\n\t\t\t\"totalAvailable\": 0", "\"type\": 12,\n\t\t\t\"totalAvailable\": 5"));
		Open(8);
		Assert.All(Shown(), p => Assert.True((p.type & MysteryBox.BoxAttribute.NOLIMIT) != 0));
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void WithoutChestsTheFreeChestSaysThereIsNoVideo()
	{
		ToGacha(0);
		// With no chests, the draw screen shows the hint text and disables the tap prompt instead
		// of offering to open.
		Assert.Equal("You have no treasure chests. Find them in the dirt!", Play.Label("No Chest Label"));
		Assert.False(Program.Find("Tap To Open").GetComponent<UILabel>().enabled);
		Play.Do("click \"Free Chest\"", "wait 0.5");
		Assert.Equal("No Video", Play.Label("Gen Popup/Title"));
		Play.Do("click \"Gen Popup/Yes\"", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Play.Do("click Done", "wait 1");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
	}

	[Fact]
	public void TheVideoScreenShowsTheChestsAndBackReturnsToTheDraw()
	{
		ToGacha(0);
		// The video screen is reached by moving the UI controller forward directly rather than by
		// clicking a button.
		UIController.GetInstance().MoveForward("video");
		Play.Do("wait 0.5");
		Assert.Equal("0", Play.Label("VideoPlayer Screen/Tokens"));
		Play.Do("click Back", "wait 0.5");
		Assert.Equal(UIController.State.InGachaPopup, Play.State);
	}

	[Fact]
	public void StatsAndOddsOpenFromTheDrawAndShowTheSets()
	{
		// Ghost is at 1 of 3 and Pumpkin at 3 of 3, and the grid lists Pumpkin first, which gives
		// the expected counts "3/3" then "1/3".
		ToGacha(0, ghost: 1, pumpkin: 3);
		Play.Do("click Stats", "wait 0.5");
		Assert.Equal(UIController.State.InStats, Play.State);
		StatContainer[] sets = Program.Find("Stats Screen/Grid").GetComponentsInChildren<StatContainer>();
		Assert.Equal(new[] { "3/3", "1/3" }, sets.Select(s => s.Count.text));
		// The first set is complete, so its lock icon must be hidden.
		Assert.False(sets[0].Lock.enabled);
		Play.Do("click Back", "wait 0.5", "click Odds", "wait 0.5");
		Assert.Equal(UIController.State.InPrizes, Play.State);
		Assert.Equal("Ghost Charm", Play.Label("Sets/Charm_Ghost/Name"));
		Play.Do("click Back", "wait 0.5");
		Assert.Equal(UIController.State.InGachaPopup, Play.State);
	}

	[Fact]
	public void SelectingACharacterSavesIt()
	{
		Play.Boot();
		// Preview 2 is the Jetpack character; the name shown carries the trademark sign, while the
		// saved ID does not.
		Play.Do("click \"Title Screen\"", "wait 2", "click Character", "wait 0.5", "click \"Character Preview\" 2", "wait 0.2");
		Assert.Equal("Jetpack™", Play.Label("Character Screen/Name"));
		Play.Do("click Select", "wait 0.2");
		Assert.Equal("Selected", Play.Label("Select/Label"));
		Assert.Equal("charJetpack", PlayerPrefs.GetString("Character"));
		Play.Do("click Back", "wait 0.5");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		// After a restart the selection is read back from preferences, and the player then carries
		// a Character_Jetpack clone as a child.
		Play.Restart();
		Play.ToFirstLevel();
		Transform player = GameController.GetInstance().GetPlayer().transform;
		Assert.Contains(player.GetComponentsInChildren<Transform>(), t => t.name == "Character_Jetpack(Clone)");
	}

	[Fact]
	public void AfterALevelWithAChestTheDrawComesBeforeTheResults()
	{
		Play.Boot();
		Play.ToFirstLevel();
		Level level = new Level();
		level.scoreThreshold = new int[] { 10, 20, 1000 };
		level.grid = new TileGrid(5, 3);
		// The middle row runs wall, player, token, end and wall, with walls above and below, so
		// holding right walks the player over the token to the end.
		TileId[] row = { TileId.Wall, TileId.Player, TileId.Token, TileId.End, TileId.Wall };
		for (int x = 0; x < 5; x++)
		{
			level.grid.SetTile(new IntVector2(x, 0), TileId.Wall);
			level.grid.SetTile(new IntVector2(x, 1), row[x]);
			level.grid.SetTile(new IntVector2(x, 2), TileId.Wall);
		}
		GameController.GetInstance().ResetLevel(level);
		Play.Do("wait 0.1", "key RightArrow down", "wait 0.6", "key RightArrow up", "wait 6");
		// Picking up a token in the level routes the end of level to the draw screen before the
		// results, with that one chest available.
		Assert.Equal(UIController.State.InGachaEndLevel, Play.State);
		Assert.Equal(1, GachaManager.GetInstance().TotalTokens());
		// Opening the box spends the chest, and Done then moves on to the completion state with
		// the results screen.
		Play.Do("wait 1.2", "click \"Gacha Screen\"", "wait 2");
		Assert.Equal(0, GachaManager.GetInstance().TotalTokens());
		Play.Do("click \"Gacha Screen/Done\"", "wait 1");
		Assert.Equal(UIController.State.InCompletion, Play.State);
		Assert.NotNull(Program.Find("Results Screen"));
	}

	[Fact]
	public void ALockedCharacterShowsItsSetAndCannotBeSelected()
	{
		Play.Boot();
		// With only 1 of 3 Ghost pieces, the character of preview 4 stays locked.
		GachaManager.GetInstance().SetCharmsCollected("Charm_Ghost", 1);
		Play.Do("click \"Title Screen\"", "wait 2", "click Character", "wait 0.5", "click \"Character Preview\" 4", "wait 0.2");
		Assert.Equal("Jade™", Play.Label("Character Screen/Name"));
		Assert.Equal("1/3", Play.Label("Collection/Count"));
		// A locked character offers no Select button, and the saved character remains charCrystal.
		Assert.Null(Program.Find("Character Screen/Select"));
		Assert.Equal("charCrystal", CharacterManager.GetInstance().CharacterID);
	}
}
