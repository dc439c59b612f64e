/*
 * Runs the game's scripts end to end. Each test calls Example.Build for a fresh scene, moves time
 * with Engine.Step or Engine.Run, and feeds input through Example.SetInput. It then checks the
 * state the scripts leave on the car, camera, managers and audio sources. Started and Crashed are
 * shared setups that RuleTests also calls, so a change to their timing affects both classes. The
 * engine, the input and the managers are reached through static members, so the assembly turns off
 * parallel test runs: two tests stepping at once would see each other's scene.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering;
using Kino;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds the example's scene anew and runs the engine stand-in's loop, so the jobs run
/// through the game's scripts as the program joins them.
/// </summary>
public class GameTests
{
    /// <summary>
    /// The scene after the camera reached the wheels pose and the race started.
    /// </summary>
    internal static GameController Started()
    {
        GameController game = Example.Build();
        // Two seconds cover the camera's ease into the wheels pose and the switch to driving.
        // StartEasesToWheelsPoseThenRaces checks both states at this same mark, so shortening it
        // breaks every test built on Started.
        Engine.Run(2f);
        return game;
    }

    /// <summary>
    /// The started scene, steered left until the car died on the wall.
    /// </summary>
    internal static GameController Crashed()
    {
        GameController game = Started();
        Example.SetInput("left");
        // The 500-step cap ends the loop even if the car never dies, so this helper can return a
        // living car; callers that need the crash assert the dead state themselves.
        for (int i = 0; i < 500 && game.carMover.carStay != CarMover.CarStay.dead; i++) Engine.Step();
        return game;
    }

    static Transform Car(GameController game) { return game.carMover.transform; }

    static Rigidbody Body(GameController game) { return game.carMover.GetComponent<Rigidbody>(); }

    [Fact]
    public void StartEasesToWheelsPoseThenRaces()
    {
        GameController game = Example.Build();
        // One step runs the scripts' first update, before any easing has had time to finish.
        Engine.Step();
        Assert.Equal(CameraFollow.FollowType.menu_wheels, game.cameraFollow.followType);
        Assert.Equal(CarMover.CarStay.stay, game.carMover.carStay);

        Engine.Run(2f);
        Assert.Equal(CameraFollow.FollowType.driving, game.cameraFollow.followType);
        Assert.Equal(CarMover.CarStay.drive, game.carMover.carStay);
        Assert.True(InputController.instance._isRotateWhhels);
    }

    [Fact]
    public void CarHoversAndDrivesForwardByItself()
    {
        GameController game = Started();
        Engine.Run(3f);
        Transform car = Car(game);
        // After five seconds in all (two from Started, three here), the car must be past z 50 and
        // hovering between 1.2 and 2 high. With no steering, x must stay within 0.01 of zero.
        Assert.True(car.position.z > 50);
        Assert.InRange(car.position.y, 1.2f, 2f);
        Assert.InRange(car.position.x, -0.01f, 0.01f);
        Vector3 camera = game.cameraFollow.transform.position;
        // The camera height is compared to three decimal places, and the camera must trail the car
        // by 38 to 45 along z.
        Assert.Equal(28f, camera.y, 3);
        Assert.InRange(camera.z, car.position.z - 45, car.position.z - 38);
    }

    [Fact]
    public void ArrowsAndLowerTouchesSteerUpperTouchesDoNot()
    {
        GameController game = Started();
        Example.SetInput("right");
        Engine.Run(1f);
        Assert.True(Car(game).forward.x > 0.2f);
        // A turned front wheel shows that the steering reached the wheel meshes as well as the
        // body.
        Assert.True(game.carMover.forwardWheels[0].localRotation != Quaternion.identity);

        // Each case rebuilds the scene, so the input and heading of the case before don't carry
        // over.
        game = Started();
        Example.SetInput("touchleft");
        Engine.Run(1f);
        Assert.True(Car(game).forward.x < -0.2f);

        game = Started();
        Example.SetInput("touchtop");
        Engine.Run(1f);
        // A touch on the upper part must leave turnValue at exactly 0 and the heading straight.
        Assert.Equal(0f, game.carMover.turnValue);
        Assert.InRange(Car(game).forward.x, -0.01f, 0.01f);
    }

    [Fact]
    public void SectionLeftBehindMovesAheadWithBlocksAndFuel()
    {
        GameController game = Started();
        Transform first = SectionManager.instance.sections[0];
        Engine.Run(6f);
        // Sections start at z 0, 100, 200 and 300 (see SectionsNotFarEnoughBehindStay), so 400
        // means the first one was moved once, to just past the last.
        Assert.Equal(400f, first.position.z);
        // After the move the section holds 8 active blocks and at most one fuel.
        Assert.Equal(8, RuleTests.Children(first, "Near").Length);
        Assert.InRange(RuleTests.Children(first, "Fuel").Length, 0, 1);
        // hardest starts at 3 (see SectionsNotFarEnoughBehindStay) and must be 3.05 after this one
        // move, compared to four decimals.
        Assert.Equal(3.05f, BlockManager.instance.hardest, 4);
    }

    [Fact]
    public void FuelPickedUpExplodesAndReturnsToPool()
    {
        GameController game = Started();
        // The fuel is placed 15 ahead of and 1 below the car, on its straight path, so one second
        // of driving reaches it.
        GameObject fuel = FuelManager.instance.GetFuel(Car(game).position + new Vector3(0, -1, 15), Quaternion.identity);
        Engine.Run(1f);
        Assert.False(fuel.activeSelf);
        Transform pool = FuelManager.instance.transform;
        // Single fails unless exactly one active pool child carries a Killer, so an idle pooled
        // explosion can't be picked by mistake.
        GameObject explosion = Enumerable.Range(0, pool.childCount).Select(i => pool.GetChild(i).gameObject)
            .Single(g => g.GetComponent<Killer>() != null && g.activeSelf);

        Engine.Run(2f);
        Assert.False(explosion.activeSelf);
        // The explosion must end inactive and back under the pool, not destroyed.
        Assert.Equal(pool, explosion.transform.parent);
    }

    [Fact]
    public void CrashIntoWallKillsShakesAndEndsTheRun()
    {
        GameController game = Crashed();
        Assert.Equal(CarMover.CarStay.dead, game.carMover.carStay);
        Assert.False(InputController.instance._isRotateWhhels);
        // Besides the dead state, the crash turns off the input rotation, turns on gravity for the
        // body, enables the glitch effect and plays the crash clip once at volume 0.75.
        Assert.True(Body(game).useGravity);
        AnalogGlitch glitch = game.cameraFollow.GetComponent<AnalogGlitch>();
        Assert.True(glitch.enabled);
        Assert.Equal(0.75f, game.carMover.audioCar.crashClipS.oneShots[0].Value);

        Engine.Run(0.4f);
        // 0.4 s into the shake, colorDrift is above zero and equal to scanLineJitter. 1.5 s later
        // the effect is off and the drift is back to 0.
        Assert.True(glitch.colorDrift > 0);
        Assert.Equal(glitch.scanLineJitter, glitch.colorDrift);
        Engine.Run(1.5f);
        Assert.False(glitch.enabled);
        Assert.Equal(0f, glitch.colorDrift);
    }

    [Fact]
    public void HardTurnLeavesSkidMarksThatStayBehind()
    {
        GameController game = Started();
        Example.SetInput("right");
        Engine.Run(1.5f);
        Transform point = game.carMover.hoverPoints[0].transform;
        // The first hover point must have more than one child; the test takes the child at index 1
        // as a skid mark.
        Assert.True(point.childCount > 1);
        Transform mark = point.GetChild(1);

        Example.SetInput("left");
        Engine.Run(1f);
        // After steering the other way, the mark must be reparented to SkidManager and stay
        // active. Half a second later it must not have moved with the car.
        Assert.Equal(SkidManager.instance.transform, mark.parent);
        Assert.True(mark.gameObject.activeSelf);
        Vector3 lying = mark.position;
        Engine.Run(0.5f);
        Assert.True(lying == mark.position);
    }

    [Fact]
    public void SoundFollowsSpeedAndYawAndStopsWhenDead()
    {
        GameController game = Example.Build();
        Engine.Run(1f);
        CarMover.AudioCar audio = game.carMover.audioCar;
        Assert.True(audio.motorPlayClipS.isPlaying && audio.skiddingClipS.isPlaying);
        // At one second the race hasn't started (that takes two), so the motor pitch is still at
        // its resting 1.5.
        Assert.Equal(1.5f, audio.motorPlayClipS.pitch);
        Engine.Run(1.5f);
        Example.SetInput("right");
        Engine.Run(1f);
        // After a second of hard right at speed, pitch must exceed 2.75 and the skid volume must
        // exceed 0.1.
        Assert.True(audio.motorPlayClipS.pitch > 2.75f);
        Assert.True(audio.skiddingClipS.volume > 0.1f);
        game.carMover.SetVolume(0.5f);
        // SetVolume must set the motor source's volume at once, without waiting for a step.
        Assert.Equal(0.5f, audio.motorPlayClipS.volume);

        Engine.Run(5f);
        // Five more seconds of turning right runs the car into a wall. Death mutes the motor, and
        // the crash one-shot plays at 0.375, which is the crash test's 0.75 times the 0.5 set
        // above.
        Assert.Equal(CarMover.CarStay.dead, game.carMover.carStay);
        Assert.Equal(0f, audio.motorPlayClipS.volume);
        Assert.Equal(0.375f, audio.crashClipS.oneShots[0].Value);

        game = Example.Build();
        // _soundOn is cleared before the first step, so the motor clip is never started.
        game._soundOn = false;
        Engine.Run(2f);
        Assert.False(game.carMover.audioCar.motorPlayClipS.isPlaying);
    }

    [Fact]
    public void PauseFreezesAndResumesTheCar()
    {
        GameController game = Started();
        Engine.Run(1f);
        Vector3 velocity = Body(game).velocity;
        // After StopOnPause(true), the car's position must stay exactly the same over a second of
        // steps.
        game.carMover.StopOnPause(true);
        Vector3 position = Car(game).position;
        Engine.Run(1f);
        Assert.True(position == Car(game).position);

        game.carMover.StopOnPause(false);
        // Unpausing must bring back exactly the velocity the car had before the pause, not start
        // again from zero.
        Assert.True(velocity == Body(game).velocity);
        Engine.Run(0.5f);
        Assert.True(Car(game).position.z > position.z + 10);
    }

    [Fact]
    public void CameraEasesBetweenPosesAndSwitchesEffects()
    {
        GameController game = Example.Build();
        Engine.Step();
        CameraFollow follow = game.cameraFollow;
        Vector3 start = follow.transform.position;
        Engine.Step();
        float left = (follow.rotateWheelsTransform.position - follow.transform.position).magnitude;
        // The second step must leave 0.96^5, about 0.815, of the distance to the wheels pose that
        // remained after the first step, to three decimals.
        Assert.Equal(System.Math.Pow(0.96, 5), left / (follow.rotateWheelsTransform.position - start).magnitude, 3);

        follow.followType = CameraFollow.FollowType.menu_garage;
        Engine.Run(3f);
        // Three seconds of easing to the garage pose must end with the follow type set to stay and
        // the camera exactly on garageTransform.
        Assert.Equal(CameraFollow.FollowType.stay, follow.followType);
        Assert.True(follow.transform.position == follow.garageTransform.position);

        follow.SetCameraToDrive();
        // SetCameraToDrive must place the camera on the driving pose at once, with no easing.
        Assert.True(follow.transform.position == follow.drivingTransform.position);
        follow.ApllyImageEffect(false);
        Assert.False(follow.GetComponent<Vignette>().enabled || follow.GetComponent<ColorSuite>().enabled
            || follow.GetComponent<UnityStandardAssets.ImageEffects.Antialiasing>().enabled);

        game = Example.Build();
        // _imageEffectOn is cleared before the first step, so the vignette must be off from the
        // start.
        game._imageEffectOn = false;
        Engine.Step();
        Assert.False(game.cameraFollow.GetComponent<Vignette>().enabled);
    }

    [Fact]
    public void PhotoCameraHandsItsPartsToGameControllerAndHides()
    {
        GameController game = Example.Build();
        Engine.Step();
        Assert.Same(game.renderPhotoTexture, game.photoCamera.targetTexture);
        Assert.NotNull(game.upDialogText);
        Assert.NotNull(game.downDialogText);
        Assert.NotNull(game.avatarPlayer);
        // After one step, the photo camera must render into the controller's texture and have
        // handed over the dialog texts and the avatar, and its object must be inactive.
        Assert.False(game.photoCamera.gameObject.activeSelf);
    }

    [Fact]
    public void MultiCameraFixAddsItsBufferAfterImageEffects()
    {
        GameController game = Example.Build();
        Engine.Step();
        // Single asserts that exactly one buffer sits on this event, so a second registration
        // would fail the test.
        CommandBuffer buffer = game.cameraFollow.GetComponent<Camera>().GetCommandBuffers(CameraEvent.AfterImageEffects).Single();
        Assert.Equal("MultiCameraImageEffectFix", buffer.name);
        Assert.Equal(BuiltinRenderTextureType.CameraTarget, buffer.blits.Single().Value);

        // The renderer hands the image-effect result to OnRenderImage; the buffer then copies it.
        RenderTexture result = new RenderTexture();
        MultiCameraImageEffectFix fix = game.cameraFollow.GetComponent<MultiCameraImageEffectFix>();
        // OnRenderImage is non-public, so the test reaches it by reflection, with a null
        // destination.
        typeof(MultiCameraImageEffectFix).GetMethod("OnRenderImage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(fix, new object[] { result, null });
        Assert.Same(result, buffer.blits.Single().Key);
    }
}
