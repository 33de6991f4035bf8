using UnityEngine;
using Xunit;

// A crab that walks into the open cage is caged and tamed; "Mount" puts the player on it,
// the move input walks it, Sprint runs it, and Activate puts the player back on foot.
public class TamingTests
{
	// The crab's speed over the ground along its path, over the given time.
	static float Speed(Component crab, float seconds)
	{
		float walked = 0f;
		Vector3 last = crab.transform.position;
		for (float t = 0f; t < seconds; t += StandIn.FrameTime)
		{
			StandIn.Step(StandIn.FrameTime);
			walked += CreatureWorld.Flat(crab.transform.position, last);
			last = crab.transform.position;
		}
		return walked / seconds;
	}

	static MenuOption Option(IInteractable target)
	{
		return Assert.Single(target.interactOptions);
	}

	[Fact]
	public void ACrabLuredIntoTheCageIsTamedAndRidden()
	{
		TestWorld.Reset();
		CreatureWorld.Launch();
		var cage = Object.FindObjectOfType<CreatureCage>();
		Assert.Equal("Activate Cage", Option(cage).menuName);
		CreatureWorld.Teleport(cage.transform.position + new Vector3(0f, 0f, 40f));
		LandCreatureBrain crab = CreatureWorld.Spawn(cage.transform.position + new Vector3(0f, 0f, -20f), Player.GameObject);
		AttackableSegment body = CreatureWorld.Segment(crab, "Body");
		Assert.Null(body.interactableComponent);
		Assert.Equal(Relationship.ENEMY, body.hudRelationship);

		// Hunting the player, it walks over the cage, which shuts on it.
		Assert.True(LevelWorld.RunUntil(() => crab.cage != null, 15f));
		Assert.Same(cage, crab.cage);
		Assert.True(crab.isTamed);
		Assert.Equal("Deactivate Cage", Option(cage).menuName);
		StandIn.Run(2f);
		Assert.Equal(LandCreatureBrain.EBehaviourState.IDLE, crab.eBehaviourState);
		Assert.Equal(Relationship.FRIENDLY, body.hudRelationship);
		// A tamed crab does not turn on a player who shoots it.
		CreatureWorld.Shoot(body, 1);
		Assert.Equal(LandCreatureBrain.EBehaviourState.IDLE, crab.eBehaviourState);

		CreatureWorld.Teleport(crab.transform.position + new Vector3(3f, 0f, 0f));
		MenuOption mount = Option(body.interactableComponent);
		Assert.Equal("Mount", mount.menuName);
		body.interactableComponent.messageObject.SendMessage(mount.msgName);
		StandIn.Run(0.5f);
		Assert.Equal(VehicleState.MountedCreature, Player.VehicleState);
		Assert.Same(crab.mountTransform, Player.Transform.parent);
		Assert.Empty(body.interactableComponent.interactOptions);

		Assert.Equal(0f, Speed(crab, 2f), 2);
		StandIn.SetAxis("Move Vertical", 1f);
		float walk = Speed(crab, 3f);
		StandIn.SetButton("Sprint", true);
		float run = Speed(crab, 3f);
		StandIn.SetButton("Sprint", false);
		StandIn.SetAxis("Move Vertical", 0f);
		Assert.InRange(walk, 2.5f, 5f);
		Assert.InRange(run, 7f, 10f);
		Assert.InRange(Vector3.Distance(Player.Transform.position, crab.mountTransform.position), 0f, 0.1f);

		StandIn.Run(2f);
		StandIn.SetButton("Activate", true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetButton("Activate", false);
		StandIn.Run(0.5f);
		Assert.Equal(VehicleState.ON_FOOT, Player.VehicleState);
		Assert.Same(World.PlayerParent, Player.Transform.parent);
		Assert.InRange(CreatureWorld.Flat(Player.Transform.position, crab.transform.position), 2f, 4f);
		Assert.Equal("Mount", Option(body.interactableComponent).menuName);

		// Mounting opened the cage, and it stays open once its crab has been ridden away; looked
		// at, it offers to shut, and it cages the next crab that walks over it.
		Assert.Equal("Activate Cage", Option(cage).menuName);
		CreatureWorld.Teleport(cage.transform.position - new Vector3(0f, 0f, 2.5f));
		CombatWorld.AimAt(cage.GetComponent<Collider>());
		StandIn.Run(0.6f);
		Assert.Equal("Creature Cage", PlayerTargetHUDDisplay.Me.textName.text);
		Assert.Equal("[F] Activate Cage", PlayerGUI.Me.actionMessage.text);
		CreatureWorld.Teleport(cage.transform.position + new Vector3(0f, 0f, 40f));
		LandCreatureBrain second = CreatureWorld.Spawn(cage.transform.position + new Vector3(0f, 0f, -20f), Player.GameObject);
		Assert.True(LevelWorld.RunUntil(() => second.cage != null, 15f));
		Assert.True(second.isTamed);

		// F opens the cage on it, and the crab standing in it is not caged again, also once F has
		// shut and opened the cage again.
		Assert.Equal("Deactivate Cage", Option(cage).menuName);
		CreatureWorld.Teleport(cage.transform.position - new Vector3(0f, 0f, 2.5f));
		CombatWorld.AimAt(cage.GetComponent<Collider>());
		StandIn.Run(0.6f);
		Assert.Equal("[F] Deactivate Cage", PlayerGUI.Me.actionMessage.text);
		CombatWorld.Press(KeyCode.F);
		StandIn.Run(1f);
		Assert.Equal("Activate Cage", Option(cage).menuName);
		CombatWorld.Press(KeyCode.F);
		Assert.Equal("Deactivate Cage", Option(cage).menuName);
		CombatWorld.Press(KeyCode.F);
		StandIn.Run(1f);
		Assert.Equal("Activate Cage", Option(cage).menuName);
	}
}
