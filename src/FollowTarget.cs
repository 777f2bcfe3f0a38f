/*
 * Makes this object trail a target, keeping the world-space position and angle offsets it had at
 * Start and easing toward them each frame.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    public Transform target;
    Transform myTransform;
    Vector3 posDiff;
    Vector3 anglesDiff;

	void Start ()
    {
        myTransform = transform;
        Calculate();
	}

    void Calculate()
    {
        posDiff = target.position - myTransform.position;
        anglesDiff = target.eulerAngles - myTransform.eulerAngles;
    }
	
	void Update ()
    {
        Vector3 pos = new Vector3(target.position.x - posDiff.x, target.position.y - posDiff.y, target.position.z - posDiff.z);
        Vector3 eulerAngles = new Vector3(target.eulerAngles.x - anglesDiff.x,
            target.eulerAngles.y - anglesDiff.y, target.eulerAngles.z - anglesDiff.z);
        // Using deltaTime as the blend moves a fixed share of the gap each frame, e.g. 2% at 0.02
        // s, so motion slows as the gap closes.
        myTransform.position = Vector3.Lerp(myTransform.position, pos, Time.deltaTime);
        // The rotation is lerped as a whole, so a wrap from 359 to 0 degrees turns the short way.
        myTransform.rotation = Quaternion.Lerp(myTransform.rotation, Quaternion.Euler(eulerAngles), Time.deltaTime);
	}
}
