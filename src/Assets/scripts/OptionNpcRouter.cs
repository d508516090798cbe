/*
 * Finds an NPC by string id in an inspector-filled list and sends it a message; unknown ids are
 * dropped silently.
 */
using UnityEngine;
using player2_sdk;
using System.Collections.Generic;

public class OptionNpcRouter : MonoBehaviour
{
    public static OptionNpcRouter Instance;

    public List<NpcEntry> npcList;

    void Awake()
    {
        Instance = this;
    }

    public void SendToNpc(string npcId, string message)
    {
        // List.Find returns the first match, so duplicate ids always route to the earliest entry.
        NpcEntry entry = npcList.Find(n => n.npcId == npcId);
        if (entry != null)
        {
            entry.npc.SendMessageToNpc(message);
        }
    }

    [System.Serializable]
    public class NpcEntry
    {
        public string npcId;
        public Player2Npc npc;
    }
}
