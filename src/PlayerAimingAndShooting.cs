/*
 * Turns mouse movement into a reticle in the world, aims the player's weapon at it and passes fire
 * input to the weapon. Each frame the reticle moves and is clamped to the screen, then the aim
 * direction from player to reticle is recomputed, then the weapon is rotated, flipped and placed
 * along that direction. Only after that, if aiming and shooting are enabled, are the aim line and
 * firing handled, so every step uses the same frame's direction. When needToAim is set, firing
 * also needs the aim input.
 */
using UnityEngine;
using UnityEngine.Events;

using UnityEngine.InputSystem;

public class PlayerAimingAndShooting : MonoBehaviour
{
    private PlayerInputController playerInput;

    [SerializeField] private float mouseAimSensitivity = 1;
    [SerializeField] private float aimRotateSpeed = 1.2f;
    [SerializeField] private SpriteRenderer playerView;
    [SerializeField] private GameObject currentWeapon;
    private WeaponInterface currentWeaponInterface;
    [SerializeField] private GameObject _Reticle;
    [SerializeField] private LineRenderer _AimLineRenderer;
    [SerializeField] private LayerMask aimCollisionMask;
    [SerializeField] private bool needToAim = false;

    private Vector2 finalLookDirection;
    private Vector2 currentAimDirection;
    private bool canAimAndShoot = true;
    private bool weaponFacingRight = true;
    private bool aimingLastFrame = false;

    public AimingEvents events;

    [System.Serializable]
    public struct AimingEvents
    {
        public UnityEvent OnStartAiming;
        public UnityEvent OnStopAiming;
    }

    // Start is called before the first frame update
    void Start()
    {
        // The system cursor is hidden and confined, and the reticle serves as the visible pointer.
        Cursor.lockState = CursorLockMode.Confined;
        Cursor.visible = false;
        playerInput = GetComponent<PlayerInputController>();
        if (currentWeapon != null)
        {
            UpdateCurrentWeaponInterface(currentWeapon);
        }

        ResetAimLine();
    }

    // Update is called once per frame
    void Update()
    {
        DetermineCrosshairPosition();
        DetermineAimDirection();

        if (currentWeapon != null)
        {
            SetWeaponPosition();
        }


        if (canAimAndShoot)
        {
            if (needToAim)
            {
                DetermineIfAiming();
            }

            Shooting();
        }
    }

    private void DetermineCrosshairPosition()
    {
            Vector2 mousePosition = playerInput.mouseDelta;
            if (mousePosition != Vector2.zero)
            {
                // Uses unscaled time so the reticle's speed does not depend on Time.timeScale.
                Vector2 newPos = (Vector2)_Reticle.transform.position + mousePosition * Time.unscaledDeltaTime * mouseAimSensitivity;
                _Reticle.transform.position = newPos;
            }
            
            Vector3 cameraSnapPos = Camera.main.WorldToViewportPoint(_Reticle.transform.position);
            // Clamping in viewport space keeps the reticle on screen as the camera moves; a
            // viewport x of 1.2 becomes 0.99.
            cameraSnapPos.x = Mathf.Clamp(cameraSnapPos.x, 0.01f, 0.99f);
            cameraSnapPos.y = Mathf.Clamp(cameraSnapPos.y, 0.01f, 0.99f);
            _Reticle.transform.position = Camera.main.ViewportToWorldPoint(cameraSnapPos);
    }

    private void DetermineAimDirection()
    {
        // Normalising gives a vector of length one; if the reticle sits exactly on the player, the
        // result is zero.
        currentAimDirection = (_Reticle.transform.position - transform.position).normalized;
    }

