/*
 * Unless movement is disabled, each frame turns the player's movement input into a target
 * velocity. It passes that velocity to EntityMovement along with the acceleration and deceleration
 * times.
 */
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    private EntityMovement entityMovement;

    private PlayerInputController playerInput;

    [SerializeField] BuffableFloat baseMovementSpeed;
    private float currentMovementSpeed;

    [SerializeField] float accelerationTime = 0.2f;
    [SerializeField] float decelerationTime = 0.3f;
    private Rigidbody2D playerRigi;

    bool canMove = true;

    // Start is called before the first frame update
    void Start()
    {
        playerRigi = GetComponent<Rigidbody2D>();
        playerInput = GetComponent<PlayerInputController>();
        entityMovement = GetComponent<EntityMovement>();
        // The speed is read from the buffable value only here and in ApplyDefaultMovementSpeed, so
        // a buff changes movement only after that call.
        currentMovementSpeed = baseMovementSpeed.Get();
    }

    // Update is called once per frame
    void Update()
    {
        if (canMove)
        {
            MovePlayer();
        }
    }

    private void MovePlayer()
    {
        // Normalising keeps diagonal input as fast as straight input. For example, (1, 1) becomes
        // about (0.71, 0.71), which gives (3.5, 3.5) at speed 5.
        Vector3 moveDirection = playerInput.movementDir.normalized;
        Vector3 velocity = currentMovementSpeed * moveDirection;
        entityMovement.MoveEntity(moveDirection, velocity, accelerationTime, decelerationTime);
    }

    public void ApplyDefaultMovementSpeed()
    {
        currentMovementSpeed = baseMovementSpeed.Get();
    }


    public void EnableMovement()
    {
        canMove = true;
    }

    public void DisableMovement()
    {
        canMove = false;
        // Zeroing the velocity stops the body on the spot while MovePlayer is not running.
        playerRigi.velocity = Vector2.zero;
    }
}
