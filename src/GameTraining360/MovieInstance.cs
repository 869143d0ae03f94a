using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameTraining360
{
    /// <summary>
    /// A sprite-sheet animation: the sheet is a grid of columns x rows frames, played left to
    /// right and top to bottom, one frame per interval milliseconds. A finished instance is
    /// done and is neither updated nor drawn until Activate plays it again.
    /// </summary>
    public class MovieInstance
    {
        public Texture2D Sprite;
        public bool done;
        public bool loop;
        /// <summary>Milliseconds each frame is shown.</summary>
        public float interval = 30f;
        public int currentFrameCount;
        public Rectangle destinationRect;
        /// <summary>World position of an effect, projected to the screen by the caller.</summary>
        public Vector3 Offset;
        public float Scale = 1f;
        public float ScaleAmount = 1f;

        int columns;
        int rows;
        float timer;

        /// <param name="done">True builds the instance finished, waiting for Activate.</param>
        public MovieInstance(int columns, int rows, ref Texture2D sheet, bool done)
        {
            this.columns = columns;
            this.rows = rows;
            Sprite = sheet;
            this.done = done;
        }

        /// <summary>The current frame's cell of the sheet.</summary>
        public Rectangle sourceRect
        {
            get
            {
                int width = Sprite.Width / columns;
                int height = Sprite.Height / rows;
                return new Rectangle(currentFrameCount % columns * width, currentFrameCount / columns * height, width, height);
            }
        }

        /// <summary>Plays the animation again from its first frame.</summary>
        public void Activate()
        {
            done = false;
            currentFrameCount = 0;
            timer = 0;
        }

        public void Activate(Rectangle destination)
        {
            destinationRect = destination;
            Activate();
        }

        /// <summary>
        /// Shows the next frame once interval has passed. After the last frame a looping
        /// instance starts over; any other is done and keeps its last frame.
        /// </summary>
        public void Update(GameTime gameTime)
        {
            timer += (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            if (timer < interval)
                return;
            timer -= interval;
            if (currentFrameCount + 1 < columns * rows)
                currentFrameCount++;
            else if (loop)
                currentFrameCount = 0;
            else
                done = true;
        }

        /// <summary>
        /// Advances the frame and centres the drawn frame on a projected screen point. Its size
        /// is the frame's times Scale and ScaleAmount, shrunk with depth by (1 - z), which is
        /// 1 at the near plane and 0 at the far plane.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 screenPosition)
        {
            Update(gameTime);
            float size = Scale * ScaleAmount * Math.Max(0f, 1f - screenPosition.Z);
            int width = (int)(Sprite.Width / columns * size);
            int height = (int)(Sprite.Height / rows * size);
            destinationRect = new Rectangle((int)screenPosition.X - width / 2, (int)screenPosition.Y - height / 2, width, height);
        }
    }
}
