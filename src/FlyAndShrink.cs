using DG.Tweening;
using UnityEngine;

/// <summary>
/// Копия купленного предмета улетает к инвентарю, уменьшаясь, и исчезает.
/// </summary>
public class FlyAndShrink : MonoBehaviour
{
    public Vector3 flyOffset = new Vector3(0f, -3f, 0f);
    public float duration = 0.6f;

    public void StartAnimation()
    {
        transform.DOMove(transform.position + flyOffset, duration).SetEase(Ease.InBack);
        transform.DOScale(0f, duration).OnComplete(() => Destroy(gameObject));
    }
}
