using UnityEngine;

/// <summary>
/// Marks the player object, so scripts can find it with FindObjectOfType.
/// </summary>
public class PlayerCharacter : MonoBehaviour
{
}
