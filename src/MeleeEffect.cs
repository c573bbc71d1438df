/*
 * One-off melee hit effect. It starts at half scale and fully opaque, then grows to 1.5 while
 * fading out over 0.5 seconds. It destroys itself after the delay set through KillEffect.
 */
using DG.Tweening;
using UnityEngine;

public class MeleeEffect : MonoBehaviour
{
    private SpriteRenderer _sprite;

    private Tween _animation;

    private float deadTimer;
    private float deadDelay;
    void Start()
    {
        _sprite = GetComponent<SpriteRenderer>();

        transform.localScale = Vector3.one * 0.5f;
        _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, 1f);
        _animation = transform.DOScale(1.5f, 0.5f);
        // This overwrites the scale tween in _animation, so only the fade tween is kept for Kill.
        _animation = _sprite.DOFade(0f, 0.5f);
    }
    private void Update()
    {
        deadTimer += Time.deltaTime;
        // deadDelay is 0 until KillEffect sets it, so the effect is destroyed on its first Update
        // unless KillEffect runs before then.
        if(deadTimer >= deadDelay)
        {
            // Kill(true) jumps the fade to its end state before the object is destroyed.
            _animation.Kill(true);
            Destroy(gameObject);
        }
    }

    public void KillEffect(float delay)
    {
        deadDelay = delay;
    }
}
