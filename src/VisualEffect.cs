/*
 * Timed effect that tints its sprite, particles and light with effectColor, pulses the sprite's
 * alpha and flickers the light, then destroys its object.
 */
using UnityEngine;
using System.Collections;

public class VisualEffect : MonoBehaviour
{
    [Header("Настройки эффекта")]
    public float duration = 5f;
    public float pulseSpeed = 2f;
    public Color effectColor = Color.white;
    public EffectType effectType;
    
    [Header("Компоненты")]
    public SpriteRenderer spriteRenderer;
    public ParticleSystem particleSystem;
    public Light effectLight;
    
    /// <summary>
    /// Set in Start; PulseEffect measures duration from it.
    /// </summary>
    private float startTime;
    private bool isActive = true;

    private void Start()
    {
        startTime = Time.time;
        
        if (spriteRenderer != null)
        {
            spriteRenderer.color = effectColor;
            StartCoroutine(PulseEffect());
        }
        
        if (particleSystem != null)
        {
            var main = particleSystem.main;
            main.startColor = effectColor;
            particleSystem.Play();
        }
        
        if (effectLight != null)
        {
            effectLight.color = effectColor;
            StartCoroutine(FlickerLight());
        }
        
        // With a sprite, PulseEffect destroys the object after its 0.3 s fade-out.
        if (spriteRenderer == null) Destroy(gameObject, duration);
    }

    private IEnumerator PulseEffect()
    {
        while (isActive && Time.time - startTime < duration)
        {
            // Alpha swings between 0.4 and 1.0 on global Time.time, so the phase is not tied to
            // the start; pulseSpeed 2 gives a cycle of about 3.14 s.
            float alpha = Mathf.Sin(Time.time * pulseSpeed) * 0.3f + 0.7f;
            Color newColor = effectColor;
            newColor.a = alpha;
            spriteRenderer.color = newColor;
            
            yield return null;
        }
        
        float elapsed = 0f;
        float fadeDuration = 0.3f;
        
        while (elapsed < fadeDuration)
        {
            elapsed += Time.deltaTime;
            // The fade always starts from full alpha, whatever the last pulse value, and lasts 0.3
            // s, so a sprite effect lives about duration plus 0.3 s.
            float alpha = 1f - (elapsed / fadeDuration);
            Color newColor = effectColor;
            newColor.a = alpha;
            spriteRenderer.color = newColor;
            
            yield return null;
        }
        
        Destroy(gameObject);
    }

    private IEnumerator FlickerLight()
    {
        while (isActive && effectLight != null)
        {
            // New random intensity every 0.05 to 0.2 s; the loop stops once the light is gone.
            effectLight.intensity = Random.Range(0.5f, 1.5f);
            yield return new WaitForSeconds(Random.Range(0.05f, 0.2f));
        }
    }

    public void SetColor(Color color)
    {
        // Pulse and fade read effectColor every frame, so a new color carries on after this call.
        effectColor = color;
        
        if (spriteRenderer != null)
        {
            spriteRenderer.color = color;
        }
        
        if (particleSystem != null)
        {
            var main = particleSystem.main;
            main.startColor = color;
        }
        
        if (effectLight != null)
        {
            effectLight.color = color;
        }
    }
}
