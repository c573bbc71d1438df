/*
 * Coin pickup that hops in place with a bounce when it appears. It can be tinted for values above
 * one. When collected it raises a static event with its value and removes itself.
 */
using DG.Tweening;
using GameCore;
using System;
using UnityEngine;

public class Coin : MonoBehaviour
{
    private int countCoin = 1;
    private Tween _animation;
    public static Action<int> Collected;
    public PlaySound sound;
    void Start()
    {
        // Jumps back to its own position: jump power 2, one jump, 0.7 seconds.
        _animation = transform.DOJump(transform.position, 2, 1, 0.7f).SetEase(Ease.OutBounce).Play();
        sound.Play("zvuk-monety_");
    }
    public void SetCount(int count)
    {
        countCoin = count;

        // Coins worth more than 1 turn red so they stand out.
        if(count > 1)
        {
            GetComponent<SpriteRenderer>().color = Color.red;
        }
    }

    public void OnMouseClick()
    {
        sound.Play("money_pickup");
        // Listeners get the coin's value, 1 unless SetCount changed it.
        Collected?.Invoke(countCoin);
        // The tween is killed before Destroy so it stops driving this object's transform.
        _animation.Kill();
        Destroy(gameObject);
    }
}
