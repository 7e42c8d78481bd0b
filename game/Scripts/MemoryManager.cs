/*
 * Persists across scene loads and responds to low-memory warnings by unloading unused assets and
 * forcing garbage collection, at most once every five seconds.
 */
using UnityEngine;

public class MemoryManager : MonoBehaviour {

    private float lastCleanup;

    private void Awake()
    {
        // Objects name need to remain static
        gameObject.name = "MemoryManager";

        DontDestroyOnLoad(this);
    }

    public void ReceivedMemoryWarning( string message )
    {
        // lastCleanup starts at 0, so any warning in the first five seconds after startup is
        // ignored.
        if ((Time.realtimeSinceStartup - lastCleanup) > 5.0f)
        {
            Resources.UnloadUnusedAssets();
            System.GC.Collect();

            Debug.Log("Memory Manager got low memory warning. Trying to unload unused assets.");

            lastCleanup = Time.realtimeSinceStartup;
        }
    }
}
