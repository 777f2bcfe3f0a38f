using UnityEngine;

/// <summary>
/// On the shark: every idle enemy that comes within range is provoked, to attack or to flee.
/// </summary>
public class RadarSystem : MonoBehaviour
{
    public float range = 40f;

    void Update()
    {
        foreach (Enemy enemy in FindObjectsOfType<Enemy>())
        {
            if (enemy.CanProvoke() && Vector3.Distance(enemy.transform.position, transform.position) <= range)
            {
                enemy.IsSafe = false;
                enemy.Provoked();
            }
        }
    }
}
