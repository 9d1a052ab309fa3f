using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// Этот класс управляет поведением оружия игрока: поворот за курсором, стрельба и взаимодействие с врагами.
/// 
/// Отвечает за:
/// - Поворот оружия вслед за курсором мыши
/// - Создание снарядов и управление стрельбой
/// - Поиск ближайшего врага для автоматической атаки
/// - Реакцию на изменения в игре (например, усиление при достижении уровня)
/// - Отдачу и учет сломанного состояния оружия
/// </summary>
public class Weapon : MonoBehaviour
{
    [Header("НАСТРОЙКИ ОРУЖИЯ")]
    [SerializeField] private Projectile bulletPrefab;   // префаб снаряда
    [SerializeField] private Transform firePoint; // точка, из которой летит пуля
    [SerializeField] private float fireRate = 0.2f; // задержка между выстрелами

    [SerializeField] private float bulletSpeed = 10f;
    [SerializeField] private float distanceFromPlayer = 0.3f; // дистанция от игрока (если ближе — дёрг)

    [Header("ССЫЛКИ")]
    [SerializeField] private Camera mainCamera; // камера для преобразования координат курсора
    [SerializeField] private Transform playerTransform; // трансформ игрока
    
    [SerializeField] private Weapons weapons; // список типов оружий
    [SerializeField] protected SpriteRenderer spriteRenderer;
    [SerializeField] private CollectablesMagnet magnet;
    
    private PlayerInput playerInput;      // ссылка на Player Input
    private InputAction attackAction;     // действие атаки
    private Rigidbody2D playerRb;
    
    private float nextFireTime = 0f; // когда можно будет снова стрелять
    private GameManager gameManager;
    
    /// <summary>
    /// Only Shoot reads this, so aiming keeps working while broken.
    /// </summary>
    public bool IsBroken { get; set; }
    public float MaxSpread { get; set; }

    public event Action OnShoot;
    public event Action OnTryedShootBroken;

    private void Awake()
    {
        // Получаем компоненты игрока (находим по иерархии)
        playerInput = GetComponentInParent<PlayerInput>();
        playerRb = GetComponentInParent<Rigidbody2D>();
        
        attackAction = playerInput.actions["Attack"];
    }

    private void Start()
    {
        // Получаем доступ к менеджеру игры для учёта уровней
        gameManager = GameManager.Instance;
    }

    /// <summary>
    /// This subscribes only if GameManager.Instance is already set at this moment. Otherwise no
    /// level changes reach Mutation.
    /// </summary>
    private void OnEnable()
    {
        // Подписываемся на события смены уровня оружия
        if (GameManager.Instance)
            GameManager.Instance.OnScoreLevelChanged += Mutation;
    }
    
    private void OnDisable()
    {
        // Отписываемся от событий
        if (GameManager.Instance)
            GameManager.Instance.OnScoreLevelChanged -= Mutation;
    }

    /// <summary>
    /// Увеличить скорострельность оружия
    /// </summary>
    /// <param name="value">Величина прибавки</param>
    public void AddFireRate(float value)
    {
        // fireRate is a delay, so a positive value slows firing. At or below zero, Update fires
        // every frame while the button is held.
        fireRate += value;
    }

    /// <summary>
    /// Увеличить скорость снарядов
    /// </summary>
    /// <param name="value">Величина прибавки</param>
    public void AddBulletSpeed(float value)
    {
        bulletSpeed += value;
    }

    /// <summary>
    /// Найти ближайшего врага в радиусе и выстрелить в него
    /// </summary>
    /// <param name="searchRadius">Радиус поиска врагов</param>
    public void ShootNearestEnemy(float searchRadius)
    {
        // Every collider in range is returned, and those without BaseEnemy are skipped below.
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, searchRadius);
        float closestDistance = Mathf.Infinity;
        BaseEnemy closestEnemy = null;
        
