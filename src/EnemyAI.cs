/*
 * Enemy that walks to the nearest plant and hits it on a cooldown. Each frame, Update picks a
 * target if it has none. It then moves the Rigidbody2D toward the target until within attackRange,
 * then stops and attacks. Worms and snails pause now and then to play a sprite animation. The worm
 * animation also makes the sprite invisible, tracked by IsVisibleWorm. EffectSystem reads and
 * changes the speed in this enemy's data copy.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EnemyAI : MonoBehaviour {
    [SerializeField]
    private EnemyData enemyData;
    private float attackTimer = 0f;

    [Header("Отбрасывание")]
    [HideInInspector] public bool isKnockedBack = false;

    private Rigidbody2D rb;
    private SpriteRenderer spriteRenderer;

    private float wormTimer;
    public bool IsVisibleWorm;
    private Plant targetPlant;

    void Awake() {
        rb = GetComponent<Rigidbody2D>();
        // A missing body is added with no gravity and no rotation so the enemy moves flat across
        // the 2D scene.
        if (rb == null) {
            rb = gameObject.AddComponent<Rigidbody2D>();
            rb.gravityScale = 0f;
            rb.constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        spriteRenderer = GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// The direction argument and scale local are not used; health is taken from the data passed
    /// in. The enemy keeps its own copy of the data, so an effect on its speed slows no other enemy.
    /// </summary>
    public void Initialize(EnemyData enemyData, float direction) {
        this.enemyData = Instantiate(enemyData);
        spriteRenderer.sprite = enemyData.sprite1;

        Vector3 scale = transform.localScale;

        GetComponent<Health>().SetMaxHealth(enemyData.Health);
    }

    void Update() {
        // FindTarget does nothing while the target is alive. Once the plant is destroyed it counts
        // as null and a new nearest plant is chosen.
        FindTarget();

        if (targetPlant == null || isKnockedBack)
            return;

        float distance = Vector3.Distance(transform.position, targetPlant.transform.position);

        if (distance > enemyData.attackRange) {
            MoveToTarget();
        }
        else {
            rb.velocity = Vector2.zero;
            AttackPlant();
        }
    }

    public void ResetMovement() {
        isKnockedBack = false;
        if (rb != null)
            rb.velocity = Vector2.zero;
    }

    public EnemyType GetEnemyType() {
        return enemyData.enemyType;
    }

    public EnemyData GetEnemyData() {
        return enemyData;
    }

    /// <summary>
    /// Takes the closest plant by straight-line distance. The strict &lt; keeps the earlier plant
    /// on a tie. With no plants the target stays null and Update returns.
    /// </summary>
    void FindTarget() {
        if (targetPlant != null) return;

        List<Plant> allPlants = BattleManager.Instance.plants;
        float minDistance = float.PositiveInfinity;

        foreach (Plant plant in allPlants) {
            float distance = Vector3.Distance(transform.position, plant.transform.position);
            if (distance < minDistance) {
                minDistance = distance;
                targetPlant = plant;
            }
        }
    }

    void MoveToTarget() {
        Vector2 direction = (targetPlant.transform.position - transform.position).normalized;
        // Worms and snails add up time. On the frame the total passes wormTimerInt (3 seconds by
        // default) it resets and the animation starts. Velocity is not set on that frame, so the
        // previous velocity carries over.
        if (enemyData.enemyType == EnemyType.worm) {
            wormTimer += Time.deltaTime;
            if (wormTimer > enemyData.wormTimerInt) {
                wormTimer = 0;
                StartCoroutine(WormAnim());
            }
            else {
                rb.velocity = direction * enemyData.speed;
            }
        }
        else if (enemyData.enemyType == EnemyType.snail)
        {
            wormTimer += Time.deltaTime;
            if (wormTimer > enemyData.wormTimerInt)
            {
                wormTimer = 0;
                StartCoroutine(SnailAnim());
            }
            else
            {
                rb.velocity = direction * enemyData.speed;
            }
        }
        else {
            rb.velocity = direction * enemyData.speed;
        }
        // flipX is on while moving left and off while moving right. A purely vertical direction
        // keeps the current flip.
        if ((direction.x > 0 && spriteRenderer.flipX) ||
        (direction.x < 0 && !spriteRenderer.flipX)) {
            spriteRenderer.flipX = !spriteRenderer.flipX;
        }
    }

    /// <summary>
    /// Makes the sprite opaque, shows four frames 0.2 seconds each, then sets alpha to 0. The worm
    /// is hidden again 0.8 seconds after the animation starts.
    /// </summary>
    IEnumerator WormAnim() {
        spriteRenderer.color = new Color(255, 255, 255, 255);
        IsVisibleWorm = true;
        spriteRenderer.sprite = enemyData.sprite1;
        yield return new WaitForSeconds(0.2f);
        spriteRenderer.sprite = enemyData.sprite2;
        yield return new WaitForSeconds(0.2f);
        spriteRenderer.sprite = enemyData.sprite3;
        yield return new WaitForSeconds(0.2f);
        spriteRenderer.sprite = enemyData.sprite4;
        yield return new WaitForSeconds(0.2f);
        spriteRenderer.color = new Color(255, 255, 255, 0);
        IsVisibleWorm = false;
    }

    IEnumerator SnailAnim() {
        spriteRenderer.sprite = enemyData.sprite2;
        yield return new WaitForSeconds(1f);
        spriteRenderer.sprite = enemyData.sprite1;
    }

    IEnumerator AtackAnim() {
        spriteRenderer.sprite = enemyData.spriteAtack;
        yield return new WaitForSeconds(1f);
        spriteRenderer.sprite = enemyData.sprite1;
    }

    /// <summary>
    /// The timer only runs while in range. With cooldown 1.5 and damage 2, a plant loses 2 health
    /// every 1.5 seconds. An attack also makes a hidden worm visible again.
    /// </summary>
    void AttackPlant() {
        attackTimer += Time.deltaTime;

        if (attackTimer >= enemyData.attackCooldown) {
            IsVisibleWorm = true;
            spriteRenderer.color = new Color(255, 255, 255, 255);
            StartCoroutine(AtackAnim());
            attackTimer = 0f;

            Health plantHealth = targetPlant.GetComponent<Health>();
            if (plantHealth != null) {
                plantHealth.TakeDamage(enemyData.attackDamage);
            }
        }
    }
}
