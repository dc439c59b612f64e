/*
 * Builds a small racing scene out of game objects and components, then drives it one fixed engine
 * step at a time with input scripted from the command line, printing a line of game state as it
 * goes. Main calls Build once. For each KEY:SECONDS argument, it turns the seconds into a count of
 * steps. Before every step SetInput replaces the held key or touch, and after it State reads the
 * car, the camera, the sections and the glitch effect through the managers' static instances.
 * Build adds GameController first; the loop sends Awake in the order components were added, so
 * GameController.instance is set before CameraFollow's Awake needs it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Kino;

/// <summary>
/// Does the host's part: builds the scene as the engine would load it, then runs the loop with the
/// player's input taken from the arguments, printing what the game's objects hold.
/// </summary>
public static class Example
{
    /// <summary>
    /// Parents the object before setting its position, so the given position is in world space and
    /// the setter turns it into a position relative to the parent.
    /// </summary>
    static GameObject Make(string name, Transform parent, Vector3 position, string tag = "Untagged")
    {
        GameObject go   = new GameObject(name);
        go.tag          = tag;
        go.transform.SetParent(parent);
        go.transform.position = position;
        return go;
    }

    /// <summary>
    /// Returns the same object it was given, so the call can wrap Make and Prefab inline.
    /// </summary>
    static GameObject Box(GameObject go, Vector3 center, Vector3 size, bool trigger)
    {
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.center      = center;
        box.size        = size;
        box.isTrigger   = trigger;
        return go;
    }

    /// <summary>
    /// An inactive template is skipped by the loop, which only runs behaviours on active objects.
    /// Copying keeps the active flag, so copies made from it also start inactive until their owner
    /// activates them.
    /// </summary>
    static GameObject Prefab(GameObject go)
    {
        go.SetActive(false);
        return go;
    }

    /// <summary>
    /// A bare transform with no parent, so the position and rotation given are world values;
    /// CameraFollow uses these as the poses the camera moves between.
    /// </summary>
    static Transform Pose(string name, Vector3 position, Quaternion rotation)
    {
        Transform t = new GameObject(name).transform;
        t.position  = position;
        t.rotation  = rotation;
        return t;
    }

    /// <summary>
    /// Empties the engine and builds the scene: the managers with their prefabs, four sections from
    /// z = 0, the car, the main camera and the photo camera. Returns the GameController, whose
    /// settings can still be changed before the first step.
    /// </summary>
    public static GameController Build()
    {
        // Clearing also reseeds Random with 0, so the same arguments give the same run each time.
        Engine.Clear();
        // Each name's index is its layer number, which puts Car at layer 8.
        LayerMask.layerNames = new[] { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Car" };

        // The loop sends Awake on the first Step, not when AddComponent is called, so every field
        // set below is already in place when the Awake methods read it.
        GameController game     = new GameObject("GameController").AddComponent<GameController>();
        game.renderPhotoTexture = new RenderTexture();
        new GameObject("InputController").AddComponent<InputController>();

        // The Near trigger is 9 wide and the solid Cube inside it is 5.5 wide, so the trigger
        // reaches (9 - 5.5) / 2 = 1.75 past each face. Both are centred at y 2.75 with height 5.5,
        // so they sit on y = 0.
        GameObject block = Prefab(Box(Make("Block", null, Vector3.zero, "Near"), new Vector3(0, 2.75f, 0), new Vector3(9, 5.5f, 9), true));
        Box(Make("Cube", block.transform, Vector3.zero, "Block"), new Vector3(0, 2.75f, 0), new Vector3(5.5f, 5.5f, 5.5f), false);
        new GameObject("BlockManager").AddComponent<BlockManager>().blocks = new[] { block };

        // The fuel trigger is centred at y 1 with height 4, so it spans y -1 to 3 around the spot
        // where it is placed.
        GameObject fuel = Prefab(Box(Make("Fuel", null, Vector3.zero, "Fuel"), new Vector3(0, 1, 0), new Vector3(3, 4, 3), true));
        fuel.AddComponent<FuelController>();
        GameObject fuelExplosion = Prefab(new GameObject("FuelExplosion"));
        fuelExplosion.AddComponent<ParticleSystem>();
        fuelExplosion.AddComponent<Killer>();
        FuelManager fuelManager     = new GameObject("FuelManager").AddComponent<FuelManager>();
        fuelManager.fuel            = fuel;
        fuelManager.fuelExsplosion  = fuelExplosion;

        // SkidManager's Awake fills its pool from skidPrefab, so the prefab has to be assigned
        // before the first Step.
        new GameObject("SkidManager").AddComponent<SkidManager>().skidPrefab = Prefab(new GameObject("Skid"));

        Transform[] sections = new Transform[4];
        for (int i = 0; i < sections.Length; i++)
        {
            // Sections sit at z 0, 100, 200 and 300, each 100 long, matching SectionManager's
            // sectionLength of 100, so they tile z from -50 to 350 with no gap. The trigger spans
            // y -5 to 15.
            GameObject section = Box(Make("Section", null, new Vector3(0, 0, 100 * i), "Section"), new Vector3(0, 5, 0), new Vector3(120, 20, 100), true);
            // The child's world position equals the section's, so its local offset is zero and it
            // moves with the section when SectionManager shifts it forward.
            Box(Make("Ground", section.transform, section.transform.position), Vector3.zero, new Vector3(120, 2, 100), false);
            // The two walls are centred at x = ±55 and are 10 wide, so they fill x 50 to 60 on
            // each side, at the edges of the 120-wide section.
            Box(Make("Mountain", section.transform, section.transform.position, "Mountain"), new Vector3(-55, 5, 0), new Vector3(10, 20, 100), false);
            Box(Make("Mountain", section.transform, section.transform.position, "Mountain"), new Vector3(55, 5, 0), new Vector3(10, 20, 100), false);
            sections[i] = section.transform;
        }
        new GameObject("SectionManager").AddComponent<SectionManager>().sections = sections;

        GameObject car      = Box(Make("Car", null, new Vector3(0, 1, 0)), new Vector3(0, 0.5f, 0), new Vector3(4, 1, 6), false);
        car.layer           = LayerMask.NameToLayer("Car");
        Rigidbody body      = car.AddComponent<Rigidbody>();
        body.mass           = 100;
        body.angularDrag    = 3.5f;
        CarMover carMover   = car.AddComponent<CarMover>();
        for (int i = 0; i < 4; i++)
        {
            // The index picks the corner: i = 0 gives (-1.5, 1.5, 2.5), front left; i = 1 gives
            // front right; i = 2 and i = 3 give the rear pair at z -2.5. The car sits at y 1, so
            // these points lie 0.5 above its origin.
            GameObject point = Make("HoverPoint", car.transform, new Vector3(i % 2 == 0 ? -1.5f : 1.5f, 1.5f, i < 2 ? 2.5f : -2.5f));
            Make("Dust", point.transform, point.transform.position).AddComponent<ParticleSystem>();
            carMover.hoverPoints[i] = point;
        }
        carMover.forwardWheels  = new[] { Make("WheelFL", car.transform, new Vector3(-2, 1, 2.5f)).transform, Make("WheelFR", car.transform, new Vector3(2, 1, 2.5f)).transform };
        carMover.explosionPrefab = Prefab(new GameObject("Explosion"));
        carMover.audioCar       = new CarMover.AudioCar { motorPlayClip = new AudioClip { name = "motor" }, skiddingClip = new AudioClip { name = "skid" }, crashClip = new AudioClip { name = "crash" } };

        Transform menu          = Pose("Menu", new Vector3(0, 12, -25), Quaternion.Euler(20, 0, 0));
        // The camera starts exactly at the menu pose.
        GameObject camera       = Make("Main Camera", null, menu.position);
        camera.transform.rotation = menu.rotation;
        camera.AddComponent<Camera>();
        camera.AddComponent<Vignette>();
        camera.AddComponent<ColorSuite>();
        camera.AddComponent<UnityStandardAssets.ImageEffects.Antialiasing>();
        // It starts off; State reports whether the game has switched it on.
        camera.AddComponent<AnalogGlitch>().enabled = false;
        CameraFollow follow     = camera.AddComponent<CameraFollow>();
        follow.car              = car.transform;
        follow.menuTransform    = menu;
        follow.garageTransform  = Pose("Garage", new Vector3(20, 5, -10), Quaternion.Euler(10, -60, 0));
        follow.rotateWheelsTransform = Pose("Wheels", new Vector3(8, 3, 8), Quaternion.Euler(10, -135, 0));
        follow.drivingTransform = Pose("Driving", new Vector3(0, 28, -38), Quaternion.Euler(35, 0, 0));
        camera.AddComponent<MultiCameraImageEffectFix>();

        GameObject photo        = new GameObject("PhotoCamera");
        photo.AddComponent<Camera>();
        PhotoCamController photoController = photo.AddComponent<PhotoCamController>();
        photoController.upText  = new GameObject("UpText").AddComponent<Text>();
        photoController.downText = new GameObject("DownText").AddComponent<Text>();
        photoController.avatar  = new GameObject("Avatar").AddComponent<RawImage>();
        return game;
    }

    /// <summary>
    /// Holds the arrow key or the one touch that the step's key names.
    /// </summary>
    public static void SetInput(string key)
    {
        // Both lists are emptied first, so input from the previous step never carries over; an
        // unrecognised key such as none leaves nothing held.
        Input.keys.Clear();
        Input.touches.Clear();
        if (key == "left") Input.keys.Add(KeyCode.LeftArrow);
        if (key == "right") Input.keys.Add(KeyCode.RightArrow);
        if (key.StartsWith("touch"))
        {
            // On the 1280 by 720 screen, touchleft lands at (320, 180), touchright at (960, 180),
            // touchtop at (640, 540), and any other touch name at (640, 180).
            float x = key == "touchleft" ? 0.25f : key == "touchright" ? 0.75f : 0.5f;
            float y = key == "touchtop" ? 0.75f : 0.25f;
            Input.touches.Add(new Touch { position = new Vector2(Screen.width * x, Screen.height * y), phase = TouchPhase.Stationary });
        }
    }

    static string State()
    {
        GameController game = GameController.instance;
        Transform car       = game.carMover.transform;
        Vector3 forward     = car.forward;
        List<string> zs     = new List<string>();
        int blocks = 0, fuels = 0;
        foreach (Transform section in SectionManager.instance.sections)
        {
            zs.Add(section.position.z.ToString("F0"));
            for (int i = 0; i < section.childCount; i++)
            {
                // Inactive children are pooled copies that are not in play, so they are not
                // counted.
                if (!section.GetChild(i).gameObject.activeInHierarchy) continue;
                if (section.GetChild(i).CompareTag("Near")) blocks++;
                if (section.GetChild(i).CompareTag("Fuel")) fuels++;
            }
        }
        // Yaw is atan2(forward.x, forward.z) in degrees: facing +z gives 0, and facing +x gives
        // 90.
        return string.Format("t={0,6:F2} car={1,-5} pos={2} speed={3,5:F1} yaw={4,6:F1} camera={5,-11} sections=[{6}] blocks={7} fuel={8} hardest={9:F2} glitch={10}",
            Time.time, game.carMover.carStay, car.position, car.GetComponent<Rigidbody>().velocity.magnitude,
            System.Math.Atan2(forward.x, forward.z) * 180 / System.Math.PI, game.cameraFollow.followType,
            string.Join(",", zs), blocks, fuels, BlockManager.instance.hardest,
            game.cameraFollow.GetComponent<AnalogGlitch>().enabled ? "on" : "off");
    }

    /// <summary>
    /// Arguments: steps KEY:SECONDS, KEY one of none, left, right, touchleft, touchright, touchtop;
    /// with none, none:20.
    /// </summary>
    public static void Main(string[] args)
    {
        Build();
        // Starts empty, so the first step always prints.
        string last = "";
        int steps = 0;
        foreach (string arg in args.Length == 0 ? new[] { "none:20" } : args)
        {
            string[] parts = arg.Split(':');
            // Rounds seconds divided by the 0.02 step into a step count: the default none:20 runs
            // 20 / 0.02 = 1000 steps.
            for (int n = (int)System.Math.Round(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture) / Engine.step); n > 0; n--)
            {
                SetInput(parts[0]);
                Engine.Step();
                steps++;
                GameController game = GameController.instance;
                string now = game.carMover.carStay + " " + game.cameraFollow.followType;
                // Prints when the car state or the camera follow type changes, and otherwise every
                // 50th step, which is once per simulated second.
                if (now != last || steps % 50 == 0) System.Console.WriteLine(State());
                last = now;
            }
        }
    }
}
