using UnityEngine;

/// <summary>
/// Полоса здоровья: длина полосы — доля текущего здоровья.
/// </summary>
public class PlayerBars : MonoBehaviour
{
    [SerializeField] private Health health;
    [SerializeField] private Transform bar;

    public void UpdateBars()
    {
        bar.localScale = new Vector3(Mathf.Clamp01(health.currentHealth / health.maxHealth), 1, 1);
    }
}
