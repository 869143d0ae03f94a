/*
 * Drives the player's boat each frame. UpdatePlayerShip places the turret matrices and the turret
 * camera point, then runs ProcessInput, which turns gamepad or keyboard-and-mouse input into
 * acceleration, braking, steering, boost, rolls and weapon fire. MoveForward then turns that into
 * thrust and a position step, and the ship's world matrix is rebuilt in the UpdateBuffer slot.
 * UpdatePlayerShipNoInput repeats the placement without input, and either moves the ship or bobs
 * it. Health at or below zero switches the sub-state to Dead; UpdateDead then counts frames, sinks
 * the ship and leads on to the stats, BorderModeDead, an autoload or a new game, while DrawDead
 * draws those screens.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Design;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Storage;

namespace NashRevenge
{
    /// <summary>
    /// This is the main type for your game
    /// </summary>
    public partial class Game1 : Microsoft.Xna.Framework.Game
    {
        #region Input Stuff

        /// <summary>
        /// Reads one frame of input into Play and ends by turning the ship. amount is the fixed
        /// frame step passed in by UpdatePlayerShip (0.016666) and only scales turnSpeed. The
        /// gamepad path runs when Xbox is set, keyboard and mouse otherwise. Both paths feed
        /// desiredSideWaysRotation, which the shared tail smooths, clamps by thrust and applies as
        /// a quaternion turn.
        /// </summary>
        private void ProcessInput(ref float amount, GameTime gameTime, ref PlayerShip Play)
        {
            Play.leftRightRot = 0;
            // Turning weakens as thrust grows: at thrust 0.25 the last factor is 1 - 0.5 = 0.5,
            // and at thrust 0 it is 1.
            float turnSpeed = amount * turnSpeedMultiplier * (1.0f - Play.thrust * 2.0f);
            // sideWayRotation is cleared every frame, so the Lerp in the shared tail always starts
            // from zero.
            Play.sideWayRotation = 0.0f;

            if (Xbox)
            {
                #region XBOXINPUT

                // The pause is set, but input processing still continues for the rest of this
                // frame.
                if (!GamePad.GetState(Player.playerIndex).IsConnected || Guide.IsVisible)
                    CurrentSubState = GameSubState.Paused;

                {
                    // Start pauses, except on level 1 sub-level 7. During the Border tutorial it
                    // instead closes the tutorial and shows the map.
                    if (CheckInput(Buttons.Start, Play))
                    {
                        if (!BorderTutorial)
                        {
                            if (level != 1 || subLevel != 7)
                                CurrentSubState = GameSubState.Paused;
                        }
                        else
                        {
                            BorderTutorial = false;
                            ShowMap = true;
                        }
                    }

                    // Back leaves for the Timbers menu outside level 1 and records the visit; in
                    // level 1 it skips the tutorial instead.
                    if (CheckInput(Buttons.Back, Play))
                    {
                        if (level != 1)
                        {
                            TransferToTimbersMenu();
                            HasBeenToTimbers = true;
                        }
                        else
                            SkipTutorial();
                    }

                    UpdateRollInput(ref Play);

                    // Holding A brakes. With brakeFactor at 0.99, MoveForward's per-frame thrust
                    // keep falls from 0.996 to about 0.986, turning is twice as fast, and
                    // acceleration drops 0.000005 a frame until it passes -0.001.
                    if (Play.currentState.IsButtonDown(Buttons.A))
                    {
                        Play.braking = true;
                        brakeFactor = 0.99f;
                        turnSpeed *= 2.0f;

                        if (Play.acceleration > -0.001)
                            Play.acceleration -= 0.000005f;
                    }
                    else
                    {
                        Play.braking = false;
                        brakeFactor = 1.0f;
                    }

                    // Lerp from 0 with 0.98 gives 0.98 times the value, so the steering target
                    // decays 2% per frame once the stick is released; turnRotation follows at 80%
                    // of it.
                    Play.desiredSideWaysRotation = MathHelper.Lerp(0.0f, Play.desiredSideWaysRotation, 0.98f);
                    Play.turnRotation = Play.desiredSideWaysRotation * 0.8f;

                    // Stick X adds to the target directly, so full deflection adds one whole
                    // turnSpeed per frame.
                    if (Play.currentState.ThumbSticks.Left.X != 0)
                        Play.desiredSideWaysRotation += (Play.currentState.ThumbSticks.Left.X * turnSpeed);

                    // LeftThumbstickUp is XNA's digital flag for the stick pushed up. Each frame
                    // it adds 0.0001 until acceleration reaches about 0.001, which takes roughly
                    // ten frames from rest.
                    if (Play.currentState.IsButtonDown(Buttons.LeftThumbstickUp))
                    {
                        if (Play.acceleration < 0.001f)
                            Play.acceleration += 0.0001f;
                    }


                    // Boost starts only on the frame Y is pressed. EndBoost runs only on the frame
                    // in which UpdateBoost brings BoostCount down to zero.
                    if (CheckInput(Buttons.Y, Play))
                        StartBoost(ref Play);

                    if (Play.BoostCount > 0)
                    {
                        UpdateBoost(ref Play);
                        if (Play.BoostCount == 0)
                            EndBoost(ref Play);
                    }

                    // In single player this controller also handles flares, the cannon and
                    // weapons. In multiplayer those controls move to the second controller, read
                    // through currentState2 and lastState2.
                    if (!MultiPlayer)
                    {
                        if (CheckInput(Buttons.B, Play))
                            FireFlare(ref Play);

                        // Clicking the right stick snaps both the current and the desired turret
                        // angle to the ship's minimap heading.
                        if (CheckInput(Buttons.RightStick, Player))
                        {
                            Player.CannonTurretRotateAngle = Player.MiniMapRotation;
                            Player.CannonTurretDesiredRotateAngle = Player.MiniMapRotation;
                        }

                        UpdateChangingWeaponInput(ref Play);
                        WeaponFadeIn = false;
                        UpdateCannon(Play.currentState.ThumbSticks.Right.X, ref Play);


                        // The fast machine gun fires while the trigger is held, not on press
                        // edges. MachineGunFiring is only touched while that weapon is primary.
                        if (Play.PrimaryWeapon == PlayerShip.Weapon.machineGunFast)
                        {
                            if (Play.currentState.IsButtonDown(Buttons.RightTrigger))
                            {
                                MachineGunFiring = true;
                            }
                            else
                            {
                                MachineGunFiring = false;
                            }
                        }

                        // The secondary weapon fires on the press frame only, and only while
                        // SecondaryWeaponCount is below zero and no ships are being removed.
                        if (CheckInput(Buttons.LeftTrigger, Play))
                        {
                            if (Play.SecondaryWeaponCount < 0)
                            {
                                if (!RemovingShips)
                                {
                                    FireSecondaryWeapon(ref Play);
                                }
                            }
                        }
                    }
                    else
                    {
                        #region

                        // A disconnected second pad pauses the game, as the first pad's check
                        // above does.
                        if (!GamePad.GetState(Player2Index).IsConnected)
                            CurrentSubState = GameSubState.Paused;

                        if (Play.currentState2.IsButtonDown(Buttons.B) &&
                            Play.lastState2.IsButtonUp(Buttons.B))
                            FireFlare(ref Play);

                        UpdateChangingWeaponInput2(ref Play);

                        if (Play.currentState2.IsButtonDown(Buttons.RightStick) && Play.lastState2.IsButtonUp(Buttons.RightStick))
                        {
                            Player.CannonTurretRotateAngle = Player.MiniMapRotation;
                            Player.CannonTurretDesiredRotateAngle = Player.MiniMapRotation;
                        }


                        UpdateCannon(Play.currentState2.ThumbSticks.Right.X, ref Play);


                        if (Play.PrimaryWeapon == PlayerShip.Weapon.machineGunFast)
                        {
                            // On the second controller, both triggers are ignored while its A
                            // button is held.
                            if (Play.currentState2.IsButtonDown(Buttons.RightTrigger) &&
                                !Play.currentState2.IsButtonDown(Buttons.A))
                            {
                                MachineGunFiring = true;
                            }
                            else
                            {
                                MachineGunFiring = false;
                            }
                        }
                        if (Play.currentState2.IsButtonDown(Buttons.LeftTrigger) &&
                            Play.lastState2.IsButtonUp(Buttons.LeftTrigger) &&
                            !Play.currentState2.IsButtonDown(Buttons.A))
                        {
                            if (Play.SecondaryWeaponCount < 0)
                            {
                                if (!RemovingShips)
                                {
                                    FireSecondaryWeapon(ref Play);
                                }
                            }
                        }

                        #endregion
                    }
                }
                #endregion
            }
            else
            {
                // Each press of L adds one Border life and refreshes the lives text.
                if (CheckInput(Keys.L))
                {
                    Player.BorderLives++;
                    UpdateLivesString();
                }

                if (CheckInput(Keys.T))
                {
                    if (level != 1)
                    {
                        TransferToTimbersMenu();
                        HasBeenToTimbers = true;
                    }
                    else 
                        SkipTutorial();
                }

                // Enter is the keyboard's Start, as on the title screen; S is left to reversing.
                if (CheckInput(Keys.Enter))
                {
                    // Unlike the gamepad's Start, this path has no level 1 sub-level 7 exception.
                    if (!BorderTutorial)
                        CurrentSubState = GameSubState.Paused;
                    else
                    {
                        BorderTutorial = false;
                        ShowMap = true;
                    }
                }

                #region PCInput

                // Mouse height works as the brake: with Y past 500 it brakes the same way as pad
                // A, but acceleration is not lowered.
                if (MouseS.Y > 500)
                {
                    Play.braking = true;
                    turnSpeed *= 2.0f;
                    brakeFactor = 0.99f;
                }
                else
                {
                    Play.braking = false;
                    brakeFactor = 1.0f;
                }


                // D wins when D and A are both held. leftRightRot moves ten times as far as the
                // steering target does.
                if (KS.IsKeyDown(Keys.D))
                {
                    Play.desiredSideWaysRotation += (turnSpeed);
                    Play.leftRightRot += (turnSpeed * 10.0f);
                }
                else if (KS.IsKeyDown(Keys.A))
                {
                    Play.leftRightRot -= (turnSpeed * 10.0f);
                    Play.desiredSideWaysRotation -= (turnSpeed);
                }

                if (CheckInput(Keys.F))
                    FireFlare(ref Play);

                // This applies the same 2% decay as the pad, but turnRotation here is only 35% of
                // the target.
                Play.desiredSideWaysRotation =
                         MathHelper.Lerp(0.0f, Play.desiredSideWaysRotation, 0.98f);
                Play.turnRotation = Play.desiredSideWaysRotation * 0.35f;

                // P pauses on every frame it is held, not just on the press.
                if (KS.IsKeyDown(Keys.P))
                    CurrentSubState = GameSubState.Paused;

                // Mouse X maps linearly to -1..1 across 1280 pixels. For example, x = 960 gives
                // (960 - 640) / 640 = 0.5; doubled to 1.0, it makes UpdateCannon turn the turret
                // 0.05 radians this frame.
                float xAmount = MathHelper.Clamp(MouseS.X, 0, 1280);
                MouseFactor = ((xAmount - 640) / (1280 - 640));

                UpdateCannon(MouseFactor * 2.0f, ref Play);

                // Rolls and the backflip are refused while the ship is overheated.
                if (!Play.OverHeated)
                {
                    // Holding Q and E together adds π to SideWaysRotation once. The Backflip flag
                    // stops the half turn from repeating on later frames while both keys stay
                    // held.
                    if (KS.IsKeyDown(Keys.Q) && KS.IsKeyDown(Keys.E))
                    {
                        if (!Play.Backflip)
                        {
                            Play.SideWaysRotation += MathHelper.Pi;
                        }
                        Play.Backflip = true;
                    }
                    else if (CheckInput(Keys.E))
                    {
                        // E starts a right roll on its press frame unless a left roll is running;
                        // Q below is the mirror case.
                        if (!Play.RollingLeft)
                        {
                            BarrelRoll.Play();
                            Play.RollingRight = true;
                        }
                    }
                    else if (CheckInput(Keys.Q))
                    {
                        if (!Play.RollingRight)
                        {
                            BarrelRoll.Play();
                            Play.RollingLeft = true;
                        }
                    }
                }

                    // A mouse high on screen (Y below 300) calls StartBoost on every such frame,
                    // unlike the pad, which uses Y's press edge.
                    if (MouseS.Y < 300)
                    {
                        StartBoost(ref Play);
                    }


                    if (Play.BoostCount > 0)
                    {
                        UpdateBoost(ref Play);
                        if (Play.BoostCount == 0)
                            EndBoost(ref Play);
                    }

                // W and S mirror the pad's speed nudges. S lowers acceleration by 0.00001 a frame,
                // twice the pad's brake step, down to about -0.001.
                if (KS.IsKeyDown(Keys.W))
                {
                    if (Play.acceleration < 0.001f)
                        Play.acceleration += 0.0001f;
                }

                if (KS.IsKeyDown(Keys.S))
                {
                    if (Play.acceleration > -0.001)
                        Play.acceleration -= 0.000010f;
                }

                if (Play.PrimaryWeapon == PlayerShip.Weapon.machineGunFast)
                {
                    if (MouseS.LeftButton == ButtonState.Pressed)
                    {
                        MachineGunFiring = true;
                    }
                    else
                    { 
                        MachineGunFiring = false;
                    }
                }


                // The right button fires the secondary weapon on its press frame, found by
                // comparing with last frame's mouse state in LMouseS.
                if (MouseS.RightButton == ButtonState.Pressed && LMouseS.RightButton == ButtonState.Released)
                {
                    if (Play.SecondaryWeaponCount < 0)
                    {
                        FireSecondaryWeapon(ref Play);
                    }
                }

                #endregion

            }
            #region damping turns and clamp to -pie to pie
            // Because sideWayRotation was zeroed at the top, this yields 5% of the target: a
            // target of 0.4 turns the ship 0.02 radians this frame.
            Play.sideWayRotation = MathHelper.Lerp(Play.sideWayRotation, Play.desiredSideWaysRotation, 0.05f);

            // The clamp allows a larger steering target at higher thrust, limiting it to |thrust|
            // * 25. At thrust 0.02 the target stays within ±0.5, and at zero thrust it is forced
            // to zero. It runs after the Lerp above, so this frame's turn still uses the unclamped
            // target.
            float maxRotation = 25.0f;

            if (Play.desiredSideWaysRotation > 0.0f)
                Play.desiredSideWaysRotation = Math.Min(
                                                Math.Abs(Play.thrust) * maxRotation,
                                                Play.desiredSideWaysRotation);
            else
                Play.desiredSideWaysRotation = Math.Max(
                                                -Math.Abs(Play.thrust) * maxRotation,
                                                Play.desiredSideWaysRotation);


            // A positive angle about -Y swings the heading from (0, 0, -1) toward +X.
            // TurnDragFactor here comes from the previous MoveForward, since ProcessInput runs
            // first.
            Quaternion turn = Quaternion.CreateFromAxisAngle(new Vector3(0, -1, 0), (Play.sideWayRotation * Play.TurnDragFactor));
            // DesiredRotation accumulates every turn. Rotation then moves a quarter of the way
            // toward it each frame, because Quaternion.Lerp weights its second argument, the
            // current Rotation, by 0.75.
            Play.DesiredRotation *= turn;
            Play.Rotation = Quaternion.Lerp(Play.DesiredRotation, Play.Rotation, 0.75f);
            // SideWaysRotation keeps the running sum of the applied turn; it is the same value the
            // backflip bumps by π.
            Play.SideWaysRotation += Play.sideWayRotation;
            #endregion
        }

        /// <summary>
        /// Turns the turret by Input * 0.05 radians and keeps the angle in [-π, π]. It can also
        /// ease the angle toward the lock-on target, then rebuilds CannonRotation and
        /// CannonDirection from the angle.
        /// </summary>
        private void UpdateCannon(float Input, ref PlayerShip Play)
        {
            float turnSpeed = .05f;
            Play.CannonTurretRotateAngle += Input * turnSpeed;

            // One wrap per side is enough, because a call moves the angle by only |Input| * 0.05,
            // which is 0.1 radians for the mouse's full ±2 input.
            if (Play.CannonTurretRotateAngle < -MathHelper.Pi)
            {
                Play.CannonTurretRotateAngle += MathHelper.TwoPi;
            }

            if (Play.CannonTurretRotateAngle > MathHelper.Pi)
            {
                Play.CannonTurretRotateAngle -= MathHelper.TwoPi;
            }

            // Auto-aim only assists when the player is barely steering (|Input| under 0.5) and the
            // turret is within 0.5 radians of the target bearing.
            if (lockedOn && AimLockOn && Math.Abs(Input) < 0.5f)
            {
                // atan2(X, -Z) gives the bearing of a direction, with (0, 0, -1) as zero. This is
                // the same convention the turret angle uses.
                float angle = (float)Math.Atan2(Play.TargetDirection.X, -Play.TargetDirection.Z);

                if (Math.Abs(Play.CannonTurretRotateAngle - angle) < 0.5f)
                {
                    // Weaker input gives a stronger pull: Input 0 closes half the gap per frame,
                    // while Input 0.4 closes only 0.1 of it.
                    AutoAimFactor = Math.Abs(0.5f - Math.Abs(Input));
                    Play.CannonTurretRotateAngle =
                        MathHelper.Lerp(Play.CannonTurretRotateAngle, angle, AutoAimFactor); 
                }
            }

            // Rotating (0, 0, -1) about -Y by angle θ gives (sin θ, 0, -cos θ), so atan2(X, -Z) of
            // CannonDirection returns the same angle.
            Play.CannonRotation = Quaternion.CreateFromAxisAngle
                (new Vector3(0, -1, 0), Play.CannonTurretRotateAngle);

            Play.CannonDirection = Vector3.Transform(new Vector3(0, 0, -1), Play.CannonRotation);

        }
        /// <summary>
        /// Edge detection: this is true only on the frame the button goes down, so a held button
        /// reports once. Play supplies both this frame's and last frame's pad state.
        /// </summary>
        private bool CheckInput(Buttons Button, PlayerShip Play)
        {
            return (Play.currentState.IsButtonDown(Button) && Play.lastState.IsButtonUp(Button));
        }
        /// <summary>
        /// The keyboard version, using the shared KS and LKS states for this frame and the last.
        /// </summary>
        private bool CheckInput(Keys Key)
        {
            return (KS.IsKeyDown(Key) && LKS.IsKeyUp(Key));
        }
#endregion
        #region Camera
        /// <summary>
        /// While the player is dead, the camera drifts toward a point 50 units behind the cannon
        /// direction and 20 up, closing only 0.1% of the gap per frame.
        /// </summary>
        private void UpdateDeadCamera(ref Camera Cam, ref PlayerShip Play)
        {
            DesiredCameraPosition = Vector3.Subtract(Play.Position, Vector3.Multiply(Play.CannonDirection, 50));

            DesiredCameraPosition.Y += 20;
            Cam.myPosition = Vector3.Lerp(Cam.myPosition, DesiredCameraPosition, .001f);
            Cam.Update();

            UpdateReflectionCam();
        }

        private void UpdateCamera(Camera Cam, GameTime gameTime, ref PlayerShip Play)
        {
            // In single player the camera follows the turret: its rotation eases 30% and its
            // position 10% per frame toward CameraTurretPos.
            if (!MultiPlayer)
            {
                DesiredCameraRotation = Play.CannonRotation;
                Cam.myRotation = Quaternion.Lerp(Cam.myRotation,
                    DesiredCameraRotation, .3f);

                DesiredCameraPosition = CameraTurretPos;

                Cam.myPosition = Vector3.Lerp(Cam.myPosition, DesiredCameraPosition, .1f);
                Cam.Update();
            }
            else
            {
                #region multiplayer

                #region MultiPlayerCamera
                // In multiplayer, Cam trails 3 units behind the ship at height 1, while
                // MultiplayerCamera2 follows the turret view, also at height 1.
                DesiredCameraRotation = Play.Rotation;
                Cam.myRotation = Quaternion.Lerp(Cam.myRotation,
                    DesiredCameraRotation, .3f);
                DesiredCameraPosition = Play.Position - (Play.Direction * 3f);
                DesiredCameraPosition.Y = 1;
                Cam.myPosition = Vector3.Lerp(Cam.myPosition, DesiredCameraPosition, .1f);
                Cam.Update();
                #endregion

                #region MultiPlayerCameraTurret
                DesiredCameraRotation = Play.CannonRotation;
                MultiplayerCamera2.myRotation = Quaternion.Lerp(MultiplayerCamera2.myRotation,
                    DesiredCameraRotation, .3f);

                DesiredCameraPosition = CameraTurretPos;
                DesiredCameraPosition.Y = 1;

                MultiplayerCamera2.myPosition = Vector3.Lerp(MultiplayerCamera2.myPosition, DesiredCameraPosition, .1f);
                MultiplayerCamera2.Update();
                #endregion

                #endregion
            }

            // The reflection camera is refreshed after the main cameras have moved.
            UpdateReflectionCam();
        }
        #endregion
        #region Player Ship

        /// <summary>
        /// Turns this frame's acceleration and boost into thrust and a position step along the
        /// heading, then sets the engine sound's pitch from thrust.
        /// </summary>
        private void MoveForward(ref PlayerShip Play)
        {
            Play.Direction = Vector3.Transform(new Vector3(0, 0, -1), Play.Rotation);
            Play.Direction.Normalize();

            // Right is horizontal and perpendicular to Direction; the turret placement uses it for
            // sideways offsets.
            Play.Right = Vector3.Cross(Vector3.Up, Play.Direction);

            float thrustAccelFactoring = 0.996f;
            // TurnDragFactor falls as turning rises: a turn of 0.5 radians per frame gives 0.98.
            // It scales thrust here and next frame's turn in ProcessInput.
            Play.TurnDragFactor = 1.0f - Math.Abs(Play.sideWayRotation) / 25.0f;

            Play.thrust += Play.acceleration + Play.boost;

            // Thrust decays 0.4% a frame, more when braking or turning. Steady acceleration a
            // therefore settles where t = (t + a) * 0.996, so t ≈ 249a: a = 0.001 gives about
            // 0.249.
            Play.thrust *= thrustAccelFactoring * brakeFactor;
            Play.thrust *= Play.TurnDragFactor;

            // The step is heading * thrust * SpeedFactor, and it is added to DesiredPosition
            // rather than to Position.
            addVector = Vector3.Transform(new Vector3(0, 0, -1), Play.Rotation) * Play.thrust *
            Play.SpeedFactor;

            Play.DesiredPosition += addVector;
            // The engine loop restarts if it has stopped; its volume is set only at that restart.
            if (BoatEngineInstance.State != SoundState.Playing)
            {
                BoatEngineInstance.Play();
                BoatEngineInstance.Volume = BoatEngineVolume;
            }

            // Pitch rises with thrust and is capped at 1: thrust 0.249 adds about 0.75 to
            // GlobalPitch.
            BoatEngineInstance.Pitch = Math.Min(1.0f, (Play.thrust * 3.0f) + GlobalPitch);
        }

        /// <summary>
        /// Does the same placement as UpdatePlayerShip without reading input. With MoveShipForward
        /// true the ship moves using its current acceleration; with it false the ship stays in
        /// place and UpdateShipBob is added to its drawn rotation.
        /// </summary>
        private void UpdatePlayerShipNoInput(GameTime gameTime, ref PlayerShip Play, ref Camera cam, bool MoveShipForward)
        {
            float PlayerScaleFactor = 0.01f;
            // EngineIndex flips on every update, so DrawPlayerShip alternates between the two
            // engine models.
            EngineIndex = !EngineIndex;

            // Update turret world matrix
            Play.TurretWorld2 =
                Matrix.CreateScale(PlayerScaleFactor) *
                Matrix.CreateWorld(Play.Position +
                    (Play.Direction * TurretForward2 + Play.Right * TurretRight2 + Play.World[UpdateBuffer].Up * TurretUp2),
                    Player.CannonDirection, Player.World[UpdateBuffer].Up);

            // The turret matrices read World[UpdateBuffer].Up before this method rewrites it
            // below, so they use the previous update's orientation.
            Play.TurretWorld =
                Matrix.CreateScale(PlayerScaleFactor) *
                Matrix.CreateWorld(Play.Position +
                    (Play.Direction * TurretForward + Play.Right * TurretRight + Play.World[UpdateBuffer].Up * TurretUp),
                    Player.CannonDirection, Player.World[UpdateBuffer].Up);

            // Update CameraTurret Position
            CameraTurretPos = Play.TurretWorld.Translation - Play.TurretWorld.Forward * 300;
            // The camera point sits 300 units behind the turret along its forward and is kept 1
            // unit above the ship.
            CameraTurretPos.Y = Play.Position.Y + 1;
            Quaternion shipRotation;
            if (MoveShipForward)
            {
                MoveForward(ref Play);
                Play.UpdatePlayerShip();
                // tricksRotation is applied on top of the heading. The world matrix below scales
                // by 0.01, turns the model 180 degrees about Y, applies this rotation and moves it
                // to Position.
                shipRotation = Quaternion.Multiply(Play.Rotation, tricksRotation);
            }
            else
            {
                shipRotation = Quaternion.Multiply(Play.Rotation, tricksRotation);
                shipRotation *= UpdateShipBob();
            }

            // Update Ship Positions
            Play.World[UpdateBuffer] = Matrix.CreateScale(PlayerScaleFactor) *
                Matrix.CreateRotationY(MathHelper.Pi)
                * Matrix.CreateFromQuaternion(shipRotation) *
                Matrix.CreateTranslation(Play.Position);

            UpdateWeaponOnShipTransforms();
            // The engine tint goes from white to red with heat: OverHeat at half of OverHeatValue
            // gives (1, 0.5, 0.5).
            Player.EngineColor = new Color(Vector3.Lerp(Color.White.ToVector3(), Color.Red.ToVector3(), Player.OverHeat / Player.OverHeatValue));
            // MiniMapRotation uses the turret's bearing convention, which lets the right-stick
            // click copy it straight into the turret angle.
            Play.MiniMapRotation = (float)Math.Atan2(Player.Direction.X, -Player.Direction.Z);

            // Stores the turret angle as the world bearing of the cannon, as UpdateCannon reads it.
            Play.CannonTurretRotateAngle =
                (float)Math.Atan2(Player.CannonDirection.X, -Player.CannonDirection.Z);

            // Only the first entry into Dead sets DeadFirstRun, so UpdateDead's one-time setup
            // runs once per death.
            if (Play.health <= 0)
                if (CurrentSubState != GameSubState.Dead)
                {
                    CurrentSubState = GameSubState.Dead;
                    DeadFirstRun = true;
                }
        }
        /// <summary>
        /// The per-frame update when the player has control. gametimeMod is a fixed 1/60-second
        /// step passed to ProcessInput, not the measured gameTime.
        /// </summary>
        private void UpdatePlayerShip(GameTime gameTime, ref PlayerShip Play, ref Camera cam)
        {

            float gametimeMod = 0.016666f;
            float PlayerScaleFactor = 0.01f;
            EngineIndex = !EngineIndex;

            // Update turret world matrix
            Play.TurretWorld2 =
                Matrix.CreateScale(PlayerScaleFactor) *
                Matrix.CreateWorld(Play.Position +
                    (Play.Direction * TurretForward2 + Play.Right * TurretRight2 + Play.World[UpdateBuffer].Up * TurretUp2),
                    Player.CannonDirection, Player.World[UpdateBuffer].Up);

            Play.TurretWorld =
                Matrix.CreateScale(PlayerScaleFactor) *
                Matrix.CreateWorld(Play.Position +
                    (Play.Direction*TurretForward + Play.Right*TurretRight + Play.World[UpdateBuffer].Up*TurretUp),
                    Player.CannonDirection, Player.World[UpdateBuffer].Up);

            // Update CameraTurret Position
            CameraTurretPos = Play.TurretWorld.Translation - Play.TurretWorld.Forward*300;
            CameraTurretPos.Y = Play.Position.Y+1;


            // Input must run before MoveForward, because it sets acceleration, the brake factor and the
            // rotation that MoveForward uses.
            ProcessInput(ref gametimeMod, gameTime, ref Play);

            MoveForward(ref Play);

            Play.UpdatePlayerShip();
            Quaternion shipRotation = Quaternion.Multiply(Play.Rotation, tricksRotation);

            // Update Ship Positions
            Play.World[UpdateBuffer] = Matrix.CreateScale(PlayerScaleFactor) * 
                Matrix.CreateRotationY(MathHelper.Pi)
                * Matrix.CreateFromQuaternion(shipRotation) *
                Matrix.CreateTranslation(Play.Position);

            UpdateWeaponOnShipTransforms();
                Player.EngineColor = new Color(Vector3.Lerp(Color.White.ToVector3(), Color.Red.ToVector3(), Player.OverHeat / Player.OverHeatValue));
            Play.MiniMapRotation = (float)Math.Atan2(Player.Direction.X, -Player.Direction.Z);

            if (Play.health <= 0)
                if (CurrentSubState != GameSubState.Dead)
                {
                    CurrentSubState = GameSubState.Dead;
                    DeadFirstRun = true;
                }
        }
        /// <summary>
        /// Health drops at once. DamageTaken truncates each hit to an int, so 2.7 damage adds 2,
        /// and lastHitCount records HealthRechargeCount at the moment of the hit.
        /// </summary>
        void DamagePlayerShip(ref PlayerShip Play, float Damage)
        {
            Play.health -= Damage;
            Play.DamageTaken += (int)Damage;
            PlayerDamaged = true;
            lastHitCount = Play.HealthRechargeCount;
        }

        #endregion
        #region Game Dead
        /// <summary>
        /// Loads the four screen textures used after death. TipsScreen is a sheet that DrawDead
        /// crops with TipRectangle.
        /// </summary>
        void LoadDead()
        {
            DeadScreen = Content.Load<Texture2D>("Content/Textures/Dead/DeathScreen");
            GameOverScreen = Content.Load<Texture2D>("Content/Textures/Dead/GameOverScreen");
            TipsScreen = Content.Load<Texture2D>("Content/Textures/Dead/TipsSheet");
            TipScreenMainMenu = Content.Load<Texture2D>("Content/Textures/Dead/TipsScreen");
        }
        /// <summary>
        /// Runs on every frame in the Dead state. DeadCount counts frames since death and sets the
        /// timing of the high score update, the switch from stats to global scores and leaving the
        /// screen.
        /// </summary>
        void UpdateDead(ref PlayerShip Play)
        {
            // On the first frame only, this plays the death sound, picks a new tip and resets the
            // counters. When no Border lives remain, it adds the score and sets GameOver.
            if (DeadFirstRun == true)
            {
                PlayerDeath.Play();
                DeadFirstRun = false;
                Play.DeadCount = 0;

                DetermineTipRectangle();
                ResetVibration();
                GameOverCount = 0;

                if (Player.BorderLives == 0)
                {
                    AddHighScore(BorderPirateScore);
                    GameOver = true;
                }
            }

            // The ship sinks 0.03 units per frame.
            Player.Position.Y -= 0.03f;
            ShowHUDComputer = false;
            Play.DeadCount++;

            // Testing for exactly 100 fires once, on the frame the counter reaches it.
            if (Player.DeadCount == 100)
                UpdateHighScores();

            // A, on the keyboard or the pad, skips ahead. High scores are updated first if the 100
            // mark has not passed; DeadCount then jumps to StatScreenValue, or to twice that if it
            // is already past.
            if (CheckInput(Keys.A) || CheckInput(Buttons.A, Play))
            {
                if (Player.DeadCount < 100)
                    UpdateHighScores();


                if (Player.DeadCount < StatScreenValue)
                    Player.DeadCount = StatScreenValue;
                else
                    Player.DeadCount = StatScreenValue * 2;
            }
            
            // Leaving waits until no transition is running. The limit is twice StatScreenValue
            // after a Border game over, and 200 frames otherwise.
            if (!TransitionActive)
                if (Play.DeadCount > ((GameOver == true && BorderPirateMode == true) ? StatScreenValue * 2 : 200))
                {
                    // Bloom is reset to the chosen preset before the screen is left.
                    bloom.settings = BloomPostprocess.BloomSettings.PresetSettings[bloomSettingsIndex];

                    if (BorderPirateMode)
                    {
                        BorderModeDead();

                    }
                    else
                    {
                        // Outside Border mode, a connected storage device reloads the save;
                        // otherwise NewGame(2) runs and a transition into Playing starts.
                        if (storageDevice != null && storageDevice.IsConnected)
                            AutoLoad();
                        else
                        {
                            NewGame(2);
                            ActivateTransition(GameSubState.Playing);
                        }
                    }
                }
        }
        /// <summary>
        /// Draws the death screens in one Deferred batch, so later calls draw on top of earlier
        /// ones.
        /// </summary>
        void DrawDead()
        {
            spriteBatch.Begin(SpriteSortMode.Deferred,
                BlendState.AlphaBlend);
            DrawMovieInstances();
            if(BorderPirateMode)
            {
                if(GameOver)
                {
                    // Until StatScreenValue frames have passed, a Border game over shows five
                    // stats; after that it shows the global scores.
                    if(Player.DeadCount < StatScreenValue)
                    {
                        spriteBatch.Draw(GameOverScreen, Vector2.Zero, Color.White);

                        // Each stat row is offset by DeadScoreOffset * Count, for rows 0 to 4. The
                        // DropColor pass at DeadScoreDropPos is drawn first, so the white pass at
                        // DeadScorePos lands over it.
                        int Count = 0;
                        spriteBatch.DrawString(spriteFont, BorderPirateScore.ToString(),
                            DeadScoreDropPos + DeadScoreOffset * Count, DropColor,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.PiratesKilled.ToString(),
                            DeadScoreDropPos + DeadScoreOffset * Count, DropColor,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.MoneyCollected.ToString(),
                            DeadScoreDropPos + DeadScoreOffset * Count, DropColor,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.DamageTaken.ToString(),
                            DeadScoreDropPos + DeadScoreOffset * Count, DropColor,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.DamageGiven.ToString(),
                            DeadScoreDropPos + DeadScoreOffset * Count, DropColor,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;

                        // Count is reset so the white rows line up with the DropColor rows.
                        Count = 0;
                        spriteBatch.DrawString(spriteFont, BorderPirateScore.ToString(),
                            DeadScorePos + DeadScoreOffset * Count, Color.White,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.PiratesKilled.ToString(),
                            DeadScorePos + DeadScoreOffset * Count, Color.White,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.MoneyCollected.ToString(),
                            DeadScorePos + DeadScoreOffset * Count, Color.White,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.DamageTaken.ToString(),
                            DeadScorePos + DeadScoreOffset * Count, Color.White,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;
                        spriteBatch.DrawString(spriteFont, Player.DamageGiven.ToString(),
                            DeadScorePos + DeadScoreOffset * Count, Color.White,
                            0f, Vector2.Zero, TextScale, SpriteEffects.None, 0f);
                        Count++;

                    }
                    else
                    {
                        DrawGlobalScores();
                    }
                }
                else
                {
                    
                     // Other deaths show the dead screen with one 400x300 tip cropped from the
                     // sheet.
                     spriteBatch.Draw(DeadScreen, Vector2.Zero, Color.White);
                    spriteBatch.Draw(TipsScreen, TipPosition, TipRectangle, Color.White);
                }
            }
            else
            {
                spriteBatch.Draw(DeadScreen, Vector2.Zero, Color.White);
                spriteBatch.Draw(TipsScreen, TipPosition, TipRectangle, Color.White);
            }

            // The transition is drawn inside the same batch, after the screen, so it covers the
            // screen.
            DrawTransition();
            spriteBatch.End();
        }

        /// <summary>
        /// Picks a tip cell from a 2 by 3 grid of 400x300 cells, with x at 0 or 400 and y at 0, 300
        /// or 600. After each call TempTipRectangle equals TipRectangle, so the next call loops
        /// until a different cell comes up.
        /// </summary>
        void DetermineTipRectangle()
        {
            while (TempTipRectangle == TipRectangle)
            {
                TempTipRectangle =
                    new Rectangle(RandWake.Next(2) * 400, RandWake.Next(3) * 300, 400, 300);
            }
            TipRectangle = TempTipRectangle;
        }


        #endregion
        #region draw Player Destroyer
        /// <summary>
        /// Draws the hull and one of two engine models from the DrawBuffer slot of World, while the
        /// update methods write to UpdateBuffer.
        /// </summary>
        public void DrawPlayerShip(PlayerShip Play, Camera Cam, bool Lighted)
        {
               DrawPlayerModel(ref BSH, ref Player.World[DrawBuffer], ref Cam, Lighted);


            // Draw Engines
            if (EngineIndex == true)
                DrawEngineModel(ref Engine[0], ref Player.World[DrawBuffer], ref Cam, Lighted);
            else
                DrawEngineModel(ref Engine[1], ref Player.World[DrawBuffer], ref Cam, Lighted);
        }

        #endregion
 
        #region Loading Pirates
        /// <summary>
        /// Loads one pirate boat model into each field from its content path.
        /// </summary>
        void LoadPirateBoats()
        {
            BPGT = LoadModel("Content/Models/Boats/Pirate/p88");
            BPGM = LoadModel("Content/Models/Boats/Pirate/s108");
            BPGC = LoadModel("Content/Models/Boats/Pirate/p37");
            BPGK = LoadModel("Content/Models/Boats/Pirate/KamikazeGrunt");
            BPFM = LoadModel("Content/Models/Boats/Pirate/s120");
            BPFT = LoadModel("Content/Models/Boats/Pirate/s140");
            BPFMD = LoadModel("Content/Models/Boats/Pirate/s120D");
            BPFTD = LoadModel("Content/Models/Boats/Pirate/s140D");
            BPFC = LoadModel("Content/Models/Boats/Pirate/s140Cannon");
            BPB1 = LoadModel("Content/Models/Boats/Pirate/Boss1");
        }
        #endregion

        #region Update Pirates
        /// <summary>
        /// Updates only the ships whose UpdateOk flag is set, passing the player by ref.
        /// </summary>
        void UpdateEnemyShipsPosition()
        {
            for (int i = 0; i < EnemyShips.Count; i++)
            {
                if (EnemyShips[i].UpdateOk == true)
                    EnemyShips[i].Update(ref Player);
            }

        }

        #endregion
    }
}
