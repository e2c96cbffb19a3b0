/*
 * Collectible that, on its first pickup, credits a key or score, hides itself, plays an effect and
 * removes itself after four seconds.
 */
using UnityEngine;

public class PickupObject : MonoBehaviour
{
    public enum ObjectType
    {
        Key,
        Diamond
    }

    public GameObject pickupEffectPrefab;
    public ObjectType type;

    private bool isActive = true;


    void Start()
    {
        
    }

    //Pickup this object with sound
    public void PickUp()
    {
        if(isActive)
        {
           
            if (type == ObjectType.Key)
            {
                GameController.Instance.AddKeys();
            }
            else
            {
                if (type == ObjectType.Diamond)
                {
                    GameController.Instance.AddScore();
                }
            }

            // Only the first renderer and collider found on this object or its children are
            // hidden.
            GetComponentInChildren<Renderer>().enabled = false;
            GetComponentInChildren<Collider2D>().enabled = false;

            GameObject pickupEffect = Instantiate(pickupEffectPrefab, transform.position, Quaternion.identity);
            Destroy(pickupEffect, 3.0f);
            // Cleared so that later PickUp calls during the four-second wait do nothing.
            isActive = false;

            Destroy(gameObject, 4.0f);
        }
    }
}
