using UnityEngine;

/// <summary>
/// Marks an object whose art is loaded at run time; nothing calls a member of it.
/// </summary>
public class DynamicAsset : MonoBehaviour
{
}
