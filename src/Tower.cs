/*
 * Shooting tower: every frame it picks the nearest enemy on enemyLayer lying between minRange and
 * range, turns its sprite toward it, and fires a projectile carrying damage whenever the cooldown
 * has run out. On a Plant object, range, damage and the first cooldown come from the plant's
 * genes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Tower : MonoBehaviour
{
    [Header("Характеристики башни")]
    public float range = 5f;
    public float minRange = 2f;
    public float fireRate = 1f;
    public float damage = 1f;
    
    public GameObject projectilePrefab;
    public GameObject shootEffectPrefab;
    
    [Header("Визуальные эффекты")]
    public GameObject rangeIndicator;
    public Transform firePoint;
    
    public LayerMask enemyLayer;
    /// <summary>
    /// Counts down only on frames with a target in the ring; after the gene-set first wait, shots
    /// are spaced by 1/fireRate.
    /// </summary>
    private float fireCooldown;
    private Transform currentTarget;
    private SpriteRenderer rangeRenderer;
    private Animator animator;

    private void Start()
    {
        if (rangeIndicator != null)
        {
            rangeRenderer = rangeIndicator.GetComponent<SpriteRenderer>();
            if (rangeRenderer != null)
            {
                // Настраиваем размер индикатора согласно радиусу атаки
                rangeIndicator.transform.localScale = new Vector3(range * 2, range * 2, 1);
                
                // По умолчанию скрываем индикатор
                rangeRenderer.enabled = false;
            }
        }
        
        // Update and Shoot use the animator without a null check, so the object needs an Animator.
        animator = GetComponent<Animator>();
        
        Plant plant = GetComponent<Plant>();
        if (plant != null)
        {
            PlantData data = plant.GetPlantData();
            // Gene values replace the inspector ones, and the indicator is rescaled because it was
            // sized with the old range above.
            range = data.GetGeneValue(GeneType.attackRange);
            if (rangeIndicator != null) rangeIndicator.transform.localScale = new Vector3(range * 2, range * 2, 1);
            damage = data.GetGeneValue(GeneType.attackDamage);
            fireCooldown = data.GetGeneValue(GeneType.attackCooldown);
        }
    }

    private void Update()
    {
        FindTarget();

        // Атакуем цель, если она есть
        if (currentTarget != null)
        {
            var sr = gameObject.GetComponent<SpriteRenderer>();
            
            // Ends with flipX false for a target to the right and true for one to the left; a
            // target at the same x leaves it unchanged.
            float direction = currentTarget.position.x - transform.position.x;

            // Проверяем, нужно ли поменять флип
            if ((direction > 0 && sr.flipX) || (direction < 0 && !sr.flipX))
            {
                sr.flipX = !sr.flipX; // Меняем флип
            }
            
            float distance = Vector2.Distance(transform.position, currentTarget.position);
            if (distance <= range && distance >= minRange)
            {
                if (fireCooldown <= 0)
                {
                    Shoot();
                    fireCooldown = 1f / fireRate;
                }
                else
                {
                    // The timer pauses while no target is in the ring, and the frame that brings
                    // it to zero fires only on the next frame, e.g. fireRate 2 spaces shots by at
                    // least 0.5 s.
                    fireCooldown -= Time.deltaTime;
                }
            }
            else
            {
                // Визуальный эффект, когда цель вне дистанции атаки
                StartCoroutine(ShowWarningEffect());
            }
            // Returning here keeps "Atack" set while a target exists; it is cleared only on frames
            // without one.
            return;
        }

        animator.SetBool("Atack", false);
    }

    private void FindTarget()
    {
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(transform.position, range, enemyLayer);
        // Starting at range means only centres nearer than range count; e.g. with minRange 2 and
        // range 5, enemies at 1.5, 3 and 4 give the one at 3.
        float closestDistance = range;
        Transform closestTarget = null;
        
        foreach (var collider in hitColliders)
        {
            float distance = Vector2.Distance(transform.position, collider.transform.position);
            if (distance >= minRange)
            {
                // Every collider on enemyLayer needs an EnemyAI; worms count only while
                // IsVisibleWorm is true.
                EnemyAI enemyAI = collider.GetComponent<EnemyAI>();
                if ((enemyAI.GetEnemyType() == EnemyType.worm && enemyAI.IsVisibleWorm) || (enemyAI.GetEnemyType() != EnemyType.worm))
                {
                    if (distance < closestDistance)
                    {
                        closestDistance = distance;
                        closestTarget = collider.transform;
                    }
                }
            }
        }
        
        currentTarget = closestTarget;
    }
    
    private void Shoot()
    {
        if (projectilePrefab != null && firePoint != null && currentTarget != null)
        {
            GameObject projectileObj = Instantiate(projectilePrefab, firePoint.position, Quaternion.identity);
            
            Projectile projectile = projectileObj.GetComponent<Projectile>();
            if (projectile != null)
            {
                projectile.Initialize(currentTarget, damage);
            }
        }

        // The attack flag and flash run even when no projectile could be made.
        animator.SetBool("Atack", true);
        
        StartCoroutine(ShootEffect());
    }

    private IEnumerator ShootEffect()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            sr.color = Color.yellow;
            yield return new WaitForSeconds(0.05f);
            // Resets to white rather than the prior color.
            sr.color = Color.white;
        }
    }

    private IEnumerator ShowWarningEffect()
    {
        SpriteRenderer sr = GetComponent<SpriteRenderer>();
        if (sr != null)
        {
            Color originalColor = sr.color;
            sr.color = Color.red;
            yield return new WaitForSeconds(0.1f);
            sr.color = originalColor;
        }
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawWireSphere(transform.position, range);
        
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, minRange);
    }
}
