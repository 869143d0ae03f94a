/*
 * Runs the per-frame enemy logic for the partial game class. UpdateEnemyShips culls each enemy
 * against one or two camera frustums and activates ships within 130 units of the player. It
 * resolves overlaps, fires weapons when a ray along the hull or turret heading hits a sphere
 * around the player, and lets larger ships spawn BattleGrunts through SpawnBattleModeShip.
 * RemoveEnemyShips pays rewards and deletes dead ships, and DrawEnemyShips picks a model from
 * type, weapon and sinking state. UpdateCollision reads the UpdateOk flags left by
 * UpdateEnemyShips and probes hull points against GetAccurateHeight, sharing the CollisionFXCount
 * sound cooldown. The grid helpers fill the shared GridPos list with nearby 64-unit cells of the
 * 8x8 map.
 */
using System;
using GameTraining360;
using GT2FlightSim;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using TerrainLOD.Components;
using Color = Microsoft.Xna.Framework.Color;
using Keyboard = Microsoft.Xna.Framework.Input.Keyboard;

namespace NashRevenge
	{
	public partial class Game1 : Game
		{

		/// <summary>
		/// Distance is measured from the Play argument, while the overlap and CombatBounds tests
		/// read the Player field; each ship ends the call with UpdateOk set to true if active, or
		/// false if more than 130 units away.
		/// </summary>
		private void UpdateEnemyShips(ref PlayerShip Play)
			{
			// Cleared first so that InCombat ends true only if some active ship met the combat
			// rule during this pass; the result is copied to OKfinishQuest at the end.
			InCombat = false;
			for(int c = 0; c < EnemyShips.Count; c++)
				{
				if(!MultiPlayer)
					{
					// The Draw flag set here is later read by DrawEnemyShips and AddBigExplosion,
					// so a ship outside every camera gets neither a model nor an explosion.
					if(SinglePlayerCamera.Frustum.Intersects(EnemyShips[c].ShipBounds))
						{
						EnemyShips[c].Draw = true;
						}
					else
						{
						EnemyShips[c].Draw = false;
						}
					}
				else
					{
					if(MultiplayerCamera1.Frustum.Intersects(EnemyShips[c].ShipBounds) ||
					   MultiplayerCamera2.Frustum.Intersects(EnemyShips[c].ShipBounds))
						{
						EnemyShips[c].Draw = true;
						}
					else
						{
						EnemyShips[c].Draw = false;
						}
					}

				float Dist = Vector3.Distance(EnemyShips[c].Position, Play.Position);
				// Example: a ship 100 units away is updated but counts as combat only in
				// BorderPirateMode, a ship 60 away always counts, and one 140 away skips all of
				// the logic below.
				if(Dist < 130.0f)
					{
					if(Dist < 75.0f || BorderPirateMode)
						{
						InCombat = true;
						}
					

					EnemyShips[c].UpdateOk = true;
					if(EnemyShips[c].Weapon == EnemyShip.WeaponType.Kamikaze)
						{
						// The counter cycles 20, 19, ... 0 and then wraps back to 20;
						// DrawEnemyShips draws the ship white for values 0 to 9 and red for 10 to
						// 20, which makes it blink.
						EnemyShips[c].flashCount--;
						if(EnemyShips[c].flashCount < 0)
							{
							EnemyShips[c].flashCount = 20;
							}
						}
					#region intersects with player
					// The ship is pushed away by 10% of the separation vector, so an enemy at
					// (10,0,0) and a player at the origin shift the DesiredPosition by +1 in X;
					// its speed is also halved and it switches to Evade.
					if(EnemyShips[c].ShipBounds.Intersects(Player.ShipBounds))
						{
						const float Rate = 0.1f;
						Vector3 separation = EnemyShips[c].Position - Player.Position;
						EnemyShips[c].DesiredPosition += separation*Rate;
						EnemyShips[c].ShipSpeed *= 0.5f;
						EnemyShips[c].ChangeState(EnemyShip.EnemyState.Evade);

						// CollisionFXCount is shared with UpdateCollision, which decrements it
						// each call, so one impact sound blocks further impact sounds from any
						// source for about 20 calls.
						if(CollisionFXCount < 0)
							{
							BoatHitBoat.Play(SitEffectVol, GlobalPitch, 0.0f);
							CollisionFXCount = 20;
							}
						}
					#endregion

					#region EnemyShip Types...
					switch(EnemyShips[c].Type)
						{
						case EnemyShip.ShipType.BattleGrunt :
						case EnemyShip.ShipType.Grunt:
							{
							// Grunts fire only when their timer is below zero, they are not
							// following waypoints, and they sit inside the player's CombatBounds.
							if((EnemyShips[c].fireCount < 0) && (EnemyShips[c].State != EnemyShip.EnemyState.Waypoint))
								{
								if(Player.CombatBounds.Contains(EnemyShips[c].Position) == ContainmentType.Contains)
									{
									switch(EnemyShips[c].Weapon)
										{
										case EnemyShip.WeaponType.Cannon:
											{
											// The aim test casts a ray along the hull heading at a
											// radius-10 sphere around the player; a miss returns
											// null, which makes the comparison false, so no shot
											// is fired.
											Ray rr = new Ray(EnemyShips[c].Position, EnemyShips[c].Direction);
											BoundingSphere bs = new BoundingSphere(Player.Position, 10);
											float? ftest = rr.Intersects(bs);
											if(ftest >= 0.0f && ftest.HasValue)
												{
												Play3DSound(ref EnemyShips[c].Position, ref CannonFX);

												// Cannon grunts reload after a random part of
												// fireCountValue: a value of 100 with NextDouble
												// 0.37 gives 37. Torpedo and missile grunts always
												// wait the full value.
												EnemyShips[c].fireCount =
													(int) (EnemyShips[c].fireCountValue*RandWake.NextDouble());
												AddCannonShots(ref EnemyShips[c].Position, ref EnemyShips[c].Direction, false,
																-1, ref Play, false);
												}
											
											break;
											}
										case EnemyShip.WeaponType.Torpedo:
											{
											Ray rr = new Ray(EnemyShips[c].Position, EnemyShips[c].Direction);
											BoundingSphere bs = new BoundingSphere(Player.Position, 10);
											float? ftest = rr.Intersects(bs);
											if(ftest >= 0.0f && ftest.HasValue)
												{
												Play3DSound(ref EnemyShips[c].Position, ref FireTorpedoFX);
												EnemyShips[c].fireCount = EnemyShips[c].fireCountValue;
												FireTorpedo(ref EnemyShips[c].Position, ref EnemyShips[c].Direction);
												}
											break;
											}
										case EnemyShip.WeaponType.Missile:
											{
											Ray rr = new Ray(EnemyShips[c].Position, EnemyShips[c].Direction);
											BoundingSphere bs = new BoundingSphere(Player.Position, 10);
											float? ftest = rr.Intersects(bs);
											if(ftest >= 0.0f && ftest.HasValue)
												{
												Play3DSound(ref EnemyShips[c].Position, ref MissileFX);
												EnemyShips[c].fireCount = EnemyShips[c].fireCountValue;
												FireMissile(ref EnemyShips[c].Position, ref EnemyShips[c].Direction);
												}
											break;
											}
										case EnemyShip.WeaponType.Kamikaze:
											{
											if(!EnemyShips[c].dead)
												{
												if(EnemyShips[c].Health > 0.0f)
													{
													// A kamikaze detonates only within 2 units of the
													// player. Setting Health to -1 and dropping the ship
													// below the water stops it from triggering again,
													// because the Health > 0 check fails on later
													// frames.
													BoundingSphere bs = new BoundingSphere(Player.Position, 2);
													if(bs.Contains(EnemyShips[c].Position) == ContainmentType.Contains)
														{
														addExplosion(ref EnemyShips[c].Position, ref Play, 0.0f);
														DamagePlayerShip(ref Play, KamikazeDamage);
														EnemyShips[c].Health = -1.0f;
														EnemyShips[c].Position.Y = -10;
														UpdateOverlayRotation(ref EnemyShips[c].Position);
														}
													}
												}
											break;
											}
										}
									}
								}
							break;
							}
						case EnemyShip.ShipType.Deployer:
						case EnemyShip.ShipType.Frigate:
						case EnemyShip.ShipType.Boss:
							{
							// In BorderPirateMode the cap is BorderPirateCount and a Boss never
							// spawns; otherwise the cap is the total enemy count. SpawnCount
							// resets even when the cap blocks the spawn, so a blocked ship waits a
							// full period before it tries again.
							if(BorderPirateMode)
								{
								if(EnemyShips[c].SpawnCount < 0)
									{
									if(BorderPirateCount < MaxBorderPirates)
										{
										if(EnemyShips[c].Type != EnemyShip.ShipType.Boss)
											{
											// Next(5) yields 0 to 4, so only the BattleGrunt cases
											// of SpawnBattleModeShip are reached here. The new
											// ship is appended to the list, so this same loop
											// reaches it later in the pass.
											SpawnBattleModeShip(RandWake.Next(5),EnemyShips[c].Position);
											}
										}
									EnemyShips[c].SpawnCount = EnemyShips[c].SpawnCountValue;
									}
								}
							else
								{
								if(EnemyShips[c].SpawnCount < 0)
									{
									if(EnemyShips.Count < MaxEnemyShips)
										{
										SpawnBattleModeShip(RandWake.Next(5), EnemyShips[c].Position);
										}
									EnemyShips[c].SpawnCount = EnemyShips[c].SpawnCountValue;
									}
								}
							if(EnemyShips[c].State != EnemyShip.EnemyState.Waypoint)
								{
								if(Player.CombatBounds.Contains(EnemyShips[c].Position) == ContainmentType.Contains)
									{
									if(EnemyShips[c].fireCount < 0)
										{
										// The turret shot aims along TurretDirection, needs a
										// strictly positive hit distance and fires from
										// TurretPosition instead of the hull position.
										Ray rr = new Ray(EnemyShips[c].Position, EnemyShips[c].TurretDirection);
										BoundingSphere bs = new BoundingSphere(Player.Position, 10);
										float? ftest = rr.Intersects(bs);
										if(ftest > 0.0f && ftest.HasValue)
											{
											EnemyShips[c].fireCount = EnemyShips[c].fireCountValue;
											Play3DSound(ref EnemyShips[c].Position, ref CannonFX);
											AddCannonShots(ref EnemyShips[c].TurretPosition, ref EnemyShips[c].TurretDirection,
															false, -1, ref Play, true);
											}
										}

									// The second weapon runs on its own timer against a wider
									// radius-30 sphere along the hull heading. The timer resets
									// before the weapon switch, so Cannon and Kamikaze ships use
									// up the timer without firing, and a missile Boss also
									// launches a torpedo.
									if(EnemyShips[c].fireCount2 < 0)
										{
										BoundingSphere bs = new BoundingSphere(Player.Position, 30);
										Ray rr = new Ray(EnemyShips[c].Position, EnemyShips[c].Direction);
										double? fRes = rr.Intersects(bs);
										if(fRes >= 0.0f && fRes.HasValue)
											{
											EnemyShips[c].fireCount2 = EnemyShips[c].fireCountValue2;
											
											switch(EnemyShips[c].Weapon)
												{
												case EnemyShip.WeaponType.Missile:
													{
													Play3DSound(ref EnemyShips[c].Position, ref MissileFX);
													FireMissile(ref EnemyShips[c].Position, ref EnemyShips[c].Direction);
													if(EnemyShips[c].Type == EnemyShip.ShipType.Boss)
														{
														Play3DSound(ref EnemyShips[c].Position, ref FireTorpedoFX);
														FireTorpedo(ref EnemyShips[c].Position, ref EnemyShips[c].Direction);
														}
													break;
													}
												case EnemyShip.WeaponType.Torpedo:
													{
													Play3DSound(ref EnemyShips[c].Position, ref FireTorpedoFX);
													FireTorpedo(ref EnemyShips[c].Position, ref EnemyShips[c].Direction);
													break;
													}
												}
											}
										}

									}
								}
							break;
							}
							#endregion
						}

					// Each ship is compared only with earlier indices, so each pair is handled
					// once and only the later-indexed ship reacts. An overlap with BigShipBounds
					// switches the ship to Evade and skips the 10% separation nudge, which applies
					// only when the ShipBounds alone overlap.
					for(int d = 0; d < EnemyShips.Count; d++)
						{
						if(d < c)
							{
							if(EnemyShips[c].BigShipBounds.Intersects(EnemyShips[d].ShipBounds))
								{
								EnemyShips[c].ChangeState(EnemyShip.EnemyState.Evade);
								}
							else if(EnemyShips[c].ShipBounds.Intersects(EnemyShips[d].ShipBounds))
								{
								const float Rate = 0.1f;
								Vector3 separation = EnemyShips[c].Position - EnemyShips[d].Position;
								EnemyShips[c].DesiredPosition += separation*Rate;
								}
							}
						}
					}
				else
					{
					EnemyShips[c].UpdateOk = false;
					}
				}
			OKfinishQuest = InCombat;
			}



		

		/// <summary>
		/// Adds the amount to both the spendable Money and the running MoneyCollected total.
		/// </summary>
		private void AddPlayerMoney(int Money)
			{
			Player.Money += Money;
			Player.MoneyCollected += Money;
			}


		/// <summary>
		/// Plays the death sound once for each ship and latches PlayedDeadSounds. The ship that
		/// moves into index c after a RemoveAt is not examined until the next call.
		/// </summary>
		private void RemoveEnemyShips()
			{
			for (int c = 0; c < EnemyShips.Count; c++)
				{
				if (EnemyShips[c].PlayDeadSounds)
					{
					if (!EnemyShips[c].PlayedDeadSounds)
						{
						switch (EnemyShips[c].Type)
							{
							case EnemyShip.ShipType.Deployer:
							case EnemyShip.ShipType.Frigate:
							case EnemyShip.ShipType.Boss:
								{
								Play3DSound(ref EnemyShips[c].Position, ref FrigateDead);
								break;
								}
							case EnemyShip.ShipType.BattleGrunt:
							case EnemyShip.ShipType.Grunt:
								{
								Play3DSound(ref EnemyShips[c].Position, ref GruntDead);
								break;
								}
							}
						EnemyShips[c].PlayedDeadSounds = true;
						}
					}

				if (EnemyShips[c].dead)
					{
					// Destroying any ship sets PirateKilled and resets LockCount, whatever its
					// type.
					PirateKilled = true;
					LockCount = 0.0f;
					switch (EnemyShips[c].Type)
						{
						// BattleGrunt, Boss and Deployer kills add score (50, 150 and 100) and
						// decrement BorderPirateCount in any mode. Only in BorderPirateMode do
						// they count toward BorderModePiratesKilled, and Deployer kills also lower
						// DeployerCount.
						case EnemyShip.ShipType.BattleGrunt:
							{
							AddBigExplosion(c);
							BorderPirateScore += 50;
							BorderPirateCount--;
							if (BorderPirateMode)
								{
								BorderModePiratesKilled++;
								}
							break;
							}
						case EnemyShip.ShipType.Boss:
							{
							BorderPirateScore += 150;
							BorderPirateCount--;
							if (BorderPirateMode)
								{
								BorderModePiratesKilled++;
								}
							break;
							}
						case EnemyShip.ShipType.Deployer:
							{
							BorderPirateScore += 100;
							BorderPirateCount--;
							DeployerCount--;
							if(BorderPirateMode)
								{
								BorderModePiratesKilled++;
								}
							break;
							}
						// Frigates and Grunts pay money instead of score; of all types, only
						// BattleGrunts and Grunts trigger a big explosion.
						case EnemyShip.ShipType.Frigate:
							{
							AddPlayerMoney(FrigateValue);
							break;
							}
						case EnemyShip.ShipType.Grunt:
							{
								// AddBigExplosion reads the ship by index, so it must run before
								// the RemoveAt below.
								AddBigExplosion(c);
							switch (EnemyShips[c].Weapon)
								{

								case EnemyShip.WeaponType.Cannon:
									{
									AddPlayerMoney(CannonGruntValue);
									break;
									}
								case EnemyShip.WeaponType.Kamikaze:
									{
									AddPlayerMoney(KamikazeValue);
									break;
									}
								case EnemyShip.WeaponType.Missile:
									{
									AddPlayerMoney(MissileGruntValue);
									break;
									}
								case EnemyShip.WeaponType.Torpedo:
									{
									AddPlayerMoney(TorpedoGruntValue);
									break;
									}
								}
							break;
							}
						}
					EnemyShips.RemoveAt(c);
					// Counts every dead ship removed here, whatever its type.
					Player.PiratesKilled++;
					}
				}

			for(int c = 0; c < FriendlyShips.Count; c++)
				{
				// Friendly ships that have sunk below Y -2 are removed, with the same
				// skip-after-removal behaviour as the loop above.
				if(FriendlyShips[c].Position.Y < -2)
					{
					FriendlyShips.RemoveAt(c);
					}
				}
			}

		/// <summary>
		/// Reuses the first finished explosion in the BigExplosions pool, scaled 15 and placed 1.75
		/// above the ship; setting d to Count ends the search. If no explosion is finished, or the
		/// ship was culled, nothing is shown.
		/// </summary>
		public void AddBigExplosion(int EnemyShipIndex)
			{
			if(EnemyShips[EnemyShipIndex].Draw)
				{
				for(int d = 0; d < BigExplosions.Count; d++)
					{
					if(BigExplosions[d].done)
						{
						BigExplosions[d].ScaleAmount = 15.0f;
						BigExplosions[d].Offset = EnemyShips[EnemyShipIndex].Position + new Vector3(0, 1.75f, 0);
						BigExplosions[d].Activate();
						d = BigExplosions.Count;
						}
					}
				}
			}


		/// <summary>
		/// Turrets are drawn with no Draw check and always lit, whatever the Lighted argument says.
		/// Enemy matrices are read from the World slot chosen by DrawBuffer.
		/// </summary>
		public void DrawEnemyShips(Camera Cam, bool Lighted)
			{
			for(int c = 0; c < Turrets.Count; c++)
				{
				switch(Turrets[c].Type)
					{
					case Turret.TurretType.cannon :
						{
						DrawModelFBXLighted(ref TurretModelC, ref Turrets[c].World, ref Cam, true);
						break;
						}
					case Turret.TurretType.missile:
						{
						DrawModelFBXLighted(ref TurretModelM, ref Turrets[c].World, ref Cam, true);
						break;
						}
					}
				}

			for(int c = 0; c < EnemyShips.Count; c++)
				{
				if(EnemyShips[c].Draw)
					{
					switch (EnemyShips[c].Type)
						{
						case EnemyShip.ShipType.BattleGrunt:
						case EnemyShip.ShipType.Grunt:
						case EnemyShip.ShipType.Pirate:
							{
							switch (EnemyShips[c].Weapon)
								{
								case EnemyShip.WeaponType.Cannon:
									{
									DrawModelFBXLighted(ref BPGC, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
									break;
									}
								case EnemyShip.WeaponType.Missile:
									{
									DrawModelFBXLighted(ref BPGM, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
									break;
									}
								case EnemyShip.WeaponType.Torpedo:
									{
									DrawModelFBXLighted(ref BPGT, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
									break;
									}
								case EnemyShip.WeaponType.Kamikaze:
									{
									if (EnemyShips[c].flashCount < 10)
										{
										DrawModelFBXWhite(ref BPGK, ref EnemyShips[c].World[DrawBuffer], ref Cam);
										}
									else
										{
										DrawModelFBXRed(ref BPGK, ref EnemyShips[c].World[DrawBuffer], ref Cam);
										}
									break;
									}
								}
							break;
							}
						case EnemyShip.ShipType.Boss :
							{
							DrawModelFBXLighted(ref BPB1, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
							DrawModelFBXLighted(ref BPFC, ref EnemyShips[c].TurretWorld[DrawBuffer], ref Cam, Lighted);
							break;
							}
						case EnemyShip.ShipType.Deployer:
						case EnemyShip.ShipType.Frigate:
							{
							switch (EnemyShips[c].Weapon)
								{
								case EnemyShip.WeaponType.Missile:
									{
									// A sinking Frigate or Deployer switches to its wreck model
									// and drops its turret. A Boss always draws its hull and
									// turret, and Frigates or Deployers with any other weapon draw
									// nothing.
									if(EnemyShips[c].Sinking)
										{
										DrawModelFBXLighted(ref BPFMD, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
										}
									else
										{
										DrawModelFBXLighted(ref BPFM, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
										DrawModelFBXLighted(ref BPFC, ref EnemyShips[c].TurretWorld[DrawBuffer], ref Cam, Lighted);
										}
									break;
									}
								case EnemyShip.WeaponType.Torpedo:
									{
									if(EnemyShips[c].Sinking)
										{
										DrawModelFBXLighted(ref BPFTD, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
										}
									else
										{
										DrawModelFBXLighted(ref BPFT, ref EnemyShips[c].World[DrawBuffer], ref Cam, Lighted);
										DrawModelFBXLighted(ref BPFC, ref EnemyShips[c].TurretWorld[DrawBuffer], ref Cam, Lighted);
										}
									break;
									}
								}
							break;
							}
						}
					}
				}
			}


		private void UpdateCollision( ref PlayerShip Play)
			{
			// The cooldown counts down and then stops at -2, so it stays in the range -2 to 20 and
			// never overflows.
			if(CollisionFXCount > -2)
				{
				CollisionFXCount--;
				}
			for(int c = 0; c < FriendlyShips.Count; c++)
				{
				if(FriendlyShips[c].UpdateDraw)
					{
					if(FriendlyShips[c].Bounds.Intersects(Play.ShipBounds))
						{
						// The push and the thrust cut also sit behind the cooldown. A friendly
						// ship overlap moves the player's DesiredPosition away by 10% of the gap,
						// then blocks further pushes for about 20 calls.
						if(CollisionFXCount < 0)
							{
							BoatHitBoat.Play(SitEffectVol,GlobalPitch,0.0f);
							Play.DesiredPosition -= 0.1f * Vector3.Subtract(FriendlyShips[c].Position,Play.Position);
							Play.thrust = 0.0f;
							CollisionFXCount = 20;
							}
						}
					}
				}
			// Probes are tested in the order front, left, right, frontLeft, frontRight, back, and
			// only the first probe above terrainHeight sets Collision. If none is above it,
			// Play.Collision keeps its previous value.
			if(GetAccurateHeight(ref Play.ShipFront) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.front;
				}
			else if(GetAccurateHeight(ref Play.ShipLeft) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.left;
				}
			else if(GetAccurateHeight(ref Play.ShipRight) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.right;
				}
			else if(GetAccurateHeight(ref Play.ShipFrontLeft) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.frontLeft;
				}
			else if(GetAccurateHeight(ref Play.ShipFrontRight) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.frontRight;
				}
			else if(GetAccurateHeight(ref Play.ShipBack) > terrainHeight)
				{
				if(CollisionFXCount < 0)
					{
					BoatHitLand.Play(SitEffectVol, GlobalPitch, 0.0f);
					CollisionFXCount = 20;
					}
				Play.Collision = PlayerShip.CollisionType.back;
				}

			// Only active enemies are probed, and only while RemovingShips is false. They have no
			// back probe, and Evade receives the grounded probe point.
			if(!RemovingShips)
				{
				for(int c = 0; c < EnemyShips.Count; c++)
					{
					if(EnemyShips[c].UpdateOk)
						{
						if(GetAccurateHeight(ref EnemyShips[c].ShipFront) > terrainHeight)
							{
							EnemyShips[c].Collision = EnemyShip.CollisionType.front;
							EnemyShips[c].Evade(ref EnemyShips[c].ShipFront);
							}
						else if (GetAccurateHeight(ref EnemyShips[c].ShipLeft) > terrainHeight)
							{
							EnemyShips[c].Collision = EnemyShip.CollisionType.left;
							EnemyShips[c].Evade(ref EnemyShips[c].ShipLeft);
							}
						else if (GetAccurateHeight(ref EnemyShips[c].ShipRight) > terrainHeight)
							{
							EnemyShips[c].Collision = EnemyShip.CollisionType.right;
							EnemyShips[c].Evade(ref EnemyShips[c].ShipRight);
							}
						else if (GetAccurateHeight(ref EnemyShips[c].ShipFrontLeft) > terrainHeight)
							{
							EnemyShips[c].Collision = EnemyShip.CollisionType.frontLeft;
							EnemyShips[c].Evade(ref EnemyShips[c].ShipFrontLeft);
							}
						else if (GetAccurateHeight(ref EnemyShips[c].ShipFrontRight) > terrainHeight)
							{
							EnemyShips[c].Collision = EnemyShip.CollisionType.frontRight;
							EnemyShips[c].Evade(ref EnemyShips[c].ShipFrontRight);
							}
						}
					}
				}
			}


		private void UpdateTerrainCollision()
			{
			UpdateCollision(ref Player);
			}



		/// <summary>
		/// RandValue 0 and 1 give cannon grunts, 2 a missile grunt and 3 a torpedo grunt. Value 4
		/// gives a missile grunt below level 4 and a kamikaze from level 4 up. Values 5 and 6 give
		/// Deployers and 7 a Boss. BorderPirateCount rises on every call, even for an unmatched
		/// value that adds no ship.
		/// </summary>
		private void SpawnBattleModeShip(int RandValue, Vector3 Pos)
			{
			EnemyShip.WeaponType wType = EnemyShip.WeaponType.Cannon;
			switch (RandValue)
				{
				case 0:
					{
					wType = EnemyShip.WeaponType.Cannon;
					// Difficulty is the border level in BorderPirateMode, otherwise
					// GlobalDifficulty.
					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0,(BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					break;
					}
				case 1:
					{
					wType = EnemyShip.WeaponType.Cannon;

					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					break;
					}
				case 2:
					{
					wType = EnemyShip.WeaponType.Missile;

					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					break;
					}
				case 3:
					{
					wType = EnemyShip.WeaponType.Torpedo;
					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					break;
					}
				case 4:
					{
					if (BorderPirateLevelNumber < 4)
						{
						wType = EnemyShip.WeaponType.Missile;
						EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
						}
					else
						{
						wType = EnemyShip.WeaponType.Kamikaze;
						EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.BattleGrunt, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
						}
					break;
					}
				case 5:
					{
					wType = EnemyShip.WeaponType.Missile;
					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.Deployer, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					DeployerCount++;
					break;
					}
				case 6:
					{
					wType = EnemyShip.WeaponType.Torpedo;
					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.Deployer, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					DeployerCount++;
					break;
					}
				case 7:
					{
					wType = EnemyShip.WeaponType.Missile;
					EnemyShips.Add(new EnemyShip(Pos, EnemyShip.ShipType.Boss, wType, 0, (BorderPirateMode?BorderPirateLevelNumber:GlobalDifficulty)));
					break;
					}

				}
			BorderPirateCount++;
			}



		/// <summary>
		/// Comparing squared lengths avoids a square root, and spheres that only touch do not
		/// count: centers 5 apart with radii 2 and 3 give 25 &lt; 25, which is false.
		/// </summary>
		public static bool SphereVsSphere(ref Vector3 centerA, float radiusA, ref Vector3 centerB, float radiusB)
			{
			Vector3 r;
			Vector3.Subtract(ref centerA, ref centerB, out r);
			var radiusSum = radiusA + radiusB;
			return (r.LengthSquared() < radiusSum * radiusSum);
			}

		


		/// <summary>
		/// Returns the nearest height-map cell by truncation, with both axes clamped to 1 to 511.
		/// </summary>
		private float GetHeight(ref Vector3 Pos)
			{
			float height = terrain.heightMap[(int) MathHelper.Clamp(Pos.Z, 1, 511),
			                                 (int) MathHelper.Clamp(Pos.X, 1, 511)];
			return height;
			}

		private float GetAccurateHeight(ref Vector3 Position)
			{
			// Points at or below Y -1 report a height of 0 without reading the map.
			if (Position.Y > -1)
				{
				// The heightMap is indexed [Z, X], so z0 and z1 are the row indices and x0 and x1
				// the column indices. Clamping to 0..511 keeps off-map positions inside a 512-wide
				// map.
				int z0 = (int) MathHelper.Clamp((Position.Z), 0, 511);
				int x0 = (int) MathHelper.Clamp((Position.X), 0, 511);
				int z1 = (int) MathHelper.Clamp((Position.Z + 1), 0, 511);
				int x1 = (int) MathHelper.Clamp((Position.X + 1), 0, 511);
				float sX = Position.X - (int) Position.X;
				float sZ = Position.Z - (int) Position.Z;
				// Blend factor along the diagonal, the mean of the two fractions, so it stays in
				// 0..1. Example: sX = 0.8 and sZ = 0.6 give 0.7.
				var blend = (sX + sZ)/2;
				// Only the two diagonal corners are blended. With h0 = 2, h1 = 4 and blend 0.7 the
				// result is 2 + 0.7 × 2 = 3.4.
				float h0 = terrain.heightMap[z0, x0];
				float h1 = terrain.heightMap[z1, x1];
				return MathHelper.Lerp(h0, h1, blend);
				}
			return 0;
			}

		/// <summary>
		/// Maps a coordinate to its 64-unit cell index: 200 gives 3.
		/// </summary>
		private int DetermineGridPos(float Pos)
			{
			return (int) ((Pos)/64.0f);
			}

		private void SetupGridBoundingSpheres()
			{
			// Each sphere sits at the middle of its 64-unit cell; a radius of 50 exceeds the
			// half-diagonal of about 45.25, so the sphere covers the whole cell on the ground
			// plane.
			const int Offset = 32;
			for (int c = 0; c < 8; c++)
				{
				for (int d = 0; d < 8; d++)
					{
					GridBoundingSpheres[c,d].Center = new Vector3(Offset + 64*c, 0, Offset + 64*d);
					GridBoundingSpheres[c, d].Radius = 50;
					}
				}

			// Nine entries match the largest 3 by 3 window that UpdateGridPositions can fill.
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			GridPos.Add(new Int2(0,0));
			}




		/// <summary>
		/// The window spans the cell before and after the player's cell, clamped to the 0 to 7
		/// range. X = 130 gives cell 2 and columns 1 to 3, while positions past 512 give an empty
		/// window.
		/// </summary>
		public void UpdateGridPositions(ref PlayerShip Play)
			{
			xGridpos = (int) ((Play.Position.X)/64.0f);
			yGridpos = (int) ((Play.Position.Z)/64.0f);

			xGridposMin = Math.Max(0, xGridpos - 1);
			yGridposMin = Math.Max(0, yGridpos - 1);
			xGridposMax = Math.Min(8, xGridpos + 2);
			yGridposMax = Math.Min(8, yGridpos + 2);

			int index = 0;
			if (!MultiPlayer)
				{
				for (int c = xGridposMin; c < xGridposMax; c++)
					{
					for (int d = yGridposMin; d < yGridposMax; d++)
						{
						// Cells whose sphere is inside the frustum or straddles its edge are drawn.
						if (SinglePlayerCamera.Frustum.Contains(GridBoundingSpheres[c, d]) != ContainmentType.Disjoint)
							{
							GridPos[index].x = c;
							GridPos[index].y = d;
							GridPos[index].Active = true;
							index++;
							}
						}
					}
				}
			else
				{
				for (int c = xGridposMin; c < xGridposMax; c++)
					{
					for (int d = yGridposMin; d < yGridposMax; d++)
						{
						if (MultiplayerCamera1.Frustum.Contains(GridBoundingSpheres[c, d]) != ContainmentType.Disjoint ||
						    MultiplayerCamera2.Frustum.Contains(GridBoundingSpheres[c, d]) != ContainmentType.Disjoint)
							{
							GridPos[index].x = c;
							GridPos[index].y = d;
							GridPos[index].Active = true;
							index++;
							}
						}
					}
				}

			// Entries past the filled part are switched off so that cells from earlier frames are
			// not used.
			while (index < GridPos.Count)
				{
				GridPos[index].Active = false;
				index++;
				}
			}

		/// <summary>
		/// The camera variant marks every cell in the window active with no frustum test.
		/// </summary>
		public void UpdateGridPositions(ref Camera cam)
			{
			xGridpos = (int) ((cam.myPosition.X)/64.0f);
			yGridpos = (int) ((cam.myPosition.Z)/64.0f);

			xGridposMin = Math.Max(0, xGridpos - 1);
			yGridposMin = Math.Max(0, yGridpos - 1);
			xGridposMax = Math.Min(8, xGridpos + 2);
			yGridposMax = Math.Min(8, yGridpos + 2);

			int index = 0;
			for (int c = xGridposMin; c < xGridposMax; c++)
				{
				for (int d = yGridposMin; d < yGridposMax; d++)
					{
					GridPos[index].x = c;
					GridPos[index].y = d;
					GridPos[index].Active = true;
					index++;
					}
				}

			while (index < GridPos.Count)
				{
				GridPos[index].Active = false;
				index++;
				}
			}
		}
	}
