/*
 * Detects a shake by low-pass filtering the accelerometer and checking how far the raw reading
 * jumps from that average, then asks SwapFaces to swap once; canSwap stays false until something
 * sets it true again.
 */
using UnityEngine;


public class ShakingLogic : MonoBehaviour {

    private float _accelerometerUpdateInterval = 1.0f / 60.0f;
    private float _lowPassKernelWidthInSeconds = 0.75f;
    private float _lowPassFilterFactor;
    private Vector3 _lowPassValue = Vector3.zero;
    private Vector3 _acceleration;
    private Vector3 _deltaAcceleration;
    private float _shakeDetectionThreshold = 2.0f;
    public bool canSwap=true;
    // Use this for initialization
    void Start() {
        // With 1/60 over 0.75 the factor is about 0.022, so each frame moves the average about 2%
        // toward the new reading.
        _lowPassFilterFactor = _accelerometerUpdateInterval / _lowPassKernelWidthInSeconds;
        // Squared so it can be compared with sqrMagnitude: 2.0 becomes 4.0.
        _shakeDetectionThreshold *= _shakeDetectionThreshold;
        _lowPassValue = Input.acceleration;
    }

    // Update is called once per frame
    void Update() {
        _acceleration = Input.acceleration;
        _lowPassValue = Vector3.Lerp(_lowPassValue, _acceleration, _lowPassFilterFactor);
        _deltaAcceleration = _acceleration - _lowPassValue;
        if (_deltaAcceleration.sqrMagnitude >= _shakeDetectionThreshold && canSwap) {

            canSwap = false;
            GetComponent<SwapFaces>().Swap(true);
        }
    }
}
