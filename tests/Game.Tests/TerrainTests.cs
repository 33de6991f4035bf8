using UnityEngine;
using Xunit;

// An impact craters the level's terrain and paints its damage texture; what building
// placement reads (the deformer's heights, rays onto the ground) follows the crater.
public class TerrainTests
{
	[Fact]
	public void ACapsuleLandingCratersTheGroundThatPlacementThenReads()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		Terrain terrain = Object.FindObjectOfType<Terrain>();
		TerrainDeformer deformer = TerrainDeformer.Me;
		Assert.Same(deformer, terrain.GetComponent<TerrainDeformer>());
		Vector3 point = Player.Transform.position + new Vector3(0f, 0f, 40f);
		Assert.Equal(new Vector2(0f, 0f), deformer.GetMinMaxHeights(point, 10f));

		// A drop capsule falling nose down onto the point.
		var capsule = new GameObject("Capsule");
		capsule.transform.position = point + Vector3.up * 60f;
		capsule.transform.rotation = Quaternion.Euler(180f, 0f, 0f);
		var body = capsule.AddComponent<Rigidbody>();
		body.isKinematic = true;
		var nose = capsule.AddComponent<SphereCollider>();
		nose.isTrigger = true;
		var controller = capsule.AddComponent<VehicleCapsuleController>();
		controller.rb = body;
		controller.collisionObject = capsule.AddComponent<BoxCollider>();
		controller.interiorCollider = capsule.AddComponent<CapsuleCollider>();
		controller.destructionPoint = capsule.transform;
		Assert.True(LevelWorld.RunUntil(() => !nose.enabled, 2f));
		StandIn.Step(StandIn.FrameTime);

		// A crater about a metre deep at the point, 10 m across; the ground 10 m away is untouched.
		Vector3 bottom = deformer.GetTerrainPosition(point);
		Assert.InRange(bottom.y, -1.01f, -0.9f);
		Assert.Equal(0f, deformer.GetTerrainPosition(point + new Vector3(10f, 0f, 0f)).y, 3);
		Vector2 limits = deformer.GetMinMaxHeights(point, 10f);
		Assert.InRange(limits.x, -1.01f, -0.9f);
		Assert.Equal(0f, limits.y, 3);
		RaycastHit hit;
		Assert.True(Physics.Raycast(point + Vector3.up * 10f, Vector3.down, out hit, 100f, 1 << LevelScenes.GroundLayer));
		Assert.InRange(hit.point.y, -1.01f, -0.05f);

		// The damage texture covers 100 m around the point (the crater's size times the capsule's
		// texture size), and only that.
		float[,,] near = Paint(terrain, point + new Vector3(40f, 0f, 0f));
		Assert.Equal(new[] { 0f, 1f }, new[] { near[0, 0, 0], near[0, 0, 1] });
		float[,,] far = Paint(terrain, point + new Vector3(70f, 0f, 0f));
		Assert.Equal(new[] { 1f, 0f }, new[] { far[0, 0, 0], far[0, 0, 1] });
		Assert.DoesNotContain("Exception", log);
	}

	// A crater 1 m inside the terrain's corner is dug and painted where it overlaps the terrain.
	[Fact]
	public void ACraterAtTheTerrainsCornerIsMade()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		Terrain terrain = Object.FindObjectOfType<Terrain>();
		Vector3 corner = terrain.transform.position + new Vector3(1f, 0f, 1f);

		TerrainDeformer.Me.DestroyTerrain(corner, 10f, 10f);

		Assert.InRange(TerrainDeformer.Me.GetTerrainPosition(corner + new Vector3(4f, 0f, 4f)).y, -1.01f, -0.9f);
		Assert.Equal(1f, Paint(terrain, corner)[0, 0, 1]);
		Assert.DoesNotContain("Exception", log);
	}

	static float[,,] Paint(Terrain terrain, Vector3 world)
	{
		TerrainData data = terrain.terrainData;
		Vector3 local = world - terrain.transform.position;
		int x = (int)(local.x / data.size.x * data.alphamapWidth);
		int y = (int)(local.z / data.size.z * data.alphamapHeight);
		return data.GetAlphamaps(x, y, 1, 1);
	}
}
