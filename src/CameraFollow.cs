/*
 * Moves the camera between fixed poses, follows the car while driving, and switches image effects.
 * FixedUpdate acts on followType. In driving it trails the car at an offset. The transition states
 * ease toward a target transform, and once the pose matches they call
 * GameController.instance.MoveAction(0). Awake registers this camera with GameController, calls
 * MoveAction(10) and sets the effects from the stored flag, so GameController.instance must exist
 * first. ShakedCamera runs a short analog-glitch burst as a coroutine.
 */
using UnityEngine;
using System.Collections;
using Kino;

public class CameraFollow : MonoBehaviour
{
    public Transform car;

    public enum FollowType
    {
        driving, menu_garage, garage_menu, menu_wheels, wheels_menu, wheels_driving, stay
    }

    /// <summary>
    /// The default branch of FixedUpdate covers stay, driving's absent siblings such as
    /// garage_wheels, and leaves the camera where it is. This class never changes the value itself.
    /// </summary>
    public FollowType followType    = FollowType.stay;
    public float smoothing          = 2f;

    /// <summary>
    /// x and z are added to the car's position. y is used as an absolute height, so the camera does
    /// not follow the car up or down.
    /// </summary>
    public Vector3 offset           = new Vector3(0, 28, -38);

    private Transform camTransform;

    public Transform garageTransform;
    public Transform menuTransform;
    public Transform rotateWheelsTransform;
    public Transform drivingTransform;

    public Transform[] photoPositions;

    private Vignette vignetteEffect;
    private ColorSuite colorCurves;
    private UnityStandardAssets.ImageEffects.Antialiasing antiAA;

    private AnalogGlitch analogGlitch;

    /// <summary>
    /// Does the same switch as the branch in Awake; the effect fields are only filled in Awake, so
    /// this must not run before it.
    /// </summary>
    public void ApllyImageEffect(bool _isOn)
    {
        if (_isOn)
        {
            vignetteEffect.enabled  = true;
            colorCurves.enabled     = true;
            antiAA.enabled          = true;
        }
        else
        {
            vignetteEffect.enabled  = false;
            colorCurves.enabled     = false;
            antiAA.enabled          = false;
        }
    }

    void Awake()
    {
        // Needs GameController.instance to be set already when this Awake runs.
        GameController.instance.cameraFollow = this;
        GameController.instance.MoveAction(10);

        vignetteEffect  = gameObject.GetComponent<Kino.Vignette>();
        colorCurves     = gameObject.GetComponent<ColorSuite>();
        antiAA = gameObject.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>();

        analogGlitch    = gameObject.GetComponent<Kino.AnalogGlitch>();

        if (GameController.instance._imageEffectOn)
        {
            vignetteEffect.enabled = true;
            colorCurves.enabled = true;
            antiAA.enabled = true;
        }
        else
        {
            vignetteEffect.enabled = false;
            colorCurves.enabled = false;
            antiAA.enabled = false;
        }
    }

    public void ShakedCamera() { StartCoroutine(ShakedCameraIE()); }
    /// <summary>
    /// The first loop raises t to 1 in about 0.2 s (deltaTime * 5) while the jitter and drift hold
    /// at 0.3. The second loop lowers t over about 1 s.
    /// </summary>
    IEnumerator ShakedCameraIE()
    {
        float t = 0;

        analogGlitch.enabled = true;

        analogGlitch.scanLineJitter = 0.3f;
        analogGlitch.colorDrift     = 0.3f;

        while (t < 1)
        {
            t += Time.deltaTime * 5;
            yield return null;
        }

        while (t > 0)
        {
            t -= Time.deltaTime;

            // Each frame multiplies the current value by t, so the glitch fades much faster than
            // linearly.
            analogGlitch.scanLineJitter = analogGlitch.scanLineJitter * t;
            analogGlitch.colorDrift     = analogGlitch.colorDrift * t;

            yield return null;
        }

        // On the last pass t can drop below zero before the multiply, which leaves a tiny value
        // that may be negative. These lines clear it.
        analogGlitch.scanLineJitter = 0;
        analogGlitch.colorDrift     = 0;
        analogGlitch.enabled        = false;
    }

    void Update()
    {

    }

    /// <summary>
    /// Snaps the camera at once: up true puts it at the driving pose, false at the wheel-rotation
    /// pose.
    /// </summary>
    public void SetCameraToDrive(bool up = true)
    {
        if (up)
        {
            transform.position = drivingTransform.position;
            transform.rotation = drivingTransform.rotation;
        }
        else
        {
            transform.position = rotateWheelsTransform.position;
            transform.rotation = rotateWheelsTransform.rotation;
        }
    }

    /// <summary>
    /// Each Lerp closes a fraction of the remaining gap, so the camera slows as it nears the
    /// target. The exact check still fires because Unity's == on Vector3 and Quaternion tolerates
    /// tiny differences. While the state stays unchanged, MoveAction(0) is called again on every
    /// step.
    /// </summary>
    void FixedUpdate()
    {
        switch (followType)
        {
            case FollowType.driving:
                Vector3 pos = new Vector3(car.position.x + offset.x, offset.y, car.position.z + offset.z);
                // With smoothing 2 and a fixed step of 0.02 s, the value passed to EaseOut is
                // 0.08. The transition cases pass 0.04.
                transform.position = Vector3.Lerp(transform.position, pos, Easing.EaseOut(smoothing * 2f * Time.deltaTime, EasingType.Cubic));
                break;

            case FollowType.menu_wheels:
                transform.position = Vector3.Lerp(transform.position, rotateWheelsTransform.position, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                transform.rotation = Quaternion.Lerp(transform.rotation, rotateWheelsTransform.rotation, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));

                if(transform.position == rotateWheelsTransform.position && transform.rotation == rotateWheelsTransform.rotation)
                {
                    GameController.instance.MoveAction(0);
                }
                break;

            // This case has no arrival check and never calls MoveAction.
            case FollowType.wheels_driving:
                transform.position = Vector3.Lerp(transform.position, drivingTransform.position, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                transform.rotation = Quaternion.Lerp(transform.rotation, drivingTransform.rotation, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                break;

            case FollowType.wheels_menu:
                transform.position = Vector3.Lerp(transform.position, menuTransform.position, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                transform.rotation = Quaternion.Lerp(transform.rotation, menuTransform.rotation, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));

                if (transform.position == menuTransform.position && transform.rotation == menuTransform.rotation)
                {
                    GameController.instance.MoveAction(0);
                }
                break;

            case FollowType.menu_garage:
                transform.position = Vector3.Lerp(transform.position, garageTransform.position, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                transform.rotation = Quaternion.Lerp(transform.rotation, garageTransform.rotation, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));

                if (transform.position == garageTransform.position && transform.rotation == garageTransform.rotation)
                {
                    GameController.instance.MoveAction(0);
                }
                break;

            case FollowType.garage_menu:
                transform.position = Vector3.Lerp(transform.position, menuTransform.position, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));
                transform.rotation = Quaternion.Lerp(transform.rotation, menuTransform.rotation, Easing.EaseOut(smoothing * Time.deltaTime, EasingType.Quintic));

                if (transform.position == menuTransform.position && transform.rotation == menuTransform.rotation)
                {
                    GameController.instance.MoveAction(0);
                }
                break;

            default:
                break;
        }
    } 
}
