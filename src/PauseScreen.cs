/*
 * Escape or Pause toggles pausing by setting timeScale to 0 or 1 and showing activeOnPause, and
 * Reset reloads the current scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class PauseScreen : MonoBehaviour {
  [SerializeField] private GameObject activeOnPause;
  private bool isPaused = false;

  void Update() {
    if (Input.GetKeyDown(KeyCode.Escape) || Input.GetButtonDown("Pause")) {
      if (isPaused) {
        Time.timeScale = 1.0f;
        activeOnPause.SetActive(false);
      } else {
        Time.timeScale = 0.0f;
        activeOnPause.SetActive(true);
      }
      isPaused = !isPaused;
    }

    if (Input.GetButtonDown("Reset")) {
      Scene currentScene = SceneManager.GetActiveScene();
      if (isPaused) {
        // timeScale is global and outlasts the scene load, so a reset made while paused would
        // otherwise start frozen.
        Time.timeScale = 1.0f;
      }
      SceneManager.LoadScene(currentScene.name);
    }
  }
}
