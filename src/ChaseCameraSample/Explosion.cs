/*
 * Plain data holder for one explosion, storing where it sits, how large it is and how long it
 * lasts.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace ChaseCameraSample {
  public class Explosion {
    public Vector3 position;

    public int size;

    public int lifeTime = 150;

    public Explosion(int life, Vector3 pos, int Size) {
      lifeTime = life;
      position = pos;
      size = Size;
    }
  }
}
