/*
 * Lays a string along a curve. Each character becomes its own SpriteText clone under one holder
 * child, placed left to right by its measured width. Each clone is then moved onto a three-point
 * spline and turned to follow it. The spline runs from half of splineWidth left of this object's
 * position, through controlPosition, to half of splineWidth right. Initialize rebuilds only when
 * the text differs from the last build or forceUpdate is set, and each rebuild first removes the
 * previous holder through Cleanup.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CurvedText : MonoBehaviour {
  /// <summary>
  /// Text of the last finished build; Initialize skips the work for the same string unless forced.
  /// </summary>
  private string _lastInitializedText = string.Empty;

  // Text in this gameobject
  public string text = "Text goes here";
  public float splineWidth = 4;

  public void UpdateCurvedText() {
    Initialize(text, true);
  }
  
  void Start() {
    Initialize(text, false);
  }

  public void Initialize() {
    Initialize(text, false);
  }

  /// <summary>
  /// Returns an empty array when no holder exists, as after empty text or before the first build.
  /// </summary>
  public SpriteText[] GetAllCharacters() {
    Transform charactersParent = transform.Find(nameOfCharacterParent);
    if (charactersParent != null) {
      return charactersParent.GetComponentsInChildren<SpriteText>();
    } else {
      return new SpriteText[0];
    }
  }

  public void SetColor(Color color) {
    foreach (SpriteText character in GetAllCharacters()) {
      character.SetColor(color);
    }
  }
  
  public SpriteText spriteTextPrefab;
  public Transform controlPosition;
  public float additionalCharacterSpacing;

  public bool drawSplineGizmos = true;

  public const string nameOfCharacterParent = "Text Characters";

  void Awake() {
    _RANDOM_ID = UnityEngine.Random.Range(0, 100000);
  }

  public void Initialize(string text, bool forceUpdate = false) {
    if (text != _lastInitializedText || forceUpdate) {
      this.text = text;
      // Cleanup runs before the empty-text and missing-prefab checks, so both early returns leave
      // no characters behind.
      Cleanup();
      if (text.Length == 0) {
        return;
      }

      if (spriteTextPrefab == null) {
        Debug.LogError("Please supply a spriteTextPrefab! " + name);
        return;
      }
      float sumOfAddedCharacterWidths = 0;

      // Create an empty game object that will hold all character sprite text objects. This way when we move things around they will always keep their relative positions to each other.
      GameObject parentObj = new GameObject();
      parentObj.transform.parent = transform;
      parentObj.transform.localPosition = Vector3.zero;
      parentObj.name = nameOfCharacterParent;
      
      List<Transform> characters = new List<Transform>(); // doing this so I only have to get all character spritetexts once.

      for (int i = 0; i < text.Length; i++) {
        GameObject characterObj = (GameObject)Instantiate(spriteTextPrefab.gameObject);
        SpriteText spriteText = characterObj.GetComponent<SpriteText>();
        if (spriteText.anchor != SpriteText.Anchor_Pos.Lower_Left) {
          Debug.LogError("Warning! The curved text: " + name + " used a sprite text prefab that didn't use the lower left anchor, fix this or positioning errors might show!");
        }
        characterObj.SetActive(true);
        characterObj.transform.parent = parentObj.transform;
        characterObj.transform.localPosition = Vector3.zero;
        characterObj.transform.localRotation = spriteTextPrefab.transform.localRotation;
        characters.Add(characterObj.transform);


        spriteText.Text = text[i].ToString();
        Vector3 newPosition = characterObj.transform.localPosition;
        newPosition.x += sumOfAddedCharacterWidths;

        float characterWidth = spriteText.GetWidth(text[i].ToString());
        characterObj.transform.localPosition = newPosition;
        // Each character sits at the running sum of earlier widths plus spacing. Widths 0.5, 0.4
        // and 0.5 with spacing 0.1 give x = 0, 0.6 and 1.1 and a final sum of 1.7, so the holder
        // is then shifted left by 0.85.
        sumOfAddedCharacterWidths += characterWidth + additionalCharacterSpacing;
      }

      // Center character text game object on the spline's position.
      parentObj.transform.localPosition = VectorUtility.SetX(parentObj.transform.localPosition, parentObj.transform.localPosition.x - sumOfAddedCharacterWidths / 2);
      
      foreach (Transform character in characters) {
        // The character's x in this object's local space picks the spline parameter. With
        // splineWidth 4, x = -2 gives 0, 0 gives 0.5 and 2 gives 1; InverseLerp clamps, so
        // characters past either end pile up there.
        Vector3 localPosition = transform.InverseTransformPoint(character.position);
        float T = GetTValueFromPosition(localPosition.x);

        Vector3 newWorldPosition = GetSplinePosition(T);
        character.position = newWorldPosition;

        // Points just on either side of T give the curve's direction. Its angle in the XZ plane,
        // negated to match Unity's Y rotation, replaces only the Y euler angle.
        Vector3 nextPosition = GetSplinePosition(T - 0.01f);
        Vector3 previousPosition = GetSplinePosition(T + 0.01f);

        Vector3 delta = previousPosition - nextPosition;

        Vector3 eulerAngle = Mathf.Atan2(delta.z, delta.x) * Mathf.Rad2Deg * Vector3.up;
        character.eulerAngles = new Vector3(character.eulerAngles.x, -eulerAngle.y, character.eulerAngles.z);
      }
      // The prefab ends up inactive, so only the clones, each activated on creation, are shown.
      spriteTextPrefab.gameObject.SetActive(false);
      _lastInitializedText = text;
    }
  }

  void OnDrawGizmos() {
    if (drawSplineGizmos) {
    }
  }

  private float GetTValueFromPosition(float xPosition) {
    return Mathf.InverseLerp(-(splineWidth / 2), (splineWidth / 2), xPosition);
  }

  /// <summary>
  /// The path is rebuilt from the current transform and controlPosition on each call; its end
  /// points are offset along world X and keep this object's height and depth.
  /// </summary>
  private Vector3 GetSplinePosition(float t) {
    // copy spline position
    Vector3 splinePosition = transform.position;

    Vector3[] path = { new Vector3(splinePosition.x - .5f * splineWidth, splinePosition.y, splinePosition.z),
                       controlPosition.position,
                       new Vector3(splinePosition.x + .5f * splineWidth, splinePosition.y, splinePosition.z) };
    
    Vector3 interpolatedVector = Spline.InterpConstantSpeed(path, t, EasingType.Linear, false);
    return interpolatedVector;
  }
  
  private int _RANDOM_ID;

  public void Cleanup() {
    // DestroyImmediate removes the holder at once, so Find sees only the new holder built right
    // after; it also works in edit mode, where Destroy is not allowed.
    Transform charactersParent = transform.FindChild(nameOfCharacterParent);
    if (charactersParent != null) {
      DestroyImmediate(charactersParent.gameObject);
    }
    if (spriteTextPrefab != null) {
      spriteTextPrefab.gameObject.SetActive(false);
    }
  }
}
