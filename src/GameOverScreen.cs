/*
 * Shows a hidden game-over panel when the player dies, and lets a button restart the scene through
 * the game manager. Start hides the panel and subscribes to the player's death event. OnDisable
 * removes that subscription and the button listener added in OnEnable.
 */
using UnityEngine;
using UnityEngine.UI;


public class GameOverScreen : MonoBehaviour
{
    [SerializeField] private GameObject content;
    [SerializeField] private Button restartButton;

    private void Start()
    {
        if (content)
        {
            content.SetActive(false);
        }
        
        // This runs in Start, after the Awake of every object active at load, so Player.Instance
        // set in Player.Awake can already be read here.
        if (Player.Instance)
        {
            Player.Instance.OnDied += OnPlayerDie;
        }
    }
    
    private void OnEnable()
    {
        if (restartButton)
        {
            restartButton.onClick.AddListener(OnRestartClick);
        }
    }
    
    private void OnDisable()
    {
        if (Player.Instance)
        {
            Player.Instance.OnDied -= OnPlayerDie;
        }
        
        if (restartButton)
        {
            restartButton.onClick.RemoveListener(OnRestartClick);
        }
    }

    private void OnRestartClick()
    {
        if (GameManager.Instance)
        {
            GameManager.Instance.RestartScene();
        }
    }
    
    private void OnPlayerDie()
    {
        if (content)
        {
            content.SetActive(true);
        }
    }
}
