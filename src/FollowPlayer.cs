using UnityEngine;

/// <summary>
/// On the camera: keeps to the target's x and y.
/// </summary>
public class FollowPlayer : MonoBehaviour
{
    Transform target;

    public void SetTarget(Transform target)
    {
        this.target = target;
    }

    void LateUpdate()
    {
        if (target != null)
        {
            transform.position = new Vector3(target.position.x, target.position.y, transform.position.z);
        }
    }
}
