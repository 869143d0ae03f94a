// Stands in for WeatherDemo (Weather, Climate): keeps the weather settings the game makes and draws
// no rain or snow.
using Microsoft.Xna.Framework;
using NashRevenge;

namespace WeatherDemo
{
    public enum Climate { Tropical, Polar }

    public class Weather
    {
        public bool Active;
        public bool Snowing;
        public Camera camera;
        Climate climate;

        public Weather(Game game)
        {
        }

        public void Initialize()
        {
        }

        public void BuildWeather(Climate climate)
        {
            this.climate = climate;
        }

        public void Update()
        {
        }

        public void Draw(float time)
        {
        }
    }
}
