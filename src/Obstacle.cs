/*
 * Damages Player- or Enemy-tagged objects that collide with it.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour
{
    public int damage = 100;

    void Start()
    {
        
    }

    //Make damage for player and enemies on collision
    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Enemy")
        {
            Character character = col.gameObject.GetComponent<Character>();
            // Passes the horizontal offset from the obstacle to the victim, which is positive when
            // the victim is to the right.
            character.ApplyDamage(damage, col.transform.position.x - transform.position.x);
        }
    }
}
