/*
 * Applies timed stat effects to whatever tower, melee tower or enemy it sits on. Start saves the
 * base stats. Each new effect sets those stats to base times its modifiers and may attach a
 * particle visual tinted with the effect colour. One coroutine counts down all active effects each
 * frame. When an effect expires it restores the base stats, fades out its visual and reapplies the
 * latest effect still running. Effects are told apart by name.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class EffectData
{
    public string effectName;
    public EffectType effectType;
    public GameObject visualEffectPrefab;
    public float duration = 5f;
    public float damageModifier = 1f;
    public float attackSpeedModifier = 1f;
    public float moveSpeedModifier = 1f;
    public float rangeModifier = 1f;
    public Color effectColor = Color.white; 
}
public class EffectSystem : MonoBehaviour
{
    /// <summary>
    /// Pairs an effect with its countdown and its spawned visual, if any.
    /// </summary>
    private class ActiveEffect
    {
        public EffectData effect;
        public float remainingTime;
        public GameObject visualEffectInstance;

        public ActiveEffect(EffectData effect, float duration, GameObject visual)
        {
            this.effect = effect;
            this.remainingTime = duration;
            this.visualEffectInstance = visual;
        }
    }

    /// <summary>
    /// Base values saved once in Start. Every apply or restore works from these, never from the
    /// current stats.
    /// </summary>
    private Dictionary<StatType, float> originalStats = new Dictionary<StatType, float>();
    private List<ActiveEffect> activeEffects = new List<ActiveEffect>();
    /// <summary>
    /// Holds the running countdown so ApplyEffect starts at most one.
    /// </summary>
    private Coroutine effectCoroutine;

    void Start()
    {
        SaveOriginalStats();
    }

    /// <summary>
    /// A tower's values are written first, then a melee tower's under the same keys. An enemy
    /// stores only its move speed, read from its own copy of its data.
    /// </summary>
    void SaveOriginalStats()
    {
        Tower tower = GetComponent<Tower>();
        if (tower != null)
        {
            originalStats[StatType.Damage] = tower.damage;
            originalStats[StatType.AttackSpeed] = tower.fireRate;
            originalStats[StatType.Range] = tower.range;
        }

        EnemyAI enemy = GetComponent<EnemyAI>();
        if (enemy != null)
        {
            originalStats[StatType.MoveSpeed] = enemy.GetEnemyData().speed;
        }

        MeleeTower meleeTower = GetComponent<MeleeTower>();
        if (meleeTower != null)
        {
            originalStats[StatType.Damage] = meleeTower.damage;
            originalStats[StatType.AttackSpeed] = meleeTower.attackRate;
            originalStats[StatType.Range] = meleeTower.attackRange;
        }
    }

    /// <summary>
    /// Applying an effect with the same name again only resets its timer to the full duration. Its
    /// modifiers are not reapplied and a second visual is not spawned.
    /// </summary>
    public void ApplyEffect(EffectData effect)
    {
        ActiveEffect existingEffect = activeEffects.Find(e => e.effect.effectName == effect.effectName);
        if (existingEffect != null)
        {
            existingEffect.remainingTime = effect.duration;
            return;
        }

        GameObject visualInstance = null;
        if (effect.visualEffectPrefab != null)
        {
            visualInstance = Instantiate(effect.visualEffectPrefab, transform);
            visualInstance.transform.localPosition = Vector3.zero;

            ParticleSystem[] particles = visualInstance.GetComponentsInChildren<ParticleSystem>();
            foreach (var particle in particles)
            {
                var main = particle.main;
                // Tints every particle system in the visual with the effect colour.
                main.startColor = effect.effectColor;
            }
        }

        // Modifiers are taken from base stats, so effects do not stack. With base damage 10,
        // applying a 1.5 effect and then a 0.5 effect gives 5, not 7.5.
        ApplyStatModifiers(effect, true);
        activeEffects.Add(new ActiveEffect(effect, effect.duration, visualInstance));

        if (effectCoroutine == null)
        {
            effectCoroutine = StartCoroutine(UpdateEffects());
        }
    }

    /// <summary>
    /// Apply sets stat = base × modifier; restore sets stat = base. Damage is rounded to an int.
    /// For example, 7 × 1.3 = 9.1 becomes 9.
    /// </summary>
    void ApplyStatModifiers(EffectData effect, bool apply)
    {
        Tower tower = GetComponent<Tower>();
        if (tower != null)
        {
            if (apply)
            {
                tower.damage = Mathf.RoundToInt(originalStats[StatType.Damage] * effect.damageModifier);
                tower.fireRate = originalStats[StatType.AttackSpeed] * effect.attackSpeedModifier;
                tower.range = originalStats[StatType.Range] * effect.rangeModifier;
            }
            else
            {
                tower.damage = Mathf.RoundToInt(originalStats[StatType.Damage]);
                tower.fireRate = originalStats[StatType.AttackSpeed];
                tower.range = originalStats[StatType.Range];
            }

            UpdateRangeIndicator(tower);
        }

        MeleeTower meleeTower = GetComponent<MeleeTower>();
        if (meleeTower != null)
        {
            if (apply)
            {
                meleeTower.damage = Mathf.RoundToInt(originalStats[StatType.Damage] * effect.damageModifier);
                meleeTower.attackRate = originalStats[StatType.AttackSpeed] * effect.attackSpeedModifier;
                meleeTower.attackRange = originalStats[StatType.Range] * effect.rangeModifier;
            }
            else
            {
                meleeTower.damage = Mathf.RoundToInt(originalStats[StatType.Damage]);
                meleeTower.attackRate = originalStats[StatType.AttackSpeed];
                meleeTower.attackRange = originalStats[StatType.Range];
            }
        }

        EnemyAI enemy = GetComponent<EnemyAI>();
        if (enemy != null)
        {
            if (apply)
            {
                // This writes speed into the enemy's own copy of its EnemyData.
                enemy.GetEnemyData().speed = originalStats[StatType.MoveSpeed] * effect.moveSpeedModifier;
            }
            else
            {
                enemy.GetEnemyData().speed = originalStats[StatType.MoveSpeed];
            }
        }
    }

    /// <summary>
    /// The indicator scale is the diameter: a range of 3 gives a 6 × 6 scale.
    /// </summary>
    void UpdateRangeIndicator(Tower tower)
    {
        if (tower.rangeIndicator != null)
        {
            tower.rangeIndicator.transform.localScale = new Vector3(
                tower.range * 2,
                tower.range * 2,
                1
            );
        }
    }

    IEnumerator UpdateEffects()
    {
        // Once the list is empty the loop ends and the handle is cleared, so the next ApplyEffect
        // starts a new countdown.
        while (activeEffects.Count > 0)
        {
            float deltaTime = Time.deltaTime;

            // Goes backwards so RemoveAt inside the loop does not skip entries. An effect with
            // duration 0 expires on its first frame.
            for (int i = activeEffects.Count - 1; i >= 0; i--)
            {
                activeEffects[i].remainingTime -= deltaTime;

                if (activeEffects[i].remainingTime <= 0)
                {
                    // Removing an effect restores the saved stats, and the latest effect still
                    // active is then applied again.
                    RemoveEffect(activeEffects[i]);
                    activeEffects.RemoveAt(i);
                    if (activeEffects.Count > 0) ApplyStatModifiers(activeEffects[activeEffects.Count - 1].effect, true);
                }
            }

            yield return null;
        }

        effectCoroutine = null;
    }

    void RemoveEffect(ActiveEffect activeEffect)
    {
        ApplyStatModifiers(activeEffect.effect, false);

        if (activeEffect.visualEffectInstance != null)
        {
            StartCoroutine(FadeOutEffect(activeEffect.visualEffectInstance));
        }
    }

    IEnumerator FadeOutEffect(GameObject effect)
    {
        // Fades over 0.5 seconds by lowering the start colour alpha of each particle system. At
        // 0.25 seconds the alpha is 0.5. The visual is destroyed when the fade ends.
        ParticleSystem[] particles = effect.GetComponentsInChildren<ParticleSystem>();
        float elapsed = 0f;
        float duration = 0.5f;

        while (elapsed < duration)
        {
            elapsed += Time.deltaTime;
            float alpha = 1 - (elapsed / duration);

            foreach (var particle in particles)
            {
                var main = particle.main;
                Color color = main.startColor.color;
                color.a = alpha;
                main.startColor = color;
            }

            yield return null;
        }

        Destroy(effect);
    }

    public bool HasEffect(string effectName)
    {
        return activeEffects.Exists(e => e.effect.effectName == effectName);
    }

    /// <summary>
    /// Returns 0 when no active effect has that name.
    /// </summary>
    public float GetRemainingTime(string effectName)
    {
        ActiveEffect activeEffect = activeEffects.Find(e => e.effect.effectName == effectName);
        return activeEffect != null ? activeEffect.remainingTime : 0f;
    }
}