    private void SetWeaponPosition()
    {
        // Atan2 gives the aim angle in degrees; for example, the direction (-1, 0) gives 180.
        Quaternion weaponToPointDir = Quaternion.Euler(0f, 0f, Mathf.Atan2(currentAimDirection.y, currentAimDirection.x) * Mathf.Rad2Deg);
        currentWeapon.transform.rotation = weaponToPointDir;

        // eulerAngles reports 0 to 360, so aiming left gives a value between 90 and 270.
        float currentWeaponRot = currentWeapon.transform.rotation.eulerAngles.z;
        // weaponFacingRight makes the flip happen once per crossing. The y scale is negated each
        // time, so flipping on every frame would turn the sprite back and forth.
        if (90 < currentWeaponRot && currentWeaponRot < 270 && weaponFacingRight == true)
        {
            Vector3 localScaleInverted = currentWeapon.transform.localScale;
            localScaleInverted.y *= -1;
            currentWeapon.transform.localScale = localScaleInverted;
            playerView.flipX = true;
            weaponFacingRight = false;
        }
        else if ((currentWeaponRot <= 90 || currentWeaponRot >= 270) && weaponFacingRight == false)
        {
            Vector3 localScaleInverted = currentWeapon.transform.localScale;
            localScaleInverted.y *= -1;
            currentWeapon.transform.localScale = localScaleInverted;
            playerView.flipX = false;
            weaponFacingRight = true;
        }

        // The weapon sits 0.25 units from the player, along the aim.
        currentWeapon.transform.position = transform.position + (Vector3)currentAimDirection * 0.25f;
    }

    private void DetermineIfAiming()
    {
        if (playerInput.aimInput)
        {
            // The aim line runs from 0.35 units out along the aim to the first hit on
            // aimCollisionMask. With no hit, the line keeps its last positions.
            RaycastHit2D hit = Physics2D.Raycast(transform.position, currentAimDirection, Mathf.Infinity, aimCollisionMask);

            if (hit)
            {
                Vector2 raycastWeaponPosition = transform.position + (Vector3)currentAimDirection * 0.35f;
                _AimLineRenderer.SetPosition(0, raycastWeaponPosition);
                _AimLineRenderer.SetPosition(1, hit.point);
            }

            // aimingLastFrame turns the held input into a single start event and a single stop
            // event.
            if (aimingLastFrame == false)
            {
                events.OnStartAiming.Invoke();

                aimingLastFrame = true;
            }
        }
        else
        {
            if (aimingLastFrame == true)
            {
                aimingLastFrame = false;

                ResetAimLine();

                events.OnStopAiming.Invoke();
            }
        }
    }

    private bool shootingLastFrame = false;
    private void Shooting()
    {
        if (playerInput.fireInput)
        {
            // StartShooting is called every frame while firing is allowed. StopShooting is called
            // once, on the frame fire input is released after shooting.
            if ((needToAim && playerInput.aimInput) || !needToAim)
            {
                shootingLastFrame = true;
                currentWeaponInterface.StartShooting(currentAimDirection, gameObject);
            }
        }
        else
        {
            if (shootingLastFrame)
            {
                shootingLastFrame = false;
                currentWeaponInterface.StopShooting();
            }
        }
    }

    public void DisableAimingAndShooting()
    {
        // Only aiming and firing stop; Update still moves the reticle and the weapon with the
        // mouse.
        canAimAndShoot = false;
    }

    public void EnableAimingAndShooting()
    {
        canAimAndShoot = true;
    }

    public Vector2 GetCurrentAimDir()
    {
        return currentAimDirection;
    }

    public void ResetAimLine()
    {
        // Putting both points on the player gives the line zero length, which hides it.
        _AimLineRenderer.SetPosition(0, transform.position);
        _AimLineRenderer.SetPosition(1, transform.position);
    }

    private Vector2 RotateVector2(Vector2 inVec, float degree)
    {
        // Counterclockwise rotation by the given degrees; rotating (1, 0) by 90 gives about (0,
        // 1).
        float rad = degree * Mathf.Deg2Rad;
        float sin = Mathf.Sin(rad);
        float cos = Mathf.Cos(rad);

        float[] tm = { cos, -sin, sin, cos };

        return new Vector2(inVec.x * tm[0] + inVec.y * tm[1], inVec.x * tm[2] + inVec.y * tm[3]);
    }

    /// <summary>
    /// Placement uses currentWeapon and firing uses currentWeaponInterface, so switching weapons
    /// takes both this call and UpdateCurrentWeaponInterface.
    /// </summary>
    public void UpdateCurrentWeapon(GameObject weapon)
    {
        currentWeapon = weapon;
    }

    public void UpdateCurrentWeaponInterface(GameObject weapon)
    {
        currentWeaponInterface = weapon.GetComponent<WeaponInterface>();
    }
}
