/*
 * Runs the mutator choice. Setup stores the backdrop image, pauses the game with a time scale of
 * 0, fades the backdrop in, shows the cards and deals each card a random positive and a random
 * negative mutator. A card's OnClicked reaches OnCardClicked, which applies both mutators, removes
 * them from their pools, hides the cards, fades the backdrop out, sets the time scale back to 1
 * and raises OnGotMutator. Setup must run before any click, because blackBack is assigned only
 * there.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Меню выбора мутаторов: ставит игру на паузу, раздаёт каждой карте случайные положительный и
/// отрицательный мутаторы из пулов, применяет выбранную пару и убирает её из пулов.
/// </summary>
public class MutatorCardsManager : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private MutatorCard[] cards;
    [SerializeField] private Sprite cardBackground;
    [SerializeField] private List<MutatorBase> positiveMutators;
    [SerializeField] private List<MutatorBase> negativeMutators;
    [SerializeField] private float blackBackAlpha = 0.8f;

    private Image blackBack;

    public event Action OnGotMutator;

    /// <summary>
    /// Callers should check this before Setup: Random.Range(0, 0) returns 0, and indexing an empty
    /// pool with it throws.
    /// </summary>
    public bool AvailableMutatorsExists => positiveMutators.Count > 0 && negativeMutators.Count > 0;

    private void OnEnable()
    {
        foreach (var card in cards)
            card.OnClicked += OnCardClicked;
    }

    private void OnDisable()
    {
        foreach (var card in cards)
            card.OnClicked -= OnCardClicked;
    }

    public void Setup(Image blackBack)
    {
        this.blackBack = blackBack;
        Time.timeScale = 0;
        // SetUpdate(true) makes the fade run on unscaled time, since the time scale has just been
        // set to 0.
        blackBack.DOFade(blackBackAlpha, 0.3f).SetUpdate(true);

        content.SetActive(true);
        foreach (var card in cards)
        {
            // Each card draws from the pools on its own, so two cards can show the same mutator.
            card.Setup(cardBackground,
                positiveMutators[UnityEngine.Random.Range(0, positiveMutators.Count)],
                negativeMutators[UnityEngine.Random.Range(0, negativeMutators.Count)]);
            card.SetInteractable(true);
        }
    }

    private void OnCardClicked(MutatorBase positive, MutatorBase negative)
    {
        positive.Apply();
        negative.Apply();
        positiveMutators.Remove(positive);
        negativeMutators.Remove(negative);

        foreach (var card in cards)
            card.SetInteractable(false);
        content.SetActive(false);

        blackBack.DOFade(0f, 0.3f).SetUpdate(true);
        // The time scale is set back to 1, not to the value it had before Setup.
        Time.timeScale = 1;
        OnGotMutator?.Invoke();
    }
}
