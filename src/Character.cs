/*
 * Physics-driven 2D fighter. Update probes each frame for ground under the box collider and for a
 * wall just ahead, and Move and Perform turn input into velocity, facing and animator flags.
 * Attack requests go through TriggerAction. Its Attack coroutine either hits Characters in front
 * or spawns a HorizontalProjectile, then locks out further attacks for attackTime. ApplyDamage
 * knocks back and lowers health unless blocking, and Die reports the death to GameController by
 * tag.
 */
using System.Collections;
using UnityEngine;

public class Character : MonoBehaviour
{
    public enum Direction
    {
        Left,
        Right
    }

    /// <summary>
    /// Bit flags, so one Perform call can carry several actions, e.g. Jump | QuickAttack = 36.
    /// </summary>
    [System.Flags]
    public enum Action
    {
        Down = 1,
        DownHold = 2,
        Jump = 4,
        DownThrough = 8,
        BubbleBlock = 16,
        QuickAttack = 32,
        ThromMain = 64,
        Cast = 128,
        LaunchOne = 256,
        LaunchTwo = 512,
        LaunchThree = 1024,
        Heal = 2048
    }

    public float health = 100f;
    public float moveSpeed = 3f;
    public float jumpSpeed = 7f;
    public float attackTime = 0.5f;
    public float attackReach = 1.5f;
    public float attackDamage = 50f;
    public GameObject projectilePrefab;
    /// <summary>
    /// Front point used as the wall probe origin, the melee reach origin and the projectile spawn
    /// point.
    /// </summary>
    public Transform WallCheckerFront;

    [HideInInspector]
    public bool isGrounded;
    [HideInInspector]
    public bool isNearWall;

    public bool IsDead { get; private set; }
    public bool IsAttacking { get; private set; }

    const float pushSpeed = 2f;

