/*
 * Shakes a Cinemachine camera by jittering its offset for a short time after Shake is called,
 * fading out linearly, then restores the offset captured at Start.
 */
using Unity.Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CinemachineCameraOffset))]
public class CameraShaker : MonoBehaviour
{
    [SerializeField] float duration = 0.3f;
    [SerializeField] float magnitude = 0.1f;
    private CinemachineCameraOffset offset;
    private Vector3 startPos;
    private float elapsed;

    void Awake()
    {
        offset = GetComponent<CinemachineCameraOffset>();
    }

    void Start()
    {
        if (offset != null)
        {
            startPos = offset.Offset;
        }
    }

    void Update()
    {
        if (offset == null)
            return;

        if (elapsed > 0f)
        {
            // The jitter scales with the remaining fraction of time: with magnitude 0.1 and
            // duration 0.3, up to ±0.1 at the start and ±0.05 halfway.
            float x = startPos.x + Random.Range(-1f, 1f) * magnitude * (elapsed / duration);
            float y = startPos.y + Random.Range(-1f, 1f) * magnitude * (elapsed / duration);
            offset.Offset = new Vector3(x, y, startPos.z);

            elapsed -= Time.deltaTime;
        }
        else
        {
            offset.Offset = startPos;
        }
    }

    public void Shake()
    {
        // Calling again mid-shake restarts it at full strength.
        elapsed = duration;
    }
}
