/*
 * At Start, points this camera at GameController's photo render texture and hands GameController
 * the camera, the two dialog texts and the avatar image. It then deactivates its own object.
 */
using UnityEngine;
using UnityEngine.UI;

public class PhotoCamController : MonoBehaviour
{
    public Text upText, downText;

    public RawImage avatar;

    Camera myCamera;

    void Start ()
    {
        myCamera = gameObject.GetComponent<Camera>();
        myCamera.targetTexture = GameController.instance.renderPhotoTexture;
        GameController.instance.photoCamera = myCamera;

        GameController.instance.upDialogText    = upText;
        GameController.instance.downDialogText  = downText;
        GameController.instance.avatarPlayer    = avatar;

        gameObject.SetActive(false);
    }
	
	void Update ()
    {
		
	}
}
