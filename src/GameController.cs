using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the settings and the scene's main parts, and runs the game's actions: the camera moves,
/// the race start, the crash shake and the end of the run.
/// </summary>
public class GameController : MonoBehaviour
{
    public static GameController instance;

    [HideInInspector]
    public CameraFollow cameraFollow;
    [HideInInspector]
    public CarMover carMover;

    public bool _imageEffectOn      = true;
    public bool _soundOn            = true;
    public float _soundsVolume      = 1f;

    public RenderTexture renderPhotoTexture;

    [HideInInspector]
    public Camera photoCamera;
    [HideInInspector]
    public Text upDialogText, downDialogText;
    [HideInInspector]
    public RawImage avatarPlayer;

    /// <summary>
    /// Must run before CameraFollow.Awake, which registers itself here.
    /// </summary>
    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// 10: the camera eases from the menu to the wheels pose. 0: the camera reached its pose; after
    /// the wheels pose the race starts. 12: the car died, shake the camera. 9: the run is over.
    /// </summary>
    public void MoveAction(int action)
    {
        switch (action)
        {
            case 10:
                cameraFollow.followType = CameraFollow.FollowType.menu_wheels;
                break;

            case 0:
                if (cameraFollow.followType == CameraFollow.FollowType.menu_wheels)
                {
                    InputController.instance._isRotateWhhels = true;
                    carMover.carStay            = CarMover.CarStay.drive;
                    cameraFollow.followType     = CameraFollow.FollowType.driving;
                }
                else
                {
                    cameraFollow.followType     = CameraFollow.FollowType.stay;
                }
                break;

            case 12:
                cameraFollow.ShakedCamera();
                break;

            case 9:
                InputController.instance._isRotateWhhels = false;
                break;

            default:
                break;
        }
    }
}
