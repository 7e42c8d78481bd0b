/*
 * Base component whose RefreshContents does nothing unless a subclass overrides it.
 */
using UnityEngine;

public class NewsReciever : MonoBehaviour
{
    public virtual void RefreshContents()
    {

    }
}
