// Stand-in for the Player2 SDK's NPC component, written for this project. The SDK's AI chat service
// is not on these machines: messages are logged and kept for the host to read, and no reply is made up.
using System.Collections.Generic;
using UnityEngine;

namespace player2_sdk
{
    public class Player2Npc : MonoBehaviour
    {
        public List<string> sentMessages { get; } = new List<string>();

        public void SendMessageToNpc(string message)
        {
            Debug.Log("Player2Npc <- " + message);
            sentMessages.Add(message);
        }
    }
}
