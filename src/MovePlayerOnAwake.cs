using UnityEngine;

/// <summary>
/// Sits on the level start marker and puts the player on it.
/// </summary>
public class MovePlayerOnAwake : MonoBehaviour
{
    private void Awake()
    {
        Move();
    }

    public void Move()
    {
        FindObjectOfType<PlayerCharacter>().transform.position = transform.position;
    }
}
