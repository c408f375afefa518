// Stand-in for the virtual camera of the camera package (Cinemachine): it only keeps the target it looks at.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Component
    {
        public Transform LookAt;
    }
}
