using UnityEngine;
using Xunit;
using static InventoryWorld;

// The host's typed commands reach the controls a player uses: a key name that is also an action of
// the input map presses the action, a call names the button it clicks, a drag goes from one named
// UI object onto another.
public class TypedCommandTests
{
	[Fact]
	public void PressMenuAndPressPauseOpenTheCharacterAndPauseMenus()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		TestWorld.Command("press Menu");
		StandIn.Run(2f);
		Assert.True(PlayerGUI.Me.characterMenu.activeSelf);
		TestWorld.Command("press Menu");
		StandIn.Run(2f);
		TestWorld.Command("press Pause");
		StandIn.Run(2f);
		Assert.False(PlayerGUI.Me.characterMenu.activeSelf);
		Assert.True(PlayerGUI.Me.playerMenu.activeSelf);
	}

	[Fact]
	public void ACallNamesTheButtonItClicks()
	{
		TestWorld.Reset();
		BuildWorld.Play();
		BuildWorld.Give("Iron", 4);
		TestWorld.Command("press Menu");
		StandIn.Run(2f);
		TestWorld.Command("call BuildTab.Activate@StructuresTab");
		TestWorld.Command("call UIBuildHint.ActivateBuildObject@Structures/BuildButton(Clone)#2");
		StandIn.Run(1f);
		Assert.Equal(InputState.BUILD_OBJECT, Player.InputState);
		Assert.Equal("Habitat", PlayerBuildManager.Me.buildObject);
	}

	[Fact]
	public void ADragMergesTwoBackpackStacks()
	{
		TestWorld.Reset();
		Play();
		BuildWorld.Give("Apple", 2);
		TestWorld.Command("call InventoryItem.SplitItem@Backpack/Slot1");
		Assert.Equal("Apple 1, Apple 1", Show(Backpack));
		TestWorld.Command("drag Backpack/Slot2 Backpack/Slot1");
		Assert.Equal("Apple 2", Show(Backpack));
	}
}
