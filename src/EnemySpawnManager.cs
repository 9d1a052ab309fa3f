using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс управляет спавном врагов в игровом процессе
/// - Спавнит врагов через определённые интервалы
/// - Выбирает подходящую позицию спавна (за границами камеры, нет стен)
/// - Реагирует на события появления новых типов врагов из уровней
/// 
/// Основные поля:
/// - enemyPrefabs: список префабов врагов, которых можно спавнить
/// - startEnemyPrefabs: начальные префабы врагов
/// - bossPrefab: префаб босса
/// - levelPolygon: полигон для определения зоны спавна
/// - maxSpawnInterval / minSpawnInterval: интервалы между спавнами врагов
/// </summary>
public class EnemySpawnManager : MonoBehaviour
{
    [Header("Enemies Settings")]
    [SerializeField] private BaseEnemy[] startEnemyPrefabs;
    [SerializeField] private BaseEnemy bossPrefab;
    /// <summary>
    /// This is compared for equality with each announced level, so the boss spawns only when
    /// exactly this level is announced.
    /// </summary>
    [SerializeField] private int levelForSpawnBoss;
    [SerializeField] public PolygonCollider2D levelPolygon;
    [SerializeField] private LayerMask wallLayer;
    /// <summary>
    /// A candidate whose circle of this radius touches wallLayer is rejected.
    /// </summary>
    [SerializeField] private float wallCheckRadius = 0.4f;
    
    [SerializeField] private float maxSpawnInterval = 3f;

    public float spawnMargin = 1f;
    
    [Header("Spawn Timing")]
    public float minSpawnInterval = 1f;

    private Camera mainCamera;
    /// <summary>
    /// This holds every spawned enemy, the boss included, so KillAll removes the boss too.
    /// </summary>
    private readonly List<GameObject> enemies = new List<GameObject>(128);
    private readonly List<BaseEnemy> enemyPrefabs = new List<BaseEnemy>(4);
    
    public static event Action OnBossSpawn;

    private void Start()
    {
        // Основная камера сцены
        mainCamera = Camera.main;
        
        // Добавляем стартовых врагов
        enemyPrefabs.AddRange(startEnemyPrefabs); 
        // This starts after enemyPrefabs is filled, so the first pick has the start prefabs.
        StartCoroutine(SpawnRoutine());
    }

    private void OnEnable()
    {
        // Подписываеся на изменение уровня, чтобы спавнить новых врагов
        if (GameManager.Instance)
            GameManager.Instance.OnScoreLevelChanged += OnNewLevel;
    }
    
    private void OnDisable()
    {
        // Отписываемся от события
        if (GameManager.Instance)
            GameManager.Instance.OnScoreLevelChanged -= OnNewLevel;
    }

    /// <summary>
    /// Останавливает спавн врагов
    /// </summary>
    public void Stop()
    {
        StopAllCoroutines();
    }
    
    /// <summary>
    /// Уничтожает всех заспавненных врагов
    /// </summary>
    public void KillAll()
    {
        foreach (GameObject enemy in enemies)
        {
            // Entries may already be destroyed elsewhere, and the null check skips them.
            if (enemy != null) Destroy(enemy);
        }
        enemies.Clear();
    }

