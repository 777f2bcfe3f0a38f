using UnityEngine;

/// <summary>
/// On the main camera: follows the shark from behind at a set distance and height, looking at it.
/// </summary>
public class KTCamera : MonoBehaviour
{
    public Transform target;
    public float distance = 20f;
    public float height = 8f;

    void LateUpdate()
    {
        Vector3 back = target.forward;
        back.y = 0f;
        transform.position = target.position - back.normalized * distance + Vector3.up * height;
        transform.LookAt(target);
    }
}
