/*
 * Shows random localized chat lines in a bubble over this object while the player is inside its
 * trigger collider. Entering starts a line and resets the timer. Update then shows a new random
 * line every chatBubbleDuration seconds, and leaving clears and hides the bubble. The bubble is
 * instantiated from the prefab on the first line with usable text, parented here and reused
 * afterwards.
 */
using UnityEngine;

[AddComponentMenu("RfM - Entities/EntityTriggerServerLinkedChatBubble")]
public class EntityTriggerServerLinkedChatBubble : EntityTrigger {

  public WorldChatBubble chatBubblePrefab;
  private WorldChatBubble chatBubbleInstance;

  public float chatBubbleDuration = 5;
  private float chatTimeIndex = 0;
  private bool displayingChat = false;

	void Start () {
		if(collider == null || !collider.isTrigger)
			Debug.LogError("Error: Objects with the script 'EntityTriggerServerLinkedChatBubble' require a trigger collider to be attached.");
	}

  /// <summary>
  /// The copy takes this object's layer and sits at its origin, with no rotation and unit scale.
  /// </summary>
  public void CreateWorldChatBubbleInstance() {
    WorldChatBubble chatbubble = null;
    GameObject gameObject;

    gameObject = (GameObject)Instantiate(chatBubblePrefab.gameObject);
    chatbubble = gameObject.GetComponent<WorldChatBubble>();

    gameObject.layer = this.gameObject.layer;
    gameObject.transform.parent = transform;
    gameObject.transform.localPosition = Vector3.zero;
    gameObject.transform.localRotation = Quaternion.identity;
    gameObject.transform.localScale = Vector3.one;

    chatBubbleInstance = chatbubble;
  }

  private bool AgentCanTrigger(Agent a) {
    if (a == null)
      return false;

    if (a.agentType == Agent.AgentType.Player)
      return true;

    return false;
  }

  private bool StartChatLine() {
    RandomChatBubbleItem item = RandomChatBubbleItemListManager.instance.GetRandomItem();
    // A null item or empty text shows nothing and leaves any existing bubble as it was.
    if (item != null && !string.IsNullOrEmpty(item.localizedTxt)) {
      if (chatBubbleInstance == null) CreateWorldChatBubbleInstance();
        
      chatBubbleInstance.gameObject.SetActive(true);
      chatBubbleInstance.Display(item.localizedTxt);
      chatBubbleInstance.transform.position = transform.position;
      return true;
    }
    return false;
  }

  private void EndChatLine() {
    chatBubbleInstance.bubbleText.Text = string.Empty;
    chatBubbleInstance.lineIx = -1;
    chatBubbleInstance.gameObject.SetActive(false);
  }

  void Update() {
    if (!displayingChat)
        return;

    // While no bubble exists because earlier tries found no text, it retries every frame without
    // advancing the timer.
    if (chatBubbleInstance == null)
    {
      StartChatLine();
      return;
    }
    else
      chatTimeIndex += Time.deltaTime;

    if (chatBubbleInstance == null)
    {
      CreateWorldChatBubbleInstance();
    }

    // For example, with a duration of 5, once frame times add up to 5 seconds the timer resets to
    // 0 and a new random line replaces the old one.
    if (chatBubbleInstance != null && chatTimeIndex >= chatBubbleDuration) {
      displayingChat = true;
      chatTimeIndex = 0;
      StartChatLine();
    }
  }

	#region Trigger

	public void OnTriggerEnter(Collider other)
	{
		if(!on)
			return;

    Agent a = other.GetComponent<Agent>();

    if (AgentCanTrigger(a))
    {
      displayingChat = true;
      chatTimeIndex = 0f;
      StartChatLine();
    }
	}

  public void OnTriggerExit(Collider other)
  {
    // Exit is not gated by on, so the bubble still clears after the trigger is switched off.
    Agent a = other.GetComponent<Agent>();

    if (AgentCanTrigger(a))
    {
      displayingChat = false;
      chatTimeIndex = 0f;

      if (chatBubbleInstance != null)
        EndChatLine();
    }
  }

	#endregion

}
