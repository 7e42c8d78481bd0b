using UnityEngine;

/// <summary>
/// EntityTrigger (base class)
/// </summary>
[AddComponentMenu("RfM - Entities/EntityTrigger (base class)")]
public class EntityTrigger : Entity
{

}
