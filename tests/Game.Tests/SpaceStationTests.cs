using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// The space station in the space level: built from its module prefabs at the start, joined
// with fixed joints, the same for the same seed; a hazard strikes it after a while; its system
// failures set modules on fire one after another, blow them up and detach them.
public class SpaceStationTests
{
	static List<SpaceStationModule> Modules()
	{
		return ConstructSpaceStation.SpaceStationContainer.GetComponentsInChildren<SpaceStationModule>().ToList();
	}

	static string Describe()
	{
		return string.Join("\n", Modules().Select(m => m.name + " " + m.transform.position.ToString("F1") + " " + m.transform.forward.ToString("F1")));
	}

	// The modules whose joints lead to this one.
	static List<SpaceStationModule> JointParents(SpaceStationModule module)
	{
		Rigidbody body = module.GetComponent<Rigidbody>();
		return Modules().Where(m => m.GetComponents<FixedJoint>().Any(j => j.connectedBody == body)).ToList();
	}

	// The space level, loaded as the menu launches it, from the frame its station is built; calm,
	// without the hazard that would strike it later.
	static string Launch(int seed, bool calm = true)
	{
		TestWorld.Reset();
		Random.InitState(seed);
		string log = LevelWorld.Log(() =>
		{
			LevelWorld.LaunchLocal(new AvatarSettings(0, "Rook") { planetName = "Debug_Space" });
			Assert.True(LevelWorld.RunUntil(() => ConstructSpaceStation.SpaceStationContainer != null && Modules().Count > 0, 30f));
			if (calm) Object.Destroy(Object.FindObjectOfType<SpaceStationHazards>());
		});
		Assert.DoesNotContain("Exception", log);
		return Describe();
	}

	[Fact]
	public void TheStationIsBuiltFromItsModulesTheSameForTheSameSeed()
	{
		string station = Launch(3);
		Assert.NotEqual(station, Launch(4));
		Assert.Equal(station, Launch(3, false));
		float start = Time.time;

		// The pipeline runs straight from the cockpit, whose front door is at the start, to the
		// engine: 7 to 10 modules between them, one or two of them junctions.
		var builder = Object.FindObjectOfType<ConstructSpaceStation>();
		List<SpaceStationModule> modules = Modules();
		List<SpaceStationModule> pipeline = modules.Where(m => m.transform.forward == Vector3.forward && m.transform.position.x == builder.startPosition.x).ToList();
		Assert.Equal("Cockpit(Clone)", pipeline[0].name);
		Assert.Equal(builder.startPosition, pipeline[0].transform.position - new Vector3(0f, 0f, 4f));
		Assert.Equal("Engine(Clone)", pipeline[pipeline.Count - 1].name);
		Assert.InRange(pipeline.Count - 2, 7, 10);
		List<SpaceStationModule> junctions = pipeline.Where(m => m.isPivotModule).ToList();
		Assert.InRange(junctions.Count, 1, 2);
		Vector3 centre = Vector3.zero;
		foreach (SpaceStationModule m in pipeline) centre += m.transform.position;
		Assert.True(Vector3.Distance(centre / pipeline.Count, ConstructSpaceStation.SpaceStationCenterPivot) < 0.01f);

		// Every module but the cockpit hangs on one joint from the module before it.
		Assert.Empty(JointParents(pipeline[0]));
		Assert.All(modules.Skip(1), m => Assert.Single(JointParents(m)));
		Assert.Equal(modules.Count - 1, modules.Sum(m => m.GetComponents<FixedJoint>().Length));

		// A junction's branches leave by its side doors, mirrored: the same modules on each side,
		// ending in an end module, three to five long.
		foreach (SpaceStationModule junction in junctions)
		{
			List<SpaceStationModule> right = Branch(junction, Vector3.right), left = Branch(junction, Vector3.left);
			Assert.Equal(right.Select(m => m.name), left.Select(m => m.name));
			Assert.InRange(right.Count, 3, 5);
			Assert.True(right[right.Count - 1].isEndModule);
		}

		// 10 to 20 s after the start a hazard strikes: system failures or a meteor shower.
		Assert.True(LevelWorld.RunUntil(() => Object.FindObjectOfType<SystemFailuresManager>() != null || Object.FindObjectOfType<MeteorShower>() != null, 20f));
		Assert.InRange(Time.time - start, 9.9f, 20.1f);
	}