        // Поиск ближайшего врага в круговом радиусе
        foreach (Collider2D hit in hits)
        {
            if (hit.TryGetComponent<BaseEnemy>(out var enemy))
            {
                // Distance is measured to the collider's nearest edge, so a large enemy can win
                // over a small one whose centre is closer.
                Vector2 closestPoint = hit.ClosestPoint(transform.position);
                float distance = Vector3.Distance(transform.position, closestPoint);

                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestEnemy = enemy;
                }
            }
        }

        // Стреляем в найденного ближайшего врага
        if (closestEnemy != null)
        {
            Vector3 direction = closestEnemy.transform.position - firePoint.position;
            RaycastHit2D hit = Physics2D.Raycast(firePoint.position, direction, searchRadius, LayerMask.GetMask("Player"));
            
            if (hit.collider == null)
            {
                // The weapon turns to the enemy as RotateAndMove turns it to the cursor, so the
                // bullet flies from firePoint at the enemy; Update turns it back to the cursor on
                // the next frame. This call is not limited by fireRate.
                Vector2 toEnemy = ((Vector2)(closestEnemy.transform.position - playerTransform.position)).normalized;
                transform.position = (Vector2)playerTransform.position + toEnemy * distanceFromPlayer;
                transform.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(toEnemy.y, toEnemy.x) * Mathf.Rad2Deg);
                Shoot(closestEnemy.transform.position);
            }
        }
    }
    
    /// <summary>
    /// Применить масштабный коэффициент к спрайту оружия
    /// </summary>
    /// <param name="sizeMultiplier">Коэффициент масштабирования</param>
    public void ApplySizeMultiplier(float sizeMultiplier)
    {
        // The change is added, not multiplied: scale 1 with multiplier 1.2 becomes 1.2, and a
        // second call with 1.2 makes 1.4.
        spriteRenderer.transform.localScale += new  Vector3(sizeMultiplier - 1, sizeMultiplier - 1, 0);
    }

    /// <summary>
    /// Изменить внешний вид оружия в зависимости от уровня
    /// Вызывается при повышении уровня у игрока
    /// </summary>
    /// <param name="level">Текущий уровень игрока</param>
    private void Mutation(int level)
    {
        // Меняем спрайт оружия, начиная со второго уровня
        if (spriteRenderer && level > 1)
        {
            spriteRenderer.sprite = weapons.Get(level);
            
            // Применяем масштабный множитель из уровня
            if (gameManager.GetCurrentLevel() != null)
                ApplySizeMultiplier(gameManager.GetCurrentLevel().weaponSizeMultiplier);
        }
        
        // Если есть магнит для сбора драгоценностей, то увеличиваем его охватную сила
        if (magnet)
        {
            // The magnet grows on every level event, level 1 included, while the sprite changes
            // only from level 2.
            magnet.AddScaleToWeapon(new Vector3(0.5f,0.5f,0));
        }
    }

    private void Update()
    {
        // Если игра закончена, оружие не работает
        if (GameManager.Instance && GameManager.Instance.GameIsEnded) return;
        
        RotateAndMove(); // вращаем оружия игрока
        
        // Если нажали кнопку атаки и пришло время стрелять, то стреляем
        if (attackAction.IsPressed() && Time.time >= nextFireTime)
        {
            Vector3 mousePos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
            mousePos.z = 0f;
            
            Shoot(mousePos); // стреляем
            
            // This is set after any attempt, a click on a broken weapon included, so broken clicks
            // are also throttled by fireRate.
            nextFireTime = Time.time + fireRate; // устанавливаем следующее время стрельбы
        }
    }

    /// <summary>
    /// Вращает оружие на точку курсора и ограничивает максимальную дистанцию
    /// Так же устанавливает позицию спрайта, зеркально переворачивая его по X
    /// </summary>
    private void RotateAndMove()
    {
        // Получаем позицию курсора мыши и преобразуем из экранных в мировые координаты
        Vector3 mousePos = mainCamera.ScreenToWorldPoint(Mouse.current.position.ReadValue());
        mousePos.z = 0f;
        
        // Вычисляем направление от игрока к мыши
        Vector2 direction = (mousePos - playerTransform.position).normalized;
        
        // The weapon sits distanceFromPlayer away from the player toward the cursor. With the
        // cursor exactly on the player the direction is zero, so the weapon sits on the player at
        // angle 0.
        transform.position = (Vector2)playerTransform.position + direction * distanceFromPlayer;
        
        // Вычисляем угол поворота оружия (в градусах)
        float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
        
        transform.rotation = Quaternion.Euler(0, 0, angle);

        // Flips the sprite when the cursor is left of the weapon, so it is not drawn upside down
        // past 90 degrees.
        spriteRenderer.flipY = mousePos.x < transform.position.x;
    }

    /// <summary>
    /// Стреляем в сторону определённой точки
    /// Проверет, сломано ли оружие, если нет - спавнит снаряд
    /// Если включен дубль-шот, то запускает ещё один выстрел через 0.2 секунды
    /// Если сломано - играет звук сломанного оружия
    /// Вызывает событие OnShoot, вызывает TryRecoil - отдачу
    /// </summary>
    /// <param name="point">Координаты выстрела</param>
    private void Shoot(Vector2 point)
    {
        // Локальная функция для спавна снаряда
        void Spawn()
        {
            // With MaxSpread 0.1 and the weapon facing right, each axis shifts by at most 0.1
            // before normalizing, about 6 degrees off the barrel at most.
            Vector2 spread = transform.right;
            spread.x += UnityEngine.Random.Range(-MaxSpread, MaxSpread);
            spread.y += UnityEngine.Random.Range(-MaxSpread, MaxSpread);
            spread.Normalize();
            
            // Создаём снаряд на месте firePoint
            
            Projectile bullet = Instantiate(bulletPrefab, firePoint.position, Quaternion.identity);
            // Если есть мутатор, то применяем его
            if (GameManager.Instance != null)
            {
                var mutator = GameManager.Instance.IncreaseDamageMutator;
                if (mutator != null)
                {
                    bullet.SetDamage(mutator.CumulativeDamage);
                    // The mutator's bullet scale is added to the prefab's scale.
                    bullet.transform.localScale += new Vector3(mutator.CumulativeBulletScale, mutator.CumulativeBulletScale, 0);
                }
            }

            bullet.GetComponent<Rigidbody2D>().linearVelocity = spread * bulletSpeed;
            bullet.Fire(spread,  bulletSpeed);
            
            // Звук выстрела
            if (AudioManager.Instanse != null)
                AudioManager.Instanse.Play(Sound.PlayerShoot);
        }
        
        // A broken weapon spawns nothing and skips OnShoot and recoil.
        if (IsBroken) // Если оружие сломано
        {
            if (AudioManager.Instanse)
                AudioManager.Instanse.Play(Sound.ShootBroken);
            
            OnTryedShootBroken?.Invoke();
            return;
        }
        
        Spawn();
        // Если есть мутатор Двойного выстрела,
        // Спавним второй снаряд через 0.2 секунды
        if (GameManager.Instance != null && GameManager.Instance.DoubleShoot)
        {
            // The second bullet reads direction and firePoint when it spawns 0.2 s later, so it
            // follows where the weapon faces at that moment.
            DOVirtual.DelayedCall(0.2f, Spawn);
        }
        
        // This is raised once per trigger even with double shot, and recoil is applied once too.
        OnShoot?.Invoke();
        
        TryRecoil(point);
    }
    
    
    /// <summary>
    /// Попытка применить отдачу (рандомную или сильную)
    /// Отдача случайным образом смещает игрока в диапазоне
    /// Сильная отдача смещает игрока в направлении, противоположном выстрелу
    /// </summary>
    /// <param name="shootPoint">Точка выстрела</param>
    private void TryRecoil(Vector2 shootPoint)
    {
        if (!GameManager.Instance) return;

        // With ApplyingChange 0.25, roughly one shot in four gets a random push.
        var randomRecoil = GameManager.Instance.RandomRecoilMutator;
        // Применяется с вероятностью
        if (randomRecoil && UnityEngine.Random.Range(0f, 1f) <= randomRecoil.ApplyingChange && playerRb)
        {
            // Each axis gets an independent push in [-force, force], so both direction and
            // strength vary.
            float force = randomRecoil.RecoilForce;
            
            // Смещение в случайном направлении
            Vector2 recoil = new Vector2(
                UnityEngine.Random.Range(-force, force),
                UnityEngine.Random.Range(-force, force)
            );
            // Добавляем импульс к Rigidbody игрока
            playerRb.AddForce(recoil);
        }

        // This runs on every shot while the mutator is set, pushing the player away from the shot
        // point with magnitude Force.
        var strongRecoil = GameManager.Instance.StrongRecoilMutator;
        if (strongRecoil != null)
        {
            // Отдача в направлении, противоположном выстрелу
            var recoil = ((Vector2)transform.position - shootPoint).normalized * strongRecoil.Force;
            playerRb.AddForce(recoil);
        }
    }
}
