/*
 * Straight-line projectile that Character.Attack spawns, setting its direction and thrower. It
 * flies at constant horizontal speed with gravity off. It damages a Character it collides with
 * unless that is the thrower, and it destroys itself on any other collision or after lifeTime
 * seconds.
 */
using UnityEngine;

public class HorizontalProjectile : MonoBehaviour
{
    public float speed = 8f;
    public float lifeTime = 3f;
    public float damage = 50f;

    [HideInInspector]
    public float direction = 1f;
    [HideInInspector]
    public Character thrower;

    private Rigidbody2D rb;

    void Awake()
    {
        rb = GetComponent<Rigidbody2D>();
        if (rb)
            rb.gravityScale = 0f;
    }

    void Start()
    {
        Destroy(gameObject, lifeTime);
    }

    void FixedUpdate()
    {
        if (rb)
            rb.velocity = new Vector2(direction * speed, 0f);
        else
            transform.position += new Vector3(direction * speed * Time.deltaTime, 0f, 0f);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        Character character = col.gameObject.GetComponent<Character>();
        // The projectile starts next to its thrower, so touching the thrower is ignored.
        if (character != null && character == thrower)
            return;

        if (character != null)
            character.ApplyDamage(damage, direction);

        DestroyProjectile();
    }

    public void DestroyProjectile()
    {
        Destroy(gameObject);
    }
}
