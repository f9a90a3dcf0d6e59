using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Called by any entity with HP (players, enemies). Handles health and death condition, as well as implementing invincibility frames
/// </summary>
public class EntityHealth : MonoBehaviour
{
    [SerializeField] private float onDeathFreezeFrameLength = 0.3f;
    [SerializeField] private float currentHealth;
    [SerializeField] private float iframeLength = 2f;
    [SerializeField] private BuffableInt maxHealth;
    [SerializeField] private bool iframesEnabled = false;
    [SerializeField] public bool isInvincible = false;
    public HealthEvents events;

    private float iframesEnd = 0f;
    private bool entityDead = false;

    /// <summary>
    /// Unity events invoked on healing, damage and death
    /// </summary>
    [System.Serializable]
    public struct HealthEvents
    {
        public UnityEvent OnHeal;

        public UnityEvent OnDamage;

        public UnityEvent OnDeath;
    }

    /// <summary>
    /// OnDeath event adds ReturnToMenu function for player
    /// </summary>
    private void Start()
    {
        // Only the Player-tagged object goes back to the menu on death. GameManager.instance must
        // already exist when Start runs.
        if (gameObject.tag == "Player")
        {
            events.OnDeath.AddListener(GameManager.instance.ReturnToMenu);
        }
    }

    /// <summary>
    /// If entity does not have iframes enabled, subtracts the damage amount associated with the enemy's Damage Dealer component
    /// from their current health. Calls OnDeath event (by default invokes return to menu) when health reaches 0.
    /// Otherwise if invincibility frames are enabled, then the above damage dealing will only occur if the current
    /// time is past the end of the iframes time. This makes it so only one damage is dealt duing the iframes. The
    /// iframes end time is set to be iframe length away from the current time (iframe length in seconds)
    /// </summary>
    /// <param name="amount"></param>
    public void DealDamage(float amount)
    {
        if (iframesEnabled)
        {
            // During iframes the hit is dropped entirely: no damage and no OnDamage event.
            if (Time.time < iframesEnd)
            {
                return;
            }

            // The window restarts only on a hit that gets through. With a length of 2, hits at 0,
            // 1 and 2.5 s land at 0 and 2.5.
            iframesEnd = Time.time + iframeLength;
        }
        // An invincible entity still raises OnDamage and uses up iframes, but loses no health and
        // cannot die.
        if (!isInvincible)
        {
            currentHealth -= amount;
        }

        events.OnDamage.Invoke();

        // entityDead makes OnDeath fire only once, even if hits keep arriving at 0 health.
        if (currentHealth <= 0 && !entityDead && !isInvincible)
        {
            entityDead = true;
            currentHealth = 0;
            FreezeFrame.EnableFreezeFrame(onDeathFreezeFrameLength);
            events.OnDeath.Invoke();
        }
    }

    public void Heal(float amount)
    {
        // Clamped to 0 through the buffed max health, so healing never exceeds the maximum and a
        // negative amount never goes below 0.
        currentHealth = Mathf.Clamp(currentHealth + amount, 0, maxHealth.Get());
        events.OnHeal.Invoke();
    }
}