	// The chain of modules that leaves the junction facing the direction.
	static List<SpaceStationModule> Branch(SpaceStationModule junction, Vector3 direction)
	{
		var chain = new List<SpaceStationModule>();
		SpaceStationModule next = junction;
		while (true)
		{
			SpaceStationModule parent = next;
			next = Modules().FirstOrDefault(m => m.transform.forward == direction && JointParents(m).Contains(parent));
			if (next == null) return chain;
			chain.Add(next);
		}
	}

	// What the system failures did, module by module: when its fire started and when it went.
	class Failure
	{
		public float fire = -1f, gone = -1f;
	}

	static Dictionary<SpaceStationModule, Failure> RunFailures(float seconds)
	{
		var failures = new Dictionary<SpaceStationModule, Failure>();
		Object.Instantiate(Resources.Load<GameObject>("SpaceStation/SystemFailures"));
		List<SpaceStationModule> modules = Modules();
		for (float t = 0f; t < seconds; t += StandIn.FrameTime)
		{
			foreach (FXHelper fire in Object.FindObjectsOfType<FXHelper>())
			{
				SpaceStationModule burning = fire.target != null ? fire.target.GetComponent<SpaceStationModule>() : null;
				if (burning != null && !failures.ContainsKey(burning))
					failures[burning] = new Failure { fire = Time.time };
			}
			foreach (var pair in failures)
				if (pair.Key == null && pair.Value.gone < 0f) pair.Value.gone = Time.time;
			StandIn.Step(StandIn.FrameTime);
		}
		return failures;
	}

	[Fact]
	public void SystemFailuresBurnBlowUpAndDetachTwoToFourModulesInTurn()
	{
		Launch(5);
		int before = Modules().Count;
		Dictionary<SpaceStationModule, Failure> failures = RunFailures(20f);

		Assert.InRange(failures.Count, 2, 4);
		List<Failure> inTurn = failures.Values.OrderBy(f => f.fire).ToList();
		for (int i = 1; i < inTurn.Count; i++)
			Assert.InRange(inTurn[i].fire - inTurn[i - 1].fire, 0.49f, 3.01f);
		Assert.All(inTurn, f => Assert.InRange(f.gone - f.fire, 1.99f, 5.05f));
		Assert.Equal(before - failures.Count, Modules().Count);
		// No joint is left leading to a module that blew up; the modules that hung on one are
		// adrift, with no joint to them at all.
		Assert.All(Modules(), m => Assert.All(m.GetComponents<FixedJoint>(), j => Assert.True(j.connectedBody != null)));
		Assert.Null(Object.FindObjectOfType<SystemFailuresManager>());
		Assert.Empty(Object.FindObjectsOfType<FXHelper>());
	}

	[Fact]
	public void AStationWithFewerModulesThanTheFailuresAskForStillFails()
	{
		Launch(5);
		List<SpaceStationModule> modules = Modules();
		foreach (SpaceStationModule m in modules.Skip(1)) Object.Destroy(m.gameObject);
		StandIn.Step(StandIn.FrameTime);

		string log = LevelWorld.Log(() =>
		{
			Dictionary<SpaceStationModule, Failure> failures = RunFailures(10f);
			Assert.Equal(new[] { modules[0] }, failures.Keys);
		});
		Assert.Empty(Modules());
		Assert.Null(Object.FindObjectOfType<SystemFailuresManager>());
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void AMeteorShowerAimedAtTheStationBurnsAndBreaksTheModulesItHits()
	{
		Launch(5);
		int before = Modules().Count;
		Object.Instantiate(Resources.Load<GameObject>("SpaceStation/MeteorShower"));
		List<Meteorite> meteorites = AroundWorld.Collect<Meteorite>(2f);
		List<FXHelper> fires = AroundWorld.Collect<FXHelper>(6f);

		// Four meteorites every 0.15 s for a second, flying in parallel at the station's middle;
		// a module takes three hits (burning after the second) and blows up.
		Assert.InRange(meteorites.Count, 24, 32);
		Assert.True(Modules().Count < before);
		Assert.NotEmpty(fires);
		Assert.Null(Object.FindObjectOfType<MeteorShower>());
	}
}
