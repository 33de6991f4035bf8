/*
 * Keeps a room-wide chat log in which each client builds its own copy. SendChat calls the Chat RPC
 * on all targets, including the sender. Each receiver prefixes the sender's name, appends the line
 * and pushes the newest lines to ChatPanel.
 */
using Photon;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class ChatManager : Photon.MonoBehaviour {
    public static readonly string ChatRPC = "Chat";
    public static ChatManager Me;
    public List<string> messages = new List<string>();
    public int lines = 5;

    private void Awake()
    {
        Me = this;
    }

    private void UpdateChat()
    {
        string newChatDialog = string.Empty;
        for (int i = messages.Count - 1; i >= messages.Count - lines && i >= 0; i--)
        {
            newChatDialog = newChatDialog + messages[i] + "\n";
            
        }

        ChatPanel.Me.UpdateChatDialog(newChatDialog);
    }

    public void SendChat(string newMsg)
    {
        photonView.RPC(ChatRPC, PhotonTargets.All, newMsg);
    }

    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
    }

    #region PUN RPC

    [PunRPC]
    public void Chat(string newLine, PhotonMessageInfo mi)
    {
        string senderNameString = "anonymous";

        if (mi != null && mi.sender != null)
        {
            if (!string.IsNullOrEmpty(mi.sender.name))
                senderNameString = mi.sender.name;
            else
            {
                senderNameString = "player " + mi.sender.ID;
            }
        }

        messages.Add(senderNameString + ": " + newLine);

        UpdateChat();
    }
    #endregion
}
