/*
 * Chooses between a static and a following Cinemachine camera. With follow allowed, LateUpdate
 * follows the watched transform while its height stays at or above minFollowY. Once it drops
 * below, LateUpdate hands back to the static camera. Without follow, the static camera stays
 * active.
 */
using UnityEngine;
using Cinemachine;

public class CameraManager : MonoBehaviour {
    [SerializeField] private CinemachineVirtualCamera staticCam;
    [SerializeField] private CinemachineVirtualCamera followCam;

    [SerializeField] private bool allowFollowCam;
    [SerializeField] private float minFollowY = -0.5f;

    private Transform watched;

    // Start is called before the first frame update
    public void Start() {
        if(!allowFollowCam) {
            followCam.gameObject.SetActive(false);
            staticCam.gameObject.SetActive(true);
        }
    }

    public void SetWatched(Transform aTransform) {
        watched = aTransform;
        if(allowFollowCam) {
            followCam.Follow = watched;
        }
    }

    private void LateUpdate() {
        if(watched == null || !allowFollowCam) {
            return;
        }
        if(watched.position.y < minFollowY) {
            followCam.Follow = null;
            followCam.gameObject.SetActive(false);
            staticCam.gameObject.SetActive(true);
        } else {
            followCam.Follow = watched;
            // This runs every frame the body is above the limit, so each LateUpdate resets the
            // follow camera's own transform to the static camera's position.
            followCam.transform.position = staticCam.transform.position;
            followCam.gameObject.SetActive(true);
            staticCam.gameObject.SetActive(false);
        }
    }
}
