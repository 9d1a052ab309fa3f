/*
 * Camera shake whose strength follows shakeCurve over a set duration. When it ends it stops and
 * restores the offset captured at Start. StartShake begins or restarts it, and StopShake ends it
 * early.
 */
using Unity.Cinemachine;
using UnityEngine;

public class ProgressiveCameraShaker : MonoBehaviour
{
    [SerializeField] float maxShakePower = 0.3f;
    [SerializeField] AnimationCurve shakeCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    CinemachineCameraOffset offset;
    Vector3 originalPosition;

    float shakeDuration = 6f;
    float currentShakeTime;
    bool isShaking;

    private void Awake()
    {
        offset = GetComponent<CinemachineCameraOffset>();
    }

    void Start()
    {
        if (offset)
        {
            originalPosition = offset.Offset;
        }
    }

    void Update()
    {
        if (!isShaking)
            return;
        if (!offset)
            return;

        currentShakeTime += Time.deltaTime;

        // Progress runs from 0 to 1 over the duration; with the default curve, strength rises from
        // 0 to maxShakePower, e.g. 0.15 at 3 s of 6 s with max 0.3.
        float normalizedTime = Mathf.Clamp01(currentShakeTime / shakeDuration);

        float currentPower = shakeCurve.Evaluate(normalizedTime) * maxShakePower;

        // insideUnitSphere moves z as well, so the offset shakes in depth too.
        offset.Offset = originalPosition + Random.insideUnitSphere * currentPower;

        if (normalizedTime >= 1f)
        {
            StopShake();
        }
    }

    public void StartShake(float duration)
    {
        isShaking = true;
        currentShakeTime = 0f;
        shakeDuration = duration;
    }

    public void StopShake()
    {
        isShaking = false;
        currentShakeTime = 0f;
        offset.Offset = originalPosition;
    }

    /// <summary>
    /// Lets the shake be started from the component's context menu in the editor.
    /// </summary>
    [ContextMenu("Test")]
    public void TestShake()
    {
        StartShake(6f);
    }
}
