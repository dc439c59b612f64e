/*
 * Turns arrow keys or touches into a smoothed steering value stored in CarMover.turnValue, and
 * offers GetAxis to ease either axis toward a target. Awake sets the static instance, and Start
 * records the screen centre. FixedUpdate reads input only while _isRotateWhhels is set. It relies
 * on carMover, which CarMover.Start assigns.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
    public static InputController instance;

    public enum AxisType
    {
        horizontal, vertical
    };

    public CarMover carMover;

    float centerScreenX, centerScreenY;
    public float sensitivity = 3f;

    public float xValue, yValue;
    public bool _isRotateWhhels;

    /// <summary>
    /// Stored values smaller than this are reported as 0 by GetAxis but are kept as they are.
    /// </summary>
    float dead = 0.01f;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Integer division happens first, so a 1081-pixel width gives 540.
        centerScreenX = Screen.width / 2;
        centerScreenY = Screen.height / 2;
    }

    /// <summary>
    /// Each call moves the stored value by sensitivity times the step. With 3 and 0.02 s that is
    /// 0.06, so reaching 1 takes about 17 calls. Calling it twice in one step doubles the rate.
    /// </summary>
    public float GetAxis(AxisType axisType, float f = 0)
    {
        switch (axisType)
        {
            case AxisType.horizontal:
                xValue = Mathf.MoveTowards(xValue, f, sensitivity * Time.deltaTime);
                return Mathf.Abs(xValue) < dead ? 0 : xValue;

            case AxisType.vertical:
                yValue = Mathf.MoveTowards(yValue, f, sensitivity * Time.deltaTime);
                return Mathf.Abs(yValue) < dead ? 0 : yValue;

            default:
                return 0;
        }
    }

    void FixedUpdate()
    {
        if (_isRotateWhhels)
        {
            int touchCount = Input.touchCount;

            if (touchCount == 0)
            {
                if (Input.GetKey(KeyCode.LeftArrow))
                {
                    // Zeroes a turn the other way first, so changing direction starts from centre
                    // instead of easing back through zero.
                    if (xValue > 0)
                    {
                        xValue = 0;
                    }
                    carMover.turnValue = GetAxis(AxisType.horizontal, -1f);
                }
                else if (Input.GetKey(KeyCode.RightArrow))
                {
                    if(xValue < 0)
                    {
                        xValue = 0;
                    }
                    carMover.turnValue = GetAxis(AxisType.horizontal, 1f);
                }
                else
                {
                    carMover.turnValue = GetAxis(AxisType.horizontal, 0);
                }
            }
            else if(touchCount > 0)
            {
                // Every steering touch calls GetAxis, so two held touches move the value twice per
                // step, and the last touch decides the final result.
                for (int i = 0; i < touchCount; i++)
                {
                    Touch touch = Input.GetTouch(i);
                    Vector2 touchPos = touch.position;

                    if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                    {
                        // Only the lower left and lower right quarters steer. A touch exactly on
                        // the centre line matches neither.
                        if (touchPos.x < centerScreenX && touchPos.y < centerScreenY)
                        {
                            if (xValue > 0)
                            {
                                xValue = 0;
                            }
                            carMover.turnValue = GetAxis(AxisType.horizontal, -1f);
                        }
                        else if (touchPos.x > centerScreenX && touchPos.y < centerScreenY)
                        {
                            if (xValue < 0)
                            {
                                xValue = 0;
                            }
                            carMover.turnValue = GetAxis(AxisType.horizontal, 1f);
                        }
                        else if (touchCount == 1)
                        {
                            // A lone touch held outside the lower half steers nowhere, so the
                            // turn eases back to zero.
                            carMover.turnValue = GetAxis(AxisType.horizontal, 0);
                        }
                    }
                    else if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                    {
                        // A lifted or cancelled touch eases the turn toward zero by one step.
                        carMover.turnValue = GetAxis(AxisType.horizontal, 0);
                    }
                }
            }
        }
    }
}
