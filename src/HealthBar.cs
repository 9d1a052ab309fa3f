/*
 * Animates two sliders toward the health fraction carried by a Damagable's change event. The fill
 * slider moves first over 0.3 seconds. Half a second after that tween completes, the difference
 * slider follows, leaving a trailing band that shows recent loss.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HealthBar : MonoBehaviour
{
    private const float SMOOTHING_DURATION = 0.3f;

    [SerializeField] private Damagable damagable;
    [SerializeField] private Slider fillSlier;
    [SerializeField] private Slider differenceSlider;
    private Tween currentTween;

    private void Awake()
    {
        // Both sliders start full, matching an undamaged target.
        if (fillSlier != null)
        {
            fillSlier.value = 1f;
        }
        
        if (differenceSlider != null)
        {
            differenceSlider.value = 1f;
        }
    }

    private void OnEnable()
    {
        if (damagable != null)
        {
            damagable.OnChanged += OnDamage;
        }
    }

    private void OnDisable()
    {
        if (damagable != null)
        {
            damagable.OnChanged -= OnDamage;
        }
    }

    private void OnDamage(Damagable.ChangePayload args)
    {
        if (fillSlier == null)
            return;
        
        var targetValue = args.RemainHealth / args.MaxHealth;

        // Killing the earlier fill tween also stops its completion callback. A delayed difference
        // move that was already scheduled is not cancelled by this.
        currentTween?.Kill();
        
        currentTween = fillSlier.DOValue(targetValue, SMOOTHING_DURATION)
            .OnComplete(() =>
            {
                // The lambda captures this call's targetValue, so the delayed move uses the value
                // from the change that scheduled it.
                if (differenceSlider != null)
                {
                    DOVirtual.DelayedCall(0.5f, 
                        () => differenceSlider.DOValue(targetValue, SMOOTHING_DURATION));
                }
            });
    }
}
