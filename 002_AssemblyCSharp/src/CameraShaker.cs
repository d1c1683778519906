using System;
using UnityEngine;
using System.Collections;

public class CameraShaker : MonoBehaviour {
  // The camera to shake.
  public Camera cam;
  
  // The final camera size at the end of the zoom.
  public float zoomCamSize = 7f;
  
  // The time to zoom from starting camera size to zoomed camera size.
  // Once we reach the zoomed camera size the shaking will start and once shaking is done the camera will zoom back to the starting camera size.
  public float zoomTime = 0.3f;
  
  // How many times do we shake the camera?
  public int shakeCount = 3;
  
  // How far from the center will the camera shake?
  public float shakeDistance = 1f;
  
  // The time it takes to reach the max shakeDistance.
  public float halfShakeTime = 0.1f;
  
  // By default the camera will zoom into the scene. We can disable the zoom by setting this flag to false.
  public bool useZoom = true;
  
  private float _originalCameraSize;
  private Vector3 _startPosition;

  void Start() {
    _originalCameraSize = cam.orthographicSize;
  }

  // Returns the estimated time before the shaking is done.
  public float ShakeIt() {
    // Zoom in, shakeCount out-and-back moves, then zoom out. With the defaults that is 0.3 +
    // 2*0.1*3 + 0.3 = 1.2 seconds, even when useZoom is false.
    float factor = (zoomTime + 2f * halfShakeTime * shakeCount + zoomTime);
    StartCoroutine("Shake");
    return factor;
  }

  void Awake() {
    // Awake runs before Start, so a stop before any shake still has a position to snap back to.
    _startPosition = cam.transform.position;
  }

  IEnumerator Shake() {
    // Lerp progress is elapsed time times 1/zoomTime, so it reaches 1 after zoomTime seconds. A
    // zoomTime of zero gives infinity.
    float zoomFactor = 1f / zoomTime;
    float zoomStartTime = Time.time;
    float zoomPassedTime = 0f;

    if (useZoom) {
      // Zoom in.
      while (cam.orthographicSize > zoomCamSize) {
        cam.orthographicSize = Mathf.Lerp(_originalCameraSize, zoomCamSize, zoomPassedTime * zoomFactor);
        zoomPassedTime = Time.time - zoomStartTime;
        yield return null;
      }
    }

    int currentShakeCount = 0;
    // The position is taken again here so a camera that moved since Awake shakes around where it
    // is now.
    _startPosition = cam.transform.position;
    float factor = 1f / halfShakeTime;
    float startingShakeDistance = shakeDistance;
    while (currentShakeCount < shakeCount) {
      float startTime = Time.time;
      float passedTime = 0f;
      
      // Picks a random direction in the XZ plane. Normalize scales it to length 1, so every shake
      // has the same distance.
      Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f));
      randomPosition.Normalize();
      randomPosition *= startingShakeDistance;
      // The offset is measured from _startPosition.
      randomPosition += _startPosition;
      
      // Move the camera towards the random position a little bit.
      while (passedTime < halfShakeTime) {
        cam.transform.position = Vector3.Lerp(_startPosition, randomPosition, passedTime * factor);
        passedTime = Time.time - startTime;
        yield return null;
      }
      
      startTime = Time.time;
      passedTime = 0f;
      
      // Move the camera towards the start position a little bit.
      while (passedTime < halfShakeTime) {
        cam.transform.position = Vector3.Lerp(randomPosition, _startPosition, passedTime * factor);
        passedTime = Time.time - startTime;
        yield return null;
      }
      
      currentShakeCount++;
    }

    // Make sure the camera is back at the start position.
    cam.transform.position = _startPosition;

    if (useZoom) {
      
      zoomStartTime = Time.time;
      zoomPassedTime = 0f;

      // Zoom out.
      while (cam.orthographicSize < _originalCameraSize) {
        cam.orthographicSize = Mathf.Lerp(zoomCamSize, _originalCameraSize, zoomPassedTime * zoomFactor);
        zoomPassedTime = Time.time - zoomStartTime;
        yield return null;
      }
      
      // Make sure the camera is at its original size.
      cam.orthographicSize = _originalCameraSize;
    }
  }

  // Can stop the shaking at any given time. The camera will instantly snap back to its original position and size.
  public void StopAndResetInstantly() {
    StopAllCoroutines();
    cam.transform.position = _startPosition;
    cam.orthographicSize = _originalCameraSize;
  }
}
