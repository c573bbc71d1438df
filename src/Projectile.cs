/*
 * Moves toward its target at speed units per second. Once within 0.05 it damages the target's
 * Health and destroys itself, and if the target is gone first it just destroys itself.
 */
using UnityEngine;

/// <summary>
/// Летит к цели и ранит её; исчезает вместе с целью.
/// </summary>
public class Projectile : MonoBehaviour
{
    public float speed = 8f;
    private Transform target;
    private float damage;

    public void Initialize(Transform target, float damage)
    {
        this.target = target;
        this.damage = damage;
    }

    void Update()
    {
        if (target == null)
        {
            Destroy(gameObject);
            return;
        }
        transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.deltaTime);
        if (Vector3.Distance(transform.position, target.position) < 0.05f)
        {
            target.GetComponent<Health>().TakeDamage(damage);
            enabled = false;
            Destroy(gameObject);
        }
    }
}
