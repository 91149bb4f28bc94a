// Stand-in for TextMeshPro's text component and shader property ids, not TextMeshPro itself: the
// text, colour and character spacing are kept; nothing is drawn.
using UnityEngine;

namespace TMPro {
  public class TMP_Text : Behaviour {
    public string text = "";
    public Color color = Color.white;
    public float characterSpacing;
  }

  public static class ShaderUtilities {
    public static readonly int ID_FaceDilate = 1;
    public static readonly int ID_UnderlaySoftness = 2;
  }
}
