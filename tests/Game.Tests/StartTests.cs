/*
 * Checks a fresh boot, the manager singletons, the tap from the title to world select and the Back
 * key on popups. Each test starts with Play.Boot, drives the game through Play.Do clicks, keys and
 * waits, then reads state through Play, Program.Find and the singletons.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void BootReachesTheTitleScreen()
	{
		Play.Boot();
		Assert.Equal(UIController.State.InTitle, Play.State);
		Assert.NotNull(Program.Find("Title Screen"));
		// The scrim is fully transparent once the boot ends.
		Assert.Equal(0f, GameObject.Find("Scrim").GetComponent<UISprite>().alpha);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	// A manager waking a second time, as a scene loaded again would wake it, destroys itself; the first one stays
	// and the game goes on through it.
	[Fact]
	public void ASecondManagerDestroysItselfAndTheFirstStays()
	{
		Play.Boot();
		// A function, so the instances can be read again after the duplicates wake and compared
		// with the first ones.
		System.Func<Object[]> managers = () => new Object[] { Controller.GetInstance(), GameController.GetInstance(), UIController.GetInstance(),
			CharacterManager.GetInstance(), GachaManager.GetInstance(), VFXPoolManager.GetInstance(), BubbleManager.GetInstance() };
		Object[] first = managers();
		GameObject second = new GameObject("Second");
		foreach (Object manager in first) second.AddComponent(manager.GetType());
		Play.Do("wait 0.1");
		// Unity's bool conversion makes a destroyed object count as false, so this passes once the
		// duplicate managers have destroyed their GameObject.
		Assert.False(second);
		Assert.Equal(first, managers());
		Play.Do("click \"Title Screen\"", "wait 2");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		Assert.Equal(0, EngineHost.ExceptionCount);
	}

	[Fact]
	public void TapGoesToWorldSelectWithOnePanelPerCaveThatIsNotDevOnly()
	{
		Play.Boot();
		Play.Do("click \"Title Screen\"", "wait 2");
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
		// Dev-only caves get no panel.
		int caves = WorldsInfo.Load().caves.Count(c => !CaveInfo.IsDevOnly(c.type));
		Assert.Equal(caves, Object.FindObjectsOfType(typeof(WorldPanel)).Length);
		// A fresh save has no stars, so the label reads 0 out of all available stars.
		Assert.Equal("0/" + Controller.GetInstance().StarsAvailable, Play.Label("Star Count"));
	}

	[Fact]
	public void BackOnTheTitleOpensTheExitPopupAndNoClosesIt()
	{
		Play.Boot();
		Play.Do("key Escape down", "key Escape up", "wait 0.5");
		Assert.NotNull(Program.Find("Gen Popup"));
		Play.Do("click No", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Assert.False(Application.QuitRequested);
		Assert.Equal(UIController.State.InTitle, Play.State);
	}

	[Fact]
	public void BackClosesOnlyThePopupOnTop()
	{
		Play.Boot();
		// Panel 2 opens WorldInfo; Escape closes only that popup and leaves world select open.
		Play.Do("click \"Title Screen\"", "wait 2", "click \"Grid/World Container\" 2", "wait 1");
		Assert.NotNull(Program.Find("WorldInfo"));
		Play.Do("key Escape down", "key Escape up", "wait 2");
		Assert.Null(Program.Find("WorldInfo"));
		Assert.Equal(UIController.State.InWorldSelect, Play.State);
	}

	// Back on a popup with one button answers that button.
	[Fact]
	public void BackOnAOneButtonPopupAnswersItsButton()
	{
		Play.Boot();
		bool? answer = null;
		// The popup has only an OK button, no second one; Back answers that button, and the
		// callback gets true.
		UIController.GetInstance().LoadPopup("STR_TRANSACTION", "STR_PURCHASE_SUCCESSFUL", "STR_OK", null, v => answer = v);
		Play.Do("wait 0.5", "key Escape down", "key Escape up", "wait 0.5");
		Assert.Null(Program.Find("Gen Popup"));
		Assert.True(answer);
	}
}
