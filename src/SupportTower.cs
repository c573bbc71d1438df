/*
 * Aura tower that adds a trigger circle in Start, tracks objects on the "Plants" and "Enemy"
 * layers while they are inside it, and on a timer gives each tracked plant one random buff and
 * each tracked enemy one random debuff through their EffectSystem. Each application may spawn a
 * small particle burst, and an optional coroutine makes the aura effect pulse.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SupportTower : MonoBehaviour
{
    [Header("Эффекты")]
    public EffectData[] buffEffects;   // Положительные эффекты для союзников
    public EffectData[] debuffEffects; // Отрицательные эффекты для врагов
    
    [Header("Настройки башни")]
    public float effectRange = 4f;     // Радиус действия эффекта
    public float effectRate = 1f;      // Частота применения эффектов (1 = раз в секунду)
    public bool affectAllies = true;   // Влияет на союзников
    public bool affectEnemies = true;  // Влияет на врагов
    
    [Header("Визуальные эффекты")]
    public GameObject rangeIndicator;  // Индикатор радиуса
    public ParticleSystem auraEffect;  // Эффект ауры
    public Transform effectPoint;      // Точка эффекта
    
    [Header("Настройки ауры")]
    public bool hasAura = true;        // Есть ли постоянная аура
    public float auraPulseRate = 2f;   // Частота пульсации ауры
    
    /// <summary>
    /// Starts at zero, so the first Update applies effects at once.
    /// </summary>
    private float effectCooldown;
    private CircleCollider2D triggerCollider;
    /// <summary>
    /// Filled and emptied by the trigger callbacks without duplicates; ApplyEffects' null checks
    /// skip entries destroyed while still listed.
    /// </summary>
    private List<GameObject> affectedAllies = new List<GameObject>();
    private List<GameObject> affectedEnemies = new List<GameObject>();
    
    private void Start()
    {
        // The collider is built only here, so changing effectRange later does not resize it;
        // trigger callbacks also need a Rigidbody2D on one of the two objects.
        triggerCollider = gameObject.AddComponent<CircleCollider2D>();
        triggerCollider.isTrigger = true;
        triggerCollider.radius = effectRange;
        
        if (rangeIndicator != null)
        {
            // Scale equals the diameter, e.g. effectRange 4 gives a scale of 8.
            rangeIndicator.transform.localScale = new Vector3(effectRange * 2, effectRange * 2, 1);
            SpriteRenderer indicatorRenderer = rangeIndicator.GetComponent<SpriteRenderer>();
            if (indicatorRenderer != null)
            {
                // The indicator stays hidden, pre-tinted translucent cyan with alpha 0.2.
                indicatorRenderer.enabled = false;
                indicatorRenderer.color = new Color(0f, 1f, 1f, 0.2f);
            }
        }
        
        if (hasAura && auraEffect != null)
        {
            StartCoroutine(AuraPulse());
        }
    }
    
    private void Update()
    {
        if (effectCooldown <= 0)
        {
            ApplyEffects();
            // The period is 1/effectRate seconds, e.g. 2 gives 0.5 s; because the decrement only
            // runs on non-firing frames, each interval lasts up to one extra frame. An effectRate
            // of 0 gives an infinite cooldown, so effects apply only once.
            effectCooldown = 1f / effectRate;
        }
        else
        {
            effectCooldown -= Time.deltaTime;
        }
    }
    
    private void ApplyEffects()
    {
        if (affectAllies && buffEffects.Length > 0)
        {
            foreach (GameObject ally in affectedAllies)
            {
                if (ally != null)
                {
                    ApplyRandomBuff(ally);
                }
            }
        }
        
        if (affectEnemies && debuffEffects.Length > 0)
        {
            foreach (GameObject enemy in affectedEnemies)
            {
                if (enemy != null)
                {
                    ApplyRandomDebuff(enemy);
                }
            }
        }
    }
    
    private void ApplyRandomBuff(GameObject target)
    {
        EffectSystem effectSystem = target.GetComponent<EffectSystem>();
        if (effectSystem != null && buffEffects.Length > 0)
        {
            // Integer Random.Range excludes the upper bound, so every index of the array can be
            // picked with equal chance.
            int randomIndex = Random.Range(0, buffEffects.Length);
            EffectData buff = buffEffects[randomIndex];
            effectSystem.ApplyEffect(buff);
            
            if (effectPoint != null)
            {
                // Buff particles appear at effectPoint, while debuff particles appear at the
                // enemy; both need effectPoint set.
                CreateEffectParticles(effectPoint.position, buff.effectColor);
            }
        }
    }
    
    private void ApplyRandomDebuff(GameObject target)
    {
        EffectSystem effectSystem = target.GetComponent<EffectSystem>();
        if (effectSystem != null && debuffEffects.Length > 0)
        {
            int randomIndex = Random.Range(0, debuffEffects.Length);
            EffectData debuff = debuffEffects[randomIndex];
            effectSystem.ApplyEffect(debuff);
            
            if (effectPoint != null)
            {
                CreateEffectParticles(target.transform.position, debuff.effectColor);
            }
        }
    }
    
    private void CreateEffectParticles(Vector3 position, Color color)
    {
        // Throwaway object emitting one burst of 10 particles with no continuous emission, each
        // living 0.5 s, removed after 1 s.
        GameObject particles = new GameObject("EffectParticles");
        particles.transform.position = position;
        
        ParticleSystem ps = particles.AddComponent<ParticleSystem>();
        
        ParticleSystem.MainModule main = ps.main;
        main.startColor = color;
        main.startSize = 0.2f;
        main.startLifetime = 0.5f;
        main.maxParticles = 10;
        
        ParticleSystem.EmissionModule emission = ps.emission;
        emission.rateOverTime = 0;
        emission.SetBursts(new ParticleSystem.Burst[] {
            new ParticleSystem.Burst(0.0f, 10)
        });
        
        ps.Play();
        Destroy(particles, 1f);
    }
    
    private IEnumerator AuraPulse()
    {
        while (hasAura && auraEffect != null)
        {
            float elapsed = 0f;
            // One cycle is a full sine period of 1/auraPulseRate seconds scaling the aura between
            // 0.9 and 1.1, then a hold of the same length, e.g. rate 2 gives 0.5 s of pulse and
            // 0.5 s of rest.
            float pulseDuration = 1f / auraPulseRate;
            
            while (elapsed < pulseDuration)
            {
                elapsed += Time.deltaTime;
                float scale = 1f + Mathf.Sin(elapsed * Mathf.PI * 2 * auraPulseRate) * 0.1f;
                auraEffect.transform.localScale = new Vector3(scale, scale, 1f);
                yield return null;
            }
            
            yield return new WaitForSeconds(pulseDuration);
        }
    }
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        // Layers are matched by name; an EffectSystem is added to newcomers lacking one so later
        // buffs and debuffs have a receiver.
        if (other.gameObject.layer == LayerMask.NameToLayer("Plants"))
        {
            if (!affectedAllies.Contains(other.gameObject))
            {
                affectedAllies.Add(other.gameObject);
                
                if (other.GetComponent<EffectSystem>() == null)
                {
                    other.gameObject.AddComponent<EffectSystem>();
                }
            }
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            if (!affectedEnemies.Contains(other.gameObject))
            {
                affectedEnemies.Add(other.gameObject);
                
                if (other.GetComponent<EffectSystem>() == null)
                {
                    other.gameObject.AddComponent<EffectSystem>();
                }
            }
        }
    }
    
    private void OnTriggerExit2D(Collider2D other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("Plants"))
        {
            // Removing an object that is not listed does nothing.
            affectedAllies.Remove(other.gameObject);
        }
        else if (other.gameObject.layer == LayerMask.NameToLayer("Enemy"))
        {
            affectedEnemies.Remove(other.gameObject);
        }
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawWireSphere(transform.position, effectRange);
    }
}
