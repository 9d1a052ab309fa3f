/*
 * A pickup that acts only on a collider with a Player component. It adds scoreValue to the score
 * when that is positive and a GameManager exists, heals by healValue when that is positive, and
 * then destroys itself.
 */
using UnityEngine;

/// <summary>
/// Подбираемый предмет: субстанция добавляет очки, хилка лечит игрока
/// </summary>
public class Collectable : MonoBehaviour
{
    [SerializeField] private int scoreValue;
    [SerializeField] private float healValue;

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (!other.TryGetComponent<Player>(out var player))
            return;

        if (scoreValue > 0 && GameManager.Instance)
            GameManager.Instance.ScoreValue += scoreValue;

        if (healValue > 0)
            player.Heal(healValue);

        Destroy(gameObject);
    }
}
