/*
 * Drives a hovering car with physics, engine and skid sound, and crash handling. FixedUpdate takes
 * thrust from InputController's vertical axis, updates the audio and turns the front wheels. In
 * the drive state it casts a ray down from each hover point, pushes up harder the closer the
 * ground is, then applies thrust, the turnValue that InputController writes, and a speed cap.
 * Hitting a "Block" or "Mountain" collider calls Die, which throws the car, tells GameController
 * and shows a pooled explosion. Start registers with InputController and GameController, so both
 * instances must exist by then.
 */
using UnityEngine;

public class CarMover : MonoBehaviour
{
    /// <summary>
    /// Holds the last squared speed worked out in UpdateVolumeAudio.
    /// </summary>
    public float SHOW;

    private Rigidbody body;
    public Transform[] forwardWheels;

    [HideInInspector]
    public float thrust;
    /// <summary>
    /// Written by InputController. While airborne FixedUpdate divides it by 100 in place, so the
    /// reduced value stays until it is written again.
    /// </summary>
    [HideInInspector]
    public float turnValue;

    public float groundedDrag   = 3f;
    public float maxVelocity    = 50f;
    public float hoverForce     = 1000f;
    public float gravityForce   = 1000f;
    public float hoverHeight    = 1.5f;
    public Transform[] allWheels    = new Transform[4];
    public GameObject[] hoverPoints = new GameObject[4];
    public GameObject explosionPrefab;
    /// <summary>
    /// Every layer except "Car", so the hover rays pass through the car's own colliders.
    /// </summary>
    int layerMask;

    /// <summary>
    /// One flag per hover point, sized for four like dustTrails; it keeps MarkSkid and UnMarkSkid
    /// to one call per change.
    /// </summary>
    bool[] _isSkided = new bool[4];

    Vector3 pausedVelocity;
    Vector3 pausedAngularVelocity;

    public enum CarStay
    {
        drive, stay, dead
    }

    public enum RotateDir
    {
        left, right, zero
    }

    public float forwardAcceleration= 8000f;
    public float reverseAcceleration= 4000f;
    public float turnStrength       = 1000f;

    GameObject[] explosionGameObjects = new GameObject[5];


    float volumeCof                   = 1f;
    /// <summary>
    /// An EmissionModule is Unity's handle to the particle system, so setting enabled on an element
    /// switches that system's emission.
    /// </summary>
    ParticleSystem.EmissionModule[] dustTrails = new ParticleSystem.EmissionModule[4];
    public GameObject[] skidTrails = new GameObject[2];

    public CarStay carStay          = CarStay.stay;
    public RotateDir rotateDir      = RotateDir.zero;

    #region Звук
    [System.Serializable]
    public class AudioCar
    {
        public AudioClip motorPlayClip, skiddingClip, crashClip;
        public AudioSource motorPlayClipS, skiddingClipS, crashClipS;
    }

    public AudioCar audioCar;
    public bool _soundOn;

    /// <summary>
    /// Adds a new AudioSource to this object on every call and hands it back through aS.
    /// </summary>
    private void SetAudioSource(out AudioSource aS, AudioClip a, bool aLoop, float aVolume, float aPitch, bool playClip = false)
    {
        aS = gameObject.AddComponent<AudioSource>();
        aS.clip = a;
        aS.loop = aLoop;
        aS.volume = aVolume;
        aS.pitch = aPitch;

        if (playClip)
        {
            aS.Play();
        }
    }

    /// <summary>
    /// Sets only the motor volume; the skid volume picks up the new factor on the next
    /// UpdateVolumeAudio.
    /// </summary>
    public void SetVolume(float v)
    {
        volumeCof = v;
        audioCar.motorPlayClipS.volume = v;
    }
    #endregion

    void UpdateVolumeAudio()
    {
        if (!_soundOn)
        {
            return;
        }

        float yawRate = Mathf.Abs(body.angularVelocity.y);

        float sqrSpeed = Mathf.Abs(body.velocity.sqrMagnitude);
        // Skid volume follows yaw speed above 0.5 rad/s. For example, 1.5 gives 0.3.
        float skidCof = yawRate > 0.5f ? yawRate / 5f : 0;

        // A squared speed of 100 gives pitch 1.83 and 1000 gives 3.24. At 300 the pitch steps from
        // about 2.49 up to 2.75.
        float pitch = sqrSpeed < 300f ? sqrSpeed * 0.0033f + 1.5f : (sqrSpeed - 300f) * 0.0007f + 2.75f;

        SHOW = sqrSpeed;

        switch (carStay)
        {
            case CarStay.drive:
            case CarStay.stay:
                audioCar.skiddingClipS.volume   = skidCof * volumeCof;
                audioCar.motorPlayClipS.pitch   = pitch;
                break;
            // Once dead, the motor volume is zeroed and nothing here raises it again.
            case CarStay.dead:
                audioCar.skiddingClipS.volume   = 0;
                audioCar.motorPlayClipS.volume  = 0;
                break;
        }
    }

