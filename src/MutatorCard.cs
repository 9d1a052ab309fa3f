/*
 * A UI card that shows the descriptions of a positive and a negative mutator and passes that pair
 * through OnClicked when its button is pressed. Setup fills the card and resets the background's
 * scale and height. Pointer enter and exit enlarge and lift the background, then restore it, but
 * only while SetInteractable has enabled the card. The hover sequences share one tween field and
 * run on unscaled time.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MutatorCard : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public event Action<MutatorBase, MutatorBase> OnClicked;
    
    [SerializeField] private Image background;
    [SerializeField] private TMP_Text positiveBuffText;
    [SerializeField] private TMP_Text negativeBuffText;
    [SerializeField] private Button button;
    private Tween tween;
    /// <summary>
    /// Captured in Awake from the background's starting scale. Hover adds 0.2 to x and y, so
    /// (1,1,1) grows to (1.2,1.2,1), and exit returns to this value.
    /// </summary>
    private Vector3 normalScale = new Vector3();
    private MutatorBase positiveMutator;
    private MutatorBase negativeMutator;
    private bool interactable = false;

    private void Awake()
    {
        if (background != null)
        {
            normalScale = background.transform.localScale;
        }
        
        if (button != null)
        {
            button.onClick.AddListener(OnButtonClick);
        }
    }

    public void Setup(Sprite backgroundSprite, MutatorBase positiveMutator, MutatorBase negativeMutator)
    {
        if (background != null)
        {
            background.sprite = backgroundSprite;
            // Restores the resting pose at once, in case a previous hover left the card enlarged
            // or raised.
            background.transform.localScale = normalScale;
            background.transform.DOLocalMoveY(0, 0);
        }

        this.positiveMutator = positiveMutator;
        this.negativeMutator = negativeMutator;
        
        // When a mutator is null its text is left unchanged and keeps whatever it showed before.
        if(positiveBuffText != null && positiveMutator != null)
            positiveBuffText.text = positiveMutator.Description;

        if(negativeBuffText != null && negativeMutator != null)
            negativeBuffText.text = negativeMutator.Description;
    }
    
    public void OnPointerEnter(PointerEventData eventData)
    {
        // interactable starts false, so hover effects stay off until SetInteractable(true) is
        // called.
        if (background == null || !interactable) return;
        
        tween?.Kill();
        tween = DOTween.Sequence()
            .Append(background.transform.DOScale(normalScale + new Vector3(0.2f, 0.2f, 0), 0.2f))
            .Join(background.transform.DOLocalMoveY(30, 0.1f))
            .SetUpdate(true)
            .Play();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (background == null || !interactable) return;
        
        // Killing the enter sequence first stops the two sequences from fighting over scale and
        // position.
        tween?.Kill();
        tween = DOTween.Sequence()
            .Append(background.transform.DOScale(normalScale, 0.2f))
            .Join(background.transform.DOLocalMoveY(0, 0.1f))
            .SetUpdate(true)
            .Play();
    }

    public void SetInteractable(bool value)
    {
        interactable = value;

        if (button != null)
        {
            button.interactable = value;
        }
    }

    void OnButtonClick()
    {
        // Passes the pair stored by the latest Setup call.
        OnClicked.Invoke(positiveMutator, negativeMutator);
    }
}
