/*
 * Lets other code reach the scene's Notification through the instance set in Awake.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
    public static LevelManager Instance;

    public Notification notification;

    void Awake()
    {
        Instance = this;
    }
}
