/*
 * Destructible prop. It hides itself, spawns an effect and plays a crack sound for its material
 * when a bullet hits it or an attacking character's "MainItem" collider overlaps it.
 */
using UnityEngine;

public class BreakableObject : MonoBehaviour
{
    public enum SurfaceMaterial
    {
        Glass,
        Wood
    }

    public GameObject explosionPrefab;
    public SurfaceMaterial surfMaterial = SurfaceMaterial.Wood;

    /// <summary>
    /// Cleared on the first break, so a trigger that stays overlapped cannot break it again.
    /// </summary>
    private bool isActive = true;

    void Start()
    {
    }

    public void Break()
    {
        isActive = false;
        
        // Only the first renderer and collider found on this object or its children are turned
        // off; the object itself stays in the scene.
        GetComponentInChildren<Renderer>().enabled = false;
        GetComponentInChildren<Collider2D>().enabled = false;
        GameObject explosion = Instantiate(explosionPrefab, transform.position, Quaternion.identity);
        Destroy(explosion, 3.0f);

        if (surfMaterial == SurfaceMaterial.Glass)
        {
            SoundController.Instance.PlaySound(SoundController.Instance.glassCrackSound);
        }
        else
        {
            if (surfMaterial == SurfaceMaterial.Wood)
            {
                SoundController.Instance.PlaySound(SoundController.Instance.woodCrackSound);
            }
        }

        Destroy(explosion, 4.0f);
    }


    /// <summary>
    /// Uses Stay rather than Enter, so an attack that begins while the item already overlaps still
    /// breaks the prop.
    /// </summary>
    private void OnTriggerStay2D(Collider2D c)
    {
        if (!isActive)
            return;

        if ((c.tag != null && c.tag == "MainItem") || (c.name != null && c.name == "MainItem"))
        {
            Character character = c.GetComponentInParent<Character>();
            if (character != null)
            {
                if (character.IsAttacking)
                    Break();
            }
        }
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Bullet")
        {
            Break();
            col.gameObject.GetComponent<HorizontalProjectile>().DestroyProjectile();
        }
    }
}
