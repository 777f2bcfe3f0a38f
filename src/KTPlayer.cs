using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The shark. It moves as the joystick or the keys tell it, stays inside its limits, and bites every
/// enemy it touches once every attack clip's length while the game runs.
/// </summary>
public class KTPlayer : MonoBehaviour
{
    public float xUpLimit = 180f;
    public float zUpLimit = 180f;
    public float xDownLimit = -180f;
    public float zDownLimit = -180f;
    public string idleAnimName = "idle";
    public string swimAnimName = "swim";
    public string fastSwimAnimName = "fastswim";
    public string attackAnimName = "attack";
    public string damageAnimName = "damage";
    public string deathAnimName = "death";
    public AudioSource startingSource;

    Constants.PlayerState state;
    bool isKeptStill;
    float nextBiteTime;
    Enemy lookAtEnemy;
    List<Enemy> touchingEnemies = new List<Enemy>();

    void Update()
    {
        transform.position = new Vector3(Mathf.Clamp(transform.position.x, xDownLimit, xUpLimit), transform.position.y,
            Mathf.Clamp(transform.position.z, zDownLimit, zUpLimit));

        touchingEnemies.RemoveAll(enemy => enemy == null || !enemy.gameObject.activeInHierarchy);
        if (touchingEnemies.Count > 0 && CanTakeDamage() && Time.time >= nextBiteTime)
        {
            animation.CrossFade(attackAnimName);
            nextBiteTime = Time.time + animation.GetClip(attackAnimName).length;
            foreach (Enemy enemy in touchingEnemies.ToArray())
            {
                enemy.ApplyDamage(Controller.GetStrength());
            }
        }
    }

    void OnCollisionEnter(Collision other)
    {
        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy != null && !touchingEnemies.Contains(enemy))
        {
            touchingEnemies.Add(enemy);
        }
    }

    void OnCollisionExit(Collision other)
    {
        touchingEnemies.Remove(other.gameObject.GetComponent<Enemy>());
    }

    /// <summary>
    /// Idle stops the shark; walking and running turn it to the direction (x east, y north) and move it
    /// there, running at Controller's speed and walking at half of it.
    /// </summary>
    public void Move(Vector2 direction, Constants.PlayerState newState)
    {
        if (state == Constants.PlayerState.kPlayerDead || isKeptStill)
        {
            return;
        }
        state = newState;
        Vector3 dir = new Vector3(direction.x, 0f, direction.y).normalized;
        if (newState == Constants.PlayerState.kPlayerIdle || dir == Vector3.zero)
        {
            rigidbody.velocity = Vector3.zero;
            animation.CrossFade(idleAnimName);
            return;
        }
        float speed = Controller.GetSpeed();
        if (newState == Constants.PlayerState.kPlayerWalking)
        {
            speed /= 2f;
        }
        transform.forward = dir;
        rigidbody.velocity = dir * speed;
        animation.CrossFade(newState == Constants.PlayerState.kPlayerRunning ? fastSwimAnimName : swimAnimName);
    }

    public void Die()
    {
        state = Constants.PlayerState.kPlayerDead;
        rigidbody.velocity = Vector3.zero;
        animation.CrossFade(deathAnimName);
    }

    /// <summary>
    /// Stops the shark; keepStill holds it there for good, as when an adventure is won.
    /// </summary>
    public void BecomeIdle(bool keepStill)
    {
        Move(Vector2.zero, Constants.PlayerState.kPlayerIdle);
        isKeptStill = keepStill;
    }

    public IEnumerator PlayStartingSound()
    {
        yield return new WaitForSeconds(0.5f);
        startingSource.Play();
    }

    /// <summary>
    /// The first attacker is taken on: an idle shark turns to face it. Others are not, and get false.
    /// </summary>
    public bool MakeLookAt(Enemy enemy)
    {
        if (lookAtEnemy != null && lookAtEnemy != enemy)
        {
            return false;
        }
        lookAtEnemy = enemy;
        Vector3 dir = enemy.transform.position - transform.position;
        dir.y = 0f;
        if (state == Constants.PlayerState.kPlayerIdle && dir != Vector3.zero)
        {
            transform.forward = dir;
        }
        return true;
    }

    public void StopLookAt(Enemy enemy)
    {
        if (lookAtEnemy == enemy)
        {
            lookAtEnemy = null;
        }
    }

    public bool CanTakeDamage()
    {
        return state != Constants.PlayerState.kPlayerDead && GameController.SharedController().CanInteract;
    }

    public void TakeDamage()
    {
        if (state != Constants.PlayerState.kPlayerDead)
        {
            animation.CrossFade(damageAnimName);
        }
    }
}
