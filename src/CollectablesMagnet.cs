/*
 * Pulls collectables toward the player: the trigger records each entering collider that has both a
 * Collectable and a Rigidbody2D, and every physics step sets those bodies' velocity straight at
 * the player at pullSpeed. AddScaleToWeapon grows this object, which enlarges the trigger.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Триггер вокруг игрока: подобранные им предметы летят к игроку.
/// Радиус растёт вместе с масштабом объекта.
/// </summary>
public class CollectablesMagnet : MonoBehaviour
{
    [SerializeField] private float pullSpeed = 6f;

    private readonly List<Rigidbody2D> pulled = new List<Rigidbody2D>();

    public void AddScaleToWeapon(Vector3 value)
    {
        transform.localScale += value;
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.TryGetComponent<Collectable>(out _) && other.TryGetComponent<Rigidbody2D>(out var rb))
            pulled.Add(rb);
    }

    private void FixedUpdate()
    {
        // Destroyed bodies compare equal to null in Unity, so they are dropped before their
        // velocity is set.
        pulled.RemoveAll(rb => rb == null);

        if (!Player.Instance)
            return;

        foreach (var rb in pulled)
            rb.linearVelocity = ((Vector2)Player.Instance.transform.position - rb.position).normalized * pullSpeed;
    }
}
