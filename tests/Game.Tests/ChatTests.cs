using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// Return opens the chat field, a typed line goes to the room and the panel shows the last
// five lines, newest first.
public class ChatTests
{
	static void Return()
	{
		StandIn.SetKey(KeyCode.Return, true);
		StandIn.Step(StandIn.FrameTime);
		StandIn.SetKey(KeyCode.Return, false);
		StandIn.Step(StandIn.FrameTime);
	}

	[Fact]
	public void ReturnSendsTheTypedLineAndThePanelKeepsTheLastFiveNewestFirst()
	{
		MenuWorld.Reset();
		using (new MenuWorld.Server("0.976"))
		{
			PlayerWorld.SpawnOnline();
			string me = PhotonNetwork.playerName;
			Assert.False(string.IsNullOrEmpty(me));
			ChatPanel chat = ChatPanel.Me;
			Assert.Equal(string.Empty, chat.Text_Chat.text);

			// Return focuses the field; while typing the player does not walk.
			Return();
			Assert.True(ChatPanel.IsChatActive);
			Assert.Same(chat.InputField_Chat.gameObject, EventSystem.current.currentSelectedGameObject);
			Vector3 before = Player.Transform.position;
			StandIn.SetAxis("Move Vertical", 1f);
			StandIn.Run(1f);
			StandIn.SetAxis("Move Vertical", 0f);
			Assert.Equal(0f, PlayerWorld.Flat(before, Player.Transform.position), 2);

			chat.InputField_Chat.text = "hello";
			Return();
			Assert.False(ChatPanel.IsChatActive);
			Assert.Equal(me + ": hello\n", chat.Text_Chat.text);

			// An empty line sends nothing.
			Return();
			Return();
			Assert.Equal(me + ": hello\n", chat.Text_Chat.text);

			// Another player in the room speaks through the same call.
			PhotonPlayer zed = PhotonStandIn.Join("Zed", PhotonNetwork.room.name);
			PhotonStandIn.RPC(zed, ChatManager.Me.photonView, ChatManager.ChatRPC, "hi");
			Assert.Equal("Zed: hi\n" + me + ": hello\n", chat.Text_Chat.text);

			for (int i = 1; i <= 4; i++)
			{
				Return();
				chat.InputField_Chat.text = "line " + i;
				Return();
			}
			Assert.Equal(me + ": line 4\n" + me + ": line 3\n" + me + ": line 2\n" + me + ": line 1\nZed: hi\n", chat.Text_Chat.text);
		}
	}
}
