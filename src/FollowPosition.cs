/*
 * Places this object on a target's position each frame. The target defaults to the object tagged
 * "Player". If the target is gone, the object can destroy itself.
 */
using UnityEngine;

public class FollowPosition : MonoBehaviour
{
    public Transform target;
    public bool destroyWhenNoTarget;
    private Transform tf;

    void Start()
    {
        tf = transform;
        if (target == null) target = GameObject.FindGameObjectWithTag("Player").transform;
    }


    /// <summary>
    /// LateUpdate runs after every Update, so the position copied is the target's final one for the
    /// frame.
    /// </summary>
    private void LateUpdate()
    {
        if (target != null) tf.position = target.position;
        else if(destroyWhenNoTarget) Destroy(gameObject);
    }
}
