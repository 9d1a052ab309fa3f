using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Класс управляет ключевыми аспектами игрового процесса:
/// - Система точек и уровней у игрока
/// - Хранение ссылок на префабы (валюта, здоровье)
/// - Обработка мутаторов (вампиризм, отдача, урон)
/// - Визуальные эффекты камеры и экрана
/// - Логическое завершение игры и переходы между состояниями
/// 
/// Основные поля:
/// - Instance: статическая ссылка на экземпляр GameManager. Используется для единого доступа из других классов.
/// - SubstancePrefab: префаб "вещества" (валюта игрока), который спавнится при убийстве врагов.
/// - HealPrefab: префаб хилки, которую можно собрать для восстановления здоровья.
/// - VampirismMutator: текущий мутатор вампиризма. Определяет, какие хилки игрок может получать.
/// - RandomRecoilMutator / StrongRecoilMutator: мутаторы отдачи при выстреле.
/// - BlockDamageMutator / IncreaseDamageMutator: мутаторы урона.
/// - DoubleShoot: включен ли мутатор двойного выстрела.
/// - GameIsEnded: флаг завершения текущей игровой сессии.
/// </summary>
public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Ссылка на клас с данными об уровнях
    /// </summary>
    [SerializeField] private MutationLevels levels;
    [SerializeField] private MutatorCardsManager mutatorCardsManager;
    
    /// <summary>
    /// Объекты для визуальных эффектов камеры и экрана
    /// </summary>
    [SerializeField] private Image blackBack;
    [SerializeField] private Image redVingette;
    
    /// <summary>
    /// Объект для визуальных эффектов заполняемой шкалы
    /// </summary>
    [SerializeField] private Transform scoreBar;
    
    /// <summary>
    /// Префабы хилок и драгоценностей
    /// </summary>
    [SerializeField] private GameObject substancePrefab;
    [SerializeField] private GameObject healPrefab;
    public GameObject SubstancePrefab => substancePrefab;
    public GameObject HealPrefab => healPrefab;
    
    /// <summary>
    /// Ссылки на компоненты для, отвечающие за пост-эффекты и спавн врагов
    /// </summary>
    [SerializeField] private CameraShaker cameraShaker;
    [SerializeField] private ProgressiveCameraShaker progressiveCameraShaker;
    [SerializeField] private EnemySpawnManager enemySpawnManager;
    [SerializeField] private GameWinScreen gameWinScreen;
    
    private int scoreValue;
    /// <summary>
    /// This is the requirement of the level just left, subtracted from the score once the level-up
    /// completes.
    /// </summary>
    private int previousScoreRequirement;
    
    private MutationLevels.LevelData currentLevel;
    
    private Tween scoreBarTween;
    private Tween redVingetteTween;

    private Vector3 initialScoreBarScale = Vector3.one;
    
    public static GameManager Instance { get; private set; }
    
    /// <summary>
    /// Параметры текущих мутаторов.
    /// Когда игрок выбирает их в карте улучшений,мутаторы записyываются в эти свойства и в дальнейшем влияют на геймплей.
    /// </summary>
    public VampirismMutator VampirismMutator { get; set; }
    public RandomRecoilMutator RandomRecoilMutator { get; set; }
    public StrongRecoilMutator StrongRecoilMutator { get; set; }
    public BlockDamageMutator BlockDamageMutator { get; set; }
    public IncreaseDamageMutator IncreaseDamageMutator { get; set; }
    public bool DoubleShoot { get; set; }
    
    /// <summary>
    /// Уровень очков (влияет на сложность игры и параметры врагов)
    /// </summary>
    public int ScoreLevel { get; set; } = 1;
    /// <summary>
    /// Флаг, завершена ли игровая сессия
    /// </summary>
    public bool GameIsEnded { get; private set; }
    
    /// <summary>
    /// Данные есть ли для следующего уровня
    /// В случае, если их нет, требования прокачки, ставится максимально число
    /// </summary>
    public int ScoreRequirenment => levels != null ? levels.Get(ScoreLevel).scoreRequirements : Int32.MaxValue;
    
    public int ScoreValue
    {
        get => scoreValue;
        set
        {
            // Every assignment, including the subtractions in LevelUp and OnGotMutator, re-checks
            // the requirement, so one large gain can chain several level-ups.
            scoreValue = value;
            // Обновляем очки
            OnScoreValueChanged?.Invoke(scoreValue);
            // Проверяем, достаточно ли очков для повышения уровня
            if (scoreValue >= ScoreRequirenment)
                LevelUp();
        }
    }

    public event Action<int> OnScoreValueChanged;
    public event Action<int> OnScoreLevelChanged;

    /// <summary>
    /// Instance is set here, and Weapon and EnemySpawnManager subscribe in OnEnable only if it is
    /// already set. A second copy destroys its own object.
    /// </summary>
    private void Awake()
    {
        // Создаём ОДИН экземпляр GameManager
        if (Instance == null)
            Instance = this;
        else
            Destroy(gameObject);

        if (scoreBar != null)
            initialScoreBarScale = scoreBar.localScale;
    }

    private void Start()
    {
        if (levels != null)
            currentLevel = levels.Get(ScoreLevel);

        // Level 1 is announced so listeners apply its data. currentLevel is assigned just above
        // because handlers read it through GetCurrentLevel.
        OnScoreLevelChanged?.Invoke(ScoreLevel);
        
        // Устанавливаем полную прозрачность для затемнения и виньетки
        blackBack.DOFade(0f, 0);
        // A zero duration applies the alpha immediately.
        redVingette.DOFade(0f, 0);
    }

    private void OnEnable()
    {
        if(mutatorCardsManager != null)
            mutatorCardsManager.OnGotMutator += OnGotMutator;
    }
    
    private void OnDisable()
    {
        if(mutatorCardsManager != null)
            mutatorCardsManager.OnGotMutator -= OnGotMutator;
    }

    private void Update()
    {
    }

    /// <summary>
    /// Тряхнуть камеру
    /// </summary>
    public void ShakeCamera()
    {
        if (cameraShaker != null)
            cameraShaker.Shake();
    }
    
    /// <summary>
    /// Прозрачность красной вижетки при получении урона
    /// </summary>
    public void ShowVingette(bool damage)
    {
        if (redVingette != null)
        {
            // Green marks a non-damage event, and both colours fade the same way.
            redVingette.color = damage ? Color.red : Color.green;
            redVingetteTween?.Kill();
            // Killing the running fade lets a new hit restart the flash from 0.7 instead of two
            // fades overlapping.
            redVingette.DOFade(0.7f, 0);
            redVingetteTween = redVingette.DOFade(0f, 0.5f);
        }
            
    }
    
    /// <summary>
    /// Получить данные текущего уровня
    /// </summary>
    /// <returns>Данные уровня</returns>
    public MutationLevels.LevelData GetCurrentLevel()
    {
        return currentLevel;
    }

    /// <summary>
    /// Перезапуск сцены, используется при проигрыше
    /// </summary>
    public void RestartScene()
    {
        // Reloading the active scene by name restarts every scene object, this manager included.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Повысить уровень игрока
    /// Вызывает событие эволюции игрока
    /// </summary>
    private void LevelUp()
    {
        // Если ещё не закончилась прошлая эволюция игрока или игра закончена, то выходим
        if (scoreBarTween != null || GameIsEnded) return;
        
        // Запоминаем эти очки для последующего вычитания из общих
        previousScoreRequirement = ScoreRequirenment;
        
        // Инкрементим уровень
        var level = ++ScoreLevel;
        // currentLevel changes before the event fires, so listeners read the new level's data.
        currentLevel = levels.Get(ScoreLevel);
        
        // Эволюция игрока (заполнение шкалы) + открытие меню выбора мутатора (мутации)
        if (scoreBar != null && mutatorCardsManager != null && mutatorCardsManager.AvailableMutatorsExists)
        {
            // While this tween runs, LevelUp returns early, and the score is subtracted later in
            // OnGotMutator after a card is chosen. It runs on unscaled time, so it plays even with
            // timeScale at 0.
            scoreBarTween = scoreBar.DOScale(initialScoreBarScale + new Vector3(2.5f, 2.5f, 0), 0.5f)
                .SetUpdate(true)
                .OnComplete(() =>
                {
                    scoreBarTween = null;
                    mutatorCardsManager.Setup(blackBack);
                });
        }
            
        else
            ScoreValue -= previousScoreRequirement;
        
        AudioManager.Instanse.Play(Sound.LevelUp);
        // This is raised after the score subtraction, so in a chain the inner call runs first.
        // With requirements 100 then 150, a score of 260 and no cards available, listeners get
        // level 3 with score 10, then level 2, and both see level 3 data.
        OnScoreLevelChanged?.Invoke(level);
    }
    
    /// <summary>
    /// Обработка события выбора карты с мутатором
    /// Возвращает эволюционную шкалу в начальное положение и вычитает из общих очки для нового уровня
    /// </summary>
    private void OnGotMutator()
    {
        if (scoreBar != null)
            scoreBar.DOScale(initialScoreBarScale, 0.5f).SetUpdate(true);
        // This may trigger the next level-up at once if the remaining score still meets the new
        // requirement.
        ScoreValue -=  previousScoreRequirement;
    }
    
    /// <summary>
    /// Запуск концовки
    /// - Больше не спавнятся враги 
    /// - Усиливается тряска экрана
    /// - Постепенно затемняется экран
    /// - Отображается экран заршения с информацией о прогрессе
    /// - Отключается взаимодействие игрока с игровым миром
    /// </summary>
    public void EndGame()
    {
        // This is set first, so Weapon.Update and LevelUp stop reacting from here on.
        GameIsEnded = true;

        if (enemySpawnManager)
        {
            // Stop ends new spawns, and KillAll destroys the tracked enemies, the boss included.
            enemySpawnManager.Stop();
            enemySpawnManager.KillAll();
        }
        
        if (progressiveCameraShaker)
            progressiveCameraShaker.StartShake(6);

        if (blackBack)
        {
            // White has alpha 1, so the alpha is reset to 0 before the 6 s fade. The screen fades
            // to white, and the win screen shows when the fade completes.
            blackBack.color = Color.white;
            blackBack.DOFade(0, 0);
            blackBack.DOFade(1f, 6f).OnComplete(() =>
            {
                if (gameWinScreen)
                    gameWinScreen.Show();    
            });
        }

        if (Player.Instance && Player.Instance.TryGetComponent<Collider2D>(out var col))
        {
            // With the player's collider disabled, no further physics contacts register on it.
            col.enabled = false;
        }
    }
}
