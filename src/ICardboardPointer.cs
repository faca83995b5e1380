/*
 * Callbacks a gaze pointer receives: enabling, disabling, a gaze entering, staying on and leaving
 * an object, and trigger start and end.
 */
using UnityEngine;

public interface ICardboardPointer {
    void OnGazeEnabled();
    void OnGazeDisabled();
    void OnGazeStart(Camera camera, GameObject targetObject, Vector3 intersectionPosition);
    void OnGazeStay(Camera camera, GameObject targetObject, Vector3 intersectionPosition);
    void OnGazeExit(Camera camera, GameObject targetObject);
    void OnGazeTriggerStart(Camera camera);
    void OnGazeTriggerEnd(Camera camera);
}