    /// <summary>
    /// Бесконечный цикл спавна врагов с паузами между спавном
    /// </summary>
    private IEnumerator SpawnRoutine()
    {
        while (true)
        {
            float interval = UnityEngine.Random.Range(minSpawnInterval, maxSpawnInterval);

            // With no prefabs, the loop keeps waiting instead of ending, so prefabs added later by
            // a level still spawn.
            if (enemyPrefabs.Count == 0)
            {
                yield return new WaitForSeconds(interval);
                continue;
            }

            // Выбираем случайный тип врага среди всех доступных префабов и спавним его
            
            var prefab = enemyPrefabs[UnityEngine.Random.Range(0, enemyPrefabs.Count)];
            // Prefabs from every level accumulate, so a prefab added twice is picked twice as
            // often.
            SpawnEnemy(prefab);

            yield return new WaitForSeconds(interval);

            // Убираем из списка unloaded врагов - уничтоженных вне этого класса
            for (int i = enemies.Count - 1; i >= 0; i--)
            {
                // The loop runs backwards so RemoveAt does not skip the next entry. Destroyed
                // objects compare equal to null.
                if (enemies[i] == null) enemies.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Спавн врага из переданного префаба
    /// </summary>
    /// <param name="enemyPrefab">Префаб врага</param>
    private void SpawnEnemy(BaseEnemy enemyPrefab)
    {
        if (!enemyPrefab) return;
        
        // Получаем позицию спавна - за камерой, но не в стене
        Vector2 spawnPos = GetSpawnPosition();
        
        // Создём и добавляем в список
        BaseEnemy enemy = Instantiate(enemyPrefab, spawnPos, Quaternion.identity);
        enemies.Add(enemy.gameObject);
    }

    /// <summary>
    /// Получить прямоугольник, покрывающий камеру
    /// </summary>
    /// <returns>Прямоугольник</returns>
    private Rect GetCameraRect()
    {
        Camera cam = Camera.main;

        // This assumes an orthographic camera: size 5 at 16:9 gives a rectangle about 17.8 by 10
        // around the camera.
        float height = 2f * cam.orthographicSize;
        float width = height * cam.aspect;

        Vector2 center = cam.transform.position;

        return new Rect(
            center.x - width / 2f,
            center.y - height / 2f,
            width,
            height
        );
    }

    /// <summary>
    /// Получить точку спавна
    /// Находит позицию за границами камеры внутри полигона карты
    /// Проверяет, нет ли стен в этой позиции
    /// </summary>
    /// <returns>Вектор-координаты на которых заспавнится враг</returns>
    private Vector2 GetSpawnPosition()
    {
        // Получаем камеру
        Rect camRect = GetCameraRect();
        
        // Полигон уровня
        Bounds b = levelPolygon.bounds;

        Vector2 pos;
        int attempts = 0;

        // Points are drawn in the polygon's bounding box and redrawn until one is inside the
        // polygon, off camera and clear of walls. A map that fills little of its box needs more
        // tries.
        do
        {
            // Генерация случайной точки для спавна
            float x = UnityEngine.Random.Range(b.min.x, b.max.x);
            float y = UnityEngine.Random.Range(b.min.y, b.max.y);
            pos = new Vector2(x, y);

            attempts++;
            // After 300 rejected points, the last candidate is returned as is, even if it is on
            // screen, outside the polygon or in a wall.
            if (attempts > 300)
            {
                Debug.LogWarning("Не удалось найти корректную точку спавна");
                break;
            }
            
            // Продолжаем, пока точка:
            // - внутри полигона
            // - не в камере
            // - не в стене
        } while (
            !levelPolygon.OverlapPoint(pos) ||
            camRect.Contains(pos) ||
            Physics2D.OverlapCircle(pos, wallCheckRadius, wallLayer)
        );

        return pos;
    }

    /// <summary>
    /// Обработчик нового уровня из GameManager
    /// - Обновляет интервалы спавна
    /// - Добавляет новые префабы врагов и включает их в лист существующих
    /// - Если достигнут уровень боссов, спавнит босса
    /// </summary>
    /// <param name="level">Новый уровень</param>
    private void OnNewLevel(int level)
    {
        if (!GameManager.Instance) return;
        
        // Обновляем параметры спавна
        if (GameManager.Instance.GetCurrentLevel() != null)
        {
            // A level without data keeps the previous intervals.
            maxSpawnInterval = GameManager.Instance.GetCurrentLevel().maxSpawnInterval;
            minSpawnInterval = GameManager.Instance.GetCurrentLevel().minSpawnInterval;
        }
        // Добавляем врагов нового уровня
        BaseEnemy[] newEnemies = GameManager.Instance.GetCurrentLevel()?.newEnemyPrefabs;
        if (newEnemies!= null)
            enemyPrefabs.AddRange(newEnemies);
        
        // спавним босса
        if (level == levelForSpawnBoss)
        {
            SpawnEnemy(bossPrefab);
            OnBossSpawn?.Invoke();
        }
    }
}
