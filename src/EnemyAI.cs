using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Character))]

//Only need one AI script at the moment; guard
public class EnemyAI : MonoBehaviour
{
    public enum EnemyType
    {
        Melee,
        Shootable,
        Throwable
    }

    public EnemyType type;
    public float viewDistance = 50.0f;
    public float feelDistance = 2.0f;
    public float meleeDistance = 0.6f;

    // How many seconds wait another attack
    public float attackRate = 1f;

    //Other
    private Character character;
    /// <summary>
    /// Start with a leftward patrol at half speed; while patrolling only the sign carries over
    /// between frames.
    /// </summary>
    private float input = -0.5f;
    private Vector2 axis;

    //Whether the enemy can change direction or not at this time
    private bool canChangeDirection = true;
    //Whether the enemy could attack or not in future time 
    private bool canAttack = true;

    private Character player;

    /// <summary>
    /// The player is looked up once; if nothing is tagged Player at start, this enemy only patrols.
    /// </summary>
    void Start()
    {
        character = GetComponent<Character>();
        axis = new Vector2();

        //Searching a player in scene
        GameObject playerObject = GameObject.FindWithTag("Player");
        if (playerObject != null)
            player = playerObject.GetComponent<Character>();
    }

    void Update()
    {
        //Do nothing if this character is dead
        if (character.IsDead)
            return;

        if (player)
        {

            //Get distance to player
            float distance = Vector3.Distance(player.WallCheckerFront.position, character.WallCheckerFront.position);

            //If the player is close enough
            if (false == player.IsDead && isPlayerVisible(distance))
            {
                //Change direction to the player's location
                input = getDirectionToPlayer();

                //Disable movement in air
                if (!character.isGrounded)
                    input = 0;

                // Ranged enemies stand still, face the player and attack whenever the cooldown
                // allows, at any distance at which the player is seen.
                if (type != EnemyType.Melee)
                {
                    input = 0;
                    if (getDirectionToPlayer() < 0)
                        character.ChangeDirection(Character.Direction.Left);
                    else
                        character.ChangeDirection(Character.Direction.Right);

                    if (canAttack)
                        StartCoroutine(Attack());
                }
                else if (canAttack && distance < meleeDistance)
                {
                    //Attack when close enough
                    StartCoroutine(Attack());
                }

            }
            else
            {
                //Else continue walking only side
                input = Mathf.Sign(input) * 0.5f;
            }


            // Stop when the player is nearly on top: under 0.5 units apart horizontally and under
            // 1 unit apart overall.
            if (isPlayerOverEnemy(distance))
            {
                input = 0f;
            }

        }

        //Turn around if near solid walls or edges
        if (!character.isGrounded || character.isNearWall)
            input = input * -1;

        // A sign flipped at a wall or edge stays in input, so patrol keeps the new direction.
        // While chasing, the next frame points toward the player again.
        axis.x = input;
        axis.y = 0;

        character.Move(axis, true);
    }


    bool isPlayerOverEnemy(float dist)
    {
        return Mathf.Abs(player.transform.position.x - transform.position.x) < 0.5f && dist < 1.0f;
    }


    bool isRaycastPlayer()
    {
        Vector3 dir = (player.WallCheckerFront.position - character.WallCheckerFront.position).normalized;
        // The ray has no length or layer mask, so the first collider hit decides; anything in
        // between blocks sight.
        RaycastHit2D hit = Physics2D.Raycast(character.WallCheckerFront.position, dir);
        if (hit.collider && hit.collider.tag == "Player")
            return true;

        return false;
    }


    /// <summary>
    /// Seen within viewDistance with a clear ray, or within feelDistance through anything.
    /// </summary>
    bool isPlayerVisible(float distance)
    {
        // Look for long distance
        if (distance < viewDistance && isRaycastPlayer())
            return true;

        // Feel personage at short distance automaticaly
        if (distance < feelDistance)
            return true;

        return false;
    }


    float getDirectionToPlayer()
    {
        if (player.transform.position.x < transform.position.x)
            return -1.0f;
        else
            return 1.0f;
    }

    IEnumerator Attack()
    {
        // Cleared first so Update starts no second coroutine meanwhile. The cooldown is split
        // evenly: attackRate 1 gives 0.5 s before the action and 0.5 s after.
        canAttack = false;
        //Wait a moment a second before attacking
        yield return new WaitForSeconds(attackRate / 2);

        if (type == EnemyType.Melee)
        {
            // Integer Random.Range excludes the upper bound, so this is 0 or 1, an even chance of
            // either attack.
            if (Random.Range(0, 2) == 1)
                character.TriggerAction("TriggerQuickAttack", true);
            else
                character.TriggerAction("TriggerAttack", true);
        }
        else if (type == EnemyType.Throwable)
        {
            character.TriggerAction("TriggerThrowMain", true);
        }
        else if (type == EnemyType.Shootable)
        {
            character.TriggerAction("TriggerCast", true);
        }

        yield return new WaitForSeconds(attackRate / 2);
        canAttack = true;
    }
}
