/*
 * Plays a 3, 2, 1 countdown over a blocking panel as one DOTween sequence, then shrinks, fades and
 * spins the panel away. Each number pops in from zero scale, holds with an optional panel shake
 * and a sound, then shrinks out. When the sequence completes, the panel is hidden and its scale,
 * rotation and alpha are reset so it can run again. Completion then calls
 * BattleManager.Instance.OnGameStarted, which starts the battle.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class CartoonDOTweenCountdown : MonoBehaviour
{
    [Header("Компоненты")]
    [SerializeField] private GameObject blockingPanel;
    [SerializeField] private TextMeshProUGUI countdownText;
    [SerializeField] private CanvasGroup panelCanvasGroup;
    [SerializeField] private AudioSource audioSource;

    [Header("Настройки текста")]
    [SerializeField] private float textPopDuration = 0.35f;
    [SerializeField] private float textPopMaxScale = 2.0f;
    [SerializeField] private Ease textPopEase = Ease.OutElastic;

    [Header("Настройки панели")]
    [SerializeField] private float panelShrinkDuration = 0.6f;
    [SerializeField] private Ease panelShrinkEase = Ease.InBack;

    [Header("Эффекты")]
    [SerializeField] private bool addShakeEffect = true;
    [SerializeField] private float shakeStrength = 5f;
    [SerializeField] private float shakeDuration = 0.2f;

    private Sequence mainSequence;

    
    public void StartCartoonCountdown()
    {
        if (blockingPanel != null)
        {
            blockingPanel.SetActive(true);
            blockingPanel.transform.localScale = Vector3.one;
        }

        if (panelCanvasGroup != null)
        {
            panelCanvasGroup.alpha = 1f;
        }

        if (countdownText != null)
        {
            countdownText.gameObject.SetActive(true);
        }

        
        mainSequence = DOTween.Sequence();

        
        // With default settings each number takes 0.35 + 0.2 + 0.6 + 0.2 + 0.1 = 1.45 s. The three
        // numbers plus the 0.6 s panel exit therefore run about 4.95 s before the battle starts.
        for (int i = 3; i >= 1; i--)
        {
            // A copy is made per iteration so that each callback closure shows its own number
            // rather than the loop variable's final value.
            int currentNumber = i; 

            
            mainSequence.AppendCallback(() =>
            {
                if (countdownText != null)
                {
                    countdownText.text = currentNumber.ToString();
                }
            });

            
            // From(0f) makes the scale tween start at zero and grow to textPopMaxScale.
            mainSequence.Append(
                countdownText.transform
                    .DOScale(textPopMaxScale, textPopDuration)
                    .SetEase(textPopEase)
                    .From(0f)
            );

            
            mainSequence.AppendInterval(0.2f);

            
            if (addShakeEffect && blockingPanel != null)
            {
                // Join places the shake at the start of the 0.2 s interval just appended, so it
                // plays during that pause instead of adding time.
                mainSequence.Join(
                    blockingPanel.transform
                        .DOShakePosition(shakeDuration, shakeStrength, 10, 45f)
                );
            }

            
            mainSequence.AppendCallback(() => PlaySound(currentNumber));

            
            mainSequence.AppendInterval(0.6f);

            
            mainSequence.Append(
                countdownText.transform
                    .DOScale(0f, 0.2f)
                    .SetEase(Ease.InBack)
            );

            
            mainSequence.AppendInterval(0.1f);
        }

        
        mainSequence.AppendCallback(() =>
        {
            if (countdownText != null)
            {
                countdownText.gameObject.SetActive(false);
            }
        });

        if (blockingPanel != null)
        {
            // The scale, fade and rotation start together, and each lasts panelShrinkDuration.
            mainSequence.Append(
                blockingPanel.transform
                    .DOScale(0f, panelShrinkDuration)
                    .SetEase(panelShrinkEase)
            );

            if (panelCanvasGroup != null)
            {
                mainSequence.Join(
                    panelCanvasGroup.DOFade(0f, panelShrinkDuration)
                );
            }

            // FastBeyond360 makes the panel spin one full turn instead of taking the shortest
            // route back to its start angle.
            mainSequence.Join(
                blockingPanel.transform
                    .DORotate(new Vector3(0f, 0f, 360f), panelShrinkDuration, RotateMode.FastBeyond360)
                    .SetEase(Ease.InQuad)
            );
        }

        mainSequence.OnComplete(OnCountdownComplete);
        mainSequence.Play();
    }

    /// <summary>
    /// Plays the AudioSource's assigned clip once. The number argument does not change which clip
    /// is played.
    /// </summary>
    private void PlaySound(int number)
    {
        if (audioSource != null)
        {
            audioSource.PlayOneShot(audioSource.clip);
        }
    }

    private void OnCountdownComplete()
    {
        // The reset lets a later StartCartoonCountdown begin from full size, no rotation and full
        // alpha.
        if (blockingPanel != null)
        {
            blockingPanel.SetActive(false);
            blockingPanel.transform.localScale = Vector3.one;
            blockingPanel.transform.rotation = Quaternion.identity;
        }

        if (panelCanvasGroup != null)
        {
            panelCanvasGroup.alpha = 1f;
        }

        Debug.Log("Мультяшный отсчет с DOTween завершен!");
        BattleManager.Instance.OnGameStarted();
    }

    private void OnDestroy()
    {
        // Killing the sequence stops its callbacks from running against this object after it is
        // destroyed.
        mainSequence?.Kill();
    }
}