    #region Rotations
    void RotateWheelsForward()
    {
        // Maps the steering value from -1 to 1 onto a wheel yaw from -40 to 40 degrees.
        float val = InputController.instance.xValue * 40;

        for (int i = 0; i < forwardWheels.Length; i++)
        {
            forwardWheels[i].localRotation = Quaternion.Euler(0, val, 0);
        }
    }
    #endregion

    void Start()
    {
        InputController.instance.carMover = this;

        GameController.instance.carMover  = this;

        _soundOn = GameController.instance._soundOn;
        volumeCof = GameController.instance._soundsVolume;

        body = GetComponent<Rigidbody>();
        // Moves the centre of mass one unit below the body origin.
        body.centerOfMass = Vector3.down;

        #region LayerMask
        layerMask = 1 << LayerMask.NameToLayer("Car");
        layerMask = ~layerMask;
        #endregion

        for (int i = 0; i < hoverPoints.Length; i++)
        {
            // A hover point without a particle system leaves its dustTrails entry at the default
            // value.
            ParticleSystem _particleSystems = hoverPoints[i].GetComponentInChildren<ParticleSystem>();

            if (_particleSystems != null)
            {
                dustTrails[i] = _particleSystems.emission;
            }
        }

        for (int i = 0; i < explosionGameObjects.Length; i++)
        {
            explosionGameObjects[i] = Instantiate(explosionPrefab);
            explosionGameObjects[i].SetActive(false);
        }

        // Motor and skid loops start only when sound is on, with the skid at volume 0 until
        // skidding. The crash source is never started and is only used through PlayOneShot.
        SetAudioSource(out audioCar.motorPlayClipS, audioCar.motorPlayClip, true, volumeCof, 0.5f, _soundOn);
        SetAudioSource(out audioCar.skiddingClipS, audioCar.skiddingClip, true, 0f, 0.5f, _soundOn);

        SetAudioSource(out audioCar.crashClipS, audioCar.crashClip, true, 0.75f, 0.5f, false);
    }

    void OnTriggerEnter(Collider collider)
    {
        switch (collider.tag)
        {
            case "Section":
                SectionManager.instance.CarInTrigger(collider.GetComponent<Transform>().position);
                break;

            case "Fuel":
                FuelManager.instance.FuelAccess(collider.GetComponent<Transform>());

                break;

            case "Near":
                break;

            default:
                break;
        }
    }

