using Microsoft.Xna.Framework;

namespace NashRevenge
{
    /// <summary>
    /// A fixed gun on land. Game1 aims it by setting DesiredDirection, fires when FireCount drops
    /// below zero and then sets FireCount back to FireCountValue.
    /// </summary>
    public class Turret
    {
        public enum TurretType
        {
            cannon,
            missile,
            torpedo
        }

        public TurretType Type;
        public Vector3 Position;
        public Vector3 Direction = Vector3.Forward;
        public Vector3 DesiredDirection = Vector3.Forward;
        public float Health;
        public float MaxHealth = 100;
        public int FireCount;
        public int FireCountValue;
        public BoundingSphere ShipBounds;
        public Matrix World;
        public bool onFire;
        /// <summary>Set by Game1 while the player is near enough for the turret to act and be drawn.</summary>
        public bool UpdateDraw;

        public Turret(Vector3 Pos, TurretType type)
        {
            Position = Pos;
            Type = type;
            Health = MaxHealth;
            // Periods as for the enemy ships' weapons of the same kind.
            switch (Type)
            {
                case TurretType.cannon:
                    FireCountValue = 50;
                    break;
                case TurretType.missile:
                    FireCountValue = 100;
                    break;
                case TurretType.torpedo:
                    FireCountValue = 400;
                    break;
            }
            FireCount = FireCountValue;
            ShipBounds = new BoundingSphere(Position, 1);
            World = Matrix.CreateWorld(Position, Direction, Vector3.Up);
        }

        /// <summary>
        /// Counts down to the next shot and turns 30% of the way toward DesiredDirection, like an
        /// enemy ship's turret. Direction stays a unit vector, since shots leave along it.
        /// </summary>
        public void Update(PlayerShip Play)
        {
            FireCount--;
            Direction = Vector3.Normalize(Vector3.Lerp(Direction, DesiredDirection, 0.3f));
            World = Matrix.CreateWorld(Position, Direction, Vector3.Up);
        }
    }
}
