/*
 * Steps a six-frame MovieInstance with a fixed 20 ms GameTime and checks its frame counter and
 * done flag, once playing through and once looping.
 */
using System;
using GameTraining360;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace NashRevenge.Tests
{
    public class MovieInstanceTests
    {
        static readonly GameTime Step = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));

        // A 3x2 sheet with a 40 ms interval: a new frame every second 20 ms step. The sheet is
        // only read when drawing, so none is needed here.
        static MovieInstance Movie()
        {
            Texture2D sheet = null;
            var movie = new MovieInstance(3, 2, ref sheet, true);
            movie.interval = 40f;
            movie.Activate();
            return movie;
        }

        [Fact]
        public void PlaysOneFramePerIntervalAndEndsDone()
        {
            var movie = Movie();
            for (int frame = 1; frame < 6; frame++)
            {
                movie.Update(Step);
                movie.Update(Step);
                Assert.Equal(frame, movie.currentFrameCount);
                Assert.False(movie.done);
            }
            // Ten steps reached frame 5, the last frame of the 3x2 sheet, so the next two steps
            // end the movie instead of advancing it.
            movie.Update(Step);
            movie.Update(Step);
            Assert.True(movie.done);
        }

        [Fact]
        public void LoopingMovieWrapsToItsFirstFrame()
        {
            var movie = Movie();
            movie.loop = true;
            // Twelve 20 ms steps make six 40 ms intervals, one past each of frames 0 to 5, so a
            // looping movie is back on frame 0 and is not done.
            for (int i = 0; i < 12; i++)
                movie.Update(Step);
            Assert.Equal(0, movie.currentFrameCount);
            Assert.False(movie.done);
        }
    }
}
