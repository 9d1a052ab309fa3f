// Stand-in for Cinemachine 3: a CinemachineCamera whose Follow target the main camera tracks after
// Update (Host does the moving), and the CinemachineCameraOffset added to that position.
namespace Unity.Cinemachine
{
    public class CinemachineCamera : UnityEngine.Behaviour
    {
        public UnityEngine.Transform Follow;
    }

    public class CinemachineCameraOffset : UnityEngine.Behaviour
    {
        public UnityEngine.Vector3 Offset;
    }
}
