/*
 * Runs the intro slideshow. Each CanvasGroup in turn fades in over 1 s, stays until 4 s after its
 * fade began, then fades out over 1 s. After the last one, "GameScene" loads, so three images make
 * a 15 s intro.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Intro : MonoBehaviour
{
    [SerializeField] Image fade;
    [SerializeField] PlayerInput uiInputMap;
    [SerializeField] CanvasGroup[] images;

    InputAction clickInputAction;
    Tween tween;
    bool isFading;

    private void Awake()
    {
        if (uiInputMap)
        {
            // The Click action is looked up once from the PlayerInput's actions.
            clickInputAction = uiInputMap.actions["Click"];
        }
    }

    private void Start()
    {
        StartCoroutine(Show());
    }

    private void Update()
    {
    }

    private IEnumerator Show()
    {
        foreach (var im in images)
        {
            im.DOFade(1, 1f);

            yield return new WaitForSeconds(4);

            im.DOFade(0, 1f);

            yield return new WaitForSeconds(1f);
        }

        SceneManager.LoadScene("GameScene");
    }
}
