using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Мутатор из карты улучшений: описание на карте и применение при выборе карты.
/// Периодические эффекты идут корутиной на GameManager.
/// </summary>
public abstract class MutatorBase : ScriptableObject
{
    [field: SerializeField] public string Description { get; set; }

    public abstract void Apply();

    /// <summary>
    /// Оружие игрока
    /// </summary>
    protected static Weapon PlayerWeapon => Player.Instance.GetComponentInChildren<Weapon>();

    /// <summary>
    /// Каждые interval секунд вызывает action, а если задан end, то вызывает его через duration секунд
    /// </summary>
    protected void Repeat(float interval, Action action, float duration = 0f, Action end = null)
    {
        GameManager.Instance.StartCoroutine(RepeatRoutine(interval, action, duration, end));
    }

    private static bool PlayerIsActive => Player.Instance && Player.Instance.gameObject.activeInHierarchy;

    private IEnumerator RepeatRoutine(float interval, Action action, float duration, Action end)
    {
        while (true)
        {
            yield return new WaitForSeconds(interval);
            if (!PlayerIsActive)
                continue;

            action();
            if (end == null)
                continue;

            yield return new WaitForSeconds(duration);
            if (PlayerIsActive)
                end();
        }
    }
}
