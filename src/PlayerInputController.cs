using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Holds the player's input, filled from the PlayerInput messages. Held values stay until the next
/// message; the triggers are true only in the frame their action was pressed.
/// </summary>
public class PlayerInputController : MonoBehaviour
{
    public Vector2 movementDir;
    public Vector2 mouseDelta;
    public bool fireInput;
    public bool aimInput;
    public bool abilityTrigger;
    public bool consoleInput;
    public bool pauseInput;

    private void OnMove(InputValue value)
    {
        movementDir = value.Get<Vector2>();
    }

    private void OnLook(InputValue value)
    {
        mouseDelta = value.Get<Vector2>();
    }

    private void OnFire(InputValue value)
    {
        fireInput = value.isPressed;
    }

    private void OnAim(InputValue value)
    {
        aimInput = value.isPressed;
    }

    private void OnAbility(InputValue value)
    {
        abilityTrigger = value.isPressed;
    }

    private void OnConsole(InputValue value)
    {
        consoleInput = value.isPressed;
    }

    private void OnPause(InputValue value)
    {
        pauseInput = value.isPressed;
    }

    // Every Update has read the triggers by now, so they end with this frame.
    private void LateUpdate()
    {
        abilityTrigger = false;
        consoleInput = false;
        pauseInput = false;
    }
}
