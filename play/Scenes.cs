/*
 * Builds the game's two scenes in code and starts one. Start defines the named layers and the
 * layer pairs that never collide, registers the two builders under scene names and loads the
 * chosen scene. BuildIntro makes a canvas of three hidden images for Intro. BuildGameScene makes
 * the audio, cameras, inactive prefab templates, the player with its weapon and magnet, the walled
 * level, the HUD, the mutator cards and the end screens, and then wires all of them into
 * GameManager. Every value goes through Build's reflection setters, so each name must match a
 * field on the component.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;
using static Build;

/// <summary>
/// The game's scenes, prefabs and assets, built in code: what Unity's .unity, .prefab and .asset
/// files would hold. Art and sound are blank named placeholders.
/// </summary>
public static class Scenes
{
    /// <summary>
    /// Layers take indices from 6 upward in this order: Player 6, Enemy 7, PlayerBullet 8,
    /// EnemyBullet 9, Wall 10, Collectable 11, Magnet 12.
    /// </summary>
    static readonly string[] Layers = { "Player", "Enemy", "PlayerBullet", "EnemyBullet", "Wall", "Collectable", "Magnet" };

    /// <summary>Resets the player loop, sets the layers and collision matrix, registers the scenes and loads one.</summary>
    public static void Start(string scene = "Intro")
    {
        Host.Reset();
        // The layers must be defined before the Ignore calls, because Ignore looks each layer up
        // by name.
        for (int i = 0; i < Layers.Length; i++) LayerMask.DefineLayer(6 + i, Layers[i]);
        // Player bullets pass through the player, other bullets, pickups and the magnet, so among
        // the named layers they meet only enemies and walls.
        Ignore("PlayerBullet", "Player", "PlayerBullet", "EnemyBullet", "Collectable", "Magnet");
        Ignore("EnemyBullet", "Enemy", "EnemyBullet", "Collectable", "Magnet");
        Ignore("Enemy", "Enemy", "Collectable", "Magnet");
        Ignore("Collectable", "Collectable", "Wall");
        // Every other named layer already ignores Magnet or is listed here, except Collectable, so
        // the magnet's trigger touches only pickups.
        Ignore("Magnet", "Player", "Wall", "Magnet");
        Host.RegisterScene("Intro", BuildIntro);
        Host.RegisterScene("GameScene", BuildGameScene);
        Host.LoadScene(scene);
    }

    static void Ignore(string layer, params string[] others)
    {
        // IgnoreLayerCollision works both ways, so each pair is listed only once.
        foreach (var other in others) Physics2D.IgnoreLayerCollision(LayerMask.NameToLayer(layer), LayerMask.NameToLayer(other));
    }

    static void BuildIntro()
    {
        var canvas = Obj("IntroCanvas");
        var images = new CanvasGroup[3];
        // Makes three images named IntroImage1 to IntroImage3 with sprites intro_1 to intro_3.
        // Each image starts fully hidden through its CanvasGroup alpha of 0.
        for (int i = 0; i < images.Length; i++)
        {
            var image = Obj($"IntroImage{i + 1}", canvas.transform);
            Add<Image>(image, ("sprite", Sprite($"intro_{i + 1}")));
            images[i] = Add<CanvasGroup>(image, ("alpha", 0f));
        }
        // The fade overlay starts as fully transparent black.
        var fade = Add<Image>(Obj("Fade", canvas.transform), ("color", new Color(0, 0, 0, 0)));
        var input = Add<PlayerInput>(canvas);
        Add<Intro>(canvas, ("fade", fade), ("uiInputMap", input), ("images", images));
    }

    static void BuildGameScene()
    {
        var audio = Obj("AudioManager");
        // Adds one TypedAudio for every Sound value, each with two blank clips named like
        // {Sound}_1 and {Sound}_2, so a lookup for any Sound finds clips.
        Add<AudioManager>(audio, ("audioSource", Add<AudioSource>(audio)), ("audios", Enum.GetValues<Sound>()
            .Select(s => new TypedAudio { Type = s, Clips = new[] { new AudioClip { name = $"{s}_1" }, new AudioClip { name = $"{s}_2" } } })
            .ToArray()));
        // GameManager is created here, but its fields are set only at the end of the method, once
        // every object it refers to exists.
        var gameManager = Add<GameManager>(Obj("GameManager"));

        var mainCamera = Add<Camera>(Obj("Main Camera"));
        // The camera sits at z = -10, in front of the z = 0 plane where Obj places every object.
        mainCamera.transform.position = new Vector3(0, 0, -10);
        var vcamObject = Obj("CinemachineCamera");
        var vcam = Add<CinemachineCamera>(vcamObject);
        Add<CinemachineCameraOffset>(vcamObject);
        var cameraShaker = Add<CameraShaker>(vcamObject);
        var progressiveShaker = Add<ProgressiveCameraShaker>(vcamObject);

        var prefabs = Obj("Prefabs");
        // Deactivating the Prefabs root keeps every template under it inactive in the hierarchy,
        // so Script's Find and show skip them.
        prefabs.SetActive(false);
        // Bullet uses the name as the layer, so each of these names must be one of the defined
        // layers; both bullets deal 10 damage.
        var playerBullet = Bullet(prefabs.transform, "PlayerBullet", 10f);
        var enemyBullet = Bullet(prefabs.transform, "EnemyBullet", 10f);
        // The Substance pickup adds 5 score and HealPickup heals 20; Collectable acts only on a
        // value above zero, so each pickup does just one thing.
        var substance = Pickup(prefabs.transform, "Substance", ("scoreValue", 5));
        var heal = Pickup(prefabs.transform, "HealPickup", ("healValue", 20f));
        // The fourth and fifth arguments are health and damage, so a melee enemy has 30 health and
        // deals 10 damage. The tuples after them set fields specific to that enemy type.
        var melee = Enemy<MeleeEnemy>(prefabs.transform, "MeleeEnemy", 30f, 10f, ("reloadTime", 1f), ("attackRange", 0.5f), ("fireRate", 1f));
        var kamikaze = Enemy<KamikazeEnemy>(prefabs.transform, "KamikazeEnemy", 20f, 25f, ("maxSpeed", 5f), ("minSpeed", 4f));
        // The kamikaze gets a second, trigger collider with radius 0.6, larger than its solid body
        // collider of radius 0.4.
        Add<CircleCollider2D>(kamikaze.gameObject, ("radius", 0.6f), ("isTrigger", true));
        var soldier = Enemy<Soldier>(prefabs.transform, "Soldier", 40f, 10f, ("stoppingDistance", 6f), ("shootDistance", 7f), ("fireRate", 0.7f));
        // FirePoint is created with no parent at x = 0.4. Gun reparents it without keeping its
        // world position, so 0.4 becomes its offset from the gun.
        Gun<EnemyWeapon>(soldier, enemyBullet, ("firePoint", Obj("FirePoint", null, 0.4f).transform));
        var boss = Enemy<Boss>(prefabs.transform, "Boss", 400f, 20f, ("stoppingDistance", 6f), ("shootDistance", 8f), ("fireRate", 1.5f));
        boss.transform.localScale = new Vector3(2, 2, 1);
        // The boss's two fire points sit at (0.4, 0.3) and (0.4, -0.3) under its gun, and the
        // scale set above makes them twice as far apart in the world.
        Gun<BossWeapon>(boss, enemyBullet, ("leftFirePoint", Obj("LeftFirePoint", null, 0.4f, 0.3f).transform),
            ("rightFirePoint", Obj("RightFirePoint", null, 0.4f, -0.3f).transform));

        var player = Obj("Player", null, 0, 0, "Player");
        Add<Rigidbody2D>(player);
        Add<CircleCollider2D>(player, ("radius", 0.4f));
        Add<PlayerInput>(player);
        var playerSprite = Add<SpriteRenderer>(player);
        var playerAnimator = Animator(player, playerSprite, Clip("Idle", Frames("player_idle", 2)), Clip("Move", Frames("player_move", 4)));
        // The player gets 100 health and 0.5 s of invulnerability after a hit. The camera and the
        // animator are passed in, so they must exist first.
        var playerScript = Add<Player>(player, ("healthPoints", 100f), ("invulnerabilityDuration", 0.5f), ("spriteRenderer", playerSprite),
            ("mainCamera", mainCamera), ("frameAnimator", playerAnimator));
        vcam.Follow = player.transform;

        var weaponObject = Obj("Weapon", player.transform);
        // The fire point sits 0.5 units ahead of the weapon's origin.
        var firePoint = Obj("WeaponFirePoint", weaponObject.transform, 0.5f);
        var weaponSprite = Add<SpriteRenderer>(Obj("WeaponSprite", weaponObject.transform));
        var magnetObject = Obj("Magnet", player.transform, 0, 0, "Magnet");
        // The magnet is a trigger with radius 1 on the Magnet layer, a child of the player, and it
        // is handed to the weapon below.
        Add<CircleCollider2D>(magnetObject, ("radius", 1f), ("isTrigger", true));
        var magnet = Add<CollectablesMagnet>(magnetObject);
        // The Weapons asset holds all five weapon sprites, and the renderer starts showing the
        // first one.
        var weaponSprites = Frames("weapon", 5);
        weaponSprite.sprite = weaponSprites[0];
        var weapon = Add<Weapon>(weaponObject, ("bulletPrefab", playerBullet), ("firePoint", firePoint.transform), ("mainCamera", mainCamera),
            ("playerTransform", player.transform), ("weapons", Asset<Weapons>(("weapons", weaponSprites))), ("spriteRenderer", weaponSprite),
            ("magnet", magnet));
        var playerCanvas = Obj("PlayerCanvas", player.transform, 0, 0.8f);
        // The player's canvas floats 0.8 units above the player and is scaled to 0.01, so UI sizes
        // given in pixels fit in world units.
        playerCanvas.transform.localScale = new Vector3(0.01f, 0.01f, 1);
        var popup = Add<TMP_Text>(Obj("PopupText", playerCanvas.transform));
        Add<PlayerCanvas>(playerCanvas, ("text", popup), ("damagable", playerScript), ("weapon", weapon));

        var level = Obj("Level");
        // The level's bounds are a 32 by 20 rectangle centred on the origin. The spawn manager
        // receives it as levelPolygon.
        var polygon = Add<PolygonCollider2D>(level, ("points", new[] { new Vector2(-16, -10), new Vector2(16, -10), new Vector2(16, 10), new Vector2(-16, 10) }));
        // Each tuple is (x, y, width, height) for one wall; the first, for example, is a 3 by 1
        // box at (-6, 3).
        foreach (var (x, y, w, h) in new[] { (-6f, 3f, 3f, 1f), (6f, -3f, 1f, 2f), (-12f, -7f, 3f, 1f) })
        {
            var wall = Obj("Wall", level.transform, x, y, "Wall");
            Add<BoxCollider2D>(wall, ("size", new Vector2(w, h)));
            Add<SpriteRenderer>(wall, ("sprite", Sprite("wall")));
        }
        // Spawning starts with only the melee enemy, and the boss comes at level 5. The wall mask
        // is cast to LayerMask because GetMask returns an int, and the reflection setter requires
        // the field's exact type.
        var spawner = Add<EnemySpawnManager>(Obj("EnemySpawnManager"), ("startEnemyPrefabs", new BaseEnemy[] { melee }), ("bossPrefab", boss),
            ("levelForSpawnBoss", 5), ("levelPolygon", polygon), ("wallLayer", (LayerMask)LayerMask.GetMask("Wall")));

        var canvas = Obj("Canvas").transform;
        var healthBar = Obj("HealthBar", canvas);
        Add<HealthBar>(healthBar, ("damagable", playerScript), ("fillSlier", Add<Slider>(Obj("HealthFill", healthBar.transform))),
            ("differenceSlider", Add<Slider>(Obj("HealthDifference", healthBar.transform))));
        var scoreBar = Obj("ScoreBar", canvas);
        Add<ScoreBar>(scoreBar, ("levelText", Add<TMP_Text>(Obj("LevelText", scoreBar.transform))),
            ("fillSlier", Add<Slider>(Obj("ScoreFill", scoreBar.transform))));
        var redVingette = Add<Image>(Obj("RedVignette", canvas), ("color", Color.red));
        var blackBack = Add<Image>(Obj("BlackBack", canvas), ("color", Color.black));

        var cardsObject = Obj("MutatorCards", canvas);
        var cardsContent = Obj("Cards", cardsObject.transform);
        // The cards container starts inactive; MutatorCardsManager.Setup turns it on when a choice
        // is offered.
        cardsContent.SetActive(false);
        var cards = new MutatorCard[3];
        for (int i = 0; i < cards.Length; i++)
        {
            // (i - 1) * 400 places the three cards at x = -400, 0 and 400.
            var card = Obj($"Card{i + 1}", cardsContent.transform, (i - 1) * 400);
            cards[i] = Add<MutatorCard>(card, ("background", Add<Image>(Obj("Background", card.transform))), ("button", Add<Button>(card)),
                ("positiveBuffText", Add<TMP_Text>(Obj("Positive", card.transform))), ("negativeBuffText", Add<TMP_Text>(Obj("Negative", card.transform))));
        }
        var (positive, negative) = Mutators();
        var cardsManager = Add<MutatorCardsManager>(cardsObject, ("content", cardsContent), ("cards", cards), ("cardBackground", Sprite("card")),
            ("positiveMutators", positive), ("negativeMutators", negative));

        var gameOver = Obj("GameOverScreen", canvas);
        var gameOverContent = Obj("GameOver", gameOver.transform);
        Add<TMP_Text>(Obj("GameOverText", gameOverContent.transform), ("text", "Вы погибли"));
        Add<GameOverScreen>(gameOver, ("content", gameOverContent), ("restartButton", Add<Button>(Obj("Restart", gameOverContent.transform))));

        var win = Obj("GameWinScreen", canvas);
        var winContent = Obj("Win", win.transform);
        var exit = Obj("Exit", winContent.transform);
        var credits = Obj("Credits", winContent.transform);
        // The credits button starts hidden through its CanvasGroup alpha of 0, while the exit
        // button keeps the default alpha.
        Add<CanvasGroup>(credits, ("alpha", 0f));
        Add<CanvasGroup>(exit);
        var gameWinScreen = Add<GameWinScreen>(win, ("content", winContent),
            ("text", Add<TMP_Text>(Obj("WinText", winContent.transform), ("text", "Мутация завершена. Вы победили!"))),
            ("creditsText", Add<TMP_Text>(Obj("CreditsText", winContent.transform), ("text", "Авторы: команда проекта"), ("color", new Color(1, 1, 1, 0)))),
            ("exitButton", Add<Button>(exit)), ("creditsButton", Add<Button>(credits)));

        // Set is used here because GameManager already exists. These references include the asset
        // from Levels and objects that were made after GameManager.
        Set(gameManager, ("levels", Levels(melee, kamikaze, soldier)), ("mutatorCardsManager", cardsManager), ("blackBack", blackBack),
            ("redVingette", redVingette), ("scoreBar", scoreBar.transform), ("substancePrefab", substance), ("healPrefab", heal),
            ("cameraShaker", cameraShaker), ("progressiveCameraShaker", progressiveShaker), ("enemySpawnManager", spawner),
            ("gameWinScreen", gameWinScreen));
    }

    static MutationLevels Levels(BaseEnemy melee, BaseEnemy kamikaze, BaseEnemy soldier)
    {
        // One multiplier scales both damage and maximum health, and every level's weapon size
        // multiplier is 1.1.
        MutationLevels.LevelData Level(int n, int requirement, BaseEnemy[] enemies, float multiplier, float minSpawn, float maxSpawn)
            => new MutationLevels.LevelData
            {
                level = n, scoreRequirements = requirement, newEnemyPrefabs = enemies, damageMultiplier = multiplier,
                maxHealthMultiplier = multiplier, weaponSizeMultiplier = 1.1f, minSpawnInterval = minSpawn, maxSpawnInterval = maxSpawn,
            };
        // Score requirements rise over the five levels as 30, 50, 80, 100 and 150. Levels 2 to 4
        // each add one enemy prefab, and the spawn interval narrows from 2–3 s at level 1 to 1–1.5
        // s at level 5.
        return Asset<MutationLevels>(("levels", new[]
        {
            Level(1, 30, new BaseEnemy[0], 1f, 2f, 3f),
            Level(2, 50, new[] { kamikaze }, 1.1f, 1.5f, 2.5f),
            Level(3, 80, new[] { soldier }, 1.2f, 1.2f, 2f),
            Level(4, 100, new[] { melee }, 1.3f, 1f, 2f),
            Level(5, 150, new BaseEnemy[0], 1.4f, 1f, 1.5f),
        }));
    }

    /// <summary>
    /// The pools hold ten positive and six negative mutators. Chosen ones are removed and
    /// AvailableMutatorsExists needs both pools to be non-empty, so at most six choices can be
    /// offered.
    /// </summary>
    static (List<MutatorBase>, List<MutatorBase>) Mutators()
    {
        var positive = new List<MutatorBase>
        {
            Asset<VampirismMutator>(("Description", "Вампиризм: убийство может лечить"), ("ApplyingChance", 0.3f), ("HealValue", 5f)),
            Asset<BlockDamageMutator>(("Description", "Блок: четверть ударов не проходит"), ("BlockChance", 0.25f)),
            Asset<IncreaseDamageMutator>(("Description", "Крупный калибр: больше урон и пули"), ("CumulativeDamage", 20f), ("CumulativeBulletScale", 0.3f)),
            Asset<DoubleShotMutator>(("Description", "Двойной выстрел")),
            Asset<DashMutator>(("Description", "Рывок к курсору")),
            Asset<FireRateMutator>(("Description", "Скорострельность"), ("Value", -0.05f)),
            Asset<BulletSpeedMutator>(("Description", "Быстрые пули"), ("Value", 5f)),
            Asset<MaxHealthMutator>(("Description", "Крепкое тело: больше здоровья"), ("Value", 150f)),
            Asset<InvulnerabilityMutator>(("Description", "Дольше неуязвим после удара"), ("Value", 0.5f)),
            Asset<AutoShotMutator>(("Description", "Автовыстрел по ближайшему врагу"), ("Interval", 2f), ("Radius", 8f)),
        };
        var negative = new List<MutatorBase>
        {
            Asset<RandomRecoilMutator>(("Description", "Дрожь: отдача в случайную сторону"), ("ApplyingChange", 0.25f), ("RecoilForce", 300f)),
            Asset<StrongRecoilMutator>(("Description", "Сильная отдача"), ("Force", 150f)),
            Asset<HealthDegradationMutator>(("Description", "Распад: здоровье тает без субстанции"), ("Interval", 5f), ("Damage", 3f)),
            Asset<InvertControlsMutator>(("Description", "Путаница: управление иногда инвертируется"), ("Interval", 10f), ("Duration", 3f)),
            Asset<WeaponJamMutator>(("Description", "Клин: оружие иногда заклинивает"), ("Interval", 8f), ("Duration", 2f)),
            Asset<SpreadMutator>(("Description", "Кривой ствол: разброс пуль"), ("Value", 0.2f)),
        };
        return (positive, negative);
    }

    /// <summary>
    /// The bullet's object and layer both take its name, and its sprite takes the name in
    /// lowercase, such as playerbullet.
    /// </summary>
    static Projectile Bullet(Transform prefabs, string name, float damage)
    {
        var bullet = Obj(name, prefabs, 0, 0, name);
        var rb = Add<Rigidbody2D>(bullet);
        Add<CircleCollider2D>(bullet, ("radius", 0.1f));
        Add<SpriteRenderer>(bullet, ("sprite", Sprite(name.ToLowerInvariant())));
        // The Rigidbody2D is passed in explicitly as rb, not looked up by the projectile.
        return Add<Projectile>(bullet, ("rb", rb), ("damage", damage));
    }

    static GameObject Pickup(Transform prefabs, string name, params (string, object)[] fields)
    {
        // Pickups are triggers on the Collectable layer. A linear damping of 3 makes a pickup slow
        // down soon after it is pushed.
        var pickup = Obj(name, prefabs, 0, 0, "Collectable");
        Add<Rigidbody2D>(pickup, ("linearDamping", 3f));
        Add<CircleCollider2D>(pickup, ("radius", 0.2f), ("isTrigger", true));
        Add<SpriteRenderer>(pickup, ("sprite", Sprite(name.ToLowerInvariant())));
        Add<Collectable>(pickup, fields);
        return pickup;
    }

    /// <summary>
    /// Applies the values every enemy shares first, then the type's own fields through Set. A field
    /// given in both places takes the later, type-specific value.
    /// </summary>
    static T Enemy<T>(Transform prefabs, string name, float health, float damage, params (string, object)[] fields) where T : BaseEnemy, new()
    {
        var enemy = Obj(name, prefabs, 0, 0, "Enemy");
        Add<Rigidbody2D>(enemy);
        Add<CircleCollider2D>(enemy, ("radius", 0.4f));
        var sprite = Add<SpriteRenderer>(enemy);
        var key = name.ToLowerInvariant();
        // Clip sprite names come from the lowercase enemy name, such as soldier_idle_0. The Shoot
        // and Death clips play once, while Idle and Move loop.
        var animator = Animator(enemy, sprite, Clip("Idle", Frames($"{key}_idle", 2)), Clip("Move", Frames($"{key}_move", 4)),
            Clip("Shoot", Frames($"{key}_shoot", 2), false), Clip("Death", Frames($"{key}_death", 4), false));
        // Enemies see through the Player and Wall layers but treat only walls as obstacles. Each
        // enemy gets its own AudioSource.
        var script = Add<T>(enemy, ("healthPoints", health), ("invulnerabilityDuration", 0.1f), ("spriteRenderer", sprite), ("damage", damage), ("visionRange", 20f),
            ("obstacleMask", (LayerMask)LayerMask.GetMask("Wall")), ("visionMask", (LayerMask)LayerMask.GetMask("Player", "Wall")),
            ("frameAnimator", animator), ("audioSource", Add<AudioSource>(enemy)));
        Set(script, fields);
        return script;
    }

    /// <summary>
    /// Each point is moved under the gun without keeping its world position, then stored on the
    /// weapon in the field that matches its name, such as leftFirePoint.
    /// </summary>
    static void Gun<T>(BaseEnemy owner, Projectile bullet, params (string name, Transform point)[] points) where T : EnemyWeapon, new()
    {
        var gun = Obj("Gun", owner.transform);
        Add<SpriteRenderer>(gun, ("sprite", Sprite("enemy_gun")));
        var weapon = Add<T>(gun, ("bulletPrefab", bullet), ("bulletSpeed", 6f), ("enemyTransform", owner.transform));
        foreach (var (name, point) in points)
        {
            point.SetParent(gun.transform, false);
            Set(weapon, (name, point));
        }
    }

    static FrameAnimationController Animator(GameObject go, SpriteRenderer sprite, params FrameAnimationController.AnimationClip[] clips)
        => Add<FrameAnimationController>(go, ("spriteRenderer", sprite), ("animations", clips));
}
