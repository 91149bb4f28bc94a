/*
 * Keeps its object across scene loads and moves it onto the main camera after each frame's
 * updates.
 */
using UnityEngine;

public class MusicPlayer : MonoBehaviour {
  void Start() {
    DontDestroyOnLoad(gameObject);
  }

  void LateUpdate() {
    if (Camera.main) {
      transform.position = Camera.main.transform.position;
    }
  }
}