    private Rigidbody2D rb;
    private BoxCollider2D box;
    private Animator animator;
    private float startHealth;
    /// <summary>
    /// Set on every Perform call, so blocking lasts only while BubbleBlock keeps being sent.
    /// </summary>
    private bool isBlocking;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        box = GetComponent<BoxCollider2D>();
        animator = GetComponentInChildren<Animator>();
        // Remembers the inspector health so the Heal action can restore it.
        startHealth = health;
    }

    void Update()
    {
        Bounds bounds = box.bounds;
        isGrounded = false;
        // Ground probe: a box 90% of the collider width, from 0.10 below the collider bottom to
        // 0.02 above it.
        foreach (Collider2D c in Physics2D.OverlapBoxAll(new Vector2(bounds.center.x, bounds.min.y - 0.04f), new Vector2(bounds.size.x * 0.9f, 0.12f), 0f))
        {
            // Only this character's own colliders and triggers are skipped, so standing on another
            // Character counts as ground.
            if (!c.isTrigger && c.GetComponentInParent<Character>() != this)
                isGrounded = true;
        }

        isNearWall = false;
        Vector2 ahead = WallCheckerFront.position + new Vector3(FacingSign() * 0.05f, 0f, 0f);
        foreach (Collider2D c in Physics2D.OverlapBoxAll(ahead, new Vector2(0.1f, 0.1f), 0f))
        {
            if (!c.isTrigger && c.GetComponentInParent<Character>() == null)
                isNearWall = true;
        }
    }

    public void Move(Vector2 axis, bool isAxisRaw)
    {
        if (IsDead)
            return;

        // Vertical velocity is kept so jumps and falls go on; e.g. axis.x 0.5 gives 1.5 units per
        // second.
        rb.velocity = new Vector2(axis.x * moveSpeed, rb.velocity.y);

        if (axis.x < 0)
            ChangeDirection(Direction.Left);
        else if (axis.x > 0)
            ChangeDirection(Direction.Right);

        if (animator)
            animator.SetBool("Run", isAxisRaw);
    }

    public void ChangeDirection(Direction direction)
    {
        Vector3 scale = transform.localScale;
        // Facing is the sign of the x scale; flipping it mirrors children too, WallCheckerFront
        // included.
        scale.x = direction == Direction.Left ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
        transform.localScale = scale;
    }

    public void Perform(Action actions)
    {
        if (IsDead)
            return;

        isBlocking = (actions & Action.BubbleBlock) != 0;

        if (animator)
            animator.SetBool("Down", (actions & (Action.Down | Action.DownHold)) != 0);

        // Jump needs ground and is ignored when sent with DownThrough; it replaces only the
        // vertical speed.
        if ((actions & Action.Jump) != 0 && (actions & Action.DownThrough) == 0 && isGrounded)
            rb.velocity = new Vector2(rb.velocity.x, jumpSpeed);

        // Attack runs up to its first yield at once and sets IsAttacking, so only the first attack
        // flag in this order takes effect: QuickAttack | Cast gives just the quick attack.
        if ((actions & Action.QuickAttack) != 0)
            TriggerAction("TriggerQuickAttack", true);
        if ((actions & Action.ThromMain) != 0)
            TriggerAction("TriggerThrowMain", true);
        if ((actions & Action.Cast) != 0)
            TriggerAction("TriggerCast", true);
        if ((actions & Action.LaunchOne) != 0)
            TriggerAction("TriggerLaunchOne", true);
        if ((actions & Action.LaunchTwo) != 0)
            TriggerAction("TriggerLaunchTwo", true);
        if ((actions & Action.LaunchThree) != 0)
            TriggerAction("TriggerLaunchThree", true);

        if ((actions & Action.Heal) != 0)
            health = startHealth;
    }

    /// <summary>
    /// With isAttack false only the animator trigger fires; IsAttacking is neither checked nor set.
    /// </summary>
    public void TriggerAction(string trigger, bool isAttack)
    {
        // An attack asked for while another one runs is dropped.
        if (IsDead || (isAttack && IsAttacking))
            return;

        if (animator)
            animator.SetTrigger(trigger);

        if (isAttack)
            StartCoroutine(Attack(trigger));
    }

    IEnumerator Attack(string trigger)
    {
        IsAttacking = true;
        float facing = FacingSign();

        // Only the two melee trigger names hit directly; every other name, the Cast and Launch
        // triggers included, throws a projectile.
        if (trigger == "TriggerQuickAttack" || trigger == "TriggerAttack")
        {
            foreach (Character other in FindObjectsOfType<Character>())
            {
                Vector3 offset = other.transform.position - transform.position;
                // A target must lie strictly ahead of this character's centre and within
                // attackReach of the front point; facing right, one at x+1 qualifies, one at x-1
                // does not.
                if (other != this && !other.IsDead && offset.x * facing > 0
                    && Vector2.Distance(other.transform.position, WallCheckerFront.position) <= attackReach)
                {
                    other.ApplyDamage(attackDamage, facing);
                }
            }
        }
        else
        {
            // The prefab must carry a HorizontalProjectile; setting thrower lets the projectile
            // ignore this character on contact.
            GameObject projectile = Instantiate(projectilePrefab, WallCheckerFront.position, Quaternion.identity);
            HorizontalProjectile horizontalProjectile = projectile.GetComponent<HorizontalProjectile>();
            horizontalProjectile.direction = facing;
            horizontalProjectile.thrower = this;
        }

        yield return new WaitForSeconds(attackTime);
        IsAttacking = false;
    }

    public void ApplyDamage(float damage, float direction)
    {
        if (IsDead || isBlocking)
            return;

        health -= damage;
        // Knockback replaces the velocity; Mathf.Sign(0) is 1, so a zero direction pushes right.
        rb.velocity = new Vector2(Mathf.Sign(direction) * pushSpeed, pushSpeed);

        if (health <= 0)
            Die();
    }

    void Die()
    {
        IsDead = true;
        rb.velocity = Vector2.zero;

        if (animator)
            animator.SetTrigger("TriggerDeath");

        if (tag == "Player")
            GameController.Instance.OnLevelFailed();
        else if (tag == "Enemy")
            GameController.Instance.DecreaseEnemies();
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Checked before the tag test, so any Character dies on the death trigger; the IsDead
        // check keeps a death from being reported twice.
        if (other == GameController.Instance.deathTrigger)
        {
            if (!IsDead)
                Die();
            return;
        }

        if (tag != "Player")
            return;

        PickupObject pickup = other.GetComponent<PickupObject>();
        if (pickup)
            pickup.PickUp();

        if (other.tag == "Finish")
            GameController.Instance.CheckFinishAchieved(other.GetComponent<Animator>());
    }

    float FacingSign()
    {
        // Mathf.Sign returns 1 for 0, so a zero x scale counts as facing right.
        return Mathf.Sign(transform.localScale.x);
    }
}
