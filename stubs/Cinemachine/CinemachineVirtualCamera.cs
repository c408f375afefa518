// Stand-in for the virtual camera of the camera package (Cinemachine): it only keeps its target.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : Component
    {
        public Transform CameraComposerTarget;
    }
}
