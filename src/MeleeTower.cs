/*
 * Each frame counts attackCooldown down. When it reaches zero, it is reset and every EnemyAI
 * collider in range is pushed away, damaged, and given a coroutine that restores its movement
 * after knockbackTime.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Бьёт всех врагов в радиусе attackRange раз в 1/attackRate с и отбрасывает их.
/// </summary>
public class MeleeTower : MonoBehaviour
{
    public float damage = 2f;
    public float attackRate = 1f;
    public float attackRange = 1.5f;
    public float knockbackForce = 3f;
    public float knockbackTime = 0.2f;
    public LayerMask enemyLayer;
    public GameObject meleeEffectPrefab;
    private float attackCooldown;

    void Update()
    {
        attackCooldown -= Time.deltaTime;
        if (attackCooldown > 0) return;
        // With attackRate 2 the tower hits every 0.5 s; the first Update attacks at once because
        // the cooldown starts at 0.
        attackCooldown = 1f / attackRate;
        foreach (Collider2D hit in Physics2D.OverlapCircleAll(transform.position, attackRange, enemyLayer))
        {
            EnemyAI enemy = hit.GetComponent<EnemyAI>();
            if (enemy == null) continue;
            enemy.isKnockedBack = true;
            // The direction from tower to enemy is normalized, so the push speed is knockbackForce
            // whatever the distance.
            hit.GetComponent<Rigidbody2D>().velocity = (hit.transform.position - transform.position).normalized * knockbackForce;
            StartCoroutine(EndKnockback(enemy));
            hit.GetComponent<Health>().TakeDamage(damage);
            if (meleeEffectPrefab != null)
                Instantiate(meleeEffectPrefab, hit.transform.position, Quaternion.identity).GetComponent<MeleeEffect>().KillEffect(0.5f);
        }
    }

    IEnumerator EndKnockback(EnemyAI enemy)
    {
        yield return new WaitForSeconds(knockbackTime);
        if (enemy != null) enemy.ResetMovement();
    }
}
