/*
 * Shared colors: fully transparent grey, opaque half-brightness grey and opaque white.
 */
using UnityEngine;

public static class Colors {
  public static Color invisible = new Color(0.5f, 0.5f, 0.5f, 0.0f);
  public static Color visibleHalf = new Color(0.5f, 0.5f, 0.5f, 1.0f);
  public static Color visibleFull = new Color(1.0f, 1.0f, 1.0f, 1.0f);
}
