using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class Dash : MonoBehaviour
{
    [SerializeField] private float dashSpeed = 5.0f;
    [SerializeField] private float dashLength = 0.2f;
    [SerializeField] private float dashCooldownLength = 0.5f;
    [SerializeField] public bool dashInvulerability = true;
    private bool canDash = true;
    private PlayerInputController playerInput;
    private PlayerMovement playerMovement;
    private PlayerAimingAndShooting playerAimingAndShooting;
    private Rigidbody2D playerRigi;
    private bool currentlyDashing = false;
    public DashEvents events;

    /// <summary>
    /// Unity events invoked at the start and at the end of a dash
    /// </summary>
    [System.Serializable]
    public struct DashEvents
    {
        public UnityEvent OnStartDash;

        public UnityEvent OnEndDash;
    }

    // Start is called before the first frame update
    private void Start()
    {
        playerInput = GetComponent<PlayerInputController>();
        playerMovement = GetComponent<PlayerMovement>();
        playerAimingAndShooting = GetComponent<PlayerAimingAndShooting>();
        playerRigi = GetComponent<Rigidbody2D>();
    }

    // Update is called once per frame;
    //calls PerformDash coroutine if player is eligible for dash
    private void Update()
    {
        // Both flags are needed: currentlyDashing blocks a new dash while one runs, and canDash
        // blocks one during the cooldown, which only starts once the dash has ended.
        if (playerInput.abilityTrigger && canDash && !currentlyDashing)
        {
            StartCoroutine(PerformDash());
        }
    }

    /// <summary>
    /// does dash by adding a linear velocity force in the direction the player is currently moving.
    /// The dash ends after a set amount of time. It disabled player movement during dash
    /// </summary>
    private IEnumerator PerformDash()
    {
        events.OnStartDash.Invoke();

        currentlyDashing = true;

        // ToggleInvulnerable flips the layer rather than setting it, so it must be called exactly
        // once at the start and once at the end of every dash.
        ToggleInvulnerable();

        playerAimingAndShooting.DisableAimingAndShooting();

        playerMovement.DisableMovement();

        // Normalized so the dash speed does not depend on input strength; with no movement input
        // the player stays still for dashLength.
        Vector2 inputVec = playerInput.movementDir.normalized;
        playerRigi.velocity = inputVec * dashSpeed;

        yield return new WaitForSeconds(dashLength);

        events.OnEndDash.Invoke();

        currentlyDashing = false;

        ToggleInvulnerable();

        playerRigi.velocity = Vector2.zero;

        playerAimingAndShooting.EnableAimingAndShooting();

        playerMovement.EnableMovement();

        // The cooldown starts after the dash ends, so dash starts are at least dashLength +
        // dashCooldownLength apart: 0.2 + 0.5 = 0.7 s with the defaults.
        StartCoroutine(DashCooldown());
    }

    /// <summary>
    /// Cooldown between dashes
    /// </summary>
    private IEnumerator DashCooldown()
    {
        canDash = false;
        yield return new WaitForSeconds(dashCooldownLength);
        canDash = true;
    }

    /// <summary>
    /// Sets game object to layer "Entity" if already on "Dashing" (indicating invulnerability). Otherwise set to
    /// layer "Dashing"
    /// </summary>
    private void ToggleInvulnerable()
    {
        if (dashInvulerability)
        {
            if (gameObject.layer == LayerMask.NameToLayer("Dashing"))
            {
                gameObject.layer = LayerMask.NameToLayer("Entity");
            }
            else
            {
                gameObject.layer = LayerMask.NameToLayer("Dashing");
            }
        }
    }
}
