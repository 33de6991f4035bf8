using System.IO;
using UnityEngine;
using Xunit;

// The level's debug tools: F12 shows and hides the debug overlay with the frame rate, the
// screenshot key writes PNG files under the data path, and the cheat keys do nothing unless God's
// cheat flag is set, which the sign-in stand-in's user never has.
public class DebugToolsTests
{
	[Fact]
	public void F12TogglesTheOverlayAndTheScreenshotKeyWritesPngs()
	{
		TestWorld.Reset();
		string log = AroundWorld.Launch();
		DebugUIManager debug = DebugUIManager.Me;
		Canvas overlay = debug.GetComponent<Canvas>();
		Assert.False(overlay.enabled);
		Assert.False(debug.m_debugCamera.enabled);
		AroundWorld.Press(KeyCode.F12);
		Assert.True(overlay.enabled);
		Assert.True(debug.m_debugCamera.enabled);
		StandIn.Run(1f);
		Assert.Equal("60.00", debug.GetComponent<FrameRate>().Display.text);
		AroundWorld.Press(KeyCode.F12);
		Assert.False(overlay.enabled);
		Assert.False(debug.m_debugCamera.enabled);

		AroundWorld.Press("Screenshot");
		AroundWorld.Press("Screenshot");
		foreach (string name in new[] { "Screenshot_0.png", "Screenshot_1.png" })
		{
			byte[] png = File.ReadAllBytes(Path.Combine(TestWorld.DataPath, name));
			Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, new[] { png[0], png[1], png[2], png[3] });
		}
		Assert.DoesNotContain("Exception", log);
	}

	static int Meteors() { return Object.FindObjectsOfType<Meteor>().Length; }

	[Fact]
	public void CheatKeysActOnlyWithTheCheatFlag()
	{
		TestWorld.Reset();
		AroundWorld.Launch();
		Assert.False(God.Cheat);

		// Right Ctrl with keypad Enter: the hazard manager's meteor shower.
		StandIn.SetKey(KeyCode.RightControl, true);
		AroundWorld.Press(KeyCode.KeypadEnter);
		StandIn.Run(1f);
		Assert.Equal(0, Meteors());

		God.Cheat = true;
		AroundWorld.Press(KeyCode.KeypadEnter);
		StandIn.Run(1f);
		Assert.True(Meteors() > 0);
	}
}
