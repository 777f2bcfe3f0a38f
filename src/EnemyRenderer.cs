/*
 * Sets this renderer's material from mats, indexed by Controller's male or female value, and asks
 * the parent enemy to remove itself once no camera renders it.
 */
using UnityEngine;

public class EnemyRenderer : MonoBehaviour
{
    public Enemy parent;
    public Material[] mats;
    public bool isMale;

    void Awake()
    {
        if (mats.Length > 0)
        {
            if (isMale)
            {
                renderer.material = mats[Controller.GetMaleMatValue()];
            }
            else
            {
                renderer.material = mats[Controller.GetFemaleMatValue()];
            }
        }
    }

    void OnBecameInvisible()
    {
        parent.Remove();
    }
}
