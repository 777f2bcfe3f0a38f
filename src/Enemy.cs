/*
 * Controls one pooled enemy through a small state machine of Free, Idle, Running,
 * ChangingDirection, Attacking and Dead. Reset returns it to Free with full health and caches its
 * transform and rigidbody, so it must run before Init, Place or any movement. Init moves it to
 * Idle, starts path movement or a dance, and schedules repeating CheckForRemoval calls. Provoked
 * switches Idle to Running: FixedUpdate then steers and moves it, while Update runs the attack
 * range check and a forward linecast that turns it away from obstacles. Attacks deal damage
 * through repeating invokes, and BecomeSafe returns it to Idle; ApplyDamage kills it at zero
 * health, and Remove then waits for the death sound before calling ReduceEnemies and deactivating
 * the object.
 */
using System.Collections;
using SWS;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// When false, Start calls Reset and then Init itself. When true, Reset deactivates the object
    /// and Init must be called from elsewhere.
    /// </summary>
    public bool createdAtRunTime = true;
    public int maxHealth = 80;
    public int rewardValue = 60;
    public int smallColliderMultiplier = 1;
    public float attackAnimSpeed = 1f;
    /// <summary>
    /// Attack range. Within it, CheckForAttack starts an attack. CheckForAttack ends an attack only
    /// at twice this distance (20 by default), but each damage tick also ends it as soon as the
    /// player is farther than this value.
    /// </summary>
    public float distanceCheckValue = 10f;
    /// <summary>
    /// Update raises localPosition.y to this value every frame, so a local y of 17.5 becomes 18.2.
    /// </summary>
    public float minYPos = 18.2f;
    /// <summary>
    /// Reset sets this point's height to the linecast start height, so the obstacle line runs
    /// level.
    /// </summary>
    public Transform lineCastEnd;
    public Constants.EnemyType type;
    public Constants.ExtraType extra;
    public EnergyBar energyBar;
    public GameObject[] bloodEffects;
    public GameObject dieEffect;
    public LayerMask linecastTargetLayer;
    /// <summary>
    /// Attackers chase the player, check for attacks, give up beyond 30 units and run
    /// CheckForRemoval every 2 s. Other enemies keep their provoked heading, give up beyond 100
    /// units and run the check every 5 s. Init forces this false for turtles in the normal game
    /// type.
    /// </summary>
    public bool canAttack;
    public bool isSmall;
    private bool shouldStopLooking;
    private bool isOnWater;
    public int damageValue;
    public int speed;
    public float runAnimSpeed;
    /// <summary>
    /// Element 0 plays first, and a second element, when present, alternates with it. Init may
    /// overwrite element 0 with the dance name and later restore it from tempAnimName.
    /// </summary>
    public string[] idleAnimName;
    public string deathAnimName;
    public string runningAnimName;
    public string attackAnimName;
    public string swimmingAnimName;
    public string danceAnimName;
    /// <summary>
    /// These collider shapes apply only to the female swimmer. Swim and Run copy them onto its
    /// BoxCollider.
    /// </summary>
    public Vector3 swimmingCenter;
    public Vector3 swimmingSize;
    public Vector3 runningCenter;
    public Vector3 runningSize;
    public AudioClip[] deathClips;
    public AudioSource deathSource;
    public AudioSource attackSource;
    /// <summary>
    /// Reset sets Free, Init sets Idle, Provoked sets Running, CheckInFront and CheckForAttack
    /// switch between Running, ChangingDirection and Attacking, and Die sets Dead.
    /// </summary>
    private Constants.EnemyState state;
    private int typeNumber;
    private int health;
    /// <summary>
    /// Seconds since contact with Terrain was last lost. Once it exceeds 0.5, DoPhysics overrides
    /// the vertical velocity.
    /// </summary>
    private float inAirTime;
    private bool isGrounded;
    /// <summary>
    /// CheckForRemoval applies the give-up distance only while this is false. In this class only
    /// the IsSafe setter can make it false, and Init and BecomeSafe set it back to true.
    /// </summary>
    private bool isSafe;
    private bool isSwimming;
    /// <summary>
    /// Guards Remove, so the death-sound wait and ReduceEnemies run once per Init.
    /// </summary>
    private bool isRemoveCalled;
    /// <summary>
    /// Cooldown flag for the big octopus's provocation sound. AlterSpecialSound resets it after 10
    /// s.
    /// </summary>
    private bool canPlaySpecialSound = true;
    /// <summary>
    /// Holds the original first idle name while a dance replaces it. An empty value means nothing
    /// is saved.
    /// </summary>
    private string tempAnimName = string.Empty;
    private Rigidbody myRigidbody;
    private Transform myTransform;
    private Transform playerTransform;
    private Vector3 targetDir;
    /// <summary>
    /// Spawn point given to Init. Its tag is set to "Untagged" when the enemy is provoked or dies.
    /// </summary>
    private Transform creationPoint;

    /// <summary>
    /// Runs only for enemies that are not created at run time. Reset must come first because it
    /// caches myTransform and myRigidbody, which Init uses.
    /// </summary>
    private void Start()
    {
        if (!createdAtRunTime)
        {
            Reset();
            Init(null);
        }

    }

    private void OnDestroy()
    {
        // Cancels every pending Invoke and InvokeRepeating on this component: removal checks,
        // damage ticks, idle-chain steps and the sound cooldown.
        CancelInvoke();
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            // isOnWater is recorded for every type, but only a living female swimmer switches
            // animation and collider here.
            isOnWater = true;
            if (type == Constants.EnemyType.kEnemyFemaleSwimmer && state != Constants.EnemyState.kEnemyDead && !isSwimming)
            {
                Swim();
            }
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.gameObject.CompareTag("Water"))
        {
            isOnWater = false;
            if (type == Constants.EnemyType.kEnemyFemaleSwimmer && state != Constants.EnemyState.kEnemyDead && isSwimming)
            {
                Run();
            }
        }
    }

    private void OnCollisionEnter(Collision other)
    {
        if (other.gameObject.CompareTag("Terrain"))
        {
            // Any contact with Terrain clears the fall timer, so DoPhysics stops overriding
            // velocity until the enemy has been airborne for more than 0.5 s again.
            isGrounded = true;
            inAirTime = 0f;
        }
    }

    private void OnCollisionExit(Collision other)
    {
        if (other.gameObject.CompareTag("Terrain"))
            isGrounded = false;
    }

    private void Update()
    {
        if (myTransform.name.Equals("dolphin_anim_fbxBig"))
        {
            print("big dolphin pos= " + myTransform.position);
        }

        // Only moving or attacking enemies run the attack and obstacle checks. Free, Idle and Dead
        // enemies still get the height and pitch clamps below.
        if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyChangingDirection || state == Constants.EnemyState.kEnemyAttacking)
        {
            if (state == Constants.EnemyState.kEnemyAttacking || state == Constants.EnemyState.kEnemyRunning)
            {
                // A ChangingDirection enemy skips the attack check, so it finishes turning away
                // from an obstacle before it can attack.
                if (canAttack)
                {
                    CheckForAttack();
                }
            }

            CheckInFront();
        }

        UpdateAirTime();
        if (myTransform.localPosition.y < minYPos)
        {
            myTransform.localPosition = new Vector3(myTransform.localPosition.x, minYPos, myTransform.localPosition.z);
        }

        // Zeroes pitch every frame and keeps yaw and roll, so the enemy never tilts nose up or
        // down.
        if (myTransform.localEulerAngles.x != 0f)
        {
            myTransform.localEulerAngles = new Vector3(0f, myTransform.localEulerAngles.y, myTransform.localEulerAngles.z);
        }
    }

    private void FixedUpdate()
    {
        // Movement runs at the physics step, so Time.deltaTime inside DoPhysics is the fixed
        // timestep.
        DoPhysics();
    }

    /// <summary>
    /// Swim and Run change isSwimming, the animation and the box collider together, so the collider
    /// always matches the current pose.
    /// </summary>
    private void Swim()
    {
        isSwimming = true;
        animation.CrossFade(swimmingAnimName);
        SetCollider(swimmingCenter, swimmingSize);
    }

    private void Run()
    {
        isSwimming = false;
        animation.CrossFade(runningAnimName);
        SetCollider(runningCenter, runningSize);
    }

    private void SetCollider(Vector3 center, Vector3 size)
    {
        // Needs a BoxCollider on this same object. The center and size values are in its local
        // space.
        var collider = GetComponent<BoxCollider>();
        collider.center = center;
        collider.size = size;
    }

    private void CheckForAttack()
    {
        var distance = Vector3.Distance(myTransform.position, playerTransform.position);
        if (distance <= distanceCheckValue)
        {
            // The setup runs only on the transition into Attacking. An enemy that is already
            // attacking only keeps turning to face the player below.
            if (state != Constants.EnemyState.kEnemyAttacking)
            {
                state = Constants.EnemyState.kEnemyAttacking;
                animation[attackAnimName].speed = attackAnimSpeed;
                CancelInvoke("ContinueIdleAnimation");
                animation.CrossFade(attackAnimName);
                CancelInvoke("DecreasePlayerHealth");
                CheckForPlayerRotation();
                var length = animation.GetClip(attackAnimName).length;
                // Ticks start half a clip in and repeat every half clip: a 1.2 s clip ticks at
                // 0.6, 1.2, 1.8 s and so on. The interval uses the clip's length and not its
                // playback speed, so attackAnimSpeed does not change the tick rate. The cancel
                // above keeps ticks from being scheduled twice.
                InvokeRepeating("DecreasePlayerHealth", length / 2f, length / 2f);
                if (type == Constants.EnemyType.kEnemyDolphin || type == Constants.EnemyType.kEnemyOctopus || type == Constants.EnemyType.kEnemyOrca || type == Constants.EnemyType.kEnemyTurtle)
                {
                    // For these four types, vertical position is frozen while attacking.
                    // BecomeSafe later restores only FreezeRotation.
                    myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
                }
            }

            targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
            // Turns by deltaTime*2 of the remaining angle each frame, which is about 3.3% per
            // frame at 60 fps.
            myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime*2f);
        }
        else if (state == Constants.EnemyState.kEnemyAttacking && distance >= distanceCheckValue*2f)
        {
            // Example: with the default range of 10, an attacking enemy drops the attack here once
            // it is 20 or more units away.
            CancelInvoke("DecreasePlayerHealth");
            BecomeSafe();
        }
    }

    private void StopLooking()
    {
      playerTransform.GetComponent<KTPlayer>().StopLookAt(gameObject.GetComponent<Enemy>());
    }

    private void CheckForPlayerRotation()
    {
        var player = playerTransform.GetComponent<KTPlayer>();
        // The result of MakeLookAt is stored in shouldStopLooking, which Reset and Init clear.
        shouldStopLooking = player.MakeLookAt(gameObject.GetComponent<Enemy>());
        if (type == Constants.EnemyType.kEnemyDolphin || type == Constants.EnemyType.kEnemyOctopus || type == Constants.EnemyType.kEnemyOrca || type == Constants.EnemyType.kEnemyTurtle)
        {
            myRigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        }
    }

    private void DecreasePlayerHealth()
    {
        var distance = Vector3.Distance(myTransform.position, playerTransform.position);
        var player = playerTransform.GetComponent<KTPlayer>();
        // Each damage tick rechecks state, player readiness and distance, and any failed check
        // stops the ticks and ends the attack through BecomeSafe instead of silently skipping a tick.
        if (state == Constants.EnemyState.kEnemyAttacking && player.CanTakeDamage() && distance <= distanceCheckValue)
        {
            // Integer division halves the damage per tick: a damageValue of 25 deals 12, and a
            // damageValue of 1 deals 0.
            GameController.SharedController().ApplyPlayerDamage(damageValue / 2);
            player.TakeDamage();
            CheckForPlayerRotation();
            // The attack sound restarts on a tick only if it is not already playing. The big
            // octopus is left out here because its sound plays on provocation, with a cooldown.
            if (attackSource && !myTransform.name.Equals("octopus_anim_fbxBig") && !attackSource.isPlaying)
            {
                attackSource.Play();
            }
        }
        else
        {
            CancelInvoke("DecreasePlayerHealth");
            BecomeSafe();
        }
    }

    private void CheckInFront()
    {
        // The line starts above centre for small enemies and below it for large ones. With a
        // half-height of 2, a large enemy starts 1 unit below centre, and a small one with
        // multiplier 2 starts 2 units above.
        var yOffset = 0f;
        if (isSmall)
        {
            yOffset = collider.bounds.extents.y/2f*smallColliderMultiplier;
        }
        else
        {
            yOffset = -(collider.bounds.extents.y/2f);
        }

        RaycastHit raycastHit;
        // No layer mask is passed, so colliders on every layer can block the line.
        var isBlocked = Physics.Linecast(new Vector3(collider.bounds.center.x, collider.bounds.center.y + yOffset, collider.bounds.center.z), lineCastEnd.position, out raycastHit);
        if (isBlocked)
        {
            // The line starts inside this enemy's own collider, so hits on its own object are
            // excluded. The player blocks the line only when this enemy is not attacking.
            if (((raycastHit.transform.CompareTag("Player") && state != Constants.EnemyState.kEnemyAttacking) || raycastHit.transform.GetComponent<Enemy>() || raycastHit.transform.CompareTag("Terrain")) && raycastHit.transform.gameObject != gameObject)
            {
                if (state != Constants.EnemyState.kEnemyChangingDirection)
                {
                    state = Constants.EnemyState.kEnemyChangingDirection;
                }

                // Spins at 1000 degrees per second, about 16.7 degrees per frame at 60 fps, until
                // the line is clear.
                myTransform.Rotate(Vector3.up*Time.deltaTime*1000f);
            }
        }
        else if (state == Constants.EnemyState.kEnemyChangingDirection)
        {
            // This also applies to an enemy that was Attacking when an obstacle hit switched it to
            // turning: it comes back as Running, and CheckForAttack can then start a new attack
            // with fresh ticks.
            state = Constants.EnemyState.kEnemyRunning;
        }
    }

    private void CheckForRemoval()
    {
        if (!isSafe)
        {
            var distance = Vector3.Distance(myTransform.position, playerTransform.position);
            // Called every 2 or 5 s by the InvokeRepeating in Init. A pursuing enemy gives up at
            // 100 units, or at 30 if it can attack.
            var giveUpDistance = 100f;
            if (canAttack)
            {
                giveUpDistance = 30f;
            }

            if (distance > giveUpDistance)
            {
                BecomeSafe();
            }
        }

        // The bounds are the player's x and z limits widened by 10. With an xUpLimit of 200, an
        // enemy at x 210.5 dies silently here, and Remove is not called.
        if (myTransform.position.x > GameController.SharedController().player.xUpLimit + 10f || myTransform.position.z > GameController.SharedController().player.zUpLimit + 10f || myTransform.position.x < GameController.SharedController().player.xDownLimit - 10f || myTransform.position.z < GameController.SharedController().player.zDownLimit - 10f)
        {
            Die(false);
        }
    }

    private void UpdateAirTime()
    {
        if (!isGrounded)
        {
            inAirTime += Time.deltaTime;
        }
    }

    private bool isPlayerOnLeft()
    {
        var localPlayerPos = myTransform.InverseTransformPoint(playerTransform.position);
        // A negative local x means the player lies to this enemy's left.
        return localPlayerPos.x < 0f;
    }

    private void CalculateInitialDirection()
    {
        if (canAttack)
        {
            // Attackers keep their current facing, while other enemies take the player's facing,
            // so they first move the way the player looks.
            targetDir = myTransform.forward;
        }
        else
        {
            targetDir = playerTransform.forward;
        }
    }

    private void CalculateMoveDirection()
    {
        var awayFromPlayer = myTransform.position - playerTransform.position;
        awayFromPlayer.Normalize();
        var localForward = myTransform.InverseTransformDirection(myTransform.forward);
        // Only when the unit vector away from the player has a vertical part beyond ±0.02 is
        // targetDir replaced. Otherwise the heading from CalculateInitialDirection or an earlier
        // call stays.
        if (awayFromPlayer.y > 0.02f || awayFromPlayer.y < -0.02f)
        {
            if (isPlayerOnLeft())
            {
                // Adds a sideways component of 0.4 to local forward, which gives a heading about
                // 22 degrees to the right when the player is on the left; the next branch mirrors
                // this to the left.
                targetDir = myTransform.TransformDirection(new Vector3(0.4f, localForward.y, localForward.z));
            }
            else
            {
                targetDir = myTransform.TransformDirection(new Vector3(-0.4f, localForward.y, localForward.z));
            }
        }
    }

    private void DoPhysics()
    {
        if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyIdle)
        {
            if (state == Constants.EnemyState.kEnemyRunning)
            {
                if (canAttack)
                {
                    targetDir = Vector3.Normalize(playerTransform.position - myTransform.position);
                    // Attackers head straight for the player, with the height difference removed
                    // so they do not aim up or down.
                    targetDir.y = 0f;
                }
                else
                {
                    CalculateMoveDirection();
                }

                myTransform.forward = Vector3.Slerp(myTransform.forward, targetDir, Time.deltaTime*2f);
                // Speed is scaled by the fixed timestep: a speed of 500 at a 0.02 s step gives a
                // velocity of 10 units per second.
                myRigidbody.velocity = myTransform.forward*speed*Time.deltaTime;
            }

            if (inAirTime > 0.5f)
            {
                // The vertical velocity is taken from the z velocity and forced to zero or below,
                // so a z velocity of 3 gives a y velocity of -3.
                var fallSpeed = myRigidbody.velocity.z;
                if (fallSpeed > 0f)
                {
                    fallSpeed *= -1f;
                }

                var velocity = new Vector3(myRigidbody.velocity.x, fallSpeed, myRigidbody.velocity.z);
                if (state != Constants.EnemyState.kEnemyRunning)
                {
                    // An Idle enemy that has been airborne for more than 0.5 s falls straight down
                    // at 50 units per second.
                    velocity = new Vector3(0f, -50f, 0f);
                }

                myRigidbody.velocity = velocity;
            }
        }
    }

    private void RotateOnSlope()
    {
        RaycastHit raycastHit;
        var ray = new Ray(collider.bounds.center, Vector3.down);
        // Casts down from the collider centre for one full collider height and blends the enemy's
        // up axis toward the ground normal at 4*deltaTime per frame.
        if (Physics.Raycast(ray, out raycastHit, collider.bounds.extents.y*2f))
        {
            var slopeRotation = Quaternion.FromToRotation(myTransform.up, raycastHit.normal)*myTransform.rotation;
            slopeRotation.eulerAngles = new Vector3(slopeRotation.eulerAngles.x, slopeRotation.eulerAngles.y, myTransform.rotation.z);
            myTransform.rotation = Quaternion.Lerp(myTransform.rotation, slopeRotation, Time.deltaTime*4f);
        }
    }

    private void Die(bool shouldPlaySound)
    {
        energyBar.gameObject.SetActive(false);
        // Setting Dead first makes Update, FixedUpdate and ApplyDamage ignore the enemy. FreezeAll
        // keeps the body from moving, and the object stays active until Remove.
        state = Constants.EnemyState.kEnemyDead;
        myRigidbody.velocity = Vector3.zero;
        myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
        if (deathSource && shouldPlaySound)
        {
            if (deathClips.Length > 0)
            {
                // Random.Range with int bounds excludes the maximum, so the index runs from 0 to
                // Length-1.
                deathSource.clip = deathClips[Random.Range(0, deathClips.Length)];
                deathSource.Stop();
            }

            deathSource.Play();
        }

        ResetCreationPoint();
        StopLooking();
    }

    private IEnumerator TurnOffRenderer()
    {
        yield return new WaitForSeconds(0.25f);
        // Hides the first child renderer found after 0.25 s. Reset turns it back on when the enemy
        // is reused.
        if (gameObject.GetComponentInChildren<Renderer>())
        {
            gameObject.GetComponentInChildren<Renderer>().enabled = false;
        }
    }

    private void UpdateStats()
    {
        // typeNumber is set in Reset, so the kill is counted under that type.
        Controller.UpdateKills(typeNumber, 1);
        Controller.UpdateCurrency(rewardValue);
        GameController.SharedController().UpdateData(rewardValue, type, extra);
    }

    private void PlayIdleAnimation()
    {
        if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
        {
            animation.CrossFade(idleAnimName[0]);
            // With two or more names, the chain goes name 0, then ContinueIdleAnimation plays name
            // 1 after name 0's length, then RepeatIdleAnimation starts over. Every step checks the
            // state again, so the chain ends once the enemy leaves Free or Idle. Names beyond
            // index 1 are never played.
            if (idleAnimName.Length > 1)
            {
                CancelInvoke("ContinueIdleAnimation");
                var length = animation[idleAnimName[0]].length;
                Invoke("ContinueIdleAnimation", length);
            }
        }
    }

    private void ContinueIdleAnimation()
    {
        if (state == Constants.EnemyState.kEnemyFree || state == Constants.EnemyState.kEnemyIdle)
        {
            animation.CrossFade(idleAnimName[1]);
            var length = animation[idleAnimName[1]].length;
            Invoke("RepeatIdleAnimation", length);
        }
    }

    private void RepeatIdleAnimation()
    {
        PlayIdleAnimation();
    }

    private IEnumerator ShowBloodEffect()
    {
        yield return new WaitForSeconds(0.2f);
        var bloodEffect =
            Instantiate(bloodEffects[Random.Range(0, bloodEffects.Length)]) as GameObject;
        var yDec = 0.5f;
        // Moves the effect below the enemy's centre by 0.5 by default, by 1 for turtle, dolphin
        // and orca, and by 2 for octopus.
        if (type == Constants.EnemyType.kEnemyTurtle || type == Constants.EnemyType.kEnemyDolphin || type == Constants.EnemyType.kEnemyOrca)
        {
            yDec = 1f;
        }else if (type == Constants.EnemyType.kEnemyOctopus)
        {
            yDec = 2f;
        }
        bloodEffect.transform.position = new Vector3(transform.position.x, transform.position.y - yDec, transform.position.z);
        // This branch runs only when the new copy is already active. It switches the copy off
        // before it is turned on below and schedules TurnOffRenderer to hide the enemy's own
        // renderer.
        if (bloodEffect.activeSelf)
        {
            StopCoroutine("StopBlood");
            bloodEffect.SetActive(false);
            StartCoroutine(TurnOffRenderer());
        }

        bloodEffect.SetActive(true);
        StartCoroutine(StopBlood(bloodEffect));
    }

    private IEnumerator StopBlood(GameObject bloodEffect)
    {
        yield return new WaitForSeconds(1f);
        // Each blood copy is destroyed 1 s after it is switched on.
        Destroy(bloodEffect);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        // Editor-only line that follows the large-enemy linecast, a quarter of the collider height
        // below centre. It does not show the offset used for small enemies.
        Gizmos.DrawLine(new Vector3(collider.bounds.center.x, collider.bounds.center.y - collider.bounds.extents.y/2f, collider.bounds.center.z), lineCastEnd.position);
    }

    private void ResetCreationPoint()
    {
        if (creationPoint != null)
        {
            creationPoint.tag = "Untagged";
        }
    }

    public void Provoked()
    {
        // Only an Idle enemy reacts, so repeated calls while it is running or attacking do
        // nothing.
        if (state == Constants.EnemyState.kEnemyIdle)
        {
            CalculateInitialDirection();
            state = Constants.EnemyState.kEnemyRunning;
            CancelInvoke("ContinueIdleAnimation");
            if (type == Constants.EnemyType.kEnemyFemaleSwimmer && isSwimming)
            {
                animation.CrossFade(swimmingAnimName);
            }
            else
            {
                animation.CrossFade(runningAnimName);
            }

            if (GetComponent<splineMove>())
            {
                GetComponent<splineMove>().Stop();
            }

            if (attackSource)
            {
                // Non-attackers play their sound on every provocation. The big octopus plays its
                // sound at most once per 10 s through canPlaySpecialSound.
                if (!canAttack || (myTransform.name.Equals("octopus_anim_fbxBig") && canPlaySpecialSound))
                {
                    attackSource.Play();
                    if (myTransform.name.Equals("octopus_anim_fbxBig"))
                    {
                        canPlaySpecialSound = false;
                        CancelInvoke("AlterSpecialSound");
                        Invoke("AlterSpecialSound", 10f);
                    }
                }
            }

            ResetCreationPoint();
        }
    }

    private void AlterSpecialSound()
    {
        canPlaySpecialSound = true;
    }

    public void Reset()
    {
        shouldStopLooking = false;
        CancelInvoke();
        // The player transform is looked up only once, on the first Reset where GameController
        // already has a player.
        if (GameController.SharedController().player != null && playerTransform == null)
        {
            playerTransform = GameController.SharedController().player.transform;
        }

        state = Constants.EnemyState.kEnemyFree;
        PlayIdleAnimation();
        // Health is restored only here, and Init shows this value on the energy bar. An enemy
        // reused without a fresh Reset would start with its old health.
        health = maxHealth;
        inAirTime = 0f;
        isGrounded = true;
        collider.isTrigger = false;
        myTransform = transform;
        myRigidbody = rigidbody;
        typeNumber = GameController.SharedController().GetEnemyTypeNumber(type);
        animation[runningAnimName].speed = runAnimSpeed;
        myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
        var yOffset = 0f;
        if (isSmall)
        {
            yOffset = collider.bounds.extents.y / 2f*smallColliderMultiplier;
        }
        else
        {
            yOffset = -(collider.bounds.extents.y/2f);
        }

        if (gameObject.GetComponentInChildren<Renderer>() && !gameObject.GetComponentInChildren<Renderer>().enabled)
        {
            gameObject.GetComponentInChildren<Renderer>().enabled = true;
        }

        // Puts lineCastEnd at the same height as the CheckInFront line start, using the same
        // offset formula.
        lineCastEnd.position = new Vector3(lineCastEnd.position.x, collider.bounds.center.y + yOffset, lineCastEnd.position.z);
        if (createdAtRunTime)
        {
            gameObject.SetActive(false);
        }
    }

    public void Init(Transform point = null)
    {
        creationPoint = point;
        shouldStopLooking = false;
        isSafe = true;
        if (createdAtRunTime)
        {
            // Enemies created at run time start each spawn with zero rotation.
            myTransform.eulerAngles = Vector3.zero;
        }

        state = Constants.EnemyState.kEnemyIdle;
        energyBar.gameObject.SetActive(true);
        energyBar.SetValueMax(maxHealth);
        energyBar.SetValueCurrent(health);
        var barRenderer = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRenderer3D>();
        barRenderer.textureBarColor = Color.green;
        var removalInterval = 5;
        if (canAttack)
        {
            // The interval is fixed before the turtle rule below, so a turtle that could attack
            // keeps the 2 s interval even after canAttack becomes false.
            removalInterval = 2;
        }

        if (type == Constants.EnemyType.kEnemyFemaleSwimmer)
        {
            isSwimming = true;
        }

        var shouldDance = false;
        if (!danceAnimName.Equals(string.Empty))
        {
            // Random.Range(0, 10) returns 0 to 9, and only 6 to 9 pass, which gives a 40% chance
            // to dance when a dance name is set.
            var roll = Random.Range(0, 10);
            if (roll > 5)
            {
                shouldDance = true;
            }
        }

        // Enemies with a splineMove that do not dance follow their path. Before that, any idle
        // name saved by an earlier dance is restored.
        if (GetComponent<splineMove>() && !shouldDance)
        {
            GetComponent<splineMove>().StartMove();
            if (!tempAnimName.Equals(string.Empty))
            {
                idleAnimName[0] = tempAnimName;
            }

            if (type == Constants.EnemyType.kEnemyFemaleSwimmer)
            {
                animation.CrossFade(swimmingAnimName);
            }
            else
            {
                animation.CrossFade(runningAnimName);
            }
        }
        else if (shouldDance)
        {
            // The first idle name is saved once, before a dance first replaces it, so a later Init
            // can restore it even after two dances in a row.
            if (tempAnimName.Equals(string.Empty))
            {
                tempAnimName = idleAnimName[0];
            }
            idleAnimName[0] = danceAnimName;
            animation.CrossFade(idleAnimName[0]);
        }

        if (type == Constants.EnemyType.kEnemyTurtle && Controller.GetGameType() == Constants.GameType.kGameTypeNormal)
        {
            canAttack = false;
        }

        isRemoveCalled = false;
        // The first removal check runs one full interval after Init.
        InvokeRepeating("CheckForRemoval", removalInterval, removalInterval);
    }

    public void Place()
    {
        RaycastHit raycastHit;
        // Needs myTransform, so Reset must have run first. The enemy snaps to the hit point when
        // it lands on Terrain or Water. Otherwise it is killed silently and removed.
        if (Physics.Raycast(myTransform.position, Vector3.down, out raycastHit, float.PositiveInfinity))
        {
            if (raycastHit.transform.tag.Equals("Terrain") || raycastHit.transform.tag.Equals("Water"))
            {
                myTransform.position = raycastHit.point;
            }
            else
            {
                Die(false);
                Remove();
            }
        }
        else
        {
            Die(false);
            Remove();
        }
    }

    public void BecomeSafe()
    {
        // Running and Attacking are the only states handled here, so a ChangingDirection enemy is
        // left as it is.
        if (state == Constants.EnemyState.kEnemyRunning || state == Constants.EnemyState.kEnemyAttacking)
        {
            isSafe = true;
            state = Constants.EnemyState.kEnemyIdle;
            PlayIdleAnimation();
            StopLooking();
            if (attackSource && attackSource.isPlaying)
            {
                attackSource.Stop();
            }

            // Overrides the idle animation just started, so a swimming female swimmer keeps its
            // swim pose.
            if (type == Constants.EnemyType.kEnemyFemaleSwimmer && isSwimming)
            {
                animation.CrossFade(swimmingAnimName);
            }

            if (type == Constants.EnemyType.kEnemyDolphin || type == Constants.EnemyType.kEnemyOctopus || type == Constants.EnemyType.kEnemyOrca || type == Constants.EnemyType.kEnemyTurtle)
            {
                // Undoes the FreezePositionY added when the attack started.
                myRigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
        }
    }

    public void ApplyDamage(int playerDamage)
    {
        if (state != Constants.EnemyState.kEnemyDead)
        {
            // Example: with 80 health and hits of 30, health goes to 50, then 20, when the bar
            // turns red because it is at or below 35, then -10, when the enemy dies. The 35
            // threshold does not depend on maxHealth.
            health -= playerDamage;
            energyBar.SetValueCurrent(health);
            if (health <= 0)
            {
                // Only the four boss objects, matched by name, unlock content and show the
                // boss-kill display before the usual death.
                if (myTransform.name.Equals("turtle_anim_fbxBig"))
                {
                    Controller.UnlockTurtle();
                    GameController.SharedController().ShowBossKill();
                }
                else if (myTransform.name.Equals("orca_anim_fbxBig"))
                {
                    Controller.UnlockOrca();
                    GameController.SharedController().ShowBossKill();
                }
                else if (myTransform.name.Equals("dolphin_anim_fbxBig"))
                {
                    Controller.UnlockDolphin();
                    GameController.SharedController().ShowBossKill();
                }
                else if (myTransform.name.Equals("octopus_anim_fbxBig"))
                {
                    Controller.UnlockOctopus();
                    GameController.SharedController().ShowBossKill();
                }

                Die(true);
                StartCoroutine(ShowBloodEffect());
                UpdateStats();
            }
            else if (health <= 35)
            {
                var barRenderer = energyBar.gameObject.GetComponent<EnergyBarToolkit.FilledRenderer3D>();
                if (barRenderer.textureBarColor != Color.red)
                {
                    barRenderer.textureBarColor = Color.red;
                }
            }
        }
    }

    public void Remove()
    {
        // Does nothing unless the enemy is dead, and runs only once per Init.
        if (state == Constants.EnemyState.kEnemyDead && !isRemoveCalled)
        {
            isRemoveCalled = true;
            if (deathSource == null)
            {
                RemoveCompletely();
            }
            else
            {
                // The coroutine is started by name so that this StopCoroutine call can stop an
                // earlier copy.
                StopCoroutine("CheckForFinalRemoval");
                StartCoroutine("CheckForFinalRemoval");
            }
        }
    }

    private IEnumerator CheckForFinalRemoval()
    {
        // Checks once per frame until the death sound stops, then finishes removal.
        while (deathSource.isPlaying)
        {
            yield return null;
        }

        RemoveCompletely();
    }

    private void RemoveCompletely()
    {
        // Reports this enemy to GameController and then deactivates it, so it can be reused after
        // Reset and Init.
        GameController.SharedController().ReduceEnemies(gameObject.GetComponent<Enemy>());
        gameObject.SetActive(false);
    }

    public bool CanProvoke()
    {
        // Matches the only state in which Provoked acts.
        return state == Constants.EnemyState.kEnemyIdle;
    }

    public bool IsFree()
    {
        // Free is set only by Reset and lasts until Init moves the enemy to Idle.
        return state == Constants.EnemyState.kEnemyFree;
    }

    public bool IsSafe
    {
        get { return isSafe; }
        set { isSafe = value; }
    }

    public Constants.EnemyType Type
    {
        get { return type; }
    }
}
