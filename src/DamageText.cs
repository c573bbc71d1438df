/*
 * Shows a damage number that drifts one unit upward over lifeTime seconds and is destroyed at that
 * same moment.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

/// <summary>
/// Число урона: поднимается и исчезает.
/// </summary>
public class DamageText : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private float lifeTime = 0.8f;

    public void Setup(float damage)
    {
        text.text = damage.ToString();
        transform.DOMove(transform.position + Vector3.up, lifeTime);
        Destroy(gameObject, lifeTime);
    }
}
