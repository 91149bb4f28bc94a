/*
 * Animates the alpha of the renderer's material colour through a four-state machine. It starts
 * invisible and stopped. Activate fades in to maxAlpha and then oscillates between minAlpha and
 * maxAlpha. Deactivate fades out to zero and stops.
 */
using UnityEngine;

public class GlowEffect : MonoBehaviour {
  public float maxAlpha = 0.6f;
  public float minAlpha = 0.2f;
  public float speed = 0.4f;

  private Renderer r;
  private int direction;
  private State state;

  void Start() {
    r = GetComponent<Renderer>();
    Color c = r.material.color;
    r.material.color = new Color(c.r, c.g, c.b, 0.0f);
    direction = 1;
    state = State.Stop;
  }

  void Update() {
    if (state == State.Stop) {
      return;
    }

    if (state == State.FadeIn) {
      Color color = r.material.color;
      // Fading runs at one alpha unit per second whatever speed is, so 0 to 0.6 takes about 0.6 s.
      float new_alpha = color.a + Time.deltaTime;
      if (new_alpha > maxAlpha) {
        new_alpha = maxAlpha;
        direction = -1;
        // The Glow block below runs in this same frame, so alpha starts moving down from maxAlpha
        // at once.
        state = State.Glow;
      }

      r.material.color = new Color(color.r, color.g, color.b, new_alpha);
    }

    if (state == State.FadeOut) {
      Color color = r.material.color;
      float new_alpha = color.a - Time.deltaTime;
      if (new_alpha < 0.0f) {
        new_alpha = 0.0f;
        direction = 1;
        state = State.Stop;
      }

      r.material.color = new Color(color.r, color.g, color.b, new_alpha);
    }

    if (state == State.Glow) {
      Color color = r.material.color;
      // Example with the defaults: speed 0.4 over the 0.2 to 0.6 range gives one full sweep per
      // second.
      float new_alpha = color.a + Time.deltaTime * direction * speed;
      if (direction > 0 && new_alpha > maxAlpha) {
        new_alpha = maxAlpha;
        direction = -1;
      } else if (direction < 0 && new_alpha < minAlpha) {
        new_alpha = minAlpha;
        direction = 1;
      }
      r.material.color = new Color(color.r, color.g, color.b, new_alpha);
    }
  }

  public void Activate() {
    // From Stop or FadeOut this fades in from the current alpha, and from Glow it does nothing.
    if (state == State.Glow) {
      return;
    }

    state = State.FadeIn;
    direction = 1;
  }

  public void Deactivate() {
    if (state == State.Stop) {
      return;
    }

    state = State.FadeOut;
    direction = -1;
  }

  private enum State {
    FadeIn, FadeOut, Glow, Stop
  }
}
