/*
 * Pops a short floating message when a Damagable blocks, when its weapon jams on a shot, or when
 * static events from mutators and the enemy spawner fire. Each handler sets the text and calls
 * Animate, which snaps the text down and visible, then tweens it up while fading it out. Because
 * the tween lives in one field, a new message restarts the animation.
 */
using TMPro;
using DG.Tweening;
using UnityEngine;


public class PlayerCanvas : MonoBehaviour
{
    [SerializeField] private TMP_Text text;
    [SerializeField] private Damagable damagable;
    [SerializeField] private Weapon weapon;
    private Tween tween;

    private void Awake()
    {
        if (text != null)
        {
            // Starts transparent so nothing shows before the first message.
            text.DOFade(0f, 0);
        }
    }

    private void OnEnable()
    {
        if (damagable != null)
        {
            damagable.OnBlocked += AnimateBlock;
        }

        if (weapon)
        {
            weapon.OnTryedShootBroken += AnimateBreakWeapon;
        }
        
        // These are static events, so the matching removal in OnDisable is what stops them from
        // keeping this handler after the object is gone.
        HealthDegradationMutator.OnDamaged += AnimateSubstanceNeeding;
        InvertControlsMutator.OnInverted += AnimateInvertControl;
        EnemySpawnManager.OnBossSpawn += AnimateBossSpawn;
    }
    
    private void OnDisable()
    {
        if (damagable != null)
        {
            damagable.OnBlocked -= AnimateBlock;
        }

        if (weapon)
        {
            weapon.OnTryedShootBroken -= AnimateBreakWeapon;
        }
        
        HealthDegradationMutator.OnDamaged -= AnimateSubstanceNeeding;
        InvertControlsMutator.OnInverted -= AnimateInvertControl;
        EnemySpawnManager.OnBossSpawn -= AnimateBossSpawn;
    }

    private void AnimateBlock()
    {
        if (text == null)
            return;

        text.text = "Блок!";
        
        Animate();
    }

    private void AnimateSubstanceNeeding()
    {
        if (text == null)
            return;

        text.text = "Нужна субстанция!";
        
        Animate();
    }

    private void AnimateBreakWeapon()
    {
        if (text == null)
            return;

        text.text = "Заклинило!";
        
        Animate();
    }
    
    private void AnimateInvertControl()
    {
        if (text == null)
            return;

        text.text = "Я запутался!";
        
        Animate();
    }

    private void AnimateBossSpawn()
    {
        if (text == null)
            return;

        text.text = "Что-то приближается";
        
        Animate();
    }

    void Animate()
    {
        // The text jumps to local y -20 at full alpha, then over 0.5 seconds rises to y 20 while
        // fading to zero, a 40-unit climb.
        text.transform.DOLocalMoveY(-20f, 0);
        text.DOFade(1f, 0);
        
        // A message that is still fading is cut off, and the new one starts from the reset pose
        // above.
        tween?.Kill();
        tween = DOTween.Sequence()
            .Append(text.transform.DOLocalMoveY(20, 0.5f))
            .Join(text.DOFade(0, 0.5f))
            .Play();
    }
}
