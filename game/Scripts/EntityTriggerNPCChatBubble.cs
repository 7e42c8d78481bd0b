/*
 * Plays a timed script of NPC speech bubbles while the player is inside the trigger. Start sorts
 * the lines by timeStart and creates a bubble pool sized to the number of lines. Entering starts
 * the script clock. Each Update advances it, retires bubbles whose timeEnd has passed, starts the
 * next line when its timeStart is reached, and stops after the last line's end. Leaving stops at
 * once and returns every bubble to the pool.
 */
using UnityEngine;

/// <summary>
///  EntityTriggerNPCChatBubble
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTriggerNPCChatBubble")]
public class EntityTriggerNPCChatBubble : EntityTrigger
{
	/// <summary>
	/// One scripted line: its display window in seconds since the player entered, a key for the
	/// NPCDialogs language table, and the Transform where the bubble appears.
	/// </summary>
	[System.Serializable]
	public class NPCChatBubbleLine
	{
		public float timeStart;
		public float timeEnd;
		public string textKey;
		public Transform transform;
	}

    // Public Fields:

	public NPCChatBubbleLine[] lines;
	public WorldChatBubble chatBubblePrefab;
    
    
    // Private Fields:

    private ListReusabeObjects<WorldChatBubble> chatBubbles;
	
	/// <summary>
	/// Seconds elapsed since the script started.
	/// </summary>
	private float chatTimeIndex;
	/// <summary>
	/// Index of the last line started, or -1 if none has started yet.
	/// </summary>
	private int chatLineIndex = -1;
	private bool displayingChat;


    // Private Methods:

    int Compare(NPCChatBubbleLine a, NPCChatBubbleLine b)
   {
       // Orders lines by ascending timeStart.
       if (a.timeStart < b.timeStart)
       {
           return -1;
       }

       return 1;
   }
	
	void Start()
	{
        // The pool holds one bubble per line and builds new ones with
        // CreateNewNPCWorldChatBubbleInstance.
        chatBubbles = new ListReusabeObjects<WorldChatBubble>(lines.Length, CreateNewNPCWorldChatBubbleInstance);

        // Sorting is required because Update starts lines strictly in index order.
        System.Array.Sort(this.lines, Compare);

        if (this.collider == null || !this.collider.isTrigger)
            Debug.LogError("Error: Objects with the script 'EntityTriggerNPCChatBubble' require a trigger collider to be attached.");
	}

    /// <summary>
    /// Clones the prefab as a child of this object, on the same layer and with zero local offset.
    /// StartChatLine later moves it to the line's position.
    /// </summary>
    public WorldChatBubble CreateNewNPCWorldChatBubbleInstance()
    {
        WorldChatBubble chatBubble = null;
       
        GameObject parentObject = GameObject.Instantiate(this.chatBubblePrefab.gameObject) as GameObject;
        
        chatBubble = parentObject.GetComponent<WorldChatBubble>();
        
        parentObject.gameObject.layer = this.gameObject.layer;
        parentObject.transform.parent = this.transform;
        parentObject.transform.localPosition = Vector3.zero;
        parentObject.transform.localRotation = Quaternion.identity;
        parentObject.transform.localScale = Vector3.one;

        return chatBubble;
    }
	
	bool AgentCanTrigger(Agent a)
	{
		if(a == null)
		{
            return false;
		}

		if(a.agentType != Agent.AgentType.Player)
		{
			return false;
		}
		
		return true;
	}

	void StartChatLine(int lineIx)
	{
        // Takes a bubble from the pool, shows the localized text and records lineIx so Update can
        // look up the line's end time.
        WorldChatBubble bubble = chatBubbles.NewReusableObject();
        bubble.gameObject.SetActive(true);
		bubble.Display(Language.Get(lines[lineIx].textKey, "NPCDialogs"));
        bubble.lineIx = lineIx;
		bubble.transform.position = lines[lineIx].transform.position;
	}
	
	/// <summary>
	/// Clears and hides the bubble. Returning it to the pool is left to the caller.
	/// </summary>
	void EndChatLine(WorldChatBubble bubble)
	{
		bubble.bubbleText.Text = string.Empty;
        bubble.lineIx = -1;

        bubble.gameObject.SetActive(false);
	}
	
	void Update()
	{
        if (!displayingChat)
            return;

		chatTimeIndex += Time.deltaTime;

        for (int i = 0; i < chatBubbles.ActiveObjectsCount; ++i)
        {
            WorldChatBubble bubble = chatBubbles.GetActiveObjectAtIndex(i);

            if (bubble == null)
                continue;

            // Example: a bubble for a line ending at 4.0 is retired on the first frame where the
            // clock reaches 4.0.
            if (chatTimeIndex >= lines[bubble.lineIx].timeEnd)
            {
                chatBubbles.RetireActiveObjectAtIndex(i);

                EndChatLine(bubble);
            }
        }

        if (chatLineIndex < lines.Length - 1)
        {	
            if (chatTimeIndex >= lines[chatLineIndex + 1].timeStart)
			{
				StartChatLine(chatLineIndex + 1);
                chatLineIndex++;
			}
        }
        else if (chatTimeIndex >= lines[lines.Length - 1].timeEnd)
        {
            // The script ends once every line has started and the last line's end time has passed.
            // State is reset for the next entry.
            chatTimeIndex = 0f;
            chatLineIndex = -1;
            displayingChat = false;
        }
	}
	
	public void OnTriggerEnter(Collider other)
	{
        if (!on)
            return;

		Agent agent = other.GetComponent<Agent>();
		
		if(AgentCanTrigger(agent))
		{
            // Entering restarts the script from time zero.
            displayingChat = true;
            chatTimeIndex = 0f;
            chatLineIndex = -1;
		}
	}

	public void OnTriggerExit(Collider other)
	{
		// There is no on check, so leaving always stops the chat and clears the bubbles.
		Agent agent = other.GetComponent<Agent>();
		
		if(AgentCanTrigger(agent))
		{
			displayingChat = false;
            chatTimeIndex = 0f;
            chatLineIndex = -1;

            for (int i = 0; i < chatBubbles.ActiveObjectsCount; ++i)
            {
                WorldChatBubble bubble = chatBubbles.GetActiveObjectAtIndex(i);

                if (bubble == null)
                    continue;

                EndChatLine(bubble);
            }

            // After each active bubble is hidden, the pool takes all of them back.
            chatBubbles.RetireAllObjects();
		}
	}
}