    void OnTriggerExit(Collider collider)
    {
        switch (collider.tag)
        {
            case "Near":
                if(carStay != CarStay.dead)
                {
                }
                break;

            default:
                break;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        switch (collision.collider.tag)
        {
            case "Block" :
            case "Mountain" :
                // Uses only the first contact for both the push direction and the explosion spot.
                Die(collision.contacts[0].normal, collision.contacts[0].point);
                break;
            default :
                break;
        }
    }

    /// <summary>
    /// Reuses the first inactive explosion of the five. If all are active, it instantiates a new
    /// one that is not added to the pool.
    /// </summary>
    GameObject GetExplosionObj(Vector3 poscollision)
    {
        for (int i = 0; i < explosionGameObjects.Length; i++)
        {
            if (!explosionGameObjects[i].activeInHierarchy)
            {
                explosionGameObjects[i].GetComponent<Transform>().position = poscollision;
                return explosionGameObjects[i];
            }
        }

        return Instantiate(explosionPrefab, poscollision, Quaternion.identity);
    }

    /// <summary>
    /// Velocities are saved before the body turns kinematic and are written back only after
    /// isKinematic is cleared again.
    /// </summary>
    public void StopOnPause(bool p)
    {
        if (p)
        {
            pausedVelocity      = body.velocity;
            pausedAngularVelocity = body.angularVelocity;
            body.isKinematic    = true;
        }
        else
        {
            body.isKinematic    = false;

            body.velocity           = pausedVelocity;
            body.angularVelocity    = pausedAngularVelocity;
        }
    }

    /// <summary>
    /// Lowered by 0.25 before each crash sound, giving 0.75, 0.5, 0.25, 0, and then values below
    /// zero.
    /// </summary>
    float boomVolume = 1f;

    /// <summary>
    /// Only the first call changes state and pushes the car. Later hits while dead still spawn an
    /// explosion and play the sound.
    /// </summary>
    void Die(Vector3 normal, Vector3 point)
    {
        if (carStay != CarStay.dead)
        {
            carStay             = CarStay.dead;
            body.isKinematic    = false;

            body.drag           = 0.1f;
            body.angularDrag    = 0.05f;
            body.useGravity     = true;

            Vector3 direction = body.velocity.normalized;
            body.velocity = Vector3.zero;
            // Stops the car, then throws it with an impulse of 500 times the sum of the contact
            // normal and its former direction of travel.
            body.AddForceAtPosition(500 * (normal + direction), point, ForceMode.Impulse);

            GameController.instance.MoveAction(12);
            GameController.instance.MoveAction(9);
        }

        GetExplosionObj(point).SetActive(true);

        if (_soundOn)
        {
            audioCar.crashClipS.PlayOneShot(audioCar.crashClip, (boomVolume -= 0.25f) * volumeCof);
        }
    }

    void Update()
    {
    }

    void FixedUpdate()
    {
        // The target is always 1, so yValue climbs toward 1 at sensitivity per second, about 0.33
        // s with sensitivity 3, and thrust is never negative. Inside FixedUpdate, Time.deltaTime
        // is the fixed step.
        thrust = InputController.instance.GetAxis(InputController.AxisType.vertical, 1f);
        thrust *= forwardAcceleration;

        UpdateVolumeAudio();

        RotateWheelsForward();

        switch (carStay)
        {
            case CarStay.drive:
                Transform t = GetComponent<Transform>();

                bool grounded = false;

                float yawRate = Mathf.Abs(body.angularVelocity.y);

                for (int i = 0; i < hoverPoints.Length; i++)
                {
                    Transform hvP = hoverPoints[i].GetComponent<Transform>();
                    RaycastHit hit;
                    if (Physics.Raycast(hvP.position, -Vector3.up, out hit, hoverHeight, layerMask))
                    {
                        // The push falls off linearly with distance. A hit at 0.75 with
                        // hoverHeight 1.5 gives half of hoverForce, 500.
                        body.AddForceAtPosition(Vector3.up * hoverForce * (1f - (hit.distance / hoverHeight)), hvP.position);
                        grounded = true;
                        dustTrails[i].enabled = true;

                        if (yawRate > 0.5f && !_isSkided[i])
                        {
                            SkidManager.instance.MarkSkid(hvP);
                            _isSkided[i] = true;
                        }
                        else if (yawRate <= 0.5f && _isSkided[i])
                        {
                            SkidManager.instance.UnMarkSkid(hvP);
                            _isSkided[i] = false;
                        }
                    }
                    else
                    {
                        // With no ground below, it pushes along the point's up axis, with a sign
                        // set by whether the body origin is above or below that point.
                        if(t.position.y > hvP.position.y)
                        {
                            body.AddForceAtPosition(hvP.up * gravityForce, hvP.position);
                        }
                        else
                        {
                            body.AddForceAtPosition(hvP.up * -gravityForce, hvP.position);
                        }
                        dustTrails[i].enabled = false;

                        if (yawRate <= 0.5f && _isSkided[i])
                        {
                            SkidManager.instance.UnMarkSkid(hvP);
                            _isSkided[i] = false;
                        }
                    }
                }

                if (grounded)
                {
                    body.drag = groundedDrag;
                }
                else
                {
                    body.drag   = 0.1f;

                    // Airborne, thrust and steering drop to 1% so the car cannot be steered much
                    // in the air.
                    thrust      /= 100;
                    turnValue   /= 100;
                }

                if (Mathf.Abs(thrust) > 0)
                {
                    body.AddForce(t.forward * thrust);
                }

                if (turnValue != 0)
                {
                    body.AddRelativeTorque(Vector3.up * turnValue * turnStrength);
                }

                // The right side equals maxVelocity squared unless velocity is zero, and then 0 >
                // 0 is false. At 60 units/s with max 50, the velocity is scaled back to 50.
                if (body.velocity.sqrMagnitude > (body.velocity.normalized * maxVelocity).sqrMagnitude)
                {
                    body.velocity = body.velocity.normalized * maxVelocity;
                }
                break;

            // No forces here: the car only tumbles. A skid is marked on any grounded point,
            // whatever the yaw.
            case CarStay.dead :
                for (int i = 0; i < hoverPoints.Length; i++)
                {
                    Transform _hoverPoint = hoverPoints[i].GetComponent<Transform>();
                    RaycastHit hit;
                    if (Physics.Raycast(_hoverPoint.position, -Vector3.up, out hit, hoverHeight, layerMask))
                    {
                        dustTrails[i].enabled = true;

                        if (!_isSkided[i])
                        {
                            SkidManager.instance.MarkSkid(_hoverPoint);
                            _isSkided[i] = true;
                        }
                    }
                    else
                    {
                        dustTrails[i].enabled = false;

                        if (_isSkided[i])
                        {
                            SkidManager.instance.UnMarkSkid(_hoverPoint);
                            _isSkided[i] = false;
                        }
                    }
                }
                break;

            default :
                break;
        }
    }
}
