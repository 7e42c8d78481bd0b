/*
 * After a delay, moves the player camera from a given start pose to a final pose. Time is measured
 * with Time.realtimeSinceStartup, which Time.timeScale does not affect. Do stores the arguments in
 * fields and starts CutsceneCoroutine by name, which reads them.
 */
using System.Collections;
using UnityEngine;

public class ZoomToCutsceneController : CutsceneController
{
    /// <summary>
    /// Passed to Begin as its third argument; Do sets it to true unless told otherwise.
    /// </summary>
    bool _pauseGame = false;

    float _delay;
    float _duration;
    Vector3 _startPos;
    Vector3 _finalPos;
    Quaternion _initialRot;
    Quaternion _finalRot;

    public ZoomToCutsceneController()
    {

    }

    public void Do(float delay, float duration, Vector3 startPos, Vector3 finalPos,
            Quaternion initialRot, Quaternion finalRot, 
            bool pauseGame = true)
    {
        _delay = delay;
        _duration = duration;
        _startPos = startPos;
        _finalPos = finalPos;
        _initialRot = initialRot;
        _finalRot = finalRot;
        _pauseGame = pauseGame;
        StartCoroutine("CutsceneCoroutine");
    }

    public IEnumerator CutsceneCoroutine()
    {
        Begin(false, false, _pauseGame);

        float startTimeA = Time.realtimeSinceStartup;
        // The delay is measured in real time; a delay of zero or less skips the wait.
        while (Time.realtimeSinceStartup - startTimeA < _delay)
        {
            yield return new WaitForEndOfFrame();
        }

        Transform camTransform = Stage.instance.playerCameraGroup.transform;
        float ltimeAtLastFrame = Time.realtimeSinceStartup;
        float ltimeAtCurrentFrame = 0.0f;
        float ldeltaTime = 0.0f;

        float t = 0.0f;
        // The first frame has a delta of about 0, so the camera starts exactly at the start pose;
        // a zero duration sets t straight to the end pose.
        do
        {
            ltimeAtCurrentFrame = Time.realtimeSinceStartup;
            ldeltaTime = ltimeAtCurrentFrame - ltimeAtLastFrame;
            ltimeAtLastFrame = ltimeAtCurrentFrame;

            // t accumulates real frame time divided by the duration. For a 2 s zoom with 0.5 s
            // frames, t runs 0.25, 0.5, 0.75 and 1 after the near-zero first step.
            t = _duration != 0.0f ? t + ldeltaTime / _duration : 1.0f;
            t = Mathf.Clamp01(t);

            camTransform.position = Vector3.Lerp(_startPos, _finalPos, t);
            // Position and rotation share the same t, so they reach the final pose together. The
            // loop ends on the frame where t reaches 1, after that final pose is applied.
            camTransform.rotation = Quaternion.Lerp(_initialRot, _finalRot, t);

            yield return new WaitForEndOfFrame();

        } while (t < 1.0f);
        
        
        Finish();
    }
}
