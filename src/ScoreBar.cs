/*
 * Shows score progress and the current level from the game manager. SetScore tweens a slider to
 * the score as a fraction of the requirement, and SetLevel writes the level number into a label.
 * Subscriptions are made in OnEnable only if GameManager.Instance exists at that moment.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;

public class ScoreBar : MonoBehaviour
{
    private const float SMOOTHING_DURATION = 0.3f;

    [SerializeField] private TMP_Text levelText;
    [SerializeField] private Slider fillSlier;
    private Tween currentTween;

    private void Awake()
    {
        if (fillSlier != null)
        {
            fillSlier.value = 0f;
        }
    }

    private void OnEnable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnScoreValueChanged += SetScore;
            GameManager.Instance.OnScoreLevelChanged += SetLevel;
        }
    }

    private void OnDisable()
    {
        if (GameManager.Instance != null)
        {
            GameManager.Instance.OnScoreValueChanged -= SetScore;
            GameManager.Instance.OnScoreLevelChanged -= SetLevel;
        }
    }

    void SetScore(int value)
    {
        if (!fillSlier)
        {
            return;
        }

        // Casting value first forces float division: a score of 45 against a requirement of 60
        // gives 0.75, where integer division would give 0.
        var normalizedValue = (float)value / GameManager.Instance.ScoreRequirenment;
        
        currentTween?.Kill();
        
        // On unscaled time, the bar keeps moving while Time.timeScale is zero.
        currentTween = fillSlier.DOValue(normalizedValue, SMOOTHING_DURATION)
            .SetUpdate(true);
    }

    void SetLevel(int level)
    {
        if (levelText)
        {
            levelText.text = level.ToString();
        }
    }
}
