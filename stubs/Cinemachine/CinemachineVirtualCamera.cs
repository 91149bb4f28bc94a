// Stand-in for Cinemachine's virtual camera, not Cinemachine itself: the live camera is the one
// whose object is active; it keeps its Follow target and draws nothing.
using UnityEngine;

namespace Cinemachine {
  public class CinemachineVirtualCamera : Behaviour {
    public Transform Follow;
  }
}
