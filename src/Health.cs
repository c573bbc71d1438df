/*
 * Tracks health for plants and enemies, updating the bars and spawning a damage number on each
 * hit. It raises a static Dead event and destroys the object when health runs out. A plant's
 * maximum comes from its Health gene in Start. An enemy's maximum is set through SetMaxHealth
 * beforehand.
 */
using System;
using UnityEngine;

public class Health : MonoBehaviour {
    public float maxHealth = 10f;
    public float currentHealth;
    [SerializeField] private PlayerBars playerBars;
    [SerializeField] Animator animator;
    [SerializeField] private GameObject textDamage;

    /// <summary>
    /// Passes the dead object's Plant and EnemyAI; whichever component is missing arrives as null.
    /// </summary>
    public static event Action<Plant, EnemyAI> Dead;

    void Start() {
        var plant = GetComponent<Plant>();
        if (plant != null) {
            var data = plant.GetPlantData();
            maxHealth = data.GetGeneValue(GeneType.Health);
        }
        // Health starts full in Start. SetMaxHealth called after Start changes the maximum but not
        // the current value.
        currentHealth = maxHealth;
        playerBars.UpdateBars();
    }

    public void SetMaxHealth(float maxHealth) {
        this.maxHealth = maxHealth;
    }

    public void TakeDamage(float dmg) {
        // Each hit spawns a damage text showing the amount, before health is reduced.
        Instantiate(textDamage, transform.position, Quaternion.identity).GetComponent<DamageText>().Setup(dmg);
        currentHealth -= dmg;
        playerBars.UpdateBars();
        GameCore.SoundPlayer.PlaySoundFx("Hit");

        if (animator != null) {
            animator.SetTrigger("TakeDamage");
        }
        // Damage can push health below zero; Die runs once, on the hit that takes it to zero or less.
        if (currentHealth <= 0 && currentHealth + dmg > 0) {
            Die();
        }
    }

    void Die() {
        var plant = GetComponent<Plant>();
        EnemyAI enemy = GetComponent<EnemyAI>();
        Dead?.Invoke(plant, enemy);
        Destroy(gameObject);
    }
}
