/*
 * Shows a hidden victory panel on request, fading in a message and then the exit and credits
 * buttons, and swaps the message for credits text when credits is clicked. One tween field holds
 * whichever sequence is running, so each new sequence kills the previous one first. The buttons
 * stay unclickable until the fade-in completes.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


public class GameWinScreen : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private TMP_Text text;
    [SerializeField] private TMP_Text creditsText;
    [SerializeField] private Button exitButton;
    [SerializeField] private Button creditsButton;
    private Tween tween;
    
    private void Awake()
    {
        if (content)
        {
            content.SetActive(false);
        }
    }
    
    private void OnEnable()
    {
        if (exitButton)
        {
            exitButton.onClick.AddListener(ExitGame);
        }
        
        if (creditsButton)
        {
            creditsButton.onClick.AddListener(OnCreditsClick);
        }
    }
    
    private void OnDisable()
    {
        if (exitButton)
        {
            exitButton.onClick.RemoveListener(ExitGame);
        }
        
        if (creditsButton)
        {
            creditsButton.onClick.RemoveListener(OnCreditsClick);
        }
    }
    
    public void Show()
    {
        if (content)
        {
            content.SetActive(true);
        }

        // Inside this block the buttons and their CanvasGroup components are used without their
        // own checks, so they must be assigned whenever text is.
        if (text)
        {
            creditsButton.interactable = false;
            exitButton.interactable = false;
            
            var cG = exitButton.GetComponent<CanvasGroup>();
            var cG2 = creditsButton.GetComponent<CanvasGroup>();
            
            // Zero-duration fades snap the text and both groups to transparent. The sequence then
            // brings the text back over 2 seconds, then both buttons together over another 2, so
            // the reveal takes 4 seconds.
            text.DOFade(0, 0);
            cG.DOFade(0f, 0);
            cG2.DOFade(0f, 0);

            tween?.Kill();
            tween = DOTween.Sequence()
                .Append(text.DOFade(1, 2))
                .Append(cG.DOFade(1, 2))
                .Join(cG2.DOFade(1, 2))
                .Play()
                .OnComplete(() =>
                {
                    creditsButton.interactable = true;
                    exitButton.interactable = true;
                });
        }
    }

    private void ExitGame()
    {
        Application.Quit();
    }

    private void OnCreditsClick()
    {
        // Only the credits button fades out here, while the exit button stays visible and
        // clickable.
        var cG = creditsButton.GetComponent<CanvasGroup>();
        
        creditsButton.interactable = false;
        
        tween?.Kill();
        tween = DOTween.Sequence()
            .Append(text.DOFade(0, 2))
            .Join(cG.DOFade(0, 2))
            .Append(creditsText.DOFade(1, 2))
            .SetUpdate(true)
            .Play();
    }
}
